using System;
using UnityEngine;

/// <summary>
/// Calls into the Android activity and keeps the pending ad callbacks until the native answer.
/// </summary>
public class AndroidControl : ControlsBase<AndroidControl>
{
    private Action m_SuccCallback;
    private Action m_FailCallback;

    /// <summary>The callbacks are stored first: the device may answer inside the call.</summary>
    public void CallAndroidShowAd(Action onSucc = null, Action onFail = null)
    {
        m_SuccCallback = onSucc;
        m_FailCallback = onFail;
        CallActivity("showAd");
    }

    public void CallAndroidVibration()
    {
        CallActivity("vibrate");
    }

    public void CallAndroidExit()
    {
        CallActivity("exit");
    }

    public void SuccCallback()
    {
        Answer(m_SuccCallback);
    }

    public void FailCallback()
    {
        Answer(m_FailCallback);
    }

    /// <summary>Both pending callbacks are dropped before the chosen one runs.</summary>
    private void Answer(Action callback)
    {
        m_SuccCallback = null;
        m_FailCallback = null;
        if (callback != null)
        {
            callback();
        }
    }

    private void CallActivity(string method)
    {
        new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity").Call(method);
    }
}
