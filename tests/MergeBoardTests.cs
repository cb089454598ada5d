/*
 * Drives the plane-merge board through scripted host commands and checks the resulting player
 * save, views and engine state. Each test first builds a player, either a fresh one through
 * NewPlayer or a saved one through Saved, then loads the MergerGameView scene. It then clicks,
 * drags and waits through Do, which fails the test on any "! " line. Assertions read back through
 * the shared singletons: the board view, the slot registry and the car registry. Every test ends
 * with Play.NoException, so a logged exception fails it even when all the values matched.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MergeBoardTests
{
    /// <summary>
    /// Host command for the board's buy button. Many tests send it repeatedly, each send being one
    /// purchase attempt.
    /// </summary>
    const string Buy = "click MergerGameView ClickBuyCar";
    /// <summary>
    /// Tip the board shows when an action is blocked because the new-player guide has not finished.
    /// Tests count how often it appears in the host output.
    /// </summary>
    const string Guard = "请先完成新手引导";

    // Host commands; a script error or a missing target shows as a "! " line.
    static string Do(params string[] commands)
    {
        // Play.Run returns all host output as one string. Callers also search it for the tips a
        // command produced.
        string said = Play.Run(commands);
        Assert.DoesNotContain("! ", said);
        return said;
    }

    static MergerGameView View => ViewBase<MergerGameView>.Instance;
    /// <summary>
    /// Slots are keyed by their number as used in drag commands, so Slot(1) is the slot that "drag
    /// 2 1" drops onto.
    /// </summary>
    static ParkSpace Slot(int i) => ControlsBase<CarParkControl>.Instance.m_dictParkSpaceObj[i];
    /// <summary>
    /// Goes from slot to plane: the slot's m_CarId is the key into the car registry. An empty slot
    /// has m_CarId 0, which tests check directly instead of calling Plane.
    /// </summary>
    static Car Plane(int slot) => ControlsBase<CarControl>.Instance.m_dictCarObj[Slot(slot).m_CarId];
    /// <summary>
    /// Dialogs are instantiated straight under the canvas, so an open dialog shows up as
    /// "Canvas/&lt;prefab&gt;(Clone)".
    /// </summary>
    static bool Open(string path) => GameObject.Find("Canvas/" + path) != null;

    // A saved player at that guide step, last seen `away` seconds ago, with planes as (slot, level) pairs.
    static UserInfo Saved(int step, long away, params int[] slotLv)
    {
        // Starts from a fresh game and edits Play.User before any scene loads, so the board reads
        // these values when it starts.
        Play.NewGame();
        UserInfo u = Play.User;
        u.GuideStep = step;
        // Backdates the last-seen stamp by `away` seconds. The board turns this gap into offline
        // earnings and subtracts it from any saved speed-up time.
        u.RealTimeStamp = TimeUtil.GetTimeStamp() - away;
        // Marks the save as made today, so loading does not count as a new day. The start test
        // overrides this with yesterday.
        u.LastTaskTime = Day(0);
        for (int i = 0; i < slotLv.Length; i += 2)
        {
            // slotLv holds pairs read two at a time, so (3, 4) puts a level-4 plane in slot 3 with
            // Id 1. Every plane gets price 100, which the sell test halves. An odd-length array
            // would read past its end.
            u.CarList.Add(new CarInfo { Id = i / 2 + 1, parkId = slotLv[i], Lv = slotLv[i + 1], price = 100 });
        }
        return u;
    }

    // A date as the board keeps it, so a save of today skips the daily reset.
    static string Day(int offset)
    {
        // Uses local time, so the string matches a date the board builds from DateTime.Now on the
        // same day.
        System.DateTime d = System.DateTime.Now.AddDays(offset);
        // Year/month/day joined with "/" and no zero padding. Offset −1 gives yesterday in the
        // same form.
        return d.Year + "/" + d.Month + "/" + d.Day;
    }

    /// <summary>
    /// Saved followed by loading the board, for tests that don't edit the save further.
    /// </summary>
    static void Board(int step, long away, params int[] slotLv)
    {
        Saved(step, away, slotLv);
        Play.Load("MergerGameView");
    }

    static void NewPlayer(params string[] commands)
    {
        // A fresh game has guide step 0, so the board starts inside the new-player guide. The
        // commands then run against that state.
        Play.NewGame();
        Play.Load("MergerGameView");
        Do(commands);
    }

    [Fact]
    public void BoardStartRestoresPlanesIncomeOfflineDialogSpeedUpAndCatchUpGifts()
    {
        // Last played yesterday, 1500 s ago, with 1800 s of speed-up left.
        UserInfo u = Saved(6, 1500, 3, 4);
        u.SpeedUpTime = 1800;
        u.LastTaskTime = Day(-1);
        Play.Load("MergerGameView");

        // The plane is rebuilt from the save and parented under its slot's transform, not only
        // registered.
        Assert.Equal(4, Plane(3).m_CarLv);
        Assert.Same(Slot(3).transform, Plane(3).transform.parent);
        // A level-4 plane earns 40 gold a second, so the income label reads "40/秒".
        Assert.Equal("40/秒", View.m_SecondGold.text);
        Assert.Equal(2f, Time.timeScale);
        // 1800 s of saved speed-up minus 1500 s away leaves 300. The range allows for time passing
        // during the load, and timeScale 2 shows the speed-up is running.
        Assert.InRange(View.m_SpeedUpTime, 298, 300);
        Assert.True(ViewBase<CollectView>.Instance != null);
        // Offline earnings: 6,000 gold at 40/s is 150 counted seconds out of the 1500 s away.
        Assert.Equal("6,000", ViewBase<CollectView>.Instance.m_Gold.text);
        EngineLoop.Run(0.2f);
        // One plane came from the save, so the other two were added by the board after a fifth of
        // a second, once it saw the save is from yesterday.
        Assert.Equal(3, ControlsBase<CarControl>.Instance.m_dictCarObj.Count);
        Play.NoException();
    }

    [Fact]
    public void BuyingTwoPlanesSpendsGoldAtARisingPrice()
    {
        NewPlayer(Buy, Buy);

        // Start gold is 1000. The first plane costs 100 and the second 115 (1000 − 785 = 215), and
        // the label already shows the next price of 132. Each step is about 15% over the last.
        Assert.Equal(785, Play.User.Gold);
        Assert.Equal(1, Plane(1).m_CarLv);
        Assert.Equal(1, Plane(2).m_CarLv);
        Assert.Equal("132", View.m_BuyCarNeedGold.text);
        Play.NoException();
    }

    [Fact]
    public void BuyIsRefusedWithoutGoldOrRoomAndTopLevelsCostDiamonds()
    {
        // Level-1 planes fill slots 1 to 5 and slot 6 is empty, with only 50 gold, so the buy
        // fails on gold and not on room.
        UserInfo u = Saved(6, 0, 1, 1, 2, 1, 3, 1, 4, 1, 5, 1);
        u.Gold = 50;
        u.UnlockCarLv = 8;
        Play.Load("MergerGameView");

        Assert.Contains("金币不足", Do(Buy));
        // Refusal must leave the slot empty and the gold unchanged.
        Assert.Equal(0, Slot(6).m_CarId);
        Assert.Equal(50, u.Gold);

        // Buys a level-6 plane directly on the view. It charges diamonds, not gold: 20 down to 14.
        View.BuyCar(6);
        Assert.Equal(14, u.Diamond);
        Assert.Equal(6, Plane(6).m_CarLv);
        // Now all six slots are taken, so the buy button reports no room. Gold is again untouched.
        Assert.Contains("没有更多空间", Do(Buy));
        Assert.Equal(50, u.Gold);
        Play.NoException();
    }

    [Fact]
    public void MergeInSlotOneGivesLevelTwoUnlockAndExperience()
    {
        // Drags the plane in slot 2 onto slot 1. The wait lets the merge animation finish before
        // anything is checked.
        NewPlayer(Buy, Buy, "drag 2 1", "wait 0.5");

        Assert.Equal(2, Plane(1).m_CarLv);
        Assert.Equal(0, Slot(2).m_CarId);
        // The first level-2 plane raises the unlock level and opens the unlock dialog.
        Assert.Equal(2, Play.User.UnlockCarLv);
        Assert.True(Open("UnlockCar(Clone)"));
        // One merge gives 2 experience. The expected income is written as 50/5.5 and compared to 6
        // decimal places.
        Assert.Equal(2, Play.User.Exp);
        Assert.Equal(50 / 5.5, Play.User.SecondGold, 6);
        Play.NoException();
    }

    [Fact]
    public void LevelUpOpensASlotUpToLevelSevenThenPaysGold()
    {
        // Four level-1 planes and 7 experience. The 2 from one merge reach level 2.
        Saved(6, 0, 1, 1, 2, 1, 3, 1, 4, 1).Exp = 7;
        Play.Load("MergerGameView");

        Do("drag 2 1", "wait 0.5");
        Assert.Equal(2, Play.User.Lv);
        Assert.True(Open("LvUp(Clone)"));
        // Level 2 adds a seventh slot to the registry and shows its object on the board.
        Assert.Equal(7, ControlsBase<CarParkControl>.Instance.m_dictParkSpaceObj.Count);
        Assert.True(View.m_CarPark[6].activeSelf);

        // Sets the player just short of level 9. The next merge crosses it, and level 9 pays gold
        // instead of opening a slot.
        Play.User.Lv = 8;
        Play.User.Exp = 63;
        double gold = Play.User.Gold;
        // No wait follows this drag; the level-up and payout are checked straight after it.
        Do("drag 4 3");
        Assert.Equal(9, Play.User.Lv);
        Assert.True(Open("LvUp_Gold(Clone)"));
        Assert.True(Play.User.Gold > gold);
        // Still seven slots: this level-up opened no new one.
        Assert.Equal(7, ControlsBase<CarParkControl>.Instance.m_dictParkSpaceObj.Count);
        Play.NoException();
    }

    [Fact]
    public void MidGuideBuyMoveSellMenusAndOffSlotMergeAreBlocked()
    {
        // Two buys leave the guide at step 2, where only the merge into slot 1 is allowed.
        NewPlayer(Buy, Buy);

        // Six blocked actions: a third buy, a move to an empty slot, selling, a merge onto slot 2
        // instead of slot 1, the shop and the speed-up.
        string said = Do(Buy, "drag 1 3", "drag 1 recycle", "drag 1 2", "click MergerGameView ClickShop", "click MergerGameView ClickSpeedUp");

        // Each blocked action prints the guide tip exactly once, so the count must be 6.
        Assert.Equal(6, Regex.Matches(said, Guard).Count);
        Assert.Equal(785, Play.User.Gold);
        Assert.Equal(1, Plane(1).m_CarLv);
        Assert.Equal(1, Plane(2).m_CarLv);
        Assert.Equal(0, Slot(3).m_CarId);
        // Nothing blocked may move the guide on, so the step stays 2.
        Assert.Equal(2, Play.User.GuideStep);
        Play.NoException();
    }

    [Fact]
    public void PlanesMoveAndSwapButLevelFortyDoesNotMerge()
    {
        // Two level-40 planes in slots 1 and 2 and a level-1 plane in slot 3.
        Board(6, 0, 1, 40, 2, 40, 3, 1);
        Car top = Plane(1), low = Plane(3);

        // Two planes at level 40 report the top-level tip instead of merging, and both keep their
        // level.
        Assert.Contains("已达到最高级", Do("drag 2 1"));
        Assert.Equal(40, Plane(1).m_CarLv);
        Assert.Equal(40, Plane(2).m_CarLv);

        // Moves the low plane to the empty slot 4, then drops it on the top plane in slot 1. The
        // planes differ in level, so they swap.
        Do("drag 3 4", "drag 4 1", "wait 0.5");
        Assert.Equal(0, Slot(3).m_CarId);
        // Assert.Same checks the two Car objects traded slots rather than being rebuilt.
        Assert.Same(low, Plane(1));
        Assert.Same(top, Plane(4));
        // The swap updates the plane's own slot id and its transform parent, not just the slot's
        // m_CarId.
        Assert.Equal(4, top.m_ParkSpaceId);
        Assert.Same(Slot(4).transform, top.transform.parent);
        Play.NoException();
    }

    [Fact]
    public void SellingOnTheBinPaysHalfThePriceAndRemovesThePlane()
    {
        Board(6, 0, 1, 1);
        Car car = Plane(1);
        Assert.Equal("4/秒", View.m_SecondGold.text);

        Do("drag 1 recycle");

        Assert.Equal("0/秒", View.m_SecondGold.text);
        // Selling pays half the plane's price of 100, so 1000 becomes 1050.
        Assert.Equal(1050, Play.User.Gold);
        Assert.Equal(0, Slot(1).m_CarId);
        // Unity's overloaded == reports a destroyed component as null, so this shows the plane's
        // object was destroyed.
        Assert.True(car == null);
        Play.NoException();
    }

    [Fact]
    public void PlanesEarnGoldOverTime()
    {
        Board(6, 0, 1, 20);

        // Slightly over one second, so exactly one income tick has been paid.
        EngineLoop.Run(1.1f);

        // One tick from the level-20 plane pays 13,107,200 on top of the starting 1000.
        Assert.Equal(1000 + 13107200, Play.User.Gold);
        // Total 13,108,200 is shown in thousands and rounded up to "13,108K".
        Assert.Equal("13,108K", View.m_TotalGold.text);
        Play.NoException();
    }

    // 3000 s away with a 40/s plane: 300 s counted, 12,000 gold.
    static void Away()
    {
        Board(6, 3000, 1, 4);
        // The collect dialog opens with this amount shown before any button is pressed.
        Assert.Equal("12,000", ViewBase<CollectView>.Instance.m_Gold.text);
    }

    [Fact]
    public void OfflineEarningsArePaidOnceOnClose()
    {
        Away();

        // Closing the dialog pays the single amount: 1000 + 12,000.
        Do("click CollectView ClickClose");

        Assert.Equal(13000, Play.User.Gold);
        Assert.True(ViewBase<CollectView>.Instance == null);
        // m_IsCollect records that this load's offline pay has been handled.
        Assert.True(View.m_IsCollect);
        Play.NoException();
    }

    [Fact]
    public void OfflineEarningsDoubleOnlyWhenTheAdFinishes()
    {
        Away();

        // The ad did not finish, so the double is refused and no gold is paid. The dialog stays
        // open for a retry.
        Assert.Contains("广告未展示或跳过", Do("click CollectView ClickDouble"));
        Assert.Equal(1000, Play.User.Gold);

        // The ads shown from here on count as watched to the end.
        AndroidJavaObject.adFinishes = true;
        // Two clicks on double, yet the gold shows it paid once. The 2.1 s wait lets the dialog
        // close itself.
        Do("click CollectView ClickDouble", "click CollectView ClickDouble", "wait 2.1");
        // Double pay: 1000 + 2 × 12,000 = 25,000.
        Assert.Equal(25000, Play.User.Gold);
        Assert.True(ViewBase<CollectView>.Instance == null);
        Play.NoException();
    }

    [Fact]
    public void OfflineEarningsTripleForTenDiamonds()
    {
        Away();
        Play.User.Diamond = 9;
        // With 9 diamonds the triple is refused and nothing is paid.
        Assert.Contains("钻石不足", Do("click CollectView ClickThree"));
        Assert.Equal(1000, Play.User.Gold);

        Play.User.Diamond = 20;
        Do("click CollectView ClickThree");
        Assert.Equal(10, Play.User.Diamond);
        // Triple pay: 1000 + 3 × 12,000 = 37,000, for 10 of the 20 diamonds.
        Assert.Equal(37000, Play.User.Gold);
        Play.NoException();
    }

    [Fact]
    public void SpeedUpByAdOrDiamondsThenEnds()
    {
        Board(6, 0);
        Do("click MergerGameView ClickSpeedUp");
        // The speed-up dialog's ad button needs a finished ad too. A skipped one leaves the
        // speed-up off.
        Assert.Contains("广告未展示或跳过", Do("click SpeedUpView ClickAd"));
        Assert.False(View.m_IsSpeedUp);

        AndroidJavaObject.adFinishes = true;
        // Ad first, then diamonds. Afterwards the timer is just over 299, the game runs at double
        // speed, and 3 diamonds were spent (20 to 17).
        Do("click SpeedUpView ClickAd", "click SpeedUpView ClickDiamond");
        Assert.True(View.m_IsSpeedUp && View.m_SpeedUpTime > 299);
        Assert.Equal(2f, Time.timeScale);
        Assert.Equal(17, Play.User.Diamond);

        // Shrinks the timer so the next few frames run it out.
        View.m_SpeedUpTime = 0.01f;
        Do("wait 0.04");
        Assert.False(View.m_IsSpeedUp);
        Assert.Equal(1f, Time.timeScale);
        // When the speed-up ends, time scale returns to 1 and the timer label shows "X2".
        Assert.Equal("X2", View.m_SpeedUpTimeTxt.text);
        Play.NoException();
    }

    [Fact]
    public void PiggyBonusPaysFiveTapsThenBreaksWithAnAd()
    {
        // Unlock level 10 sets the piggy bonus amount the range below checks.
        Saved(6, 0).UnlockCarLv = 10;
        Play.Load("MergerGameView");
        Do("click MergerGameView PigBonus");

        Do("click PigBonus ClickBonus");
        // One tap pays between 1968300/209 and 1968300/200 gold on top of 1000. The lower bound
        // has 0.01 slack.
        Assert.InRange(Play.User.Gold, 1000 + 1968300 / 209.0 - 0.01, 1000 + 1968300 / 200.0);
        // The first tap shows no ad.
        Assert.DoesNotContain("showAd", AndroidJavaObject.calls);
        Do("click PigBonus ClickBonus", "click PigBonus ClickBonus", "click PigBonus ClickBonus", "click PigBonus ClickBonus");

        // The fifth tap destroys the bonus object and shows an ad.
        Assert.True(Object.FindObjectOfType<PigBonus>() == null);
        Assert.Contains("showAd", AndroidJavaObject.calls);
        Play.NoException();
    }

    [Fact]
    public void GiftPlaneLandsInABoxThatOpensOnClick()
    {
        // Guide step 4: the gift plane is clicked while the guide still runs, and no plane
        // arrives.
        Board(4, 0);
        Do("click MergerGameView GiftCar");
        Assert.Equal(0, Slot(1).m_CarId);

        // Step 6 ends the guide, after which the same click delivers a gift.
        ControlsBase<UserBaseInfoControl>.Instance.setGuideStep(6);
        Do("click MergerGameView GiftCar", "wait 1.05");
        // After about a second a level-1 plane is in slot 1, while its gift box is still on the
        // board.
        Assert.Equal(1, Plane(1).m_CarLv);
        Image box = Play.Find<Image>("Canvas/MergerGameView/Gift(Clone)");
        // The box takes clicks until it is opened.
        Assert.True(box.raycastTarget);

        Do("click Gift ClickGift");
        // Opening stops the box taking further clicks. A second later it is destroyed.
        Assert.False(box.raycastTarget);
        Do("wait 1.05");
        Assert.True(box == null);
        Play.NoException();
    }

    /// <summary>
    /// The guide marks its current target by placing a Guide(Clone) object under that element of
    /// the board.
    /// </summary>
    static bool GuideOn(string target) => GameObject.Find("Canvas/MergerGameView/" + target + "/Guide(Clone)") != null;

    [Fact]
    public void GuideLeadsFromBuyToSlotOneToRoadThenOpensTheBoard()
    {
        // A fresh player, with the guide pointing at the buy button.
        NewPlayer();
        Assert.True(GuideOn("m_BuyCarBtn"));
        Do(Buy);
        Assert.True(GuideOn("m_BuyCarBtn"));
        Do(Buy);
        // After the second buy the guide moves from the buy button to slot 1.
        Assert.True(GuideOn("Park/park1") && !GuideOn("m_BuyCarBtn"));

        // The guided merge succeeds and moves the guide to step 4, which points at the road.
        Assert.Contains("合成成功", Do("drag 2 1"));
        Assert.Equal(4, Play.User.GuideStep);
        Assert.True(GuideOn("m_CarRoad") && !GuideOn("Park/park1"));

        // After about 5.6 s on the road the guide reaches step 6 and its object is gone.
        Do("wait 5.6");
        Assert.Equal(6, Play.User.GuideStep);
        Assert.True(Object.FindObjectOfType<Guide>() == null);

        // With the guide over, the speed-up, a buy and a move to an empty slot all work and print
        // no guide tip.
        string said = Do("click MergerGameView ClickSpeedUp", Buy, "drag 1 4");
        Assert.DoesNotContain(Guard, said);
        Assert.True(ViewBase<SpeedUpView>.Instance != null);
        // The bought plane took the lowest empty slot, 2, and the merged level-2 plane moved from
        // slot 1 to slot 4.
        Assert.Equal(1, Plane(2).m_CarLv);
        Assert.Equal(2, Plane(4).m_CarLv);
        Play.NoException();
    }

    [Fact]
    public void FighterButtonLoadsTheRoundAtNormalSpeed()
    {
        Saved(6, 0).UnlockCarLv = 3;
        Play.Load("MergerGameView");
        // A running speed-up is started so the test can check that switching views resets the time
        // scale.
        View.SpeedUpStart(150);

        // The command uses the view's method name ClcikFighter as written.
        Do("click MergerGameView ClcikFighter", "wait 0.1");

        Assert.True(ViewBase<FighterGameView>.Instance != null);
        // The board view is destroyed when the fighter round loads.
        Assert.True(View == null);
        Assert.Equal(1f, Time.timeScale);
        // The first two attribute levels of the save are 8 and 3; the 3 matches the unlock level
        // set above.
        Assert.Equal(new[] { 8, 3 }, Play.User.AttributeLvInfo[..2]);
        Play.NoException();
    }

    [Fact]
    public void EscapeExitsTheGame()
    {
        Board(6, 0);

        Do("key Escape");

        // Escape both makes the "exit" call and asks the application to quit.
        Assert.Contains("exit", AndroidJavaObject.calls);
        Assert.True(Application.quitRequested);
        Play.NoException();
    }

    [Fact]
    public void BoardComesBackAfterARestart()
    {
        NewPlayer(Buy, Buy);

        // Restarts the game and loads the board again, so everything checked below comes from the
        // stored save and not from live objects.
        Play.Restart();
        Play.Load("MergerGameView");

        Assert.Equal(1, Plane(1).m_CarLv);
        Assert.Equal(1, Plane(2).m_CarLv);
        Assert.Equal("785", View.m_TotalGold.text);
        Assert.Equal("132", View.m_BuyCarNeedGold.text);
        Assert.Equal(2, Play.User.GuideStep);
        // The guide step survives the restart, so the guide marker is back on slot 1.
        Assert.True(GuideOn("Park/park1"));
        Play.NoException();
    }
}
