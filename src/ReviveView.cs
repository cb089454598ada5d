/*
 * Five-second revive countdown: an ad revives the fight, while timeout or close opens the fail
 * dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReviveView : ViewBase<ReviveView>
{
    public Image m_Fill;
    private float m_Time = 5f;

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        m_Time -= Time.deltaTime;
        // m_Time*20/100 equals m_Time/5, so 5 s left fills 1 and 2.5 s fills 0.5.
        m_Fill.fillAmount = (m_Time * 20) / 100;
        if (m_Time <= 0)
        {
            m_Time = 5f;
            ClickClose();
        }
    }

    public void ClickRevive()
    {
        ControlsBase<AdControl>.Instance.ShowAd("11",
            () =>
            {
                // On success this view is destroyed, then FighterGameView's Revive is called.
                Destroy(gameObject);
             ViewBase<FighterGameView>.Instance.Revive();
            },
            () => { ControlsBase<PopDialogControl>.Instance.popTipsView("广告未展示或跳过"); });
    }

    public void ClickClose()
    {
        Destroy(gameObject);
        ControlsBase<PopDialogControl>.Instance.popSecPageDialog("Prefab/Result/Fail");
    }
}
