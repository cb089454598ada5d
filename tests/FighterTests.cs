/*
 * Drives the fighter round end to end through the game's static entry points. Each test resets
 * with Play.NewGame, often through Round, and advances simulated time with EngineLoop.Frame or
 * Run. Touches, pointer moves, triggers and hits come in as Play.Run commands or as direct calls
 * on FighterGameView. The tests then check view fields, pooled objects found under the view's
 * parent transforms, UI text and Play.User. Helpers find objects by scene path; most tests end
 * with Play.NoException, and several call Play.Restart to check what was saved.
 */
using System.Linq;
using Engine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The view singletons, Play.User and the AndroidJavaObject flags are static and shared by all
/// tests, which is why each test starts a new game before anything else.
/// </summary>
public class FighterTests
{
    /// <summary>
    /// Scene paths for send commands and Find. In the stub, Transform.Find adds a missing child
    /// instead of returning null, so a wrong path passed to Find gives an empty object.
    /// </summary>
    const string View = "Canvas/FighterGameView/", BallPath = View + "Ball/ball(Clone)", GunPath = View + "Gun(Clone)";

    static FighterGameView F => ViewBase<FighterGameView>.Instance;
    /// <summary>
    /// Live balls and bullets are counted as components under the view's parents; a ball or bullet
    /// that is removed is expected to drop out of these arrays.
    /// </summary>
    static Ball[] Balls() => F.m_BallParent.GetComponentsInChildren<Ball>();
    static Bullet[] Bullets() => F.m_BulletParent.GetComponentsInChildren<Bullet>();
    static string Text(GameObject go, string path) => go.transform.Find(path).GetComponent<Text>().text;
    /// <summary>
    /// A missing Tips popup fails the pattern, so this gives false instead of throwing; the content
    /// text must match exactly.
    /// </summary>
    static bool Tip(string text) => GameObject.Find("Canvas/Tips(Clone)") is GameObject tip && Text(tip, "content") == text;

    // A round as the first touch starts it.
    static FighterGameView Round()
    {
        Play.NewGame();
        Play.Load("FighterGameView");
        // Calling GameStart before any touch lets a test change m_TargetBallNum afterwards, as the
        // spawn test does, and a later touch does not reset it.
        F.GameStart();
        return F;
    }

    // Holds the finger down for one frame: the first ball spawns at once.
    static Ball Hold(FighterGameView f)
    {
        f.onTouchEnter();
        EngineLoop.Frame();
        return Balls()[0];
    }

    static void Explode(Ball ball, int lv)
    {
        // m_Num 1 makes this direct BulletHit, with no bullet, finish the ball, so the level alone
        // decides what follows: in the split test level 3 splits in two and level 1 explodes.
        ball.m_Lv = lv;
        ball.m_Num = 1;
        ball.BulletHit();
    }

    // A ball that explodes drops a prop one time in 22.
    static PropItemView DropProp(FighterGameView f)
    {
        // Each explosion drops a prop with chance 1/22, so 600 explosions all miss with odds of
        // (21/22)^600, about 8 in 10^13; Single then checks that only one prop exists when the
        // loop stops.
        for (int i = 0; i < 600 && f.m_PropParent.GetComponentsInChildren<PropItemView>().Length == 0; i++)
        {
            Explode(Balls()[0], 2);
        }
        return f.m_PropParent.GetComponentsInChildren<PropItemView>().Single();
    }

    static CompleteView CompleteRound(FighterGameView f)
    {
        Ball ball = Hold(f);
        // One short of the target makes this explosion the last ball needed, since each explosion
        // adds one to m_BallNum (see the split test); the next frame brings up CompleteView.
        f.m_BallNum = f.m_TargetBallNum - 1;
        Explode(ball, 1);
        EngineLoop.Frame();
        return Object.FindObjectOfType<CompleteView>();
    }

    [Fact]
    public void RoundStartsFromTheBoardWithPoolsColoursAndTarget()
    {
        Play.NewGame();
        Play.User.UnlockCarLv = 3;
        Play.Load("MergerGameView");
        // Two frames after ClcikFighter the board singleton is null and the fighter one is set, so
        // the switch must finish within them.
        ViewBase<MergerGameView>.Instance.ClcikFighter();
        EngineLoop.Frame();
        EngineLoop.Frame();

        FighterGameView f = F;
        Assert.True(f != null && ViewBase<MergerGameView>.Instance == null);
        Assert.Same(PoolManager.Pools["Bullet"], f.m_BulletSpawnPool);
        Assert.Same(PoolManager.Pools["Ball"], f.m_BallSpawnPool);
        // Plane 3 gives levels 8 and 3. The speed test expects 13 and 8 for plane 8, and 7 and 1
        // after one upgrade from plane 1. This fits fire rate = plane level + 5 and firepower =
        // plane level.
        Assert.Equal(new[] { 8, 3, 0 }, Play.User.AttributeLvInfo);
        // The menu slides in and waits; the first touch starts the round and slides it out.
        EngineLoop.Run(0.5f);
        Assert.Equal(GameState.GAME_STANDBY, f.m_GameState);
        // -485 is the shown height and -900 the hidden one; each is reached within 0.5 s of its
        // slide starting.
        Assert.Equal(-485, f.m_LvUpPanel.localPosition.y, 3);
        Assert.Empty(Balls());

        // Level 1 numbers are 10..13, in the last colour band (up to 16): BallRGB row 10.
        Ball ball = Hold(f);
        Assert.Equal(GameState.GAME_GAMING, f.m_GameState);
        Assert.Equal(20, f.m_TargetBallNum);
        Assert.Equal("2", f.m_TargetLv.text);
        Assert.Equal(16, f.m_dictBallColorLv[10]);
        EngineLoop.Run(0.5f);
        Assert.Equal(-900, f.m_LvUpPanel.localPosition.y, 3);
        Assert.InRange(ball.m_Num, 10, 13);
        Assert.Equal(new Color(156 / 255f, 39 / 255f, 176 / 255f), ball.GetComponent<Image>().color);
        ball.m_Num = 2;
        // Refresh recolours from the new m_Num; 2 falls in a lower band, giving the second
        // expected colour.
        ball.Refresh();
        Assert.Equal(new Color(205 / 255f, 220 / 255f, 57 / 255f), ball.GetComponent<Image>().color);

        Play.User.Level = 60;
        // The level-60 target of 70 is read by starting again from GAME_STANDBY, the state a round
        // starts in.
        f.m_GameState = GameState.GAME_STANDBY;
        f.GameStart();
        Assert.Equal(70, f.m_TargetBallNum);
        Play.NoException();
    }

    [Fact]
    public void HoldingShootsAtTheFireRateSpawnsABallAndTheGunFollowsThePointer()
    {
        FighterGameView f = Round();
        // Moving the pointer with no touch leaves the gun at x -25 and spawns nothing.
        Play.Run("mouse 1000 0", "wait 0.2");
        Assert.Equal(-25, f.m_Gun.transform.localPosition.x);
        Assert.Empty(Balls());
        Assert.Empty(Bullets());

        // Fire rate 6: a shot each 1/6 s, that is each 9th frame of 0.02 s; 51 frames.
        Play.Run("click FighterGameView onTouchEnter", "wait 1");
        // Shots on frames 9, 18, 27, 36 and 45 of the 51 give 5 bullets, one per shot at rate 6.
        Assert.Equal(5, Bullets().Length);
        Assert.Single(Balls());
        Assert.Equal(310, f.m_Gun.transform.localPosition.x, 3);
        Assert.True(f.m_Gun.transform.localPosition.y > -100);
        Play.NoException();
    }

    [Fact]
    public void FireRateSetsBulletsPerShot()
    {
        FighterGameView f = Round();
        int[] attr = Play.User.AttributeLvInfo;
        int total = 0;
        // Each tuple is (fire rate, shots, bullets expected). The counts fit 15-shot cycles that
        // fire rate bullets in all, with one extra on the first (rate mod 15) shots. Rate 20 gives
        // 15 + 5, rate 27 gives 15 + 12, and rate 5 gives 1 on the first shot. Rate 200 would give
        // 14 on one shot, but 10 is expected, so a single shot is capped at 10.
        foreach ((int rate, int shots, int bullets) in new[] { (20, 15, 20), (27, 15, 27), (5, 1, 1), (200, 1, 10) })
        {
            attr[0] = rate;
            for (int i = 0; i < shots; i++)
            {
                f.Shot();
            }
            total += bullets;
            // No frame runs, so earlier bullets stay and the count is cumulative.
            Assert.Equal(total, Bullets().Length);
        }
        f.GameOver();
        f.Shot();
        Assert.Equal(total, Bullets().Length);
        Play.NoException();
    }

    [Fact]
    public void BallsSpawnEveryTwoSecondsWhileHeldWithinTheTargetAndTheScreenCap()
    {
        Play.NewGame();
        Play.User.Level = 5;
        Play.Load("FighterGameView");
        FighterGameView f = F;
        f.GameStart();
        f.m_TargetBallNum = 3;
        Hold(f);
        // At 1.9 s only the first ball exists; the next is due at 2 s.
        EngineLoop.Run(1.9f);
        Assert.Single(Balls());

        f.onTouchExit();
        EngineLoop.Run(3);
        Assert.Single(Balls());

        f.onTouchEnter();
        EngineLoop.Run(10);
        // 10 s of holding stops at the target of 3 balls created.
        Assert.Equal(3, f.m_CreateBallNum);
        Assert.Equal(3, f.CountBallNum());

        // From level 5 the weighted balls on screen stop new ones at 16.
        f.m_TargetBallNum = 100;
        EngineLoop.Run(60);
        // With the target raised to 100, 60 s leaves the weighted count between 16 and 23, so the
        // screen cap stops spawning, not the target.
        Assert.InRange(f.CountBallNum(), 16, 23);
        Play.NoException();
    }

    [Fact]
    public void BulletHitLowersTheNumberAndRaisesTheScore()
    {
        FighterGameView f = Round();
        Play.Run("click FighterGameView onTouchEnter", "wait 1");
        Ball ball = Balls()[0];
        int before = ball.m_Num;

        // The scripted hit leaves the ball 5 lower, puts the score at 5 to 10, updates both labels
        // and leaves no bullet.
        Play.Run("hit");

        Assert.Equal(before - 5, ball.m_Num);
        Assert.Equal(ball.m_Num.ToString(), ball.m_TxtNum.text);
        Assert.InRange(f.m_Score, 5, 10);
        Assert.Equal(f.m_Score.ToString(), f.m_TxtScore.text);
        Assert.Empty(Bullets());
        Play.NoException();
    }

    [Fact]
    public void BulletsVanishAtTheLineAndPassThroughBallsAfterGameOver()
    {
        FighterGameView f = Round();
        Ball ball = Hold(f);
        int num = ball.m_Num;
        f.Shot();
        Play.Run("send " + View + "Bullet/bullet(Clone) OnTriggerEnter2D " + View + "DestoryLine");
        Assert.Empty(Bullets());

        f.Shot();
        f.GameOver();
        // After GameOver a hit neither lowers the ball nor removes the bullet.
        Play.Run("hit");
        Assert.Equal(num, ball.m_Num);
        Assert.Single(Bullets());
        Play.NoException();
    }

    [Fact]
    public void ABallAtZeroSplitsInTwoAndTheSmallestExplodes()
    {
        FighterGameView f = Round();
        Ball ball = Hold(f);
        ball.m_Lv = 3;
        ball.m_InitNum = 12;
        ball.m_Num = 1;
        f.Shot();
        // At zero, a level-3 ball with m_InitNum 12 becomes two level-2 balls of 6 each, half of
        // 12; the split scores 1 or 2 and adds nothing to m_BallNum.
        Play.Run("hit");

        Ball[] halves = Balls();
        Assert.Equal(2, halves.Length);
        Assert.All(halves, b => Assert.Equal(6, b.m_Num));
        int[] sizes = halves.Select(b => b.m_Lv).ToArray();
        Assert.InRange(f.m_Score, 1, 2);
        Assert.Equal(0, f.m_BallNum);

        EngineLoop.Run(1.1f);
        Vector3 where = halves[1].transform.localPosition;
        Explode(halves[1], 1);
        EngineLoop.Frame();
        Assert.Single(Balls());
        Assert.Equal(1, f.m_BallNum);
        // One exploded ball out of the target of 20 fills the bar to 1/20 = 0.05.
        Assert.Equal(1 / 20f, f.m_Schedule.fillAmount, 4);
        Transform blast = f.m_BallParent.GetComponentsInChildren<Transform>().Single(t => t.name.StartsWith("Blast_Theme_03"));
        Assert.Equal(where, blast.localPosition);
        // The pool hands the ball back with a new spin in place of its old one: a quarter turn
        // in 2.5 s.
        Transform again = Balls()[0].transform;
        float z = again.localEulerAngles.z;
        EngineLoop.Run(1.1f);
        Assert.True(blast == null);
        EngineLoop.Run(1.4f);
        // Read 2.5 s after z (1.1 + 1.4 s). The formula turns a change of +90 or -90 into 90: z
        // going from 10 to 100 gives |90 - 180| = 90, and from 10 to 280 gives |270 - 180| = 90.
        Assert.Equal(90, System.Math.Abs((again.localEulerAngles.z - z + 360) % 360 - 180), 1);
        Play.NoException();
        Assert.Equal(new[] { 2, 2 }, sizes);
    }

    [Fact]
    public void APropDropsBlinksAndExpiresOrIsPickedUpByTheGun()
    {
        FighterGameView f = Round();
        Hold(f);
        f.onTouchExit();
        PropItemView prop = DropProp(f);
        Assert.InRange(prop.m_TypeId, 1, 3);
        Assert.Equal("zt_0" + prop.m_TypeId, prop.GetComponent<Image>().sprite.name);
        EngineLoop.Run(9.9f);
        Assert.True(prop != null);
        EngineLoop.Run(0.2f);
        // A prop lasts about 10 s: present at 9.9 s, gone by 10.1 s.
        Assert.True(prop == null);

        prop = DropProp(f);
        int type = prop.m_TypeId;
        Play.Run("send " + View + "m_PropParent/prop(Clone) OnTriggerEnter2D " + GunPath);
        Assert.True(prop == null);
        // Type 1 puts an ExplosionPropView under m_PropParent; types 2 and 3 show the indicator
        // m_PropState[type - 1].
        Assert.True(type == 1 ? f.m_PropParent.GetComponentsInChildren<ExplosionPropView>().Length == 1 : f.m_PropState[type - 1].activeSelf);
        Play.NoException();
    }

    [Fact]
    public void SpeedAndDeformationPowerUpsLastSevenSeconds()
    {
        FighterGameView f = Round();
        f.UsePropStart(3);
        Assert.True(f.m_PropState[2].activeSelf);
        // Rate 6 + 100 = 106: 7 bullets a shot, the first shot of the cycle 8.
        f.Shot();
        Assert.Equal(8, Bullets().Length);
        // Raises the base fire rate from 6 to 7 during the speed-up; 7 is what remains once both
        // power-ups end.
        f.ClickLvUpBtn(0);

        // Deformation: the plane 7 levels above the unlocked one (8: rate 13, firepower 8).
        f.UsePropStart(2);
        Assert.True(f.m_PropState[1].activeSelf);
        Assert.Equal(new[] { 13, 8 }, Play.User.AttributeLvInfo.Take(2));
        Image gun = f.m_Gun.transform.Find("gun").GetComponent<Image>();
        Assert.Equal("C-plane_08", gun.overrideSprite.name);
        EngineLoop.Run(3.5f);
        Assert.Equal(0.5f, f.m_PropState[1].transform.Find("fill").GetComponent<Image>().fillAmount, 1);

        EngineLoop.Run(3.6f);
        // 7.1 s after both began, both indicators are off, the levels are back to 7 and 1, and the
        // plane sprite is back to 01.
        Assert.False(f.m_PropState[1].activeSelf || f.m_PropState[2].activeSelf);
        Assert.Equal(new[] { 7, 1 }, Play.User.AttributeLvInfo.Take(2));
        Assert.Equal("C-plane_01", gun.overrideSprite.name);
        f.Shot();
        Assert.Equal(9, Bullets().Length);
        Play.NoException();
    }

    [Fact]
    public void ExplosionPowerUpSetsBallsInItsBlastToOne()
    {
        FighterGameView f = Round();
        Ball ball = Hold(f);
        f.UsePropStart(1);
        EngineLoop.Frame();
        ExplosionPropView explosion = f.m_PropParent.GetComponentsInChildren<ExplosionPropView>().Single();
        Assert.True(explosion.m_Explosion[0].activeSelf);

        Play.Run("send " + View + "m_PropParent/explosion(Clone)/explosion1 OnTriggerEnter2D " + BallPath);
        Assert.Equal(1, ball.m_Num);
        Assert.Equal("1", ball.m_TxtNum.text);
        EngineLoop.Run(1);
        // After 1 s the effect is at stage 4 with stage 0 off; after 2.1 s in all it is destroyed.
        Assert.True(explosion.m_Explosion[4].activeSelf && !explosion.m_Explosion[0].activeSelf);
        EngineLoop.Run(1.1f);
        Assert.True(explosion == null);
        Play.NoException();
    }

    [Fact]
    public void BounceOnThePlatformByBallSizeAndResetBallMovesItUp()
    {
        FighterGameView f = Round();
        Ball ball = Hold(f);
        Rigidbody2D body = ball.GetComponent<Rigidbody2D>();
        ball.m_Lv = 4;
        Play.Run("send " + BallPath + " OnCollisionEnter2D " + View + "PlatformBox");
        // The bounce speed fits 1.15 + 0.1 per ball level: 1.55 at level 4 and 1.25 at level 1.
        Assert.Equal(1.55f, body.velocity.y, 3);
        ball.m_Lv = 1;
        Play.Run("send " + BallPath + " OnCollisionEnter2D " + View + "PlatformBox");
        Assert.Equal(1.25f, body.velocity.y, 3);
        body.velocity = Vector2.zero;
        Play.Run("send " + BallPath + " OnCollisionEnter2D " + View + "DestoryLine");
        Assert.Equal(Vector2.zero, body.velocity);

        EngineLoop.Run(0.3f);
        f.m_BallParent.localPosition = new Vector3(100, 0);
        ball.transform.localPosition = new Vector3(30, -500);
        Play.Run("send " + View + "ResetBall OnTriggerExit2D " + BallPath);
        // Leaving ResetBall puts the ball at local y 750 and keeps x 30, even with m_BallParent
        // moved to x 100, and sends it slowly downward.
        Assert.Equal(new Vector3(30, 750), ball.transform.localPosition);
        Assert.InRange(body.velocity.y, -0.3f, -0.2f);
        Play.NoException();
    }

    [Fact]
    public void BallOnTheGunEndsTheRoundReviveByAdThenFail()
    {
        FighterGameView f = Round();
        Ball ball = Hold(f);
        string touch = "send " + BallPath + " OnTriggerEnter2D " + GunPath;
        Play.Run(touch);
        Assert.Equal(GameState.GAME_OVER, f.m_GameState);
        Assert.Equal(RigidbodyType2D.Static, ball.GetComponent<Rigidbody2D>().bodyType);
        Play.Run("wait 2.6");
        ReviveView revive = ViewBase<ReviveView>.Instance;
        Assert.True(revive != null);

        revive.ClickRevive();
        EngineLoop.Frame();
        // Without a finished ad the dialog stays, the tip shows and the round stays over.
        Assert.True(revive != null && Tip("广告未展示或跳过"));
        Assert.Equal(GameState.GAME_OVER, f.m_GameState);

        AndroidJavaObject.adFinishes = true;
        revive.ClickRevive();
        EngineLoop.Frame();
        Assert.True(revive == null);
        Assert.Equal(GameState.GAME_GAMING, f.m_GameState);
        Play.Run(touch);
        // A touch right after reviving does not end the round again.
        Assert.Equal(GameState.GAME_GAMING, f.m_GameState);

        Play.Run("wait 5", touch, "wait 2.6");
        // A touch 5 s later ends it for good: there is no second revive, only FailView after 2.6
        // s.
        Assert.True(Object.FindObjectOfType<ReviveView>() == null);
        Assert.True(Object.FindObjectOfType<FailView>() != null);
        Assert.False(f.m_IsRevive);
        Play.NoException();
    }

    [Fact]
    public void ReviveCountdownOpensTheFailDialogWhoseCloseGoesBackToTheBoard()
    {
        FighterGameView f = Round();
        f.GameOver();
        Play.Run("wait 2.6", "wait 4.8");
        ReviveView revive = ViewBase<ReviveView>.Instance;
        Assert.True(revive != null);
        // Fill near 0 at 4.8 s and the dialog gone 0.4 s later put the end of the countdown
        // between 4.8 and 5.2 s.
        Assert.InRange(revive.m_Fill.fillAmount, 0f, 0.1f);

        Play.Run("wait 0.4");
        Assert.True(revive == null);
        FailView fail = Object.FindObjectOfType<FailView>();
        Assert.Equal("第1关", fail.m_Lv.text);

        fail.ClickClose();
        EngineLoop.Frame();
        EngineLoop.Frame();
        Assert.True(F == null && ViewBase<MergerGameView>.Instance != null);
        // Closing the fail dialog returns to the board in two frames and keeps the level at 1.
        Assert.Equal(1, Play.User.Level);
        Play.NoException();
    }

    [Fact]
    public void LevelCompleteContinuesToTheBoardOrTriplesByAd()
    {
        FighterGameView f = Round();
        CompleteView complete = CompleteRound(f);
        Assert.Equal(GameState.GAME_COMPLETE, f.m_GameState);
        Assert.Equal(1f, f.m_Schedule.fillAmount);
        Assert.Equal("第1关", complete.m_Lv.text);
        Assert.Contains("showAd", AndroidJavaObject.calls);

        complete.ClickThree();
        EngineLoop.Frame();
        Assert.True(Tip("广告未展示或跳过") && F != null);
        Assert.Equal(1, Play.User.Level);

        complete.ClickContinue();
        EngineLoop.Frame();
        EngineLoop.Frame();
        Assert.True(F == null && ViewBase<MergerGameView>.Instance != null);
        Assert.Equal(2, Play.User.Level);
        Assert.Equal(22, Play.User.Diamond);

        Play.Load("FighterGameView");
        // Play.Load without NewGame keeps the user at level 2, and CompleteRound needs no
        // GameStart because Hold's first touch starts the round.
        complete = CompleteRound(F);
        AndroidJavaObject.adFinishes = true;
        complete.ClickThree();
        EngineLoop.Frame();
        EngineLoop.Frame();
        Assert.True(F == null && ViewBase<MergerGameView>.Instance != null);
        Assert.Equal(3, Play.User.Level);
        // Tripling by ad adds 6 diamonds, from 22 to 28, and advances the level to 3.
        Assert.Equal(28, Play.User.Diamond);
        Play.NoException();
    }

    [Fact]
    public void AttributeUpgradesCostFromTheTableThenTheFormulaAndNeedGold()
    {
        FighterGameView f = Round();
        f.ClickLvUpBtn(0);
        // The first fire-rate upgrade costs 14 (1000 to 986), sets rate 7 and shows the next cost,
        // 16.
        Assert.Equal(986, Play.User.Gold);
        Assert.Equal(7, Play.User.AttributeLvInfo[0]);
        Assert.Equal("16", Text(f.m_LvUpView[0], "btn/num"));
        Assert.Equal("7发/秒", Text(f.m_LvUpView[0], "attribute"));

        Play.User.AttributeLvInfo[1] = 10;
        f.ClickLvUpPanel(1);
        Assert.Equal("21", Text(f.m_LvUpView[1], "btn/num"));
        f.ClickLvUpBtn(1);
        Assert.Equal(965, Play.User.Gold);
        Assert.Equal("210%", Text(f.m_LvUpView[1], "attribute"));

        Play.User.Gold = 22;
        f.ClickLvUpBtn(1);
        EngineLoop.Frame();
        Assert.Equal(22, Play.User.Gold);
        Assert.Equal(11, Play.User.AttributeLvInfo[1]);
        Assert.True(Tip("金币不足"));
        // With 22 gold the next upgrade is refused: gold and level stay unchanged, the tip shows
        // and the button is disabled.
        Assert.False(f.m_LvUpView[1].transform.Find("btn").GetComponent<Button>().interactable);

        Play.NoException();
        Play.Restart();
        Assert.Equal(new[] { 7, 11, 0 }, Play.User.AttributeLvInfo);
    }

    [Fact]
    public void TheGunCollectsCoins()
    {
        FighterGameView f = Round();
        Play.User.AttributeLvInfo[2] = 10;
        // m_BallNum 11 makes the coming explosion one of the 11th to 15th balls.
        f.m_BallNum = 11;
        Ball ball = Hold(f);
        Vector3 where = ball.transform.localPosition;
        Explode(ball, 1);
        EngineLoop.Frame();
        GameObject coin = f.m_GoldParent.GetComponentsInChildren<Gold>().Single().gameObject;
        Assert.Equal(where, coin.transform.localPosition);
        Play.Run("send " + View + "Gold/Gold(Clone) OnTriggerEnter2D " + View + "PlatformBox");
        Assert.Equal(1000, Play.User.Gold);

        // 3 for the 11th to 15th ball, 1 for attribute level 10.
        Play.Run("send " + View + "Gold/Gold(Clone) OnTriggerEnter2D " + GunPath);
        int got = (int)Play.User.Gold - 1000;
        Assert.Equal(4, got);
        Assert.Equal(got + "￥", Text(f.m_GoldParent.gameObject, "txtGold(Clone)"));
        // Once collected, the coin's collider is off and the coin is destroyed within 0.7 s.
        Assert.False(coin.GetComponent<Collider2D>().enabled);
        EngineLoop.Run(0.7f);
        Assert.True(coin == null);
        Play.NoException();

        Play.Restart();
        Assert.Equal(1000 + got, Play.User.Gold);
    }

    [Fact]
    public void ThemeShopBuysPicksAndRandomStartsOnAnUnlockedTheme()
    {
        FighterGameView f = Round();
        f.ClickTheme();
        EngineLoop.Frame();
        ThemeView shop = ViewBase<ThemeView>.Instance;
        Assert.Equal("1/10", shop.m_UnlockSchedule.text);
        Assert.Equal("50", shop.m_BuyNeedGold.text);

        shop.ClickItem(5);
        // Picking a locked theme does not select it; buying does, for 50, and raises the next
        // price to 100.
        Assert.Equal(0, Play.User.SelectThemeId);
        shop.ClickBuy();
        Assert.Equal(950, Play.User.Gold);
        Assert.Equal(5, Play.User.SelectThemeId);
        Assert.Equal("100", shop.m_BuyNeedGold.text);

        Play.User.Gold = 99;
        shop.ClickItem(6);
        shop.ClickBuy();
        Assert.Equal(0, Play.User.ThemeUnlockInfo[6]);
        Assert.Equal(99, Play.User.Gold);

        shop.m_IsRandom.isOn = true;
        shop.ClickRandomState();
        shop.ClickClose();
        EngineLoop.Frame();
        Assert.Equal("Theme_06_01", f.m_Platform.GetComponent<Image>().sprite.name);
        Assert.Equal(new Color(1, 1, 1), f.m_TxtScore.color);
        EngineLoop.Run(0.35f);
        Assert.True(shop == null);
        Play.NoException();

        Play.Restart();
        Play.User.SelectThemeId = 3;
        Play.Load("FighterGameView");
        int theme = Play.User.SelectThemeId;
        // With random on, a restart moves off the locked id 3 to an unlocked theme, 0 or 5, whose
        // sprite number is id + 1.
        Assert.True(theme == 0 || theme == 5);
        Assert.Equal("Theme_0" + (theme + 1) + "_01", F.m_Platform.GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void GunShopBuysAndCloseSwitchesTheGunRandomStartsOnAnUnlockedGun()
    {
        FighterGameView f = Round();
        GameObject oldGun = f.m_Gun;
        f.ClickGun();
        EngineLoop.Frame();
        GunShopView shop = ViewBase<GunShopView>.Instance;
        shop.ClickItem(2);
        shop.ClickBuy();
        Assert.Equal(950, Play.User.Gold);
        Assert.Equal(1, Play.User.GunUnlockInfo[2]);
        Assert.Equal(2, Play.User.SelectGunId);
        Assert.Equal("2/10", shop.m_UnlockSchedule.text);

        Play.User.Gold = 99;
        shop.ClickItem(3);
        shop.ClickBuy();
        Assert.Equal(0, Play.User.GunUnlockInfo[3]);

        shop.m_IsRandom.isOn = true;
        shop.ClickRandomState();
        shop.ClickClose();
        EngineLoop.Run(0.35f);
        Assert.True(oldGun == null && shop == null);
        Assert.Equal("Gun_3(Clone)", f.m_Gun.name);
        // Within 0.35 s of closing, the old gun is destroyed and Gun_3, numbered id + 1 for the
        // selected id 2, sits directly under the view.
        Assert.Same(f.transform, f.m_Gun.transform.parent);
        Play.NoException();

        Play.Restart();
        Play.User.SelectGunId = 5;
        Play.Load("FighterGameView");
        // With random on, the locked id 5 is replaced on load by an unlocked gun, 0 or 2.
        Assert.Contains(Play.User.SelectGunId, new[] { 0, 2 });
    }

    [Fact]
    public void SoundAndVibrationSwitchesAreSavedAndVibrationOnlyWhenOn()
    {
        FighterGameView f = Round();
        AudioSource music = MonoManager.Instance.gameObject.GetComponents<AudioSource>().Single(s => s.loop);
        Assert.True(music.isPlaying);
        f.ClickSound();
        Assert.False(Play.User.SoundState);
        Assert.Equal("button_music_02", f.m_SoundBtn.sprite.name);
        Assert.False(music.isPlaying);
        f.ClickSound();
        Assert.True(music.isPlaying);
        f.ClickSound();

        f.ClickVibration();
        Assert.Equal("button_shock_02", f.m_VibrationBtn.sprite.name);
        f.Vibration();
        // With vibration off, Vibration() makes no vibrate call on the bridge.
        Assert.DoesNotContain("vibrate", AndroidJavaObject.calls);
        f.ClickVibration();
        Assert.Equal("button_shock_01", f.m_VibrationBtn.sprite.name);
        f.Vibration();
        Assert.Contains("vibrate", AndroidJavaObject.calls);
        Play.NoException();

        Play.Restart();
        Play.Load("FighterGameView");
        Assert.False(Play.User.SoundState);
        Assert.True(Play.User.VibrationState);
        Assert.Equal("button_music_02", F.m_SoundBtn.sprite.name);
    }
}
