/*
 * Shows the speed-up time remaining in MergerGameView and lets the player start a 150-second boost
 * by watching an ad or by paying 3 diamonds.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpeedUpView : ViewBase<SpeedUpView> 
{
    public Image m_Fill;
    public Text m_Time;
	void Start () 
    {
        
	}
	
	void Update () 
    {
       if (m_Time != null)
        {
            m_Time.text = TimeUtil.GetSecondStrings((long)MergerGameView.Instance.m_SpeedUpTime);
           // The fill is measured against 30 minutes, e.g. 900 seconds left fills half the bar.
           m_Fill.fillAmount = MergerGameView.Instance.m_SpeedUpTime / (30f * 60f);
        }
	}
    public void ClickAd()
    {
        AdControl.Instance.ShowAd("6", () =>
        {
            UserBaseInfoControl.Instance.m_UserInfo.TodayWatchAd++;
            MergerGameView.Instance.SpeedUpStart(150);
            AudioManager.PlayEffectAudio("start", false, false);
        },
            () => 
        {
            PopDialogControl.Instance.popTipsView("广告未展示或跳过");
        });
    }
    public void ClickDiamond()
    {
        // The boost starts only when addDiamond reports that the 3 diamonds were spent.
        if(UserBaseInfoControl.Instance.addDiamond(-3))
        {
            MergerGameView.Instance.SpeedUpStart(150);
            AudioManager.PlayEffectAudio("start", false, false); 
        }
    }
}
