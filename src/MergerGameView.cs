/*
 * Runs the main merge screen: at start it builds the parking grid and the saved cars, then buys,
 * gifts and pays for cars while keeping the HUD in step with the player data in
 * UserBaseInfoControl. Time.timeScale doubles as the speed-up multiplier. SpeedUpStart, SpeedUpEnd
 * and RefreshView each set it from the speed-up flag and the type-2 gain level, so Update divides
 * deltaTime by it and tween durations are multiplied by it. m_IncomeMul is shared in the same way
 * by the reward-multiplier methods, RefreshView, CalculationSecondGold and CarGoal. Before guide
 * Step_6, most buttons show a tip instead of opening, and the timed pig and gift-car events do not
 * run. Most methods that change player data end with SaveDataManager.SaveDate.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;

/// <summary>
/// 游戏界面 UI 窗口
/// </summary>
public class MergerGameView : ViewBase<MergerGameView>
{
	public Canvas m_Canvas;
    public Image m_Recycl; 

    [Header("界面控件")]
	public GameObject m_Gold;
	public Text m_TotalGold;
    public Text m_SecondGold;
    public Text m_Lv;
    public Image m_ExpFill;
    public Text m_BuyCarNeedGold;
    public GameObject m_BuyCarBtn;
    public GameObject m_ShopBtn;
    public GameObject m_SpeedUp;
    public Text m_SpeedUpTimeTxt;
    public GameObject m_SpeedUpEffect;
    /// <summary>
    /// Park-space objects in display order. Slot i gets space id i + 1, and only the first getLv()
    /// + 5 slots are active and registered with CarParkControl.
    /// </summary>
    public GameObject[] m_CarPark;
    public GameObject m_CarRoad;
    public GameObject m_Shrink;
    public Image m_Background;
    public Button m_MenuBtn;
    public Text m_Diamond;
    public Text m_IncomeMultiple;
    public Text m_SpeedMultiple;
    public Image m_Plane;
    public Image m_BuyPlane;
    public Text m_Level;

    [Header("游戏参数")]
    public int m_PickCarId = 0;
    /// <summary>
    /// Last income-per-second figure from CalculationSecondGold, including m_IncomeMul only while
    /// speed-up is active.
    /// </summary>
    public double m_SecGold = 0;
    /// <summary>
    /// Gold multiplier: 1, or 5 while the reward multiplier runs, plus the effect fraction of the
    /// equipped type-1 equipment. Set by RewardMulStart, RewardMulEnd and RefreshView.
    /// </summary>
    public double m_IncomeMul = 1;
    public bool m_IsTouchCar = false;
    public bool m_IsDrag = false;

    /// <summary>
    /// Remaining speed-up in real seconds. Counted down in Update, capped at 1800 in SpeedUpStart
    /// and zeroed in SpeedUpEnd.
    /// </summary>
    public float m_SpeedUpTime = 0;
    /// <summary>
    /// Remaining reward-multiplier seconds. RewardMulStart sets it to 60, and Update calls
    /// RewardMulEnd once it reaches zero.
    /// </summary>
    public float m_RewardMulTime = 0;
    public bool m_IsSpeedUp = false;
    public bool m_IsRewardMul = false;
    public bool m_IsChange = true;
    public bool m_IsCollect = false;

    /// <summary>
    /// Seconds until the next pig bonus. The first one comes after 15 seconds; each later interval
    /// is redrawn as a whole number from 30 to 59.
    /// </summary>
    private float m_PigBonusInterval = 15;
    /// <summary>
    /// Real seconds accumulated toward the next pig bonus. It only grows once the guide reaches
    /// Step_6.
    /// </summary>
    private float m_PigBonusTime = 0;
    /// <summary>
    /// Seconds between gift cars, recomputed in InitGame from the unlocked car level with a floor
    /// of 15.
    /// </summary>
    private float m_GiftCarInterval = 60;
    private float m_GiftCarTime = 0;

    /// <summary>
    /// Endless pulse on the speed-up button. Kept so that SpeedUpStart can pause it and SpeedUpEnd
    /// can restart it.
    /// </summary>
    private Tween m_SpeedUpTween;
    /// <summary>
    /// Current guide marker. ShowGuide destroys it before placing a new one, so at most one exists.
    /// </summary>
    private GameObject m_GuideObj;

    /// <summary>
    /// Session purchase counter: every 37th BuyCar call shows ad "4" and resets it.
    /// </summary>
    private int m_BuyCarCount = 0;
    /// <summary>
    /// Session merge counter that wraps to 0 on reaching 11.
    /// </summary>
    private int m_MergerCarCount = 0;
    /// <summary>
    /// Session gift counter that wraps to 0 on reaching 6.
    /// </summary>
    private int m_GiftCarCount = 0;

    // Use this for initialization
    private void Start ()
    {
		// InitGame must run before ShowGuide, because it initialises the player data that holds
		// the guide step.
		InitGame ();
        ShowGuide();

        AudioManager.StopBGM();
    }

    // Update is called once per frame
    void Update ()
    {
        // On Android the back button is reported as Escape, so pressing back leaves the app
        // through Exit.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            Exit();
        }

        // The pig and gift-car timers stay frozen until the tutorial reaches Step_6.
        if (ControlsBase<UserBaseInfoControl>.Instance.getGuideStep() >= (int)GUIDE.MergeGuideStep.Step_6)
        {
            // deltaTime is already multiplied by timeScale; dividing it back out gives real
            // seconds, so speed-up does not shorten these intervals.
            m_PigBonusTime += Time.deltaTime / Time.timeScale;
            m_GiftCarTime += Time.deltaTime / Time.timeScale;
        }

        // The countdown is checked once per frame. The frame that drives it to zero or below only
        // updates the text, and SpeedUpEnd runs on the next frame.
        if (m_IsSpeedUp)
        {
            if (m_SpeedUpTime > 0)
            {
                // Real seconds again, so a 300-second speed-up lasts 300 wall-clock seconds
                // whatever the timeScale.
                m_SpeedUpTime -= Time.deltaTime / Time.timeScale;
                // The cast drops the fraction, so 12.7 seconds left shows as 12.
                m_SpeedUpTimeTxt.text = TimeUtil.GetSecondStrings((long)m_SpeedUpTime);
            }
            else
            {
                SpeedUpEnd();
            }
        }

        // Works like the speed-up countdown but has no on-screen timer; RewardMulEnd restores the
        // normal multiplier.
        if (m_IsRewardMul)
        {
            if (m_RewardMulTime  > 0)
            {
                m_RewardMulTime -= Time.deltaTime / Time.timeScale;
            }
            else
            {
                RewardMulEnd();
            }
        }

        // Each pig resets the timer and draws the next wait with the int overload of Random.Range,
        // so the result lies between 30 and 59 inclusive.
        if (m_PigBonusTime>= m_PigBonusInterval )
        {
            m_PigBonusTime = 0;
            m_PigBonusInterval = Random.Range(30, 60);
            PigBonus();
        }
            
        // The gift interval is fixed at start; GiftCar itself still returns early before Step_6
        // and does nothing when no space is empty.
        if (m_GiftCarTime >= m_GiftCarInterval)
        {
            m_GiftCarTime = 0;
            GiftCar();
        }
    }

    private void InitGame()
    {
        // The controllers are initialised and their define tables loaded before anything below
        // reads levels, prices or equipment.
        ControlsBase<UserBaseInfoControl>.Instance.Init();
        ControlsBase<TaskControl>.Instance.LoadTaskDefine();
        ControlsBase<CarControl>.Instance.LoadCarGainDefine();
        ControlsBase<EquipControl>.Instance.LoadEquipDefine();

        ControlsBase<PopDialogControl>.Instance.popSecPageDialog("Prefab/Collect/Collect");

        // Clears the park registry before the loop below registers this session's spaces.
        ControlsBase<CarParkControl>.Instance.Clear();

        // The first refresh runs before any car exists, so it only reflects the loaded player
        // data.
        RefreshView();

        // The local date is built without zero padding, for example 2024/3/7. It is compared
        // against LastTaskTime as plain text.
        string date = System.DateTime.Now.Year + "/" + System.DateTime.Now.Month + "/" + System.DateTime.Now.Day;

        // For example, unlocked level 10 gives 80 - 20 = 60 seconds, and level 33 gives 14, which
        // the clamp below raises to 15.
        m_GiftCarInterval = 80 - 2 * ControlsBase<UserBaseInfoControl>.Instance.getUnlockCarLv();

        if (m_GiftCarInterval < 15)
        {
            m_GiftCarInterval = 15;
        }

        // On the first launch of a new day, the daily task array and the daily ad, merge and
        // free-lottery counters are reset and saved.
        if (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.LastTaskTime!=date)
        {
            ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.LastTaskTime = date;
            ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.DailyTask = new int[2];
            ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.TodayWatchAd = 0;
            ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.TodayMergeCar = 0;
            ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.TodayFreeLottery = 0;
            Util.Singleton<SaveDataManager>.Instance.SaveDate();
        }

        // Player level L opens L + 5 spaces. At level 1, slots 0 to 5 get ids 1 to 6 and the rest
        // are hidden.
        for (int i = 0; i < m_CarPark.Length; i++)
		{
            if (ControlsBase<UserBaseInfoControl>.Instance.getLv() + 5 > i)
            {
                m_CarPark[i].SetActive(true);
                m_CarPark[i].GetComponent<ParkSpace>().m_ParkSpaceId = i + 1;
                // Each active space starts with its CarShadow child hidden.
                m_CarPark[i].transform.Find("CarShadow").gameObject.SetActive(false);
                ControlsBase<CarParkControl>.Instance.AddParkSpace(i + 1, m_CarPark[i].GetComponent<ParkSpace>());
            }
		    else
		    {
                m_CarPark[i].SetActive(false);
            }
        }

        // The car-object registry is emptied before it is rebuilt from the saved m_dictCarInfo
        // entries below.
        ControlsBase<CarControl>.Instance.Clear();
        ControlsBase<CarControl>.Instance.Clear();
        // Recreates each saved car in its saved space. The saved parkId must belong to a space
        // registered in the loop above.
        foreach (KeyValuePair<int, CarInfo> entry in ControlsBase<CarControl>.Instance.m_dictCarInfo)
        {
            GameObject car = GameObject.Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Car/Car"));
            // Passing false keeps the prefab's local layout, so the car sits at (0, 20) inside its
            // space, the same offset used for bought and gifted cars.
            car.transform.SetParent(ControlsBase<CarParkControl>.Instance.m_dictParkSpaceObj[entry.Value.parkId].transform, false);
            car.transform.localPosition = new Vector3(0, 20);
            car.GetComponent<Car>().m_CarId = entry.Value.Id;
            car.GetComponent<Car>().m_ParkSpaceId = entry.Value.parkId;
            car.GetComponent<Car>().m_CarLv = entry.Value.Lv;
            car.GetComponent<Car>().m_CarPrice = entry.Value.price;
            car.GetComponent<Car>().InitCar();
            // Each car is registered under its saved id, and its space records that id; a space
            // with m_CarId 0 counts as empty elsewhere.
            ControlsBase<CarControl>.Instance.AddCar(entry.Value.Id, car.GetComponent<Car>());

            ControlsBase<CarParkControl>.Instance.m_dictParkSpaceObj[entry.Value.parkId].m_CarId = entry.Value.Id;
        }
            
        // Income can only be computed after every car is registered.
        CalculationSecondGold();

        // Pulses 1.25, 1, 1.2, 1 at 0.3 s each, then pauses 1 s and loops forever. Durations are
        // scaled by the timeScale in effect now, so under the normal rate they last about these
        // real seconds.
        m_SpeedUpTween = DOTween.Sequence()
            .Append(m_SpeedUp.transform.DOScale(new Vector3(1.25f,1.25f),0.3f * Time.timeScale))
            .Append(m_SpeedUp.transform.DOScale(Vector3.one, 0.3f * Time.timeScale))
            .Append(m_SpeedUp.transform.DOScale(new Vector3(1.2f, 1.2f), 0.3f * Time.timeScale))
            .Append(m_SpeedUp.transform.DOScale(Vector3.one, 0.3f * Time.timeScale))
            .AppendInterval(1 * Time.timeScale).SetLoops(-1);

        // Offline time is the gap between now and the saved timestamp. A saved stamp of 0 means
        // nothing was recorded, so no offline time is credited.
        long timestamp = TimeUtil.GetTimeStamp(true);
        long offlineTime = timestamp - ControlsBase<UserBaseInfoControl>.Instance.getRealTimeStamp();

        offlineTime = timestamp - ControlsBase<UserBaseInfoControl>.Instance.getRealTimeStamp();
        if (ControlsBase<UserBaseInfoControl>.Instance.getRealTimeStamp() == 0)
        {
            offlineTime = 0;
        }
        // Offline seconds are charged against a saved speed-up. For example, 300 s saved and 120 s
        // away resumes with 180 s; 100 s saved and 120 s away resumes none.
        if (ControlsBase<UserBaseInfoControl>.Instance.getSpeedUpTime() - offlineTime > 0)
        {
            SpeedUpStart((int)(ControlsBase<UserBaseInfoControl>.Instance.getSpeedUpTime() - offlineTime));
        }

        // The road sprite follows the speed-up state that SpeedUpStart may have just set.
        if (m_IsSpeedUp)
        {
            m_CarRoad.GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/Merger/UI/game/Car_Road_02");
        }
        else
        {
            m_CarRoad.GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/Merger/UI/game/Car_Road_01");
        }

        m_MenuBtn.transform.localPosition = new Vector3(-320, 480);

        // After a 0.1 s tween delay, the shrink overlay is hidden and offline gift cars are handed
        // out.
        DOTween.Sequence().AppendInterval(0.1f * Time.timeScale).AppendCallback(() => {
            m_Shrink.SetActive(false);

            // One gift car for each 600 s offline while more than 600 s remain. For example, 1900
            // s gives three cars; exactly 1200 s gives one, because the test is strict.
            while (true)
            {
                if (offlineTime > 600)
                {
                    offlineTime -= 600;

                    GiftCar();
                }
                else
                {
                    break;
                }
            }

        });
    }

    /// <summary>
    /// Sums the per-second income of every registered car. It stores the raw sum in the player data
    /// and shows a figure that is multiplied only while speed-up runs.
    /// </summary>
    public void CalculationSecondGold()
    {
        List<Car> cars = ControlsBase<CarControl>.Instance.GetAllCarObj();
        double gold = 0;
        for (int i=0;i<cars.Count;i++)
        {
            // The base value doubles with each level: level 1 gives 25, level 4 gives 200.
            double tempGold = 25 * Mathf.Pow(2, cars[i].m_CarLv - 1);
            // The divisor falls by 0.25 per level and is clamped at 1 from level 20 on. Level 1
            // earns 25 / 5.75 ≈ 4.35 per second, and level 4 earns 200 / 5 = 40.
            double divisor = -0.25 * cars[i].m_CarLv + 6;
            if (divisor<1)
            {
                divisor = 1;
            }
            gold += tempGold / divisor;
        }

        // The saved value excludes m_IncomeMul, so any multiplier is applied only to the figure
        // shown here.
        ControlsBase<UserBaseInfoControl>.Instance.setSecondGold(gold);

        // Only the speed-up flag enables the multiplier here; the reward multiplier on its own
        // leaves this figure unchanged.
        if (m_IsSpeedUp)
        {
            gold *= m_IncomeMul;
        }

        m_SecGold = gold;
        m_SecondGold.text = GoldConversion(gold)+"/秒";
    }

    /// <summary>
    /// Formats a gold amount with thousands separators and a suffix. Values under 10^6 print in
    /// full, for example 999,999.
    /// </summary>
    public string GoldConversion(double gold)
    {
        double tempGold = gold;
        // The N0 format rounds to whole numbers and uses the current culture's group separator.
        string goldText = tempGold.ToString("N0");
        // The tiers are tested from largest to smallest, so the first threshold reached wins. Each
        // tier divides by a thousandth of its threshold and truncates, keeping at least four
        // digits: 2,500,000 becomes 2500 and prints as 2,500K.
        if (gold >= Mathf.Pow(10, 36))
        {
            tempGold = tempGold / Mathf.Pow(10, 33);
            goldText = ((int)tempGold).ToString("N0") + "ag";
        }
        else if (gold >= Mathf.Pow(10, 33))
        {
            tempGold = tempGold / Mathf.Pow(10, 30);
            goldText = ((int)tempGold).ToString("N0") + "af";
        }
        else if (gold >= Mathf.Pow(10, 30))
        {
            tempGold = tempGold / Mathf.Pow(10, 27);
            goldText = ((int)tempGold).ToString("N0") + "ae";
        }
        else if (gold >= Mathf.Pow(10, 27))
        {
            tempGold = tempGold / Mathf.Pow(10, 24);
            goldText = ((int)tempGold).ToString("N0") + "ad";
        }
        else if (gold >= Mathf.Pow(10, 24))
        {
            tempGold = tempGold / Mathf.Pow(10, 21);
            goldText = ((int)tempGold).ToString("N0") + "ac";
        }
        else if (gold >= Mathf.Pow(10, 21))
        {
            tempGold = tempGold / Mathf.Pow(10, 18);
            goldText = ((int)tempGold).ToString("N0") + "ab";
        }
        else if (gold >= Mathf.Pow(10, 18))
        {
            tempGold = tempGold / Mathf.Pow(10, 15);
            goldText = ((int)tempGold).ToString("N0") + "aa";
        }
        else if (gold >= Mathf.Pow(10, 15))
        {
            tempGold = tempGold / Mathf.Pow(10, 12);
            goldText = ((int)tempGold).ToString("N0") + "T";
        }
        else if (gold >= Mathf.Pow(10, 12))
        {
            tempGold = tempGold / Mathf.Pow(10, 9);
            goldText = ((int)tempGold).ToString("N0") + "B";
        }
        else if (gold >= Mathf.Pow(10, 9))
        {
            tempGold = tempGold / Mathf.Pow(10, 6);
            goldText = ((int)tempGold).ToString("N0") + "M";
        }
        else if (gold >= Mathf.Pow(10, 6))
        {
            tempGold = tempGold / Mathf.Pow(10, 3);
            goldText = ((int)tempGold).ToString("N0") + "K";
        }

        return goldText;
    }

    /// <summary>
    /// Called after the player levels up. Through level 7 it opens one more park space; after that
    /// it pays a gold reward instead.
    /// </summary>
    public void LvUp()
    {
        Vibration();
        AudioManager.PlayEffectAudio("lvup");

        // getLv() is read as the level just reached, so level 7 adds the twelfth space, matching
        // the L + 5 rule in InitGame.
        if (ControlsBase<UserBaseInfoControl>.Instance.getLv()<=7)
        {
            GameObject go = ControlsBase<PopDialogControl>.Instance.popSecPageDialog("Prefab/LvUp/LvUp");
            go.transform.Find("background").Find("lv").GetComponent<Text>().text = ControlsBase<UserBaseInfoControl>.Instance.getLv() + "";

            List<ParkSpace> parkSpaces = ControlsBase<CarParkControl>.Instance.GetAllParkSpaceObj();
            // The number of registered spaces is also the index of the next slot. With six spaces,
            // slot 6 opens with id 7.
            m_CarPark[parkSpaces.Count].SetActive(true);
            m_CarPark[parkSpaces.Count].GetComponent<ParkSpace>().m_ParkSpaceId = parkSpaces.Count+1;
            ControlsBase<CarParkControl>.Instance.AddParkSpace(parkSpaces.Count + 1, m_CarPark[parkSpaces.Count].GetComponent<ParkSpace>());
        }
        else
        {
            // The reward is based on the unlocked car level, capped at 40 so the price table index
            // stays within 0 to 39.
            int carLv = ControlsBase<UserBaseInfoControl>.Instance.getUnlockCarLv();
            if (carLv>=40)
            {
                carLv = 40;
            }

            // The int overload excludes the upper bound, so the first price of that car level is
            // divided by a number from 40 to 49.
            int divisor = Random.Range(40,50);
            double gold = ControlsBase<CarControl>.Instance.m_FirstPrice[carLv - 1] / divisor;

            ControlsBase<UserBaseInfoControl>.Instance.addGold(gold);

            GameObject go = ControlsBase<PopDialogControl>.Instance.popSecPageDialog("Prefab/LvUp/LvUp_Gold");
            go.transform.Find("background").Find("gold").GetComponent<Text>().text = GoldConversion(gold);
        }
    }

    /// <summary>
    /// Buy button handler. It is refused during guide steps 2 to 5, while the player is meant to
    /// merge and watch the road.
    /// </summary>
    public void ClickBuyCar()
    {
        if (ControlsBase<UserBaseInfoControl>.Instance.getGuideStep() >= (int)GUIDE.MergeGuideStep.Step_2 &&
            ControlsBase<UserBaseInfoControl>.Instance.getGuideStep() < (int)GUIDE.MergeGuideStep.Step_6)
        {
            ControlsBase<PopDialogControl>.Instance.popTipsView("请先完成新手引导");
            return;
        }

        // Every accepted click moves the guide step up by one. Once the step reaches Step_6,
        // ShowGuide ignores it.
        ControlsBase<UserBaseInfoControl>.Instance.setGuideStep(ControlsBase<UserBaseInfoControl>.Instance.getGuideStep() + 1);
        ShowGuide();

        GameObject effect = GameObject.Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Effect/Buy_Car_Effect_01"));
        effect.transform.SetParent(m_BuyCarNeedGold.transform.parent, false);

        // The purchase effect is destroyed after one second, scaled by the current timeScale.
        DOTween.Sequence().AppendInterval(1 * Time.timeScale).AppendCallback(()=> {
            Destroy(effect);
        });

        // The button always buys four levels below the highest unlocked car, but never below level
        // 1. For example, unlocked 9 buys level 5, and unlocked 3 buys level 1.
        int lv = 1;
        lv = ControlsBase<UserBaseInfoControl>.Instance.getUnlockCarLv() - 4;
        if (lv<1)
        {
            lv = 1;
        }

        BuyCar(lv);
    }

    /// <summary>
    /// Places one car of level lv in the first empty space, charged in gold or diamonds. isFree
    /// makes the gold price 0 and does not record the purchase; isDiscount takes 10% off the gold
    /// price. Both close the shop.
    /// </summary>
    public void BuyCar(int lv, bool isFree = false, bool isDiscount = false)
    {
        // The ad counter counts every call, including calls that find no space or cannot pay.
        m_BuyCarCount++;

        if (m_BuyCarCount >= 37)
        {
            m_BuyCarCount = 0;
            ControlsBase<AdControl>.Instance.ShowAd("4",null);
        }

        bool foundFreeSpace = false;
        // The first space in the registry's enumeration order with m_CarId 0 is filled, and the
        // break at the end stops after one car.
        foreach (KeyValuePair<int, ParkSpace> entry in ControlsBase<CarParkControl>.Instance.m_dictParkSpaceObj)
        {
            if (entry.Value.m_CarId == 0)
            {
                int carId = 0;

                foundFreeSpace = true;
                // Takes the lowest car id from 1 to 15 that is not yet registered. If all fifteen
                // are taken, carId stays 0.
                for (int i = 1; i <= 15; i++)
                {
                    if (!ControlsBase<CarControl>.Instance.m_dictCarObj.ContainsKey(i))
                    {
                        carId = i;
                        break;
                    }
                }

                // Purchase counts per level choose the price, so each further purchase of the same
                // level costs more.
                int[] buyCarCount = ControlsBase<UserBaseInfoControl>.Instance.getBuyCarCount();
                double gold = 0;

                if (buyCarCount[lv-1]==0)
                {
                    gold = ControlsBase<CarControl>.Instance.m_FirstPrice[lv - 1];
                }
                else if (buyCarCount[lv - 1]==1)
                {
                    gold = ControlsBase<CarControl>.Instance.m_SecondPrice[lv - 1];
                }
                else
                {
                    // With r = second / first, this is first × r^n for n earlier purchases,
                    // continuing the first and second prices. For first 100, second 120 and n = 2:
                    // 100² / 120 × 1.2³ = 144.
                    gold = Mathf.Pow(ControlsBase<CarControl>.Instance.m_FirstPrice[lv - 1],2)/ ControlsBase<CarControl>.Instance.m_SecondPrice[lv - 1]
                    * Mathf.Pow((ControlsBase<CarControl>.Instance.m_SecondPrice[lv - 1] / ControlsBase<CarControl>.Instance.m_FirstPrice[lv - 1]), buyCarCount[lv - 1] + 1);
                }

                // Each type-2 equipment entry whose level equals DiscountLv takes its effect
                // fraction off the price; for example, an effect of 0.1 takes off 10%.
                foreach (KeyValuePair<int, EquipDefine> equipEntry in ControlsBase<EquipControl>.Instance.m_dictEquipData)
                {
                    if (equipEntry.Value.type==2 && ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.DiscountLv == equipEntry.Value.lv)
                    {
                        gold -= gold * equipEntry.Value.effect;
                    }
                }

                if (isFree)
                {
                    GameObject.Destroy(GameObject.Find("Shop(Clone)"));
                    gold = 0;
                }
                if (isDiscount)
                {
                    GameObject.Destroy(GameObject.Find("Shop(Clone)"));
                    gold -= gold * 0.1f;
                }

                // Cars within three levels of the highest unlocked one cost lv diamonds instead of
                // gold, once level 6 is unlocked. For example, with 10 unlocked, levels 7 and up
                // use diamonds; the level 6 that ClickBuyCar buys uses gold.
                if (lv + 1 >= ControlsBase<UserBaseInfoControl>.Instance.getUnlockCarLv() - 2 && ControlsBase<UserBaseInfoControl>.Instance.getUnlockCarLv() >= 6)
                {
                    // The gold price computed above is not charged on this path; it is only
                    // recorded as the car's price. Nothing is spawned when addDiamond returns
                    // false.
                    if (ControlsBase<UserBaseInfoControl>.Instance.addDiamond(-lv))
                    {
                        GameObject car = GameObject.Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Car/Car"));
                        car.transform.SetParent(entry.Value.transform, false);
                        car.transform.localPosition = new Vector3(0, 20);
                        car.GetComponent<Car>().m_CarId = carId;
                        car.GetComponent<Car>().m_ParkSpaceId = entry.Key;
                        car.GetComponent<Car>().m_CarLv = lv;
                        car.GetComponent<Car>().m_CarPrice = gold;
                        car.GetComponent<Car>().InitCar();
                        // The car starts at half opacity until the flying icon below reaches it.
                        car.GetComponent<Image>().DOFade(0.5f, 0);

                        // Buying the level ClickBuyCar offers, once level 6 is unlocked, has a 1
                        // in 5 chance (Random.Range(0, 5) == 0) of offering an ad-paid upgrade.
                        bool isFreeUpgrade = false;
                        if (lv == ControlsBase<UserBaseInfoControl>.Instance.getUnlockCarLv() - 4 && ControlsBase<UserBaseInfoControl>.Instance.getUnlockCarLv() >= 6)
                        {
                            if (Random.Range(0, 5) == 0)
                            {
                                GameObject go = ControlsBase<PopDialogControl>.Instance.popSecPageDialog("Prefab/FreeUpgrade/FreeUpgrade");
                                go.GetComponent<FreeUpgrade>().PlayAnimation(lv);
                                // The upgrade runs later, only if the player presses the dialog
                                // button and ad "7" completes: the car gains one level, then the
                                // dialog and shop close and the car pulses.
                                go.transform.Find("background").Find("btn").GetComponent<Button>().onClick.AddListener(() => {
                                    ControlsBase<AdControl>.Instance.ShowAd("7", () => {
                                        ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.TodayWatchAd++;
                                        isFreeUpgrade = true;
                                        car.GetComponent<Car>().m_CarLv += 1;
                                        car.GetComponent<Car>().InitCar();
                                        Destroy(go);
                                        GameObject.Destroy(GameObject.Find("Shop(Clone)"));

                                        DOTween.Sequence().Append(car.transform.DOScale(new Vector3(0.4f, 0.4f), 0.15f * Time.timeScale)).Append(car.transform.DOScale(new Vector3(0.3f, 0.3f), 0.15f * Time.timeScale))
                                             .Append(car.transform.DOScale(new Vector3(0.4f, 0.4f), 0.15f * Time.timeScale)).Append(car.transform.DOScale(new Vector3(0.3f, 0.3f), 0.15f * Time.timeScale));
                                    },()=> {
                                        ControlsBase<PopDialogControl>.Instance.popTipsView("广告未展示或跳过");
                                    });
                                });
                            }
                        }

                        // The flying icon uses the sprite for the bought level, padded to two
                        // digits: level 5 loads plane_05.
                        GameObject itemCar = GameObject.Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Car/itemCar"));
                        itemCar.GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/Plane_Parking/plane_" + string.Format("{0:D2}", lv));
                        itemCar.GetComponent<Image>().SetNativeSize();
                        // Parenting first to the buy button puts the icon at the button. The
                        // second reparent keeps its world position, so the icon starts its flight
                        // from the button.
                        itemCar.transform.SetParent(m_BuyCarBtn.transform, false);
                        itemCar.transform.SetParent(entry.Value.transform.parent.parent.transform, true);
                        itemCar.transform.localScale = new Vector3(0.3f, 0.3f);
                        // The icon flies for 0.4 s toward the space plus the same (0, 20) offset
                        // the car uses. At 0.4 s the car turns fully opaque, and at 0.45 s the
                        // icon is removed.
                        itemCar.transform.DOLocalMove(entry.Value.transform.localPosition + new Vector3(0, 20), 0.4f * Time.timeScale);

                        DOTween.Sequence().AppendInterval(0.4f * Time.timeScale).AppendCallback(()=> {
                            car.GetComponent<Image>().DOFade(1, 0);
                        });

                        // Free and discounted purchases get an extra pulse on the new car.
                        DOTween.Sequence().AppendInterval(0.45f * Time.timeScale).AppendCallback(()=> {
                            if (isFree|| isDiscount)
                            {
                                DOTween.Sequence().Append(car.transform.DOScale(new Vector3(0.4f, 0.4f), 0.15f * Time.timeScale)).Append(car.transform.DOScale(new Vector3(0.3f, 0.3f), 0.15f * Time.timeScale))
                            .Append(car.transform.DOScale(new Vector3(0.4f, 0.4f), 0.15f * Time.timeScale)).Append(car.transform.DOScale(new Vector3(0.3f, 0.3f), 0.15f * Time.timeScale));
                            }

                            Destroy(itemCar);
                        });
                         
                        // Registering the car and marking the space makes later searches treat
                        // this space as taken.
                        ControlsBase<CarControl>.Instance.AddCar(carId, car.GetComponent<Car>());
                        entry.Value.m_CarId = carId;
                        
                        // Only paid purchases raise the per-level count, so a free car leaves the
                        // next price unchanged.
                        if (!isFree)
                        {
                            if (isFreeUpgrade)
                            {
                                lv -= 1;
                            }

                            // The raised count is written back through setBuyCarCount, and the
                            // shop row for this level is refreshed if the shop is open.
                            buyCarCount[lv - 1] += 1;
                            if (ViewBase<ShopView>.Instance)
                            {
                                ViewBase<ShopView>.Instance.RefreshView(lv - 1);
                            }
                            ControlsBase<UserBaseInfoControl>.Instance.setBuyCarCount(buyCarCount);
                        }
                    }
                }
                else
                {
                    // Gold path. It mirrors the diamond branch but charges the price computed
                    // above, and spawns nothing when addGold returns false.
                    if (ControlsBase<UserBaseInfoControl>.Instance.addGold(-gold))
                    {
                        GameObject car = GameObject.Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Car/Car"));
                        car.transform.SetParent(entry.Value.transform, false);
                        car.transform.localPosition = new Vector3(0, 20);
                        car.GetComponent<Car>().m_CarId = carId;
                        car.GetComponent<Car>().m_ParkSpaceId = entry.Key;
                        car.GetComponent<Car>().m_CarLv = lv;
                        car.GetComponent<Car>().m_CarPrice = gold;
                        car.GetComponent<Car>().InitCar();
                        car.GetComponent<Image>().DOFade(0.5f, 0);

                        bool isFreeUpgrade = false;
                        if (lv == ControlsBase<UserBaseInfoControl>.Instance.getUnlockCarLv() - 4 && ControlsBase<UserBaseInfoControl>.Instance.getUnlockCarLv() >= 6)
                        {
                            if (Random.Range(0, 5) == 0)
                            {
                                GameObject go = ControlsBase<PopDialogControl>.Instance.popSecPageDialog("Prefab/FreeUpgrade/FreeUpgrade");
                                go.GetComponent<FreeUpgrade>().PlayAnimation(lv);
                                go.transform.Find("background").Find("btn").GetComponent<Button>().onClick.AddListener(() => {
                                    ControlsBase<AdControl>.Instance.ShowAd("7", () => {
                                        ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.TodayWatchAd++;
                                        isFreeUpgrade = true;
                                        car.GetComponent<Car>().m_CarLv += 1;
                                        car.GetComponent<Car>().InitCar();
                                        Destroy(go);
                                        GameObject.Destroy(GameObject.Find("Shop(Clone)"));

                                        DOTween.Sequence().Append(car.transform.DOScale(new Vector3(0.4f, 0.4f), 0.15f * Time.timeScale)).Append(car.transform.DOScale(new Vector3(0.3f, 0.3f), 0.15f * Time.timeScale))
                                             .Append(car.transform.DOScale(new Vector3(0.4f, 0.4f), 0.15f * Time.timeScale)).Append(car.transform.DOScale(new Vector3(0.3f, 0.3f), 0.15f * Time.timeScale));
                                    },()=> {
                                        ControlsBase<PopDialogControl>.Instance.popTipsView("广告未展示或跳过");
                                    });
                                });
                            }
                        }

                        GameObject itemCar = GameObject.Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Car/itemCar"));
                        itemCar.GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/Plane_Parking/plane_" + string.Format("{0:D2}", lv));
                        itemCar.GetComponent<Image>().SetNativeSize();
                        itemCar.transform.SetParent(m_BuyCarBtn.transform, false);
                        itemCar.transform.SetParent(entry.Value.transform.parent.parent.transform, true);
                        itemCar.transform.localScale = new Vector3(0.3f, 0.3f);
                        itemCar.transform.DOLocalMove(entry.Value.transform.localPosition + new Vector3(0, 20), 0.4f * Time.timeScale);

                        DOTween.Sequence().AppendInterval(0.4f * Time.timeScale).AppendCallback(() => {
                            car.GetComponent<Image>().DOFade(1, 0);
                        });

                        DOTween.Sequence().AppendInterval(0.45f * Time.timeScale).AppendCallback(() => {
                            if (isFree || isDiscount)
                            {
                                DOTween.Sequence().Append(car.transform.DOScale(new Vector3(0.4f, 0.4f), 0.15f * Time.timeScale)).Append(car.transform.DOScale(new Vector3(0.3f, 0.3f), 0.15f * Time.timeScale))
                            .Append(car.transform.DOScale(new Vector3(0.4f, 0.4f), 0.15f * Time.timeScale)).Append(car.transform.DOScale(new Vector3(0.3f, 0.3f), 0.15f * Time.timeScale));
                            }
                            Destroy(itemCar);
                        });

                        ControlsBase<CarControl>.Instance.AddCar(carId, car.GetComponent<Car>());
                        entry.Value.m_CarId = carId;
                        
                        if (!isFree)
                        {
                            if (isFreeUpgrade)
                            {
                                lv -= 1;
                            }

                            buyCarCount[lv - 1] += 1;
                            if (ViewBase<ShopView>.Instance)
                            {
                                ViewBase<ShopView>.Instance.RefreshView(lv - 1);
                            }
                            ControlsBase<UserBaseInfoControl>.Instance.setBuyCarCount(buyCarCount);
                        }
                    }
                }
                // One car per call: the search stops at the first empty space, whether or not
                // payment succeeded.
                break;
            }
        }

        // The "no more space" tip appears only when every registered space holds a car.
        if (!foundFreeSpace)
        {
            ControlsBase<PopDialogControl>.Instance.popTipsView("没有更多空间");
        }

        // These refreshes and the save run on every call, including failed ones.
        if (ViewBase<ShopView>.Instance)
        {
            ViewBase<ShopView>.Instance.RefreshView();
        }
        
        CalculationSecondGold();
        RefreshView();
        Util.Singleton<SaveDataManager>.Instance.SaveDate();
    }

    /// <summary>
    /// Sends a pig, or a speed-up pig while speed-up runs, along the road for one second.
    /// </summary>
    public void PigBonus()
    {
        GameObject go = null;
        if (m_IsSpeedUp)
        {
             go = GameObject.Instantiate(ResourcesLoad.Load<GameObject>("Prefab/RoadCar/SpeedUpPig"));
        }
        else
        {
             go = GameObject.Instantiate(ResourcesLoad.Load<GameObject>("Prefab/RoadCar/Pig"));
        }

        go.transform.SetParent(m_CarRoad.transform, false);
        // The pig crosses the road from (-130, 350) to (-270, -200) in road-local coordinates at
        // linear speed.
        go.transform.localPosition = new Vector3(-130, 350);
        go.transform.localScale = Vector3.one;

        go.transform.DOLocalMove(new Vector3(-270,-200), 1* Time.timeScale).SetEase(Ease.Linear);

        // After the move, DOPlay resumes any paused tweens on the pig's transform.
        DOTween.Sequence().AppendInterval(1 * Time.timeScale).AppendCallback(()=> {
            go.transform.DOPlay();
        });
    }

    /// <summary>
    /// Counts a merge in the session counter and in the saved daily counter that InitGame resets
    /// each new day.
    /// </summary>
    public void CarMerger()
    {
        m_MergerCarCount++;
        ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.TodayMergeCar++;
        if (m_MergerCarCount >= 11)
        {
            m_MergerCarCount = 0;
        }
    }

    /// <summary>
    /// Session gift counter that cycles from 0 to 5.
    /// </summary>
    public void CarGift()
    {
        m_GiftCarCount++;
        if (m_GiftCarCount >= 6)
        {
            m_GiftCarCount = 0;
        }
    }

    /// <summary>
    /// Pays gold for a car of level lv. During guide Step_4 it also advances the tutorial;
    /// ShowGuide then shows the Step_5 tip and moves on to Step_6.
    /// </summary>
    public void CarGoal(int lv)
    {
        if (ControlsBase<UserBaseInfoControl>.Instance.getGuideStep() == (int)GUIDE.MergeGuideStep.Step_4)
        {
            ControlsBase<UserBaseInfoControl>.Instance.setGuideStep((int)GUIDE.MergeGuideStep.Step_5);
            ShowGuide();
        }

        AudioManager.PlayEffectAudio("gold");

        // The base payout is 25·2^(lv-1), so level 3 gives 100. m_IncomeMul holds the equipped
        // track's effect fraction on top, and the wheel's 5x while its prize lasts.
        double gold = 25 * Mathf.Pow(2, lv - 1) * m_IncomeMul;

        ControlsBase<UserBaseInfoControl>.Instance.addGold(gold);
        RefreshView();

        // The gold icon scales from 0.9 to 1 and back over 0.3 s as feedback.
        m_Gold.transform.localScale = new Vector3(0.9f, 0.9f);
        DOTween.Sequence().Append(m_Gold.transform.DOScale(new Vector3(1, 1), 0.15f * Time.timeScale)).Append(m_Gold.transform.DOScale(new Vector3(0.9f, 0.9f), 0.15f * Time.timeScale));

        if (ViewBase<ShopView>.Instance)
        {
            ViewBase<ShopView>.Instance.RefreshView();
        }
        Util.Singleton<SaveDataManager>.Instance.SaveDate();
    }

    /// <summary>
    /// The shop opens only after the tutorial and once car level 6 is unlocked; the second tip
    /// names the same level 6.
    /// </summary>
    public void ClickShop()
    {
        if (ControlsBase<UserBaseInfoControl>.Instance.getGuideStep() < (int)GUIDE.MergeGuideStep.Step_6)
        {
            ControlsBase<PopDialogControl>.Instance.popTipsView("请先完成新手引导");
            return;
        }

        if (ControlsBase<UserBaseInfoControl>.Instance.getUnlockCarLv() < 6)
        {
            ControlsBase<PopDialogControl>.Instance.popTipsView("解锁6级飞机后开放");
            return;
        }

        ControlsBase<PopDialogControl>.Instance.popSecPageDialog("Prefab/Shop/Shop");
    }

    /// <summary>
    /// Opens the speed-up purchase view; the speed-up itself begins only through SpeedUpStart.
    /// </summary>
    public void ClickSpeedUp()
    {
        if (ControlsBase<UserBaseInfoControl>.Instance.getGuideStep() < (int)GUIDE.MergeGuideStep.Step_6)
        {
            ControlsBase<PopDialogControl>.Instance.popTipsView("请先完成新手引导");
            return;
        }

        ControlsBase<PopDialogControl>.Instance.popSecPageDialog("Prefab/New/SpeedUpView");
    }

    /// <summary>
    /// Starts a 60-second multiplier that sets m_IncomeMul to 5 plus the equipped track's effect.
    /// For example, an effect of 0.2 gives 5.2 and shows 520%.
    /// </summary>
    public void RewardMulStart()
    {
        m_IsRewardMul = true;
        m_RewardMulTime = 60;

        // A TrackLv of 0 means no track is equipped. With a TrackLv that matches no type-1 entry,
        // the multiplier stays as it was.
        if (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.TrackLv == 0)
        {
            m_IncomeMul = 5;
        }
        else
        {
            foreach (KeyValuePair<int, EquipDefine> entry in ControlsBase<EquipControl>.Instance.m_dictEquipData)
            {
                if (entry.Value.type == 1 && ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.TrackLv == entry.Value.lv)
                {
                    m_IncomeMul = 5 + entry.Value.effect;
                }
            }
        }

        // The multiplier is shown as a percentage: 5 prints as 500%.
        m_IncomeMultiple.text = (m_IncomeMul * 100) + "%";
    }

    /// <summary>
    /// Restores the base multiplier of 1 plus the track effect, using the same lookup as
    /// RewardMulStart.
    /// </summary>
    public void RewardMulEnd()
    {
        m_IsRewardMul = false;

        if (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.TrackLv == 0)
        {
            m_IncomeMul = 1;
        }
        else
        {
            foreach (KeyValuePair<int, EquipDefine> entry in ControlsBase<EquipControl>.Instance.m_dictEquipData)
            {
                if (entry.Value.type == 1 && ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.TrackLv == entry.Value.lv)
                {
                    m_IncomeMul = 1 + entry.Value.effect;
                }
            }
        }

        m_IncomeMultiple.text = (m_IncomeMul*100) + "%";
    }

    /// <summary>
    /// Starts or extends speed-up by time seconds. Game speed becomes 2, or 2 plus the rate of the
    /// type-2 gain at GainLv[1].
    /// </summary>
    public void SpeedUpStart(int time)
    {
        // While speed-up runs, the button pulse is paused at normal scale; SpeedUpEnd restarts it.
        if (m_SpeedUpTween != null)
        {
            m_SpeedUp.transform.DOScale(Vector3.one, 0);
            m_SpeedUpTween.Pause();
        }
      
        m_CarRoad.GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/Merger/UI/game/Car_Road_02");

        // GainLv[1] == 0 means no speed gain is owned, so speed-up gives exactly double speed.
        if (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.GainLv[1] == 0)
        {
            Time.timeScale = 2f;
        }
        else
        {
            foreach (KeyValuePair<int, GainDefine> entry in ControlsBase<CarControl>.Instance.m_dictGainData)
            {
                if (entry.Value.type == 2 && ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.GainLv[1] == entry.Value.lv)
                {
                    Time.timeScale = 2 + (float)entry.Value.rate;
                }
            }
        }

        m_SpeedMultiple.text = (Time.timeScale * 100) + "%";

        // Time is added to any that remains, then capped at 30 minutes. For example, 1700 s left
        // plus 300 s gives 1800 s, not 2000.
        m_SpeedUpTime += time;

        if (m_SpeedUpTime>=30*60)
        {
            m_SpeedUpTime = 30 * 60;
        }

        m_IsSpeedUp = true;
        m_SpeedUpEffect.SetActive(true);
        // Income is recomputed because the displayed figure includes m_IncomeMul only while
        // m_IsSpeedUp is true.
        CalculationSecondGold();
        Util.Singleton<SaveDataManager>.Instance.SaveDate();
    }

    /// <summary>
    /// Called from Update when the countdown runs out. It returns game speed to 1 plus any owned
    /// speed gain.
    /// </summary>
    public void SpeedUpEnd()
    {
        if (m_SpeedUpTween != null)
        {
            // Restarts the button pulse from its beginning, keeping the delay unchanged.
            m_SpeedUpTween.Restart(true,-1);
        }
      
        m_SpeedUpEffect.SetActive(false);
        m_SpeedUpTime = 0;
        m_IsSpeedUp = false;
        // The timer text goes back to the button's idle label.
        m_SpeedUpTimeTxt.text = "X2";
        m_CarRoad.GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/Merger/UI/game/Car_Road_01");

        if (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.GainLv[1] == 0)
        {
            Time.timeScale = 1;
        }
        else
        {
            foreach (KeyValuePair<int, GainDefine> entry in ControlsBase<CarControl>.Instance.m_dictGainData)
            {
                if (entry.Value.type == 2 && ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.GainLv[1] == entry.Value.lv)
                {
                    Time.timeScale = 1 + (float)entry.Value.rate;
                }
            }
        }

        m_SpeedMultiple.text = (Time.timeScale * 100) + "%";

        // Income is recomputed without m_IncomeMul now that speed-up is off.
        CalculationSecondGold();
    }

    /// <summary>
    /// Drops a free car into the first empty space, with a level drawn from a third to half of the
    /// highest unlocked level.
    /// </summary>
    public void GiftCar()
    {
        if (ControlsBase<UserBaseInfoControl>.Instance.getGuideStep() < (int)GUIDE.MergeGuideStep.Step_6)
        {
            return;
        }

        // Integer division. For example, unlocked 12 gives a minimum of 4 and a maximum of 6.
        int minLv = ControlsBase<UserBaseInfoControl>.Instance.getUnlockCarLv() / 3;
        int maxLv = ControlsBase<UserBaseInfoControl>.Instance.getUnlockCarLv() / 2;

        minLv = ControlsBase<UserBaseInfoControl>.Instance.getUnlockCarLv() / 3;
        maxLv = ControlsBase<UserBaseInfoControl>.Instance.getUnlockCarLv() / 2;

        if (minLv < 1)
        {
            minLv = 1;
        }

        if (maxLv < 2)
        {
            maxLv = 2;
        }

        // The upper bound is excluded, so unlocked 12 gives level 4 or 5. With min 1 and max 2 the
        // result is always 1.
        int lv = Random.Range(minLv, maxLv);

        foreach (KeyValuePair<int, ParkSpace> entry in ControlsBase<CarParkControl>.Instance.m_dictParkSpaceObj)
        {
            if (entry.Value.m_CarId == 0)
            {
                int carId = 0;

                // Gift cars take ids from 1 to 12 only; carId stays 0 when all of them are used.
                for (int i = 1; i <= 12; i++)
                {
                    if (!ControlsBase<CarControl>.Instance.m_dictCarObj.ContainsKey(i))
                    {
                        carId = i;
                        break;
                    }
                }

                // The saved per-level count of received cars is raised before the car is created.
                ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.GetCarCount[lv - 1]++;
                GameObject car = GameObject.Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Car/Car"));
                car.transform.SetParent(entry.Value.transform, false);
                car.transform.localPosition = new Vector3(0, 20);
                car.GetComponent<Car>().m_CarId = carId;
                car.GetComponent<Car>().m_ParkSpaceId = entry.Key;
                car.GetComponent<Car>().m_CarLv = lv;
                car.GetComponent<Car>().m_CarPrice = ControlsBase<CarControl>.Instance.m_FirstPrice[lv - 1];
                car.GetComponent<Car>().InitCar();
                // The car is invisible until the gift box lands, but it is registered and earns
                // income immediately.
                car.GetComponent<Image>().DOFade(0, 0);
                ControlsBase<CarControl>.Instance.AddCar(carId, car.GetComponent<Car>());
                entry.Value.m_CarId = carId;
                CalculationSecondGold();

                GameObject gift = GameObject.Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Gift/Gift"));
                // The gift box falls from 1080 above its parent to the space over one second.
                gift.transform.SetParent(entry.Value.transform.parent.parent, false);
                gift.transform.localPosition = new Vector3(0, 1080);
                gift.transform.DOLocalMove(entry.Value.transform.localPosition + new Vector3(0, 20), 1 * Time.timeScale);

                // After 0.4 s the box pulses three times at 0.3 s per pulse.
                DOTween.Sequence().AppendInterval(0.4f * Time.timeScale).Append(gift.transform.DOScale(new Vector3(1.3f, 1.3f), 0.15f * Time.timeScale)).Append(gift.transform.DOScale(Vector3.one, 0.15f * Time.timeScale))
                    .Append(gift.transform.DOScale(new Vector3(1.3f, 1.3f), 0.15f * Time.timeScale)).Append(gift.transform.DOScale(Vector3.one, 0.15f * Time.timeScale))
                    .Append(gift.transform.DOScale(new Vector3(1.3f, 1.3f), 0.15f * Time.timeScale)).Append(gift.transform.DOScale(Vector3.one, 0.15f * Time.timeScale));

                // At one second the car appears and the gift box begins to accept clicks.
                DOTween.Sequence().AppendInterval(1 * Time.timeScale).AppendCallback(()=> {
                    car.GetComponent<Image>().DOFade(1, 0);
                    gift.GetComponent<Image>().raycastTarget = true;
                });
                break;
            }
        }
       
        // The save runs even when no space was free and no car was given.
        Util.Singleton<SaveDataManager>.Instance.SaveDate();
    }

    /// <summary>
    /// Opens the currency exchange view.
    /// </summary>
    public void ClickCarGold()
    {
        ControlsBase<PopDialogControl>.Instance.popSecPageDialog("Prefab/New/CurrencyExchangeView");
    }

    /// <summary>
    /// Offers 5 diamonds for watching ad "12". They are granted only in the ad's success callback,
    /// and the daily ad counter is raised there too.
    /// </summary>
    public void ClickDiamond()
    {
        if (ControlsBase<UserBaseInfoControl>.Instance.getGuideStep() < (int)GUIDE.MergeGuideStep.Step_6)
        {
            ControlsBase<PopDialogControl>.Instance.popTipsView("请先完成新手引导");
            return;
        }

        int diamond = 5;

        // The dialog's confirm button starts the ad. A skipped or failed ad shows a tip and grants
        // nothing.
        GameObject go = ControlsBase<PopDialogControl>.Instance.popDiamondDialog("观看视频,领取钻石", () => {
            ControlsBase<AdControl>.Instance.ShowAd("12", () => {
                ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.TodayWatchAd++;
                ControlsBase<UserBaseInfoControl>.Instance.addDiamond(diamond);
                RefreshView();
            }, () => { ControlsBase<PopDialogControl>.Instance.popTipsView("广告未展示或跳过"); });
        });
        go.transform.Find("background").Find("sure").Find("num").GetComponent<Text>().text = diamond.ToString();
    }

    /// <summary>
    /// Opens the lucky wheel view, allowed only after the tutorial.
    /// </summary>
    public void ClickWheel()
    {
        if (ControlsBase<UserBaseInfoControl>.Instance.getGuideStep() < (int)GUIDE.MergeGuideStep.Step_6)
        {
            ControlsBase<PopDialogControl>.Instance.popTipsView("请先完成新手引导");
            return;
        }

        ControlsBase<PopDialogControl>.Instance.popSecPageDialog("Prefab/New/LuckyWheelView");
    }

    /// <summary>
    /// Opens the time-item view, allowed only after the tutorial.
    /// </summary>
    public void ClickTime()
    {
        if (ControlsBase<UserBaseInfoControl>.Instance.getGuideStep() < (int)GUIDE.MergeGuideStep.Step_6)
        {
            ControlsBase<PopDialogControl>.Instance.popTipsView("请先完成新手引导");
            return;
        }
        ControlsBase<PopDialogControl>.Instance.popSecPageDialog("Prefab/New/TimePropView");
    }

    /// <summary>
    /// Opens the daily task view, allowed only after the tutorial.
    /// </summary>
    public void ClickTask()
    {
        if (ControlsBase<UserBaseInfoControl>.Instance.getGuideStep() < (int)GUIDE.MergeGuideStep.Step_6)
        {
            ControlsBase<PopDialogControl>.Instance.popTipsView("请先完成新手引导");
            return;
        }

        ControlsBase<PopDialogControl>.Instance.popSecPageDialog("Prefab/New/TaskView");
    }

    /// <summary>
    /// The sign-in view has no tutorial check.
    /// </summary>
    public void ClickSign()
    {
        ControlsBase<PopDialogControl>.Instance.popSecPageDialog("Prefab/New/SignView");
    }

    /// <summary>
    /// The gain view needs the tutorial finished and car level 10 unlocked.
    /// </summary>
    public void ClickGain()
    {
        if (ControlsBase<UserBaseInfoControl>.Instance.getGuideStep() < (int)GUIDE.MergeGuideStep.Step_6)
        {
            ControlsBase<PopDialogControl>.Instance.popTipsView("请先完成新手引导");
            return;
        }

        if (ControlsBase<UserBaseInfoControl>.Instance.getUnlockCarLv() < 10)
        {
            ControlsBase<PopDialogControl>.Instance.popTipsView("解锁12级飞机后开放");
            return;
        }

        ControlsBase<PopDialogControl>.Instance.popSecPageDialog("Prefab/New/CarGainView");
    }

    /// <summary>
    /// Leaves for the fighter scene after copying the shot speed and firepower for the highest
    /// unlocked car into the player's attributes.
    /// </summary>
    public void ClcikFighter()
    {
        // Time.timeScale is global in Unity, so it is reset here to keep speed-up from carrying
        // into the next scene.
        Time.timeScale = 1;
        // The attribute tables are indexed by unlocked level minus one: unlocked level 6 reads
        // entry 5.
        ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.AttributeLvInfo[(int)DEFINE.AttributeType.ShootSpeed] = ControlsBase<CarControl>.Instance.m_ShootSpeed[ControlsBase<UserBaseInfoControl>.Instance.getUnlockCarLv() - 1];
        ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.AttributeLvInfo[(int)DEFINE.AttributeType.Firepower] = ControlsBase<CarControl>.Instance.m_Firepower[ControlsBase<UserBaseInfoControl>.Instance.getUnlockCarLv() - 1];
        Util.Singleton<SaveDataManager>.Instance.SaveDate();
        Util.Singleton<SceneManager>.Instance.LoadSceneAsync("FighterGameView");
    }

    /// <summary>
    /// Vibrates only when the player's vibration setting is on.
    /// </summary>
    public void Vibration()
    {
        //判断开关状态
        if (ControlsBase<UserBaseInfoControl>.Instance.getVibrationState())
        {
            ControlsBase<AndroidControl>.Instance.CallAndroidVibration();
        }
    }

    /// <summary>
    /// Redraws the HUD from the player data. It also reapplies game speed and income multiplier,
    /// and reprices the buy button.
    /// </summary>
    public void RefreshView()
    {
        m_TotalGold.text = GoldConversion(ControlsBase<UserBaseInfoControl>.Instance.getGold());
        m_Lv.text = ControlsBase<UserBaseInfoControl>.Instance.getLv().ToString();
        m_Diamond.text = ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.Diamond.ToString();

        // The experience bar fills as exp / (level × 8). For example, level 3 with 12 exp is half
        // full.
        float allExp = ControlsBase<UserBaseInfoControl>.Instance.getLv() * 8;
        m_ExpFill.fillAmount = ControlsBase<UserBaseInfoControl>.Instance.getExp() / allExp;

        m_Plane.sprite = ResourcesLoad.Load<Sprite>("Texture/Plane_Parking/plane_" + string.Format("{0:D2}", ControlsBase<UserBaseInfoControl>.Instance.getUnlockCarLv()));

        m_Level.text = "第" + ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.Level + "关";

        // Uses the same rule as SpeedUpStart and SpeedUpEnd, so a newly bought speed gain takes
        // effect on the next refresh.
        if (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.GainLv[1] == 0)
        {
            if (m_IsSpeedUp)
            {
                Time.timeScale = 2f;
            }
            else
            {
                Time.timeScale = 1f;
            }
        }
        else
        {
            foreach (KeyValuePair<int, GainDefine> entry in ControlsBase<CarControl>.Instance.m_dictGainData)
            {
                if (entry.Value.type == 2 && ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.GainLv[1] == entry.Value.lv)
                {
                    if (m_IsSpeedUp)
                    {
                        Time.timeScale = 2 + (float)entry.Value.rate;
                    }
                    else
                    {
                        Time.timeScale = 1 + (float)entry.Value.rate;
                    }
                }
            }
        }

        m_SpeedMultiple.text = (Time.timeScale * 100) + "%";

        // Uses the same rule as RewardMulStart and RewardMulEnd, so a track change updates
        // m_IncomeMul here too.
        if (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.TrackLv == 0)
        {
            if (m_IsRewardMul)
            {
                m_IncomeMul = 5;
            }
            else
            {
                m_IncomeMul = 1;
            }
        }
        else
        {
            foreach (KeyValuePair<int, EquipDefine> entry in ControlsBase<EquipControl>.Instance.m_dictEquipData)
            {
                if (entry.Value.type == 1 && ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.TrackLv == entry.Value.lv)
                {
                    if (m_IsRewardMul)
                    {
                        m_IncomeMul = 5 + entry.Value.effect;
                    }
                    else
                    {
                        m_IncomeMul = 1 + entry.Value.effect;
                    }
                }
            }
        }

        m_IncomeMultiple.text = (m_IncomeMul * 100) + "%";

        // Prices the same level that ClickBuyCar buys, using BuyCar's formula and equipment
        // discount, without free or discount offers.
        int lv = 1;
        lv = ControlsBase<UserBaseInfoControl>.Instance.getUnlockCarLv()-4;
        if (lv<1)
        {
            lv = 1;
        }

        int[] buyCarCount = ControlsBase<UserBaseInfoControl>.Instance.getBuyCarCount();
        if (buyCarCount[lv-1]==0)
        {
            double gold = ControlsBase<CarControl>.Instance.m_FirstPrice[lv-1];
            foreach (KeyValuePair<int, EquipDefine> entry in ControlsBase<EquipControl>.Instance.m_dictEquipData)
            {
                if (entry.Value.type == 2 && ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.DiscountLv == entry.Value.lv)
                {
                    gold -= (gold * entry.Value.effect);
                }
            }
            m_BuyCarNeedGold.text = GoldConversion(gold);
        }
        else if (buyCarCount[lv - 1]==1)
        {
            double gold = ControlsBase<CarControl>.Instance.m_SecondPrice[lv - 1];
            foreach (KeyValuePair<int, EquipDefine> entry in ControlsBase<EquipControl>.Instance.m_dictEquipData)
            {
                if (entry.Value.type == 2 && ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.DiscountLv == entry.Value.lv)
                {
                    gold -= (gold * entry.Value.effect);
                }
            }

            m_BuyCarNeedGold.text = GoldConversion(gold);
        }
        else
        {
            double gold = Mathf.Pow(ControlsBase<CarControl>.Instance.m_FirstPrice[lv - 1], 2)/ ControlsBase<CarControl>.Instance.m_SecondPrice[lv - 1]
                    * Mathf.Pow((ControlsBase<CarControl>.Instance.m_SecondPrice[lv - 1] / ControlsBase<CarControl>.Instance.m_FirstPrice[lv - 1]), buyCarCount[lv - 1] + 1);

            foreach (KeyValuePair<int, EquipDefine> entry in ControlsBase<EquipControl>.Instance.m_dictEquipData)
            {
                if (entry.Value.type == 2 && ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.DiscountLv == entry.Value.lv)
                {
                    gold -= (gold * entry.Value.effect);
                }
            }

            m_BuyCarNeedGold.text = GoldConversion(gold);
        }

        // The button icon shows the car level a click would buy.
        m_BuyPlane.sprite = ResourcesLoad.Load<Sprite>("Texture/Plane_Parking/plane_" + string.Format("{0:D2}", lv));
    }

    /// <summary>
    /// Places the tutorial marker for the current step. Step_1 or lower marks the buy button,
    /// Step_2 the first park space, and Step_4 the road.
    /// </summary>
    public void ShowGuide()
    {
        // Any old marker is removed first, so repeated calls never stack markers.
        if (m_GuideObj != null)
        {
            Destroy(m_GuideObj);
        }

        // Steps 3 and 5 only tell what happened, then the guide moves on to the next step.
        int step = ControlsBase<UserBaseInfoControl>.Instance.getGuideStep();
        if (step == (int)GUIDE.MergeGuideStep.Step_3 || step == (int)GUIDE.MergeGuideStep.Step_5)
        {
            ControlsBase<PopDialogControl>.Instance.popTipsView(step == (int)GUIDE.MergeGuideStep.Step_3 ? "合成成功,飞机会在跑道上赚金币" : "获得金币,新手引导完成");
            step++;
            ControlsBase<UserBaseInfoControl>.Instance.setGuideStep(step);
        }

        if (step >= (int)GUIDE.MergeGuideStep.Step_6)
        {
            return;
        }

        // The road is the default target, which covers Step_4, the only step left below Step_6
        // after the checks above.
        GameObject target = m_CarRoad;
        if (step <= (int)GUIDE.MergeGuideStep.Step_1)
        {
            target = m_BuyCarBtn;
        }
        else if (step == (int)GUIDE.MergeGuideStep.Step_2)
        {
            target = m_CarPark[0];
        }
        m_GuideObj = GameObject.Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Guide/Guide"));
        m_GuideObj.transform.SetParent(target.transform, false);
    }

    /// <summary>
    /// Exits through the Android bridge.
    /// </summary>
    public void Exit()
    {
        ControlsBase<AndroidControl>.Instance.CallAndroidExit();
    }
}
