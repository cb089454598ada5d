using System;

/// <summary>
/// Asks the device for an ad; the answer comes back through AndroidHelper to AndroidControl.
/// </summary>
public class AdControl : ControlsBase<AdControl>
{
    public void ShowAd(string id, Action onSucc = null, Action onFail = null)
    {
        ControlsBase<AndroidControl>.Instance.CallAndroidShowAd(onSucc, onFail);
    }
}
