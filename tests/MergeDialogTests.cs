/*
 * Opens each side dialog of the merge board and checks what it charges, what it grants and which
 * of its buttons show or hide. Board builds a player past the guide and loads the scene, then
 * hands back the board view. The other helpers find dialogs and text under the canvas, list plane
 * levels, press buttons and find rows by label. Most tests call dialog methods directly and run
 * one engine frame where the UI needs to build or react. Ads are refused until
 * AndroidJavaObject.adFinishes is set; results are read back from Play.User and the views.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MergeDialogTests
{
    // A saved player past the guide, with unlockLv unlocked and planes of these levels in slots 1, 2, ...
    private static MergerGameView Board(int unlockLv = 1, params int[] planes)
    {
        // Builds a player past the guide with an unlock level and planes in slots 1 to n. With the
        // default unlockLv of 1 and no planes, the board is empty.
        Play.NewGame();
        // The controller setters go in before loading, so the board reads the step and unlock
        // level when it starts.
        ControlsBase<UserBaseInfoControl>.Instance.setGuideStep(6);
        ControlsBase<UserBaseInfoControl>.Instance.setUnlockCarLv(unlockLv);
        // Sets last seen to now, so the board counts no time away and opens no offline dialog.
        Play.User.RealTimeStamp = TimeUtil.GetTimeStamp();
        for (int i = 0; i < planes.Length; i++)
        {
            // Slot and id both follow array order. Board(10, 10, 9) puts level-10 planes in slots
            // 1 and 2 with ids 1 and 2.
            Play.User.CarList.Add(new CarInfo { Id = i + 1, parkId = i + 1, Lv = planes[i] });
        }
        Play.Load("MergerGameView");
        return ViewBase<MergerGameView>.Instance;
    }

    private static GameObject Dialog(string name) => GameObject.Find("Canvas/" + name + "(Clone)");

    /// <summary>
    /// Exact match on any Text under the canvas, tips included. Because tips and dialog rows are
    /// all matched, a hit only shows the text is on screen somewhere.
    /// </summary>
    private static bool Shown(string text) => GameObject.Find("Canvas").GetComponentsInChildren<Text>().Any(t => t.text == text);

    /// <summary>
    /// Plane levels in ascending order, so assertions ignore which slot each plane sits in.
    /// </summary>
    private static int[] Levels() => ControlsBase<CarControl>.Instance.m_dictCarObj.Values.Select(c => c.m_CarLv).OrderBy(l => l).ToArray();

    private static void Press(Transform button)
    {
        // Calls the button's handlers directly, not through a pointer event. The one frame after
        // it lets the handlers' results show in the UI.
        button.GetComponent<Button>().onClick.Invoke();
        EngineLoop.Frame();
    }

    // The row (under a list) whose label shows text.
    private static Transform Row(Component list, string text) => list.GetComponentsInChildren<Text>().First(t => t.text == text).transform.parent;

    [Fact]
    public void DialogsStayShutBeforeTheGuideEndsAndUntilTheirPlaneLevel()
    {
        Play.NewGame();
        // A fresh game has not passed the guide, so each of the seven requests below is refused.
        Play.Load("MergerGameView");
        MergerGameView view = ViewBase<MergerGameView>.Instance;
        view.ClickWheel();
        view.ClickTime();
        view.ClickTask();
        view.ClickGain();
        view.ClickShop();
        view.ClickDiamond();
        ViewBase<ShrinkView>.Instance.ClickMenu();
        Transform canvas = GameObject.Find("Canvas").transform;
        // Names every dialog now on the canvas. Only the seven refusal tips may be there.
        string[] opened = Enumerable.Range(0, canvas.childCount).Select(i => canvas.GetChild(i).name).Where(n => n.EndsWith("(Clone)")).ToArray();
        Assert.Equal(Enumerable.Repeat("Tips(Clone)", 7), opened);
        // The menu stayed shut as well: its panel does not take clicks.
        Assert.False(ViewBase<ShrinkView>.Instance.GetComponent<Image>().raycastTarget);

        ControlsBase<UserBaseInfoControl>.Instance.setGuideStep(6);
        view.ClickShop();
        view.ClickGain();
        // Past the guide, the shop still waits for a level-6 plane and plane gains for a level-12
        // one. Each shows its own tip and stays closed.
        Assert.True(Shown("解锁6级飞机后开放"));
        Assert.True(Shown("解锁12级飞机后开放"));
        Assert.True(Dialog("Shop") == null && Dialog("CarGainView") == null);
        Play.NoException();
    }

    [Fact]
    public void ShopSellsPlanesForGoldOrDiamondsAndAFreeOneForAnAd()
    {
        // Unlock level 7, so the shop list has at least five rows.
        MergerGameView view = Board(7);
        view.ClickShop();
        EngineLoop.Frame();
        Transform list = ViewBase<ShopView>.Instance.m_Layout.transform;

        // The first row sells the level-1 plane for 100 gold, after which its price shows 115.
        Press(list.GetChild(0).Find("buy"));
        Assert.Equal(900, Play.User.Gold);
        Assert.Equal("115", list.GetChild(0).Find("num").GetComponent<Text>().text);
        // The fifth row charges diamonds: 20 down to 15 for a level-5 plane.
        Press(list.GetChild(4).Find("buy"));
        Assert.Equal(15, Play.User.Diamond);
        Assert.Equal(new[] { 1, 5 }, Levels());
        Play.User.Gold = 50;
        // At 50 gold the level-1 row is refused and no plane is added.
        Press(list.GetChild(0).Find("buy"));
        Assert.True(Shown("金币不足"));
        Assert.Equal(2, Levels().Length);

        Transform free = list.GetChild(0).Find("freeBtn");
        // The first row also shows a free button, which needs a finished ad.
        Assert.True(free.gameObject.activeSelf);
        Press(free);
        Assert.True(Shown("广告未展示或跳过"));
        AndroidJavaObject.adFinishes = true;
        Press(free);
        // A watched ad adds a third plane at level 1 with no gold spent. The shop closes after the
        // free plane.
        Assert.Equal(new[] { 1, 1, 5 }, Levels());
        Assert.Equal(50, Play.User.Gold);
        Assert.Equal(1, Play.User.BuyCarCount[0]);
        Assert.True(Dialog("Shop") == null);
        Play.NoException();
    }

    [Fact]
    public void ShopCardsChargeGoldAndRaiseIncomeOrLowerThePrice()
    {
        MergerGameView view = Board(6);
        view.ClickShop();
        EngineLoop.Frame();
        ShopView shop = ViewBase<ShopView>.Instance;
        // Tab 1 lists the cards. The frame after switching lets the rows be built before Row looks
        // for them.
        shop.ClickTab(1);
        EngineLoop.Frame();

        // The level-1 gain card costs more than the starting 1000 gold, so it is refused and the
        // track level stays 0.
        Press(Row(shop.m_Layout, "增益卡等级1").Find("buy"));
        Assert.True(Shown("金币不足"));
        Assert.Equal(0, Play.User.TrackLv);
        Play.User.Gold = 25000;
        // At 25,000 gold the card costs 10,000 and raises the income multiplier from 1 to 1.1.
        Press(Row(shop.m_Layout, "增益卡等级1").Find("buy"));
        Assert.Equal(1, Play.User.TrackLv);
        Assert.Equal(15000, Play.User.Gold);
        Assert.Equal(1.1, view.m_IncomeMul, 6);
        Assert.True(Dialog("ShowReward") != null);
        // A card already bought hides its buy button.
        Assert.False(Row(shop.m_Layout, "增益卡等级1").Find("buy").gameObject.activeSelf);

        // The discount card also costs 10,000 (15,000 to 5,000). It lowers the board's next plane
        // price, now shown as 294.
        Press(Row(shop.m_Layout, "打折卡等级1").Find("buy"));
        Assert.Equal(1, Play.User.DiscountLv);
        Assert.Equal(5000, Play.User.Gold);
        Assert.Equal("294", view.m_BuyCarNeedGold.text);
        Play.NoException();
    }

    [Fact]
    public void SignInPaysDiamondsOnceADayDoubledByAnAd()
    {
        MergerGameView view = Board();
        view.ClickSign();
        EngineLoop.Frame();
        SignView sign = ViewBase<SignView>.Instance;
        Assert.True(sign.m_SignBtn.activeSelf);

        // The true argument asks for the ad-doubled sign-in. With the ad not finished, nothing is
        // paid or counted.
        sign.ClickSign(true);
        Assert.True(Shown("广告未展示或跳过"));
        Assert.Equal(0, Play.User.SignCount);
        // A plain sign-in pays 20 diamonds (20 to 40), hides both buttons and counts one day.
        sign.ClickSign(false);
        Assert.Equal(40, Play.User.Diamond);
        Assert.Equal(1, Play.User.SignCount);
        Assert.True(Shown("钻石X20"));
        Assert.False(sign.m_SignBtn.activeSelf);
        Assert.False(sign.m_DoubleBtn.activeSelf);
        // A second sign-in on the same day is ignored. Play.Run is used instead of Do because its
        // output is not checked here.
        Play.Run("click SignView ClickSign False");
        Assert.Equal(40, Play.User.Diamond);

        // Clearing the sign date makes the dialog treat today as not yet signed.
        Play.User.SignDate = "";
        AndroidJavaObject.adFinishes = true;
        // An ad-doubled sign-in on the second count adds 60 diamonds (40 to 100).
        ViewBase<SignView>.Instance.ClickSign(true);
        Assert.Equal(100, Play.User.Diamond);
        Assert.Equal(2, Play.User.SignCount);
        Play.NoException();
    }

    [Fact]
    public void LuckyWheelSpinsFreeByAdThreeTimesADayOrForFiveDiamonds()
    {
        MergerGameView view = Board();
        view.ClickWheel();
        EngineLoop.Frame();
        LuckyWheelView wheel = ViewBase<LuckyWheelView>.Instance;
        // The label shows free spins left out of the daily three.
        Assert.Equal("(3/3)", wheel.schedule.text);

        wheel.ClickFree();
        Assert.True(Shown("广告未展示或跳过"));
        Assert.Equal(0, Play.User.TodayFreeLottery);
        AndroidJavaObject.adFinishes = true;
        // With this seed the spin lands on 20 diamonds. The same seed must be set before every
        // spin whose result is checked.
        Random.InitState(5); // the spin lands on 20 diamonds
        wheel.ClickFree();
        Assert.Equal("(2/3)", wheel.schedule.text);
        // Clicking the diamond spin while the free spin still runs costs nothing: diamonds stay at
        // 20.
        wheel.ClickDiamond();
        Assert.Equal(20, Play.User.Diamond);
        // The prize arrives when the spin stops about five seconds later: 20 to 40.
        EngineLoop.Run(5.1f);
        Assert.Equal(40, Play.User.Diamond);
        Assert.True(Shown("钻石X20"));

        // Marks all three free spins as used. The ad count is taken so the test can show the
        // refusal opened no ad.
        Play.User.TodayFreeLottery = 3;
        int ads = AndroidJavaObject.calls.Count(c => c == "showAd");
        wheel.ClickFree();
        Assert.True(Shown("今日免费次数已用尽"));
        Assert.Equal(ads, AndroidJavaObject.calls.Count(c => c == "showAd"));
        Play.User.Diamond = 4;
        // A paid spin costs 5 diamonds, so 4 is refused and 40 becomes 35.
        wheel.ClickDiamond();
        Assert.True(Shown("钻石不足"));
        Play.User.Diamond = 40;
        wheel.ClickDiamond();
        Assert.Equal(35, Play.User.Diamond);
        Play.NoException();
    }

    [Fact]
    public void WheelIncomeMultiplierIsFiveForSixtySecondsPlusTheTrackCard()
    {
        MergerGameView view = Board();
        double gold = Play.User.Gold;
        // At the base multiplier a plane reaching the goal in slot 3 pays 100 gold.
        view.CarGoal(3);
        Assert.Equal(gold + 100, Play.User.Gold);
        view.ClickWheel();
        EngineLoop.Frame();
        AndroidJavaObject.adFinishes = true;
        // With this seed the spin lands on the income multiplier.
        Random.InitState(13); // the spin lands on the income multiplier
        ViewBase<LuckyWheelView>.Instance.ClickFree();
        EngineLoop.Run(5.1f);
        Assert.True(Shown("5倍收益60秒"));
        Assert.Equal(5, view.m_IncomeMul);
        gold = Play.User.Gold;
        view.CarGoal(3);
        // With the multiplier on, the same goal pays 500 gold and the label reads 500%.
        Assert.Equal(gold + 500, Play.User.Gold);
        Assert.Equal("500%", view.m_IncomeMultiple.text);
        // The timer starts at 60 s when the spin's result lands.
        Assert.InRange(view.m_RewardMulTime, 59.5f, 60f);
        // Runs the timer out, after which the multiplier and its label go back to base.
        view.m_RewardMulTime = 0.05f;
        EngineLoop.Run(0.1f);
        Assert.Equal(1, view.m_IncomeMul);
        Assert.Equal("100%", view.m_IncomeMultiple.text);

        Play.User.TrackLv = 1;
        Random.InitState(13);
        ViewBase<LuckyWheelView>.Instance.ClickFree();
        EngineLoop.Run(5.1f);
        // With the track card at level 1 the card's 0.1 is added to the wheel's 5, giving 5.1.
        // After the wheel ends the card's 1.1 stays.
        Assert.Equal(5.1, view.m_IncomeMul, 6);
        view.m_RewardMulTime = 0.05f;
        EngineLoop.Run(0.1f);
        Assert.Equal(1.1, view.m_IncomeMul, 6);
        Play.NoException();
    }

    [Fact]
    public void TasksPayWhenDoneAndOnlyOnce()
    {
        MergerGameView view = Board();
        // Picks which two daily tasks are offered, then sets the counters that complete them.
        Play.User.DailyTask = new[] { 6, 8 };
        Play.User.TodayWatchAd = 3;
        Play.User.TodayMergeCar = 10;
        // Index 4 of GetCarCount counts level-5 planes, meeting the level-5 task. Level 10 stays
        // at zero.
        Play.User.GetCarCount[4] = 1;
        view.ClickTask();
        EngineLoop.Frame();
        TaskView tasks = ViewBase<TaskView>.Instance;

        // The watch-ads task pays 5 diamonds (20 to 25) and marks daily slot 0 done.
        Press(Row(tasks.m_Layout, "观看广告3次").Find("get"));
        Assert.Equal(25, Play.User.Diamond);
        Assert.Equal(1, Play.User.DailyTask[0]);
        // The merge task pays 1000 gold and marks daily slot 1 done.
        Press(Row(tasks.m_Layout, "合成飞机10次").Find("get"));
        Assert.Equal(2000, Play.User.Gold);
        Assert.Equal(1, Play.User.DailyTask[1]);
        // The level-5 task pays 5 diamonds and marks TaskState[0].
        Press(Row(tasks.m_Layout, "获得5级飞机").Find("get"));
        Assert.Equal(30, Play.User.Diamond);
        Assert.Equal(1, Play.User.TaskState[0]);
        // The level-10 plane was never obtained, so pressing its button pays nothing.
        Press(Row(tasks.m_Layout, "获得10级飞机").Find("get"));
        Assert.Equal(30, Play.User.Diamond);

        // Claimed tasks drop out of the list, so their labels are no longer shown anywhere.
        Assert.False(Shown("观看广告3次") || Shown("合成飞机10次") || Shown("获得5级飞机"));
        Play.NoException();
    }

    [Fact]
    public void TimePropsSellHoursOfIncomeForDiamonds()
    {
        // One level-4 plane earning 40 gold a second.
        MergerGameView view = Board(1, 4);
        view.ClickTime();
        EngineLoop.Frame();
        TimePropView props = ViewBase<TimePropView>.Instance;
        // The four-hour item shows 40 × 3600 × 4 = 576,000.
        Assert.Equal("576,000", props.Gold[0].text);

        double gold = Play.User.Gold;
        props.ClickFourHour();
        Assert.True(Shown("钻石不足"));
        Assert.Equal(gold, Play.User.Gold);
        // The three items cost 55, 255 and 400 diamonds, so exactly this many leaves 0 once all
        // are bought.
        Play.User.Diamond = 55 + 255 + 400;
        props.ClickFourHour();
        props.ClickOneDay();
        props.ClickTwoDay();
        Assert.Equal(0, Play.User.Diamond);
        // The three items pay 4, 24 and 48 hours of the 40/s income.
        Assert.Equal(gold + 40 * 3600 * (4 + 24 + 48), Play.User.Gold);
        Play.NoException();
    }

    [Fact]
    public void PlaneGainsTradePlanesOfTheNeededLevel()
    {
        // Unlock level 10; planes in slots 1 to 6 at levels 10, 10, 10, 9, 9, 3.
        MergerGameView view = Board(10, 10, 10, 10, 9, 9, 3);
        view.ClickGain();
        EngineLoop.Frame();
        CarGainView gains = Dialog("CarGainView").GetComponent<CarGainView>();

        // The speed gain takes two level-10 planes, one of them from slot 1. It leaves {3, 9, 9,
        // 10} and sets the time scale to 1.05.
        gains.ClickSpeed();
        EngineLoop.Frame();
        Assert.Equal(1, Play.User.GainLv[1]);
        Assert.Equal(new[] { 3, 9, 9, 10 }, Levels());
        Assert.Equal(0, ControlsBase<CarParkControl>.Instance.m_dictParkSpaceObj[1].m_CarId);
        Assert.Equal(1.05f, Time.timeScale, 4);

        // One level-10 plane is too few for the offline gain, until a merge makes a second.
        Image offline = gains.LvUpBtn[0].GetComponent<Image>();
        Assert.False(offline.raycastTarget);
        // Merging the two level-9 planes in slots 5 and 4 makes a second level-10. RefreshView
        // must be called before the button reflects it.
        Play.Run("drag 5 4", "wait 0.5");
        gains.RefreshView();
        Assert.True(offline.raycastTarget);
        // The first offline gain succeeds. Repeating it at once is refused for unmet conditions.
        gains.ClickOffline();
        Assert.Equal(1, Play.User.GainLv[0]);
        gains.ClickOffline();
        Assert.True(Shown("未满足升级条件"));
        Assert.Equal(1, Play.User.GainLv[0]);
        Play.User.GainLv[2] = 10;
        // At exchange-gain level 10, ClickExchange leaves the level at 10.
        gains.ClickExchange();
        Assert.Equal(10, Play.User.GainLv[2]);
        Play.NoException();
    }

    [Fact]
    public void CurrencyExchangeSpendsGoldByTheChosenAmount()
    {
        MergerGameView view = Board();
        view.ClickCarGold();
        EngineLoop.Frame();
        CurrencyExchangeView exchange = ViewBase<CurrencyExchangeView>.Instance;
        // The label shows the gold price of one exchange unit.
        Assert.Equal("(10,000", exchange.Rate.text);
        exchange.ClickExchange();
        Assert.True(Shown("金币不足"));
        Assert.Equal(1000, Play.User.Gold);

        // 25,000 gold covers two units at 10,000. The count starts at 1, and the second add
        // reaches 2.
        Play.User.Gold = 25000;
        exchange.ClickAdd();
        exchange.ClickAdd();
        Assert.Equal("2", exchange.CarGold.text);
        exchange.ClickSub();
        // Subtracting past 1 leaves the count at 1.
        exchange.ClickSub();
        Assert.Equal("1", exchange.CarGold.text);
        exchange.ClickMax();
        Assert.Equal("25,000", exchange.Gold.text);
        exchange.ClickMin();
        exchange.ClickAdd();
        // Min then one add gives 2 units: 25,000 − 20,000 = 5,000.
        exchange.ClickExchange();
        Assert.Equal(5000, Play.User.Gold);
        Assert.Equal(2, Play.User.CarGold);
        Assert.True(Dialog("ShowReward") != null);

        // Closes the dialog so a new one is opened with the changed gain level.
        Object.Destroy(exchange.gameObject);
        Play.User.GainLv[2] = 1;
        EngineLoop.Frame();
        view.ClickCarGold();
        EngineLoop.Frame();
        // Exchange gain level 1 lowers the rate from 10,000 to 9,500.
        Assert.Equal("(9,500", ViewBase<CurrencyExchangeView>.Instance.Rate.text);
        Play.NoException();
    }

    [Fact]
    public void SettingsMenuOpensClosesAndItsSwitchesAreSaved()
    {
        // One level-20 plane, so gold comes in within a second and the save is written.
        Board(1, 20);
        ShrinkView menu = ViewBase<ShrinkView>.Instance;
        // Opening through the real button path, which sets the menu panel to take clicks.
        Play.Run("press Canvas/MergerGameView/m_MenuBtn");
        Assert.True(menu.GetComponent<Image>().raycastTarget);
        menu.ClickMenu();
        Assert.False(menu.GetComponent<Image>().raycastTarget);

        menu.ClickSound();
        menu.ClcikVibration();
        // Both switches move their icon to x = −40 when turned off.
        Assert.Equal(-40, menu.m_SoundIcon.transform.localPosition.x);
        Assert.Equal(-40, menu.m_VibrationIcon.transform.localPosition.x);
        ViewBase<MergerGameView>.Instance.Vibration();
        // With vibration off the board makes no vibrate call.
        Assert.DoesNotContain("vibrate", AndroidJavaObject.calls);
        Play.NoException();

        // Running past one income tick writes the save that the restart reads.
        EngineLoop.Run(1.1f); // the level-20 plane earns gold, which saves
        Play.Restart();
        Assert.False(Play.User.SoundState);
        Assert.False(Play.User.VibrationState);
    }

    [Fact]
    public void DiamondsForAnAdFromTheTipsDialog()
    {
        MergerGameView view = Board();
        view.ClickDiamond();
        TipsDialogView dialog = Dialog("TipsDialog").GetComponent<TipsDialogView>();
        Assert.Equal("观看视频,领取钻石", dialog.m_Content.text);
        // Pressing confirm with the ad not finished pays nothing and still closes the dialog.
        Press(dialog.m_SureImg.transform);
        Assert.True(Shown("广告未展示或跳过"));
        Assert.Equal(20, Play.User.Diamond);
        Assert.True(Dialog("TipsDialog") == null);

        // The host command that makes the next ad count as watched.
        Play.Run("ad watch");
        view.ClickDiamond();
        Press(Dialog("TipsDialog").GetComponent<TipsDialogView>().m_SureImg.transform);
        // A watched ad pays 5 diamonds, updates the label and counts toward today's ads.
        Assert.Equal(25, Play.User.Diamond);
        Assert.Equal("25", view.m_Diamond.text);
        Assert.Equal(1, Play.User.TodayWatchAd);
        Play.NoException();
    }
}
