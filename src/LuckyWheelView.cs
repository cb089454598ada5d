/*
 * Runs a six-segment prize wheel. The player spins it either by watching an ad, up to three free
 * spins a day counted in TodayFreeLottery, or by paying 5 diamonds. Both paths set m_IsRotate
 * before calling StartLottery, and the DOTween callback clears it when the spin ends, so a second
 * spin cannot start mid-spin. StartLottery picks the prize index first, aims the rotation at that
 * segment, and pays out in a callback fired after the same delay as the rotation.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LuckyWheelView : ViewBase<LuckyWheelView> 
{
    public Text schedule;
    public Image Wheel;
    public Image FreeBtn;
    public Image DiamondBtn;

    /// <summary>
    /// Prize index from 1 to 6, picked by StartLottery and read by its delayed callback to choose
    /// the payout.
    /// </summary>
    private int m_RewardInd = 1;
    private bool m_IsRotate = false;
	void Start () 
    {
        // Shows the free spins left out of 3, e.g. a TodayFreeLottery of 1 gives (2/3).
        schedule.text = "(" + (3 - UserBaseInfoControl.Instance.m_UserInfo.TodayFreeLottery) + "/3)";
	}

	void Update () 
    {
        
	}
    // 开始抽奖
    public void StartLottery()
    {
        // For a free spin this runs after ClickFree has already incremented the counter, so the
        // label already counts the spin now starting.
        schedule.text = "(" + (3 - UserBaseInfoControl.Instance.m_UserInfo.TodayFreeLottery) + "/3)";
        // Integer Random.Range excludes its upper bound, so this yields 1 to 6, one value per
        // wheel segment.
        m_RewardInd = Random.Range(1, 7);
        // Snaps the wheel back to zero so the relative rotation below always lands on the same
        // angle for a given index.
        Wheel.transform.DOLocalRotate(new Vector3(0, 0, 0), 0);
        // Nine full turns (-3240 degrees) plus 60 degrees for each index above 1: index 1 stops at
        // -3240, index 4 at -3060 and index 6 at -2940, easing out over 5 seconds scaled by
        // Time.timeScale.
        Wheel.transform.DOBlendableLocalRotateBy(new Vector3(0, 0, -3240 + m_RewardInd * 60 - 60), 5 * Time.timeScale, RotateMode.Fast).SetEase(Ease.OutQuad);
        // Waits the same scaled duration as the rotation, so the prize is granted as the wheel
        // stops.
        DOTween.Sequence().AppendInterval(5 * Time.timeScale).AppendCallback(() =>
        {

            AudioManager.PlayEffectAudio("lvup", false, false);
            MergerGameView.Instance.Vibration();
            m_IsRotate = false;
            switch (m_RewardInd)
            {
                case 1:
                    // Grants four hours of income: m_SecGold per second times 14400 seconds.
                    UserBaseInfoControl.Instance.addGold(MergerGameView.Instance.m_SecGold * 4 * 60 * 60);

                    var go1 = PopDialogControl.Instance.popSecPageDialog("Prefab/New/ShowReward");
                    go1.transform.Find("background").Find("reward").GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/UI/shijian");
                    go1.transform.Find("background").Find("reward").GetComponent<Image>().SetNativeSize();
                    go1.transform.Find("background").Find("reward").localScale = Vector3.one;
                    go1.transform.Find("background").Find("num").GetComponent<Text>().text = MergerGameView.Instance.GoldConversion(MergerGameView.Instance.m_SecGold * 4 * 60 * 60);

                    MergerGameView.Instance.RefreshView();
                    break;
                case 2:
                    var go2 = PopDialogControl.Instance.popSecPageDialog("Prefab/New/ShowReward");
                    go2.transform.Find("background").Find("reward").GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/UI/xz");
                    go2.transform.Find("background").Find("reward").GetComponent<Image>().SetNativeSize();
                    go2.transform.Find("background").Find("reward").localScale = Vector3.one;
                    go2.transform.Find("background").Find("num").GetComponent<Text>().text = "飞机X4";
                    // GiftCar is called once per vehicle, four times in all.
                    for (int i = 0; i < 4; i++)
                    {
                        MergerGameView.Instance.GiftCar();
                    }
                    break;
                case 3:
                    UserBaseInfoControl.Instance.addDiamond(20);
                    var go3 = PopDialogControl.Instance.popSecPageDialog("Prefab/New/ShowReward");
                    go3.transform.Find("background").Find("reward").GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/UI/zuanshi");
                    go3.transform.Find("background").Find("reward").GetComponent<Image>().SetNativeSize();
                    go3.transform.Find("background").Find("num").GetComponent<Text>().text = "钻石X20";
                    MergerGameView.Instance.RefreshView();
                    break;
                case 4:
                    MergerGameView.Instance.RewardMulStart();
                    var go4 = PopDialogControl.Instance.popSecPageDialog("Prefab/New/ShowReward");
                    go4.transform.Find("background").Find("reward").GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/UI/shouyi");
                    go4.transform.Find("background").Find("reward").GetComponent<Image>().SetNativeSize();
                    go4.transform.Find("background").Find("num").GetComponent<Text>().text = "5倍收益60秒";
                    MergerGameView.Instance.RefreshView();
                    break;
                case 5:
                    // Same as case 1 but for a full day, 86400 seconds of income.
                    UserBaseInfoControl.Instance.addGold(MergerGameView.Instance.m_SecGold * 24 * 60 * 60);
                    var go5 = PopDialogControl.Instance.popSecPageDialog("Prefab/New/ShowReward");
                    go5.transform.Find("background").Find("reward").GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/UI/shijian");
                    go5.transform.Find("background").Find("reward").GetComponent<Image>().SetNativeSize();
                    go5.transform.Find("background").Find("reward").localScale = Vector3.one;
                    go5.transform.Find("background").Find("num").GetComponent<Text>().text = MergerGameView.Instance.GoldConversion(MergerGameView.Instance.m_SecGold * 24 * 60 * 60);

                    MergerGameView.Instance.RefreshView();
                    break;
                case 6:
                    
                    var go6 = PopDialogControl.Instance.popSecPageDialog("Prefab/New/ShowReward");
                    go6.transform.Find("background").Find("reward").GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/UI/jisu");
                    go6.transform.Find("background").Find("reward").GetComponent<Image>().SetNativeSize();
                    go6.transform.Find("background").Find("num").GetComponent<Text>().text = "加速150秒";
                    MergerGameView.Instance.SpeedUpStart(150);
                    break;
            }
        });
    }
    // 点击免费抽奖
    public void ClickFree()
    {
        if (!m_IsRotate)
        {
            if(UserBaseInfoControl.Instance.m_UserInfo.TodayFreeLottery >=3)
            {
                PopDialogControl.Instance.popTipsView("今日免费次数已用尽");
                return;
            }
            // Counters change and the spin starts only in the success callback; a failed or
            // skipped ad shows a tip and leaves the free count unchanged.
            AdControl.Instance.ShowAd("12", () =>
            {
                m_IsRotate = true;
                UserBaseInfoControl.Instance.m_UserInfo.TodayWatchAd++;
                UserBaseInfoControl.Instance.m_UserInfo.TodayFreeLottery++;
                StartLottery();
            },
            () =>
            {
                PopDialogControl.Instance.popTipsView("广告未展示或跳过");
            });
        }
    }
    // 点击钻石抽奖
    public void ClickDiamond()
    {
        if (!m_IsRotate) 
        {
            // addDiamond with -5 spends diamonds, and the spin starts only if it reports success.
            if (UserBaseInfoControl.Instance.addDiamond(-5))
            {
                m_IsRotate = true;
                StartLottery();
            }
        }
    }
}
