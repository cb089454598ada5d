/*
 * Shows the gold earned while the player was away and pays it out once, either plain, doubled
 * after a rewarded ad, or tripled for diamonds. InitView computes the amount on Start from the
 * time since the stored timestamp, the earning rate and equipment and gain bonuses. Each claim
 * handler checks and then sets MergerGameView's m_IsCollect flag, so only the first claim pays,
 * and then removes the view.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class CollectView : ViewBase<CollectView>
{
    public Text m_Gold;//收集的金币

    /// <summary>
    /// Amount before any claim multiplier, set in InitView and read by every claim handler.
    /// </summary>
    private double m_CollectGold;
    // Use this for initialization
    void Start()
    {
        InitView();
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void InitView()
    {
        //判断计算金币
        long nowTime = TimeUtil.GetTimeStamp();
        long diffTime = nowTime - UserBaseInfoControl.Instance.getRealTimeStamp();
        diffTime = nowTime - UserBaseInfoControl.Instance.getRealTimeStamp();
        long sec = 0;
        // Elapsed seconds divided by ten, capped at 600: 7000 seconds away gives 700, cut to 600.
        // With Fighter set, sec stays 0.
        if (!UserBaseInfoControl.Instance.m_UserInfo.Fighter)
        {
            sec = diffTime / 10;
            if (sec > 600)
            {
                sec = 600;
            }
        }
        int speedUpTime = UserBaseInfoControl.Instance.getSpeedUpTime();
        double baseAdd = UserBaseInfoControl.Instance.getSecondGold();
        //统计加速期间收集的金币
        speedUpTime = UserBaseInfoControl.Instance.getSpeedUpTime();
        baseAdd = UserBaseInfoControl.Instance.getSecondGold();
        // With baseAdd 5, speedUpTime 100 and sec 600 this is 500 + 2500 = 3000.
        m_CollectGold = baseAdd * speedUpTime + (sec - speedUpTime) * baseAdd;
        // Each type 1 entry matching the current track level multiplies the total by one plus its
        // effect, compounding: 3000 with effect 0.5 becomes 4500.
        foreach (var item in EquipControl.Instance.m_dictEquipData)
        {
            if (item.Value.type == 1 && UserBaseInfoControl.Instance.m_UserInfo.TrackLv == item.Value.lv)
            {
                m_CollectGold += m_CollectGold * item.Value.effect;
            }
        }
        // Type 1 gain entries matching the first gain level compound the same way on top of the
        // equipment bonus.
        foreach (var item in CarControl.Instance.m_dictGainData)
        {
            if (item.Value.type == 1 && UserBaseInfoControl.Instance.m_UserInfo.GainLv[0] == item.Value.lv)
            {
                m_CollectGold +=m_CollectGold*item.Value.rate;
            }
        }
        m_Gold.text = MergerGameView.Instance.GoldConversion(m_CollectGold);
        // With Fighter set, the amount is paid directly and the flag cleared, so a later open
        // computes from elapsed time again.
        if (UserBaseInfoControl.Instance.m_UserInfo.Fighter)
        {
            UserBaseInfoControl.Instance.m_UserInfo.Fighter = false;
            UserBaseInfoControl.Instance.addGold(m_CollectGold);
            Destroy(gameObject);
        }
        // A sec below 10, under about 100 seconds away, or no positive gold skips the choice: the
        // amount is paid at once and collection is marked done.
        if (sec < 10||m_CollectGold<=0)
        {
            //添加收集资源
            UserBaseInfoControl.Instance.addGold(m_CollectGold);
            MergerGameView.Instance.m_IsCollect = true;
            Destroy(gameObject);
        }
    }

    //看广告双倍领取金币
    public void ClickDouble()
    {
        // m_IsCollect stops a second payout if another button is pressed before the view is gone.
        if (!MergerGameView.Instance.m_IsCollect)
        {
            // Ad placement "5": the first callback runs when the ad succeeds, the second shows a
            // tip otherwise.
            AdControl.Instance.ShowAd("5",(() => {
                UserBaseInfoControl.Instance.m_UserInfo.TodayWatchAd++;
                AudioManager.PlayEffectAudio("lvup");
                GameObject effect = null;
                effect = Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Effect/Get_Coin_Effect_01"));
                effect.transform.SetParent(transform, false);
                effect.transform.localPosition = new Vector3(0, 20);
                effect.transform.localScale = new Vector3(2, 2);
                effect.transform.Find("coin_01").GetComponent<Renderer>().sortingOrder = 30002;
                UserBaseInfoControl.Instance.addGold(m_CollectGold * 2);
                MergerGameView.Instance.m_IsCollect = true;
                m_Gold.text = MergerGameView.Instance.GoldConversion(m_CollectGold * 2);
                SaveDataManager.Instance.SaveDate();
                // DOTween counts scaled time by default, so 2 * Time.timeScale keeps the wait near
                // two real seconds while the coin effect plays.
                DOTween.Sequence().AppendInterval(2 * Time.timeScale).AppendCallback(() =>
                {
                    Destroy(gameObject);
                });
            }),(()=> {
                PopDialogControl.Instance.popTipsView("广告未展示或跳过");
            }));

            
        }
    }
    //钻石领取奖励翻三倍
    public void ClickThree()
    {
        if (!MergerGameView.Instance.m_IsCollect)
        {
            // addDiamond(-10) both charges ten diamonds and gates the reward; nothing happens when
            // it returns false.
            if (UserBaseInfoControl.Instance.addDiamond(-10))
            {
                AudioManager.PlayEffectAudio("lvup");
                GameObject effect = null;
                effect = Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Effect/Get_Coin_Effect_01"));
                effect.transform.SetParent(transform, false);
                effect.transform.localPosition = new Vector3(0, 20);
                effect.transform.localScale = new Vector3(2, 2);
                effect.transform.Find("coin_01").GetComponent<Renderer>().sortingOrder = 30002;
                UserBaseInfoControl.Instance.addGold(m_CollectGold * 3);
                MergerGameView.Instance.m_IsCollect = true;
                m_Gold.text = MergerGameView.Instance.GoldConversion(m_CollectGold * 3);
                SaveDataManager.Instance.SaveDate();
                DOTween.Sequence().AppendInterval(2 * Time.timeScale).AppendCallback(() =>
                {
                    Destroy(gameObject);
                });
            }
        }
    }


    /// <summary>
    /// Pays the base amount and saves, with no effect and no delay before the view closes.
    /// </summary>
    public void ClickClose()
    {
        if (!MergerGameView.Instance.m_IsCollect)
        {
            UserBaseInfoControl.Instance.addGold(m_CollectGold);
            MergerGameView.Instance.m_IsCollect = true;
            SaveDataManager.Instance.SaveDate();
            Destroy(gameObject);
        }

    }
}
