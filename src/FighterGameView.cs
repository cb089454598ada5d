/*
 * Runs a touch-driven shooting round inside a Unity scene. While the pointer is held, FixedUpdate
 * drags the gun toward it and fires on a timer, and Update spawns weighted balls from the top
 * until a per-level budget is spent. Round flow is a small state machine in m_GameState: InitData
 * leaves it in standby, the first touch calls GameStart to switch to gaming, and GameOver or
 * RefreshSchedule end the round through pop-up dialogs, with Revive and Continue going back into
 * play. Player progress lives in the shared UserBaseInfoControl record, which the upgrade panel,
 * power-ups and random theme or gun choices read, change and save through SaveDataManager.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using Util;
using Engine;

/// <summary>
/// Holds the scene references wired in the inspector together with every per-round counter. Nearly
/// every method reads or writes the same UserBaseInfoControl and BallControl singletons, so their
/// state carries from round to round unless GameStart clears it.
/// </summary>
public class FighterGameView : ViewBase<FighterGameView>
{
    // 界面UI
    public GameObject m_Gun;
    /// <summary>
    /// Background holder for the theme; SwitchTheme swaps its own sprite and the sprite of its
    /// child named "Platform".
    /// </summary>
    public Transform m_Platform;
    /// <summary>
    /// Bullet, ball and gold containers are emptied by InitView and GameStart, which destroy every
    /// transform under them except those whose name matches the container's kind.
    /// </summary>
    public Transform m_BulletParent;
    public Transform m_BallParent;
    public Transform m_GoldParent;
    public Transform m_PropParent;
    /// <summary>
    /// Upgrade panels indexed by the same tag as AttributeLvInfo. ClickLvUpPanel keeps only the
    /// panel whose index equals the tag active, and InitData starts a looping wobble on each
    /// panel's "btn" child.
    /// </summary>
    public GameObject[] m_LvUpView;
    public Transform m_ScorePanel;
    public Transform m_BtnPanel;
    public Transform m_LvUpPanel;
    public Transform m_Finger;
    public GameObject m_Logo;
    public GameObject m_Guide;
    /// <summary>
    /// Power-up indicators: index 1 is the deformation bar and index 2 the speed bar, each with a
    /// "fill" child image that Update drains from 1 to 0 over 7 seconds.
    /// </summary>
    public GameObject[] m_PropState;
    public Text m_Gold;
    public Text m_TxtScore;
    public Text m_Lv;
    public Text m_TargetLv;
    public Text m_Tips;
    /// <summary>
    /// Round progress bar; RefreshSchedule sets its fill to m_BallNum / m_TargetBallNum, and
    /// GameStart puts it back to 0.
    /// </summary>
    public Image m_Schedule;
    public Image m_SoundBtn;
    public Image m_VibrationBtn;
    /// <summary>
    /// Dark overlay: onTouchExit fades it to alpha 160/255 (about 0.63) and onTouchEnter fades it
    /// to fully transparent, each over 0.5 s.
    /// </summary>
    public Image m_Mask;
    // 游戏全局变量
    public GameState m_GameState;
    /// <summary>
    /// Set once a revive has been used in the current round. GameOver reads it to choose between
    /// the revive dialog and the fail dialog, and GameStart clears it.
    /// </summary>
    public bool m_IsRevive;
    /// <summary>
    /// Looping finger-ring tween of the guide; GuideAnimation kills and replaces it, and
    /// HideAnimation kills it and clears the field.
    /// </summary>
    private Tween m_GuideTween;
    /// <summary>
    /// Holds only the most recent launch sequence from CreateBall; each new ball overwrites it.
    /// </summary>
    public Tween m_CreateBallTween;
    /// <summary>
    /// True between onTouchEnter and onTouchExit; it gates firing and pointer tracking in
    /// FixedUpdate and ball spawning in CreateBall.
    /// </summary>
    public bool m_isMouseDown = false;
    /// <summary>
    /// Start replaces this value with 1 / shoot-speed level, floored at 0.05 s, and ClickLvUpBtn
    /// recomputes it after an upgrade.
    /// </summary>
    private float m_ShotInterval = 0.000003f;
    /// <summary>
    /// Builds up fixed-step time only while the pointer is held and keeps its value on release, so
    /// leftover time counts toward the next press.
    /// </summary>
    private float m_ShotTime;
    /// <summary>
    /// Minimum seconds between ball spawns while balls exist; CreateBall skips the timer check when
    /// BallControl holds no balls.
    /// </summary>
    private float m_BallInterval = 2f;
    /// <summary>
    /// Seconds since the last spawn. GameStart presets it to m_BallInterval, so the next Update,
    /// which adds deltaTime first, passes the spawn check at once.
    /// </summary>
    private float m_BallTime;
    /// <summary>
    /// Time since the score text last pulsed, so AddScore animates at most once every 0.2 s however
    /// often it is called.
    /// </summary>
    private float m_ScoreTime;
    /// <summary>
    /// Time since the gun sprite was last put back at m_GunPos; ShotBullet does this at most every
    /// 0.1 s.
    /// </summary>
    private float m_GunTime;
    public int m_Score;
    /// <summary>
    /// Spawn budget for the round in weight units, where level 1 to 4 balls count 1, 2, 4 and 8.
    /// GameStart sets it to player level + 19, capped at 70.
    /// </summary>
    public int m_TargetBallNum;
    /// <summary>
    /// Progress toward m_TargetBallNum; RefreshSchedule completes the round once it reaches the
    /// target.
    /// </summary>
    public int m_BallNum;
    private int m_SecondBulletNum = 3;
    /// <summary>
    /// Position in the 15-shot cycle that Shot uses to spread remainder bullets; ShotBullet
    /// increments it after each volley, and Shot wraps it at 15.
    /// </summary>
    private int m_BulletRow;
    /// <summary>
    /// Running total of bullets spawned by ShotBullet.
    /// </summary>
    private int m_RowBulletCount;
    /// <summary>
    /// Weight units spawned so far this round, using the same 1, 2, 4, 8 weights as CountBallNum;
    /// CreateBall stops spawning once this reaches m_TargetBallNum.
    /// </summary>
    public int m_CreateBallNum;
    /// <summary>
    /// True for 5 seconds after Revive.
    /// </summary>
    public bool m_Invincible;
    /// <summary>
    /// Tag of the upgrade panel last opened; RefreshView redraws that panel.
    /// </summary>
    private int m_LvUpTag;
    /// <summary>
    /// Extra shoot-speed points that Shot adds to the upgrade level: 100 during the speed power-up
    /// and 0 otherwise.
    /// </summary>
    private int m_PropSpeed;
    private bool m_IsSpeedProp;
    /// <summary>
    /// Remaining seconds of the speed power-up, started at 7 by UsePropStart and counted down in
    /// Update.
    /// </summary>
    private float m_SpeedPropTime;
    private bool m_IsDeformationProp;
    // Fire-rate and firepower levels held before the deformation power-up, put back at its end.
    private int[] m_AttributeLvBefore;
    /// <summary>
    /// Remaining seconds of the deformation power-up, started at 7 by UsePropStart and counted down
    /// in Update.
    /// </summary>
    private float m_DeformationPropTime;
    public SpawnPool m_BulletSpawnPool;
    public SpawnPool m_BallSpawnPool;
    /// <summary>
    /// Per-color value keyed like BallControl.m_dictBallRgb and rebuilt by GameStart from the
    /// player level.
    /// </summary>
    public Dictionary<int, int> m_dictBallColorLv = new Dictionary<int, int>();
    /// <summary>
    /// Rest position of the gun's "gun" child, recorded whenever a gun is created so that
    /// ShotBullet can snap it back.
    /// </summary>
    private Vector3 m_GunPos;
    /// <summary>
    /// Count of remainder shots used so far in the current 15-shot cycle; Shot resets it together
    /// with m_BulletRow.
    /// </summary>
    private int m_BulletCount;

    private void Start()
    {
        // Time.timeScale is global and outlives scenes, so it is forced back to 1 before any timer
        // or tween starts.
        Time.timeScale = 1;
        // Pools are looked up by name, so the "Bullet" and "Ball" pools must exist; ShotBullet and
        // CreateBall spawn their "bullet" and "ball" prefabs from them.
        m_BulletSpawnPool = PoolManager.Pools["Bullet"];
        m_BallSpawnPool = PoolManager.Pools["Ball"];
        InitData();
        AudioManager.PlayBGM("bgm");
        // Example: shoot-speed level 10 gives one Shot every 0.1 s, while level 25 would give 0.04
        // s, which the floor below raises to 0.05 s.
        m_ShotInterval = 1f/ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.AttributeLvInfo[(int)DEFINE.AttributeType.ShootSpeed];
        if (m_ShotInterval <= 0.05f)
            m_ShotInterval = 0.05f;
    }

    private void Update()
    {
        // These timers grow every frame in any game state, and each consumer resets its own.
        m_BallTime += Time.deltaTime;
        m_ScoreTime += Time.deltaTime;
        m_GunTime += Time.deltaTime;

        // Spawning is tried every frame once the interval has passed. CreateBall leaves m_BallTime
        // untouched when it returns early, so it is retried on each following frame.
        if (m_BallTime >= m_BallInterval && m_GameState == GameState.GAME_GAMING)
            CreateBall();
        // Power-up countdowns use scaled frame time, so a 7-second power-up lasts 7 game seconds.
        if (m_IsSpeedProp)
        {
            if (m_SpeedPropTime > 0)
            {
                m_SpeedPropTime -= Time.deltaTime;
                // Fill ratio: with 3.5 s left the bar shows 3.5 / 7 = 0.5.
                m_PropState[2].transform.Find("fill").GetComponent<Image>().fillAmount = m_SpeedPropTime / 7f;
            }
            else
            {
                // UsePropEnd(3) clears m_IsSpeedProp, so this branch runs once per activation.
                UsePropEnd(3);
            }
        }
        if (m_IsDeformationProp)
        {
            if (m_DeformationPropTime > 0)
            {
                m_DeformationPropTime -= Time.deltaTime;
                m_PropState[1].transform.Find("fill").GetComponent<Image>().fillAmount = m_DeformationPropTime / 7f;
            }
            else
            {
                // Ends deformation, which puts back the attribute levels saved when it began.
                UsePropEnd(2);
            }
        }
    }

    private void FixedUpdate()
    {
        // Runs in the physics step, where Time.deltaTime returns the fixed step. The shot timer
        // therefore advances in fixed ticks, and Shot runs at most once per tick.
        if (m_isMouseDown)
        {
            onTouchMove(Input.mousePosition);

            m_ShotTime += Time.deltaTime;
            if (m_ShotTime >= m_ShotInterval)
            {
                // The timer is set to 0 rather than reduced by the interval, so any time past the
                // interval is dropped.
                m_ShotTime = 0;
                Shot();
            }
        }
    }

    #region 界面初始化
    /// <summary>
    /// 数据初始化
    /// </summary>
    public void InitData()
    {
        // 加载小球颜色数值
        ControlsBase<BallControl>.Instance.LoadBallRgbDefine();
        // 加载目标小球数值
        ControlsBase<BallControl>.Instance.LoadTargetBallDefine();

        // 音效开关状态
        if (ControlsBase<UserBaseInfoControl>.Instance.getSoundState())
            m_SoundBtn.sprite = ResourcesLoad.Load<Sprite>("Texture/Fighter/UI/Main_Screen/button_music_01");
        else
            m_SoundBtn.sprite = ResourcesLoad.Load<Sprite>("Texture/Fighter/UI/Main_Screen/button_music_02");

        // 震动开关状态
        if (ControlsBase<UserBaseInfoControl>.Instance.getVibrationState())
            m_VibrationBtn.sprite = ResourcesLoad.Load<Sprite>("Texture/Fighter/UI/Main_Screen/button_shock_01");
        else
            m_VibrationBtn.sprite = ResourcesLoad.Load<Sprite>("Texture/Fighter/UI/Main_Screen/button_shock_02");

        // 界面UI初始化
        RefreshView();
        // Selects upgrade panel 0 and tints the logo to match it.
        ClickLvUpPanel(0);

        // 随机背景主题
        RandomTheme();
        // 随机炮台
        RandomGun();

        // 动画特效
        DOTween.Sequence().AppendInterval(0.05f).AppendCallback(() =>
        {
            // After a 0.05 s delay the menu slides in, and then the wobble loops start.
            ShowAnimation();
            DOTween.Sequence().AppendCallback(() =>
            {
                // Each wobble cycle waits 3 s and then rocks the tips text to +5, -5, +5, -5 and
                // back to 0 degrees in 0.2 s steps. One cycle lasts 4 s, and SetLoops(-1) repeats
                // it forever.
                DOTween.Sequence().Append(DOTween.Sequence().AppendInterval(3f).Append(m_Tips.transform.DOLocalRotate(new Vector3(0, 0, 5), 0.2f)).Append(m_Tips.transform.DOLocalRotate(new Vector3(0, 0, -5), 0.2f)).Append(m_Tips.transform.DOLocalRotate(new Vector3(0, 0, 5), 0.2f)).Append(m_Tips.transform.DOLocalRotate(new Vector3(0, 0, -5), 0.2f)).Append(m_Tips.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.2f))).SetLoops(-1);
                // The same 4-second wobble, applied to the guide's "Text" child.
                DOTween.Sequence().Append(DOTween.Sequence().AppendInterval(3f).Append(m_Guide.transform.Find("Text").DOLocalRotate(new Vector3(0, 0, 5), 0.2f)).Append(m_Guide.transform.Find("Text").DOLocalRotate(new Vector3(0, 0, -5), 0.2f)).Append(m_Guide.transform.Find("Text").DOLocalRotate(new Vector3(0, 0, 5), 0.2f)).Append(m_Guide.transform.Find("Text").DOLocalRotate(new Vector3(0, 0, -5), 0.2f)).Append(m_Guide.transform.Find("Text").DOLocalRotate(new Vector3(0, 0, 0), 0.2f))).SetLoops(-1);
            }).AppendInterval(0.5f).AppendCallback(() =>
            {
                // These loops start 0.5 s after the tips and guide wobble, so the upgrade buttons
                // rock out of step with them.
                for (int i = 0; i < m_LvUpView.Length; i++)
                {
                    int viewIndex = i;
                    DOTween.Sequence().Append(DOTween.Sequence().AppendInterval(3f).Append(m_LvUpView[viewIndex].transform.Find("btn").DOLocalRotate(new Vector3(0, 0, 5), 0.2f)).Append(m_LvUpView[viewIndex].transform.Find("btn").DOLocalRotate(new Vector3(0, 0, -5), 0.2f)).Append(m_LvUpView[viewIndex].transform.Find("btn").DOLocalRotate(new Vector3(0, 0, 5), 0.2f)).Append(m_LvUpView[viewIndex].transform.Find("btn").DOLocalRotate(new Vector3(0, 0, -5), 0.2f)).Append(m_LvUpView[viewIndex].transform.Find("btn").DOLocalRotate(new Vector3(0, 0, 0), 0.2f))).SetLoops(-1);
                }
            });
        });

        // 游戏开始
        // The view waits in standby with its menu shown; the first touch starts the round
        // (onTouchEnter calls GameStart, which hides the menu).
        m_GameState = GameState.GAME_STANDBY;
    }

    /// <summary>
    /// Returns the view to the menu. It stops spawning by going back to standby, clears spawned
    /// objects, slides the menu back in and hides the score panel. Unlike GameStart, it leaves
    /// BallControl and the score as they are.
    /// </summary>
    public void InitView()
    {
        m_BallTime = 0;
        m_GameState = GameState.GAME_STANDBY;

        foreach (Transform child in m_BulletParent.GetComponentsInChildren<Transform>())
        {
            // GetComponentsInChildren includes the container itself, so the name check keeps the
            // container alive when its name matches. Destroy takes effect at the end of the frame.
            if (child.name != "Bullet")
                Destroy(child.gameObject);
        }
        foreach (Transform child in m_BallParent.GetComponentsInChildren<Transform>())
        {
            if (child.name != "Ball")
                Destroy(child.gameObject);
        }
        foreach (Transform child in m_GoldParent.GetComponentsInChildren<Transform>())
        {
            if (child.name != "Gold")
                Destroy(child.gameObject);
        }

        ShowAnimation();
        m_ScorePanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// 切换主题
    /// </summary>
    public void SwitchTheme()
    {
        // Theme sprites are found by path from SelectThemeId + 1; for id 0 the background loads
        // ".../Theme_01_01" and the platform ".../Theme_01_02".
        m_Platform.GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/Fighter/UI/Theme/Theme_01/Theme_0" + (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.SelectThemeId + 1) + "_01");
        m_Platform.Find("Platform").GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/Fighter/UI/Theme/Theme_01/Theme_0" + (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.SelectThemeId + 1) + "_02");
        // Resizes the platform image to the pixel size of its new sprite.
        m_Platform.Find("Platform").GetComponent<Image>().SetNativeSize();
    }

    /// <summary>
    /// 切换炮台
    /// </summary>
    public void SwitchGun()
    {
        // Replaces the current gun outright, and anything parented under the old gun is destroyed
        // with it.
        if (m_Gun != null)
        {
            Destroy(m_Gun);
            m_Gun = null;
        }
        // The prefab is picked by SelectGunId + 1, so id 0 loads "Prefab/Gun/Gun_1". Parenting
        // with worldPositionStays false keeps the prefab's local layout under this view.
        m_Gun = Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Gun/Gun_" + (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.SelectGunId + 1)));
        m_Gun.transform.SetParent(transform, false);
        m_Gun.transform.localPosition = new Vector3(0, -200);
        // Recorded here so that ShotBullet can put the gun sprite back at this spot.
        m_GunPos = m_Gun.transform.Find("gun").localPosition;

        // Restarts the finger guide, which also moves the new gun to x = -25.
        GuideAnimation();
    }
    #endregion

    #region 游戏主逻辑
    /// <summary>
    /// 游戏开始
    /// </summary>
    public void GameStart()
    {
        // Accepts only standby (first start) or complete (next round). Touches during play or
        // after game over do nothing, which matters because onTouchEnter calls this on every
        // touch.
        if (m_GameState == GameState.GAME_STANDBY || m_GameState == GameState.GAME_COMPLETE)
        {
            // 清空上一局数据
            ControlsBase<BallControl>.Instance.Clear();
            m_dictBallColorLv.Clear();
            // Same clearing as InitView; BallControl and the color table are emptied just above so
            // that no data from the last round survives.
            foreach (Transform child in m_BulletParent.GetComponentsInChildren<Transform>())
            {
                if (child.name != "Bullet")
                    Destroy(child.gameObject);
            }
            foreach (Transform child in m_BallParent.GetComponentsInChildren<Transform>())
            {
                if (child.name != "Ball")
                    Destroy(child.gameObject);
            }
            foreach (Transform child in m_GoldParent.GetComponentsInChildren<Transform>())
            {
                if (child.name != "Gold")
                    Destroy(child.gameObject);
            }
            // 设置小球的目标数量
            m_TargetBallNum = ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.Level + 19;
            // Example: level 1 gives a budget of 20, and level 51 or higher hits the cap of 70.
            if (m_TargetBallNum > 70)
                m_TargetBallNum = 70;
            // 设置小球的颜色权重
            foreach (KeyValuePair<int, BallRGBDefine> pair in ControlsBase<BallControl>.Instance.m_dictBallRgb)
            {
                // The int cast applies to the whole product, and both divisions truncate. Example
                // at level 1: 4 × 12 × 4^1.4 ≈ 48 × 6.96 ≈ 334. Dividing by 20 gives 16, and
                // dividing by (11 - key) gives 1 for key 1 and 16 for key 10.
                m_dictBallColorLv[pair.Key] = (int)((ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.Level + 3) * 12 * Mathf.Pow(ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.Level + 3, 1.4f)) / (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.Level + 19) / (11 - pair.Key);
            }

            // Presetting the timer lets the first ball spawn on the next frame instead of after 2
            // s.
            m_BallTime = m_BallInterval;
            m_BallNum = 0;
            m_CreateBallNum = 0;
            // A new round offers its own revive.
            m_IsRevive = false;
            // The score resets only when leaving standby, so after a completed round it carries
            // into the next one.
            if (m_GameState == GameState.GAME_STANDBY)
                m_Score = 0;
            m_Schedule.fillAmount = 0;
            m_TxtScore.text = m_Score.ToString();
            m_Lv.text = ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.Level.ToString();
            m_TargetLv.text = (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.Level + 1).ToString();

            // Shot, CreateBall and Update's spawn check all require GAME_GAMING, so play begins
            // here.
            m_GameState = GameState.GAME_GAMING;
            HideAnimation();
            m_ScorePanel.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 鼠标按下触发
    /// </summary>
    public void onTouchEnter()
    {
        // The flag is set before GameStart is called, so the first touch both starts the round and
        // starts firing in the same press.
        m_isMouseDown = true;

        m_Tips.gameObject.SetActive(false);
        m_Mask.GetComponent<Image>().DOColor(new Color(0, 0, 0, 0), 0.5f);
        // While touching, the gun's "TallBlueFire" child is shown at twice the scale it gets on
        // release (100 against 50).
        if (m_Gun != null)
            m_Gun.transform.Find("TallBlueFire").transform.localScale = new Vector3(100, 100, -50);
        // 加减速
        foreach (var ball in ControlsBase<BallControl>.Instance.GetAllBallObj())
        {
            // Brings back balls that onTouchExit slowed. A ball whose velocity components both lie
            // inside (-1, 1) is sped up ten times, so 0.02 becomes 0.2. Any ball not falling at
            // least 0.1 is then given a y velocity of -0.1 so that it keeps moving down.
            if(ball.GetComponent<Rigidbody2D>().velocity.x>-1&&ball.GetComponent<Rigidbody2D>().velocity.x<1&&ball.GetComponent<Rigidbody2D>().velocity.y > -1 && ball.GetComponent<Rigidbody2D>().velocity.y < 1)
                ball.GetComponent<Rigidbody2D>().velocity *= 10;
            if (ball.GetComponent<Rigidbody2D>().velocity.y > -0.1f)
                ball.GetComponent<Rigidbody2D>().velocity = new Vector2(ball.GetComponent<Rigidbody2D>().velocity.x, -0.1f);
        }
        GameStart();
    }

    /// <summary>
    /// 鼠标移动触发
    /// </summary>
    /// <param name="pos"></param>
    public void onTouchMove(Vector3 pos)
    {
        // After game over the gun stops following the pointer, even though FixedUpdate keeps
        // calling this while the pointer is held.
        if (m_GameState == GameState.GAME_OVER)
            return;

        Vector3 oldPos = m_Gun.transform.localPosition;   // 当前位置

        // The pointer's world point takes the gun's own depth, so the lerp below moves the gun
        // only in the screen plane.
        Vector3 tempPos = Camera.main.ScreenToWorldPoint(Input.mousePosition); // 目标位置
        tempPos.z = m_Gun.transform.position.z;
        Vector2 direction = tempPos - m_Gun.transform.position;  // 目标方向

        // Each call closes a fraction deltaTime × 15 of the remaining gap. Called from
        // FixedUpdate, a 0.02 s step would close 30% of the gap per tick, easing the gun toward
        // the pointer.
        m_Gun.transform.position = Vector3.Lerp(m_Gun.transform.position,tempPos,Time.deltaTime*15);

        Vector3 newPos = m_Gun.transform.localPosition;   // 当前位置
        float dis = newPos.x - oldPos.x;  // 横向移动距离

        // Keeps the gun inside a band 720 units wide around its parent's center; a 100-unit-wide
        // gun is held to local x from -310 to 310. The two-argument Vector3 sets z to 0 when
        // clamping.
        if (m_Gun.transform.localPosition.x >= 360 - m_Gun.GetComponent<RectTransform>().sizeDelta.x / 2)
            m_Gun.transform.localPosition = new Vector3(360 - m_Gun.GetComponent<RectTransform>().sizeDelta.x / 2, m_Gun.transform.localPosition.y);
        if (m_Gun.transform.localPosition.x <= -360 + m_Gun.GetComponent<RectTransform>().sizeDelta.x / 2)
            m_Gun.transform.localPosition = new Vector3(-360 + m_Gun.GetComponent<RectTransform>().sizeDelta.x / 2, m_Gun.transform.localPosition.y);
    }

    /// <summary>
    /// 鼠标抬起触发
    /// </summary>
    public void onTouchExit()
    {
        // Releasing stops firing, and since CreateBall requires the flag it also stops spawning;
        // balls keep moving at a tenth of their speed.
        m_isMouseDown = false;

        m_Mask.GetComponent<Image>().DOColor(new Color(0, 0, 0, 160f/255f), 0.5f);
        if (m_Gun != null)
            m_Gun.transform.Find("TallBlueFire").transform.localScale = new Vector3(50, 50, -25);
        foreach (var ball in ControlsBase<BallControl>.Instance.GetAllBallObj())
        {
            // Divides every ball's velocity by 10. onTouchEnter multiplies only slow balls back
            // up, so the two stay paired as long as each press follows a release.
            ball.GetComponent<Rigidbody2D>().velocity /= 10;
        }
    }

    /// <summary>
    /// 显示动画
    /// </summary>
    public void ShowAnimation()
    {
        // A DOFade with duration 0 hides the logo at once, so it can fade in while dropping from y
        // 450 to 350 and then settling at 320.
        m_Logo.GetComponent<Image>().DOFade(0, 0);
        m_Logo.transform.Find("logo").GetComponent<Image>().DOFade(0, 0);
        m_Logo.transform.localPosition = new Vector3(0, 450);
        DOTween.Sequence().AppendCallback(() =>
        {
            m_Logo.GetComponent<Image>().DOFade(1, 0.25f);
            m_Logo.transform.Find("logo").GetComponent<Image>().DOFade(1, 0.25f);
        }).Append(m_Logo.transform.DOLocalMove(new Vector3(0, 350), 0.2f)).Append(m_Logo.transform.DOLocalMove(new Vector3(0, 320), 0.05f));
        // The guide slides in from x -720, the button panel down from y 900 to 580, and the
        // upgrade panel up from -900 to -485, each over 0.25 s; HideAnimation plays the same moves
        // in reverse.
        m_Guide.transform.localPosition = new Vector3(-720, 0);
        m_Guide.transform.DOLocalMove(new Vector3(0, 0), 0.25f);
        m_BtnPanel.transform.localPosition = new Vector3(0, 900);
        m_BtnPanel.transform.DOLocalMove(new Vector3(0, 580), 0.25f);
        m_LvUpPanel.transform.localPosition = new Vector3(0, -900);
        m_LvUpPanel.transform.DOLocalMove(new Vector3(0, -485), 0.25f);
        GuideAnimation();
    }

    /// <summary>
    /// 隐藏动画
    /// </summary>
    public void HideAnimation()
    {
        // Snaps every element to its shown position first, so each hide move always starts from
        // the same place even if ShowAnimation's tweens are still running.
        m_Logo.GetComponent<Image>().DOFade(1, 0);
        m_Logo.transform.Find("logo").GetComponent<Image>().DOFade(1, 0);
        m_Logo.transform.localPosition = new Vector3(0, 320);
        DOTween.Sequence().AppendCallback(() =>
        {
            m_Logo.GetComponent<Image>().DOFade(0, 0.25f);
            m_Logo.transform.Find("logo").GetComponent<Image>().DOFade(0, 0.25f);
        }).Append(m_Logo.transform.DOLocalMove(new Vector3(0, 450), 0.25f));
        m_Guide.transform.localPosition = new Vector3(0, 0);
        m_Guide.transform.DOLocalMove(new Vector3(-720, 0), 0.25f);
        m_BtnPanel.transform.localPosition = new Vector3(0, 580);
        m_BtnPanel.transform.DOLocalMove(new Vector3(0, 900), 0.25f);
        m_LvUpPanel.transform.localPosition = new Vector3(0, -485);
        m_LvUpPanel.transform.DOLocalMove(new Vector3(0, -900), 0.25f);

        // 隐藏指导手指动画
        m_GuideTween.Kill();
        // Cleared so that GuideAnimation sees no finger tween running.
        m_GuideTween = null;
    }

    /// <summary>
    /// Restarts the finger hint by killing any running loop and then sliding the ring from x -150
    /// to 150 and back with ease-in-out, 2 s each way, forever. It also puts the gun at x = -25, so
    /// m_Gun must be set.
    /// </summary>
    public void GuideAnimation()
    {
        if (m_GuideTween != null)
        {
            m_GuideTween.Kill();
            m_GuideTween = null;
        }
        m_Guide.transform.Find("scrollBar").Find("fingerRing").localPosition = new Vector3(-150, 0);
        m_GuideTween = DOTween.Sequence()
            .Append(m_Guide.transform.Find("scrollBar").Find("fingerRing").DOBlendableLocalMoveBy(new Vector3(300, 0), 2).SetEase(Ease.InOutQuad))
            .Append(m_Guide.transform.Find("scrollBar").Find("fingerRing").DOBlendableLocalMoveBy(new Vector3(-300, 0), 2).SetEase(Ease.InOutQuad)).SetLoops(-1);
        m_Gun.transform.localPosition = new Vector3(-25, m_Gun.transform.localPosition.y);
    }
    
    /// <summary>
    /// 使用道具
    /// </summary>
    /// <param name="type">1分裂 2变形 3加速</param>
    public void UsePropStart(int type)
    {
        // The sound plays for every type, including unknown ones, which then do nothing.
        AudioManager.PlayEffectAudio("lvup", false);
        switch (type)
        {
            case 1:
                // Type 1 only instantiates an explosion prefab under m_PropParent, and
                // UsePropEnd(1) does nothing.
                GameObject explosion = Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Prop/explosion"));
                explosion.transform.SetParent(m_PropParent, false);
                break;
            case 2:
                GameObject effect = Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Effect/Bonus_Cloud_Effect_01"));
                effect.transform.SetParent(m_Gun.transform.parent, false);
                effect.transform.localPosition = m_Gun.transform.localPosition;
                // The cloud effect is destroyed after 2 × timeScale seconds, which is 2 s at
                // normal speed.
                DOTween.Sequence().AppendInterval(2 * Time.timeScale).AppendCallback(() =>
                {
                    Destroy(effect);
                });
                // The snapshot is taken only on the first activation. Triggering the power-up
                // again while it is active refreshes the 7-second timer but keeps the levels from
                // before the first activation, so UsePropEnd puts back the real values.
                if (!m_IsDeformationProp)
                    m_AttributeLvBefore = (int[])ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.AttributeLvInfo.Clone();
                m_IsDeformationProp = true;
                m_DeformationPropTime = 7f;
                m_PropState[1].SetActive(true);
                // The deformation power-up borrows stats from 7 car levels above the unlocked one,
                // capped at 40. The tables are indexed carLv - 1, so they need at least 40 entries.
                int carLv = ControlsBase<UserBaseInfoControl>.Instance.getUnlockCarLv() + 7;
                if (carLv > 40)
                    carLv = 40;
                // This writes straight into the saved attribute levels. UsePropEnd(2) puts back
                // the levels held before.
                ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.AttributeLvInfo[(int)DEFINE.AttributeType.ShootSpeed] = ControlsBase<CarControl>.Instance.m_ShootSpeed[carLv - 1];
                ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.AttributeLvInfo[(int)DEFINE.AttributeType.Firepower] = ControlsBase<CarControl>.Instance.m_Firepower[carLv - 1];
                // Example: unlocked car level 30 gives carLv 37 and sprite "C-plane_37", and
                // unlocked levels of 33 and above all clamp to 40. Shot reads the new levels on
                // its next call, while m_ShotInterval keeps its current value.
                m_Gun.transform.Find("gun").GetComponent<Image>().overrideSprite = ResourcesLoad.Load<Sprite>("Texture/Plane/C-plane_" + string.Format("{0:D2}",carLv));
                break;
            case 3:
                // Adds 100 to the effective rate in Shot for 7 s. For example, level 10 becomes
                // 110, which Shot turns into 7 bullets per shot with a remainder of 5.
                m_IsSpeedProp = true;
                m_SpeedPropTime = 7f;
                m_PropSpeed = 100;
                m_PropState[2].SetActive(true);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 道具结束
    /// </summary>
    /// <param name="type">1分裂 2变形 3加速</param>
    public void UsePropEnd(int type)
    {
        // Types 2 and 3 return early if their power-up is not active, so Update's single call ends
        // the power-up and any further call changes nothing.
        switch (type)
        {
            case 1:
                break;
            case 2:
                // The closing cloud effect spawns before the active check, so it appears even when
                // deformation was not running.
                GameObject effect = Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Effect/Bonus_Cloud_Effect_01"));
                effect.transform.SetParent(m_Gun.transform.parent, false);
                effect.transform.localPosition = m_Gun.transform.localPosition;
                DOTween.Sequence().AppendInterval(2 * Time.timeScale).AppendCallback(() =>
                {
                    Destroy(effect);
                });
                if (!m_IsDeformationProp)
                    return;
                m_IsDeformationProp = false;
                m_PropState[1].gameObject.SetActive(false);
                // Only the two borrowed entries are taken from the snapshot; other attribute
                // levels keep their current values.
                ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.AttributeLvInfo[(int)DEFINE.AttributeType.ShootSpeed] = m_AttributeLvBefore[(int)DEFINE.AttributeType.ShootSpeed];
                ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.AttributeLvInfo[(int)DEFINE.AttributeType.Firepower] = m_AttributeLvBefore[(int)DEFINE.AttributeType.Firepower];
                // Goes back to the sprite for the unlocked car level, using the two-digit format;
                // level 5 loads "C-plane_05".
                m_Gun.transform.Find("gun").GetComponent<Image>().overrideSprite = ResourcesLoad.Load<Sprite>("Texture/Plane/C-plane_" + string.Format("{0:D2}", ControlsBase<UserBaseInfoControl>.Instance.getUnlockCarLv()));
                break;
            case 3:
                if (!m_IsSpeedProp)
                    return;
                m_IsSpeedProp = false;
                m_PropSpeed = 0;
                m_PropState[2].gameObject.SetActive(false);
                break;
            default:
                break;
        }
    }
    
    /// <summary>
    /// 射击
    /// </summary>
    public void Shot()
    {
        // Does nothing outside GAME_GAMING or when there is no gun.
        if (m_GameState != GameState.GAME_GAMING || m_Gun == null)
            return;
        // The effective rate is the shoot-speed level plus m_PropSpeed. It is split into whole
        // bullets per shot (rate / 15) and a remainder (rate % 15) spread over a 15-shot cycle, so
        // 15 shots fire exactly rate bullets in total. Example: rate 20 gives 1 bullet per shot
        // with a remainder of 5.
        int bulletNum = (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.AttributeLvInfo[(int)DEFINE.AttributeType.ShootSpeed] + m_PropSpeed) / 15;
        int extraBulletNum = (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.AttributeLvInfo[(int)DEFINE.AttributeType.ShootSpeed] + m_PropSpeed) % 15;
        // Any rate below 15 fires one bullet per shot, and the level then shows only through
        // m_ShotInterval.
        if (bulletNum < 1)
            ShotBullet(1);
        else
        {
            if (extraBulletNum > 0)
            {
                // The cycle restarts after 15 volleys. When there is no remainder, m_BulletRow
                // keeps growing, so it is reset here on the first shot that has a remainder.
                if (m_BulletRow >= 15)
                {
                    m_BulletRow = 0;
                    m_BulletCount = 0;
                }
                // With a small remainder, the extra bullet goes on evenly spaced shots. Example:
                // remainder 5 gives spacing = 15 / 5 = 3, so shots 0, 3, 6, 9 and 12 fire 2 bullets and
                // the other 10 fire 1, which is 20 bullets over 15 shots.
                if (extraBulletNum <= 7)
                {
                    // Example: remainder 7 gives spacing 2, which marks shots 0, 2, … 14 (eight
                    // shots), but m_BulletCount caps the extra bullets at 7.
                    int spacing = 15 / extraBulletNum;
                    if (m_BulletRow % spacing == 0 && m_BulletCount < extraBulletNum)
                    {
                        m_BulletCount++;
                        ShotBullet(bulletNum + 1);
                    }
                    else
                        ShotBullet(bulletNum);
                }
                else
                {
                    // With a large remainder, the code instead counts the shots that fire one
                    // bullet fewer. Example: rate 27 gives bulletNum 1, remainder 12 and shortShotNum = 2 *
                    // 15 - 27 = 3, so shots 0, 5 and 10 fire 1 bullet and the other 12 fire 2,
                    // which is 27 bullets over 15 shots.
                    int shortShotNum = (bulletNum + 1) * 15 - (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.AttributeLvInfo[(int)DEFINE.AttributeType.ShootSpeed] + m_PropSpeed);
                    // shortShotNum runs from 1 to 7 here because the remainder is 8 to 14, so the divisor
                    // is never zero.
                    int spacing = 15 / shortShotNum;
                    // Example: rate 28 gives bulletNum 1 and shortShotNum 2, so spacing is 7.
                    // Shots 0 and 7 fire 1 bullet, shot 14 is past the cap, and the other 13 fire
                    // 2, for 28 in total.
                    if (m_BulletRow % spacing == 0 && m_BulletCount < shortShotNum)
                    {
                        m_BulletCount++;
                        ShotBullet(bulletNum);
                    }
                    else
                        ShotBullet(bulletNum + 1);
                }
            }
            else
                ShotBullet(bulletNum);
        }
    }

    /// <summary>
    /// 射击子弹方法
    /// </summary>
    /// <param name="bulletNum"></param>
    private void ShotBullet(int bulletNum)
    {
        // Every volley spawns a muzzle flash matched to the theme under the gun's "muzzle" child,
        // so theme id 0 loads "Gun_Effect_01", and destroys it after 0.1 s.
        GameObject effect = Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Effect/Gun_Effect/Gun_Effect_0" + (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.SelectThemeId + 1)));
        effect.transform.SetParent(m_Gun.transform.Find("muzzle"), false);
        effect.transform.localPosition = new Vector3(0, 0);
        DOTween.Sequence().AppendInterval(0.1f).AppendCallback(() =>
        {
            Destroy(effect);
        });

        // Puts the gun sprite back at its rest position at most once every 0.1 s.
        if (m_GunTime >= 0.1f)
        {
            m_GunTime = 0;
            m_Gun.transform.Find("gun").localPosition = m_GunPos;
        }
        // Each case spawns n pooled bullets at the gun and sends them upward at speed 2. After
        // 0.02 s it slides them apart over 0.05 s with 20 units between neighbours, so offsets run
        // from -(n - 1) × 10 to (n - 1) × 10; three bullets go to -20, 0 and 20.
        switch (bulletNum)
        {
            case 1:
                Transform bullet = m_BulletSpawnPool.Spawn("bullet");
                bullet.transform.localPosition = m_Gun.transform.localPosition;
                // Pooled bullets are reused, so the collision flag is cleared on every spawn
                // rather than left as the previous use set it.
                bullet.GetComponent<Bullet>().m_IsCollision = false;
                bullet.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 2f);
                m_RowBulletCount++;
                break;
            case 2:
                for (int i = 0; i < 2; i++)
                {
                    Transform bullet_2 = m_BulletSpawnPool.Spawn("bullet");
                    bullet_2.transform.localPosition = m_Gun.transform.localPosition;
                    bullet_2.GetComponent<Bullet>().m_IsCollision = false;
                    bullet_2.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 2f);
                    switch (i)
                    {
                        case 0:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_2.transform.DOBlendableLocalMoveBy(new Vector3(-10, 0), 0.05f));
                            break;
                        case 1:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_2.transform.DOBlendableLocalMoveBy(new Vector3(10, 0), 0.05f));
                            break;
                        default:
                            break;
                    }
                }
                m_RowBulletCount += 2;
                break;
            case 3:
                for (int i = 0; i < 3; i++)
                {
                    Transform bullet_3 = m_BulletSpawnPool.Spawn("bullet");
                    bullet_3.transform.localPosition = m_Gun.transform.localPosition;
                    bullet_3.GetComponent<Bullet>().m_IsCollision = false;
                    bullet_3.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 2f);
                    switch (i)
                    {
                        case 0:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_3.transform.DOBlendableLocalMoveBy(new Vector3(-20, 0), 0.05f));
                            break;
                        case 1:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_3.transform.DOBlendableLocalMoveBy(new Vector3(0, 0), 0.05f));
                            break;
                        case 2:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_3.transform.DOBlendableLocalMoveBy(new Vector3(20, 0), 0.05f));
                            break;
                        default:
                            break;
                    }
                }
                m_RowBulletCount += 3;
                break;
            case 4:
                for (int i = 0; i < 4; i++)
                {
                    Transform bullet_4 = m_BulletSpawnPool.Spawn("bullet");
                    bullet_4.transform.localPosition = m_Gun.transform.localPosition;
                    bullet_4.GetComponent<Bullet>().m_IsCollision = false;
                    bullet_4.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 2f);
                    switch (i)
                    {
                        case 0:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_4.transform.DOBlendableLocalMoveBy(new Vector3(-30, 0), 0.05f));
                            break;
                        case 1:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_4.transform.DOBlendableLocalMoveBy(new Vector3(-10, 0), 0.05f));
                            break;
                        case 2:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_4.transform.DOBlendableLocalMoveBy(new Vector3(10, 0), 0.05f));
                            break;
                        case 3:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_4.transform.DOBlendableLocalMoveBy(new Vector3(30, 0), 0.05f));
                            break;
                        default:
                            break;
                    }
                }
                m_RowBulletCount += 4;
                break;
            case 5:
                for (int i = 0; i < 5; i++)
                {
                    Transform bullet_5 = m_BulletSpawnPool.Spawn("bullet");
                    bullet_5.transform.localPosition = m_Gun.transform.localPosition;
                    bullet_5.GetComponent<Bullet>().m_IsCollision = false;
                    bullet_5.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 2f);
                    switch (i)
                    {
                        case 0:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_5.transform.DOBlendableLocalMoveBy(new Vector3(-40, 0), 0.05f));
                            break;
                        case 1:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_5.transform.DOBlendableLocalMoveBy(new Vector3(-20, 0), 0.05f));
                            break;
                        case 2:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_5.transform.DOBlendableLocalMoveBy(new Vector3(0, 0), 0.05f));
                            break;
                        case 3:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_5.transform.DOBlendableLocalMoveBy(new Vector3(20, 0), 0.05f));
                            break;
                        case 4:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_5.transform.DOBlendableLocalMoveBy(new Vector3(40, 0), 0.05f));
                            break;
                        default:
                            break;
                    }
                }
                m_RowBulletCount += 5;
                break;
            case 6:
                for (int i = 0; i < 6; i++)
                {
                    Transform bullet_6 = m_BulletSpawnPool.Spawn("bullet");
                    bullet_6.transform.localPosition = m_Gun.transform.localPosition;
                    bullet_6.GetComponent<Bullet>().m_IsCollision = false;
                    bullet_6.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 2f);
                    switch (i)
                    {
                        case 0:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_6.transform.DOBlendableLocalMoveBy(new Vector3(-50, 0), 0.05f));
                            break;
                        case 1:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_6.transform.DOBlendableLocalMoveBy(new Vector3(-30, 0), 0.05f));
                            break;
                        case 2:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_6.transform.DOBlendableLocalMoveBy(new Vector3(-10, 0), 0.05f));
                            break;
                        case 3:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_6.transform.DOBlendableLocalMoveBy(new Vector3(10, 0), 0.05f));
                            break;
                        case 4:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_6.transform.DOBlendableLocalMoveBy(new Vector3(30, 0), 0.05f));
                            break;
                        case 5:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_6.transform.DOBlendableLocalMoveBy(new Vector3(50, 0), 0.05f));
                            break;
                        default:
                            break;
                    }
                }
                m_RowBulletCount += 6;
                break;
            case 7:
                for (int i = 0; i < 7; i++)
                {
                    Transform bullet_7 = m_BulletSpawnPool.Spawn("bullet");
                    bullet_7.transform.localPosition = m_Gun.transform.localPosition;
                    bullet_7.GetComponent<Bullet>().m_IsCollision = false;
                    bullet_7.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 2f);
                    switch (i)
                    {
                        case 0:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_7.transform.DOBlendableLocalMoveBy(new Vector3(-60, 0), 0.05f));
                            break;
                        case 1:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_7.transform.DOBlendableLocalMoveBy(new Vector3(-40, 0), 0.05f));
                            break;
                        case 2:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_7.transform.DOBlendableLocalMoveBy(new Vector3(-20, 0), 0.05f));
                            break;
                        case 3:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_7.transform.DOBlendableLocalMoveBy(new Vector3(0, 0), 0.05f));
                            break;
                        case 4:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_7.transform.DOBlendableLocalMoveBy(new Vector3(20, 0), 0.05f));
                            break;
                        case 5:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_7.transform.DOBlendableLocalMoveBy(new Vector3(40, 0), 0.05f));
                            break;
                        case 6:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_7.transform.DOBlendableLocalMoveBy(new Vector3(60, 0), 0.05f));
                            break;
                        default:
                            break;
                    }
                }
                m_RowBulletCount += 7;
                break;
            case 8:
                for (int i = 0; i < 8; i++)
                {
                    Transform bullet_8 = m_BulletSpawnPool.Spawn("bullet");
                    bullet_8.transform.localPosition = m_Gun.transform.localPosition;
                    bullet_8.GetComponent<Bullet>().m_IsCollision = false;
                    bullet_8.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 2f);
                    switch (i)
                    {
                        case 0:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_8.transform.DOBlendableLocalMoveBy(new Vector3(-70, 0), 0.05f));
                            break;
                        case 1:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_8.transform.DOBlendableLocalMoveBy(new Vector3(-50, 0), 0.05f));
                            break;
                        case 2:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_8.transform.DOBlendableLocalMoveBy(new Vector3(-30, 0), 0.05f));
                            break;
                        case 3:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_8.transform.DOBlendableLocalMoveBy(new Vector3(-10, 0), 0.05f));
                            break;
                        case 4:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_8.transform.DOBlendableLocalMoveBy(new Vector3(10, 0), 0.05f));
                            break;
                        case 5:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_8.transform.DOBlendableLocalMoveBy(new Vector3(30, 0), 0.05f));
                            break;
                        case 6:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_8.transform.DOBlendableLocalMoveBy(new Vector3(50, 0), 0.05f));
                            break;
                        case 7:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_8.transform.DOBlendableLocalMoveBy(new Vector3(70, 0), 0.05f));
                            break;
                        default:
                            break;
                    }
                }
                m_RowBulletCount += 8;
                break;
            case 9:
                for (int i = 0; i < 9; i++)
                {
                    Transform bullet_9 = m_BulletSpawnPool.Spawn("bullet");
                    bullet_9.transform.localPosition = m_Gun.transform.localPosition;
                    bullet_9.GetComponent<Bullet>().m_IsCollision = false;
                    bullet_9.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 2f);
                    switch (i)
                    {
                        case 0:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_9.transform.DOBlendableLocalMoveBy(new Vector3(-80, 0), 0.05f));
                            break;
                        case 1:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_9.transform.DOBlendableLocalMoveBy(new Vector3(-60, 0), 0.05f));
                            break;
                        case 2:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_9.transform.DOBlendableLocalMoveBy(new Vector3(-40, 0), 0.05f));
                            break;
                        case 3:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_9.transform.DOBlendableLocalMoveBy(new Vector3(-20, 0), 0.05f));
                            break;
                        case 4:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_9.transform.DOBlendableLocalMoveBy(new Vector3(0, 0), 0.05f));
                            break;
                        case 5:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_9.transform.DOBlendableLocalMoveBy(new Vector3(20, 0), 0.05f));
                            break;
                        case 6:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_9.transform.DOBlendableLocalMoveBy(new Vector3(40, 0), 0.05f));
                            break;
                        case 7:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_9.transform.DOBlendableLocalMoveBy(new Vector3(60, 0), 0.05f));
                            break;
                        case 8:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_9.transform.DOBlendableLocalMoveBy(new Vector3(80, 0), 0.05f));
                            break;
                        default:
                            break;
                    }
                }
                m_RowBulletCount += 9;
                break;
            case 10:
                for (int i = 0; i < 10; i++)
                {
                    Transform bullet_10 = m_BulletSpawnPool.Spawn("bullet");
                    bullet_10.transform.localPosition = m_Gun.transform.localPosition;
                    bullet_10.GetComponent<Bullet>().m_IsCollision = false;
                    bullet_10.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 2f);
                    switch (i)
                    {
                        case 0:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_10.transform.DOBlendableLocalMoveBy(new Vector3(-90, 0), 0.05f));
                            break;
                        case 1:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_10.transform.DOBlendableLocalMoveBy(new Vector3(-70, 0), 0.05f));
                            break;
                        case 2:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_10.transform.DOBlendableLocalMoveBy(new Vector3(-50, 0), 0.05f));
                            break;
                        case 3:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_10.transform.DOBlendableLocalMoveBy(new Vector3(-30, 0), 0.05f));
                            break;
                        case 4:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_10.transform.DOBlendableLocalMoveBy(new Vector3(-10, 0), 0.05f));
                            break;
                        case 5:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_10.transform.DOBlendableLocalMoveBy(new Vector3(10, 0), 0.05f));
                            break;
                        case 6:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_10.transform.DOBlendableLocalMoveBy(new Vector3(30, 0), 0.05f));
                            break;
                        case 7:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_10.transform.DOBlendableLocalMoveBy(new Vector3(50, 0), 0.05f));
                            break;
                        case 8:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_10.transform.DOBlendableLocalMoveBy(new Vector3(70, 0), 0.05f));
                            break;
                        case 9:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_10.transform.DOBlendableLocalMoveBy(new Vector3(90, 0), 0.05f));
                            break;
                        default:
                            break;
                    }
                }
                m_RowBulletCount += 10;
                break;
            // Counts above 10 fire the same 10-bullet spread.
            default:
                for (int i = 0; i < 10; i++)
                {
                    Transform bullet_10 = m_BulletSpawnPool.Spawn("bullet");
                    bullet_10.transform.localPosition = m_Gun.transform.localPosition;
                    bullet_10.GetComponent<Bullet>().m_IsCollision = false;
                    bullet_10.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 2f);
                    switch (i)
                    {
                        case 0:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_10.transform.DOBlendableLocalMoveBy(new Vector3(-90, 0), 0.05f));
                            break;
                        case 1:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_10.transform.DOBlendableLocalMoveBy(new Vector3(-70, 0), 0.05f));
                            break;
                        case 2:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_10.transform.DOBlendableLocalMoveBy(new Vector3(-50, 0), 0.05f));
                            break;
                        case 3:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_10.transform.DOBlendableLocalMoveBy(new Vector3(-30, 0), 0.05f));
                            break;
                        case 4:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_10.transform.DOBlendableLocalMoveBy(new Vector3(-10, 0), 0.05f));
                            break;
                        case 5:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_10.transform.DOBlendableLocalMoveBy(new Vector3(10, 0), 0.05f));
                            break;
                        case 6:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_10.transform.DOBlendableLocalMoveBy(new Vector3(30, 0), 0.05f));
                            break;
                        case 7:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_10.transform.DOBlendableLocalMoveBy(new Vector3(50, 0), 0.05f));
                            break;
                        case 8:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_10.transform.DOBlendableLocalMoveBy(new Vector3(70, 0), 0.05f));
                            break;
                        case 9:
                            DOTween.Sequence().AppendInterval(0.02f).Append(bullet_10.transform.DOBlendableLocalMoveBy(new Vector3(90, 0), 0.05f));
                            break;
                        default:
                            break;
                    }
                }
                m_RowBulletCount += 10;
                break;
        }
        // Each volley advances the 15-shot cycle by one, whatever its size.
        m_BulletRow++;
    }

    /// <summary>
    /// 统计小球
    /// </summary>
    /// <returns></returns>
    public int CountBallNum()
    {
        // Weighted count of the balls on screen: levels 1 to 4 count 1, 2, 4 and 8, and any other
        // level counts 0. Example: two level-3 balls and one level-1 ball give 9.
        int count = 0;
        foreach (var ball in ControlsBase<BallControl>.Instance.GetAllBallObj())
        {
            switch (ball.m_Lv)
            {
                case 1:
                    count+=1;
                    break;
                case 2:
                    count +=2;
                    break;
                case 3:
                    count +=4;
                    break;
                case 4:
                    count +=8;
                    break;
                default:
                    break;
            }
        }
        return count;
    }

    /// <summary>
    /// 生成小球
    /// </summary>
    public void CreateBall()
    {
        // 需满足以下条件才能生成新小球
        if (m_GameState != GameState.GAME_GAMING || !m_isMouseDown)
            return;
        // 设定目标数量
        if (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.Level >= 5)
        {
            // From level 5 on, spawning pauses while the weight on screen is 16 or more.
            if (CountBallNum() >= 16)
            {
                return;
            }
        }
        else
        {
            // Below level 5 the cap is level + 16, which is 17 at level 1. The 32 limit can't be
            // reached at these levels.
            int maxBallNum = ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.Level + 16;
            if (maxBallNum > 32)
                maxBallNum = 32;
            if (CountBallNum() >= maxBallNum)
            {
                return;
            }
        }
        // Spawning stops for the rest of the round once the spawned weight reaches the budget.
        if (m_CreateBallNum >= m_TargetBallNum)
        {
            return;
        }
        // 创建小球的随机种子
        int lv = Random.Range(1, 5);
        // The roll always replaces the first random lv: 0–9 gives level 1 (10%), 10–49 level 2
        // (40%), 50–89 level 3 (40%) and 90–99 level 4 (10%).
        int seed = Random.Range(0, 100);
        if (seed >= 0 && seed < 10)
            lv = 1;
        else if (seed >= 10 && seed < 50)
            lv = 2;
        else if (seed >= 50 && seed < 90)
            lv = 3;
        else if (seed >= 90 && seed < 100)
            lv = 4;
        // If the rolled ball would overshoot the budget, CreateBall calls itself to roll again.
        // The earlier return ensures at least one unit is left, so a level-1 ball always fits and
        // the rerolling ends; with 3 units left, only levels 1 and 2 are accepted.
        switch (lv)
        {
            case 4:
                if (m_CreateBallNum + 8 > m_TargetBallNum)
                {
                    CreateBall();
                    return;
                }
                break;
            case 3:
                if (m_CreateBallNum + 4 > m_TargetBallNum)
                {
                    CreateBall();
                    return;
                }
                break;
            case 2:
                if (m_CreateBallNum + 2 > m_TargetBallNum)
                {
                    CreateBall();
                    return;
                }
                break;
            case 1:
                if (m_CreateBallNum + 1 > m_TargetBallNum)
                {
                    CreateBall();
                    return;
                }
                break;
            default:
                break;
        }

        // The spawn is skipped until the interval has passed, unless BallControl holds no balls,
        // in which case one spawns right away.
        if (m_BallTime <= m_BallInterval && ControlsBase<BallControl>.Instance.m_dictBallObj.Count > 0)
            return;
        // The spawn timer resets only here, once a ball is actually spawned.
        m_BallTime = 0;
        Transform ball = m_BallSpawnPool.Spawn("ball");
        ball.gameObject.layer = LayerMask.NameToLayer("null");

        float initNumMin = ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.Level;

        // Lower bound for m_InitNum. Example at level 1: 48 × 4^1.04 / 20 ≈ 48 × 4.23 / 20 ≈ 10.1.
        initNumMin = (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.Level + 3) * 12 * Mathf.Pow(ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.Level + 3, 1.04f) / (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.Level + 19);
        
        #region 校正平均值
        float createdBallNum = 1;  // 防止第一帧创建后除0问题
        if (m_CreateBallNum > createdBallNum)
            createdBallNum = m_CreateBallNum;
        int gunPower = (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.AttributeLvInfo[(int)DEFINE.AttributeType.ShootSpeed] + ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.AttributeLvInfo[(int)DEFINE.AttributeType.Firepower]) / 4;  // 枪火力修正
        if (gunPower < ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.Level)
            gunPower = ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.Level;
        float initNumMax = Mathf.CeilToInt(ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.Level * createdBallNum / m_TargetBallNum) * Random.Range(ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.Level, gunPower);
        #endregion
        // This assignment replaces the value computed in the region above, so only this formula
        // sets the upper bound. Example at level 1: 48 * 4^1.22 / 20 ≈ 48 * 5.43 / 20 ≈ 13.0, so
        // at level 1 initNum lands in 10 to 13.
        initNumMax = (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.Level + 3) * 12 * Mathf.Pow(ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.Level + 3, 1.22f) / (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.Level + 19);
        // Keeps the range valid if the upper formula ever comes out below the lower one.
        if (initNumMax < initNumMin)
            initNumMax = initNumMin;
        // Random.Range with float bounds can return the maximum, and the int cast truncates toward
        // zero.
        int initNum = (int)Random.Range(initNumMin, initNumMax);

        ball.GetComponent<Ball>().m_InitNum = initNum;
        ball.GetComponent<Ball>().m_Lv = lv;
        // InitBall runs after m_InitNum and m_Lv are set, so it sees the new values.
        ball.GetComponent<Ball>().InitBall();
        // Random starting angle of 0 to 360 degrees, because the int Random.Range never returns
        // 361.
        ball.DOLocalRotate(new Vector3(0, 0, Random.Range(0, 361)), 0);
        // Charges the spawn budget with the same weights that CountBallNum uses.
        switch (lv)
        {
            case 1:
                m_CreateBallNum+=1;
                break;
            case 2:
                m_CreateBallNum +=2;
                break;
            case 3:
                m_CreateBallNum += 4;
                break;
            case 4:
                m_CreateBallNum +=8;
                break;
            default:
                break;
        }
        // The int Random.Range never returns the maximum, so side is 0 or 1 with equal odds.
        int side = Random.Range(0, 2);
        // 创建的位置
        if (side == 0)
        {
            ball.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
            int posx = 0;
            posx = Random.Range(0, -220);

            // Left-side balls start at height 850 and drift right at x velocity 0.15, while
            // right-side balls drift left, so both move toward the middle.
            ball.localPosition = new Vector3(posx, 850);
            // The ball is launched inside a sequence callback. Unity's null check treats a
            // destroyed ball as null, so no velocity is set on one that is gone by then.
            m_CreateBallTween = DOTween.Sequence().AppendCallback(() =>
            {
                if (ball != null)
                {
                    ball.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
                    ball.GetComponent<Rigidbody2D>().velocity = new Vector2(0.15f, Random.Range(-0.2f, -0.3f));
                    ball.GetComponent<Ball>().RotateBall();
                    // If the pointer was released before the callback ran, the ball starts at a
                    // tenth of its speed, matching the balls that onTouchExit slowed.
                    if (!m_isMouseDown)
                        ball.GetComponent<Rigidbody2D>().velocity /= 10;
                }
            });
        }
        else
        {
            ball.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
            int posx = 0;
            posx = Random.Range(0, 220);
            ball.localPosition = new Vector3(posx, 850);
            m_CreateBallTween = DOTween.Sequence().AppendCallback(() =>
            {
                if (ball != null)
                {
                    ball.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
                    ball.GetComponent<Rigidbody2D>().velocity = new Vector2(-0.15f, Random.Range(-0.2f, -0.3f));
                    ball.GetComponent<Ball>().RotateBall();
                    if (!m_isMouseDown)
                        ball.GetComponent<Rigidbody2D>().velocity /= 10;
                }
            });
        }
    }

    /// <summary>
    /// Shortens a number with a suffix for each power of 1000: 1500 becomes "1.5K" and 2,500,000
    /// becomes "2.5M". Exactly 1000 stays "1000" because every test is strictly greater. Shortened
    /// values are rounded to one decimal through float, and values up to 1000 keep the default
    /// double formatting.
    /// </summary>
    public string UnitConversion(double num)
    {
        double temp = num;
        string result = temp.ToString();
        // Larger thresholds are tested first, so the first match picks the biggest suffix that
        // fits; anything above 10^24 is shown in units of 10^24.
        if (num > Mathf.Pow(10,24))
        {
            temp /= Mathf.Pow(10, 24);
            result = ((float)temp).ToString("#.0") + "ad";
        }
        else if (num > Mathf.Pow(10, 21))
        {
            temp /= Mathf.Pow(10, 21);
            result = ((float)temp).ToString("#.0") + "ac";
        }
        else if (num > Mathf.Pow(10, 18))
        {
            temp /= Mathf.Pow(10, 18);
            result = ((float)temp).ToString("#.0") + "ab";
        }
        else if (num > Mathf.Pow(10, 15))
        {
            temp /= Mathf.Pow(10, 15);
            result = ((float)temp).ToString("#.0") + "aa";
        }
        else if (num > Mathf.Pow(10, 12))
        {
            temp /= Mathf.Pow(10, 12);
            result = ((float)temp).ToString("#.0") + "T";
        }
        else if (num > Mathf.Pow(10, 9))
        {
            temp /= Mathf.Pow(10, 9);
            result = ((float)temp).ToString("#.0") + "B";
        }
        else if (num > Mathf.Pow(10, 6))
        {
            temp /= Mathf.Pow(10, 6);
            result = ((float)temp).ToString("#.0") + "M";
        }
        else if (num > Mathf.Pow(10, 3))
        {
            temp /= Mathf.Pow(10, 3);
            result = ((float)temp).ToString("#.0") + "K";
        }

        return result;
    }

    /// <summary>
    /// 增加分数
    /// </summary>
    /// <param name="score">分数</param>
    public void AddScore(int score)
    {
        // The pulse scales the score text to 1.3 and back, taking 0.1 × timeScale seconds each
        // way.
        if (m_ScoreTime >= 0.2f)
        {
            m_ScoreTime = 0;
            m_TxtScore.transform.localScale = Vector3.one;
            DOTween.Sequence()
                .Append(m_TxtScore.transform.DOScale(new Vector3(1.3f, 1.3f), 0.1f * Time.timeScale))
                .Append(m_TxtScore.transform.DOScale(Vector3.one, 0.1f * Time.timeScale));
        }
        m_Score += score;
        // "N0" groups digits by the current culture, so 12345 shows as "12,345" under an English
        // culture.
        m_TxtScore.text = m_Score.ToString("N0");
    }

    /// <summary>
    /// 增加金钱
    /// </summary>
    /// <param name="gold">金钱</param>
    public void AddGold(int gold)
    {
        // Gold is written and saved at once, and then the header and upgrade panel are redrawn so
        // the buy buttons match the new balance.
        ControlsBase<UserBaseInfoControl>.Instance.setGold(ControlsBase<UserBaseInfoControl>.Instance.getGold() + gold);
        SaveDataManager.Instance.SaveDate();
        RefreshView();
    }

    /// <summary>
    /// Example: 15 of 20 shows 0.75. Completion is triggered from here, and GameComplete ignores
    /// repeats, so calling this again after the target is met opens no second dialog.
    /// </summary>
    public void RefreshSchedule()
    {
        m_Schedule.fillAmount = (float)m_BallNum / (float)m_TargetBallNum;
        if(m_BallNum>=m_TargetBallNum)
        {
            GameComplete();
        }
    }

    /// <summary>
    /// Shakes the whole view for the given time, then snaps it back to local (0, 0) and vibrates if
    /// that setting is on.
    /// </summary>
    public void Shake(float amplitude, float time)
    {
        transform.DOShakePosition(time, new Vector3(amplitude, amplitude, 0), 10, 90, false);
        DOTween.Sequence().AppendInterval(time).AppendCallback(() =>
        {
            transform.localPosition = new Vector3(0, 0);
        });
        Vibration();
    }

    public void Vibration()
    {
        // Vibration goes through the Android control only when the saved setting is on.
        if (ControlsBase<UserBaseInfoControl>.Instance.getVibrationState())
        {
            ControlsBase<AndroidControl>.Instance.CallAndroidVibration();
        }
    }

    /// <summary>
    /// Puts the player back into play after GameOver. It marks the revive as used, makes the player
    /// invincible for 5 s, and blinks the gun off and on every 0.125 s for 20 loops, which also
    /// lasts 5 s.
    /// </summary>
    public void Revive()
    {
        m_IsRevive = true;
        m_Invincible = true;
        DOTween.Sequence().AppendInterval(0.125f).AppendCallback(() =>
        {
            m_Gun.SetActive(false);
        }).AppendInterval(0.125f).AppendCallback(() =>
        {
            m_Gun.SetActive(true);
        }).SetLoops(20);
        DOTween.Sequence().AppendInterval(5f).AppendCallback(() =>
       {
           m_Invincible = false;
       });
        // Without this, GAME_OVER would keep blocking Shot, CreateBall and onTouchMove.
        m_GameState = GameState.GAME_GAMING;
    }

    /// <summary>
    /// When random themes are on, this picks uniformly among unlocked themes (entries equal to 1)
    /// and saves the choice; either way the current theme is applied. At least one entry must be 1,
    /// or indexing the empty list throws.
    /// </summary>
    public void RandomTheme()
    {
        if (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.ThemeRandomState)
        {
            List<int> unlockTheme = new List<int>();
            for (int i = 0; i < ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.ThemeUnlockInfo.Length; i++)
            {
                if (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.ThemeUnlockInfo[i] == 1)
                {
                    unlockTheme.Add(i);
                }
            }
            ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.SelectThemeId = unlockTheme[Random.Range(0, unlockTheme.Count)];
            SaveDataManager.Instance.SaveDate();
        }
        SwitchTheme();
    }
    
    /// <summary>
    /// When random guns are on, this rebuilds the gun from the generic "Prefab/Gun/Gun" prefab with
    /// the sprite for the unlocked car level. It then stores a random unlocked id in SelectGunId
    /// and saves, but the prefab and sprite chosen here don't depend on that id. When the flag is
    /// off, the current gun stays, and the same empty-list rule as RandomTheme applies.
    /// </summary>
    public void RandomGun()
    {
        if (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.GunRandomState)
        {
            List<int> unlockGun = new List<int>();
            for (int i = 0; i < ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.GunUnlockInfo.Length; i++)
            {
                if (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.GunUnlockInfo[i] == 1)
                {
                    unlockGun.Add(i);
                }
            }
            if (m_Gun != null)
            {
                Destroy(m_Gun);
                m_Gun = null;
            }
            int seed = Random.Range(0, unlockGun.Count);
            m_Gun = Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Gun/Gun"));
            m_Gun.transform.SetParent(transform, false);
            m_Gun.transform.localPosition = new Vector3(0, -200);
            m_Gun.transform.Find("gun").GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/Plane/C-plane_" + string.Format("{0:D2}", ControlsBase<UserBaseInfoControl>.Instance.getUnlockCarLv()));
            m_GunPos = m_Gun.transform.Find("gun").localPosition;
            ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.SelectGunId = unlockGun[seed];
            SaveDataManager.Instance.SaveDate();

            GuideAnimation();
        }
    }

    /// <summary>
    /// From GAME_COMPLETE this starts the next round. It rerolls theme and gun, starts play with
    /// the score kept, and redraws the progress bar, which GameStart has just set to zero.
    /// </summary>
    public void Continue()
    {
        RandomTheme();
        RandomGun();
        GameStart();
        RefreshSchedule();
    }

    /// <summary>
    /// Only the first call during play counts, and switching to GAME_OVER also stops shooting,
    /// spawning and gun movement. After 2.5 s, the first loss in a round offers the revive dialog,
    /// while a loss after reviving opens the fail dialog and clears the flag.
    /// </summary>
    public void GameOver()
    {
        if (m_GameState == GameState.GAME_GAMING)
        {
            m_GameState = GameState.GAME_OVER;
            DOTween.Sequence().AppendInterval(2.5f).AppendCallback(() =>
            {
                if (!m_IsRevive)
                {
                    ControlsBase<PopDialogControl>.Instance.popSecPageDialog("Prefab/Revive/Revive");
                }
                else
                {
                    m_IsRevive = false;
                    ControlsBase<PopDialogControl>.Instance.popSecPageDialog("Prefab/Result/Fail");
                }
            });
        }
    }

    /// <summary>
    /// The guard lets only one result dialog open per completion; GameStart later accepts
    /// GAME_COMPLETE to begin the next round.
    /// </summary>
    public void GameComplete()
    {
        if (m_GameState != GameState.GAME_COMPLETE)
        {
            m_GameState = GameState.GAME_COMPLETE;
            ControlsBase<PopDialogControl>.Instance.popSecPageDialog("Prefab/Result/Complete");
        }
    }
    
    /// <summary>
    /// Selects upgrade panel tag. It tints the logo in that panel's color while keeping the current
    /// alpha, so fades in progress are not disturbed. It then shows only the matching panel with
    /// its price, buy-button state and current value. The LvUp table is reloaded from JSON on every
    /// call.
    /// </summary>
    public void ClickLvUpPanel(int tag)
    {
        m_LvUpTag = tag;
        switch (tag)
        {
            case 0:
                m_Logo.transform.Find("logo").GetComponent<Image>().color = new Color(255f / 255f, 90f / 255f, 0, m_Logo.transform.Find("logo").GetComponent<Image>().color.a);
                break;
            case 1:
                m_Logo.transform.Find("logo").GetComponent<Image>().color = new Color(202f/255f, 7f / 255f, 232f / 255f, m_Logo.transform.Find("logo").GetComponent<Image>().color.a); ;
                break;
            case 2:
                m_Logo.transform.Find("logo").GetComponent<Image>().color = new Color(9f / 255f, 122f/ 255f, 1, m_Logo.transform.Find("logo").GetComponent<Image>().color.a); ;
                break;
            case 3:
                m_Logo.transform.Find("logo").GetComponent<Image>().color = new Color(1, 220f / 255f, 3f / 255f, m_Logo.transform.Find("logo").GetComponent<Image>().color.a); ;
                break;
            default:
                break;
        }
        for (int i = 0; i < m_LvUpView.Length; i++)
        {
            if (i == tag)
            {
                Dictionary<int, LvUpDefine> dictGoldDefine = new Dictionary<int, LvUpDefine>();
                List<LvUpDefine> lvUpDefines = ConfigDataManager.Instance.LoadJson<LvUpDefine>("LvUp");
                for (int j = 0; j < lvUpDefines.Count; j++)
                {
                    // Dictionary.Add throws on a repeated key, so IDs in the LvUp table must be
                    // unique, and target levels 1 to 10 each need an entry.
                    dictGoldDefine.Add(lvUpDefines[j].ID, lvUpDefines[j]);
                }
                m_LvUpView[i].SetActive(true);
                int price = 1;
                // Target levels up to 10 take their price from the table, and higher ones use the
                // formula. Example: current level 12 means target 13, giving 19.698 ×
                // 2.7183^(0.0774 × 3) ≈ 19.698 × 1.261 ≈ 24.8, which rounds to 25.
                if (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.AttributeLvInfo[i] + 1 <= 10)
                    price = dictGoldDefine[ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.AttributeLvInfo[i] + 1].gold;
                else
                    price = Mathf.RoundToInt(19.698f * Mathf.Pow(2.7183f, 0.0774f * (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.AttributeLvInfo[i] + 1 - 10)));
                m_LvUpView[i].transform.Find("btn").Find("num").GetComponent<Text>().text = price.ToString();
                // The button is enabled only when the gold balance covers the price.
                if (ControlsBase<UserBaseInfoControl>.Instance.getGold() >= price)
                    m_LvUpView[i].transform.Find("btn").GetComponent<Button>().interactable = true;
                else
                    m_LvUpView[i].transform.Find("btn").GetComponent<Button>().interactable = false;
                if (tag == 0)
                {
                    m_LvUpView[i].transform.Find("attribute").GetComponent<Text>().text = ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.AttributeLvInfo[(int)DEFINE.AttributeType.ShootSpeed] + "发/秒";
                }
                else
                {
                    // Addition runs left to right, so 100 + level × 10 is summed as an integer
                    // before "%" is appended; level 5 shows "150%".
                    m_LvUpView[i].transform.Find("attribute").GetComponent<Text>().text = 100 + ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.AttributeLvInfo[tag] * 10 + "%";
                }
            }
            else
            {
                m_LvUpView[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Buys one level of the attribute at index tag. The price is computed as in ClickLvUpPanel and
    /// charged through addGold(-price), and only when that returns true is the level raised, saved
    /// and redrawn. The fire interval is then recomputed with the same 0.05 s floor that Start
    /// uses.
    /// </summary>
    public void ClickLvUpBtn(int tag)
    {
        Dictionary<int, LvUpDefine> dictGoldDefine = new Dictionary<int, LvUpDefine>();
        List<LvUpDefine> lvUpDefines = ConfigDataManager.Instance.LoadJson<LvUpDefine>("LvUp");
        for (int i = 0; i < lvUpDefines.Count; i++)
        {
            dictGoldDefine.Add(lvUpDefines[i].ID, lvUpDefines[i]);
        }
        int price = 1;
        if (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.AttributeLvInfo[tag] + 1 <= 10)
            price = dictGoldDefine[ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.AttributeLvInfo[tag] + 1].gold;
        else
            price = Mathf.RoundToInt(19.698f * Mathf.Pow(2.7183f, 0.0774f * (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.AttributeLvInfo[tag] + 1 - 10)));
        if (ControlsBase<UserBaseInfoControl>.Instance.addGold(-price))
        {
            int[] info = ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.AttributeLvInfo;
            info[tag]++;
            ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.AttributeLvInfo = info;
            SaveDataManager.Instance.SaveDate();
            ClickLvUpPanel(tag);
            m_ShotInterval = 1f / ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.AttributeLvInfo[(int)DEFINE.AttributeType.ShootSpeed];
            if (m_ShotInterval <= 0.05f)
                m_ShotInterval = 0.05f;
        }
        // Gold and the panel are redrawn whether or not the purchase went through.
        RefreshView();
    }

    /// <summary>
    /// Toggles the saved sound setting and shows the matching icon, "_01" while on and "_02" while
    /// off as in InitData, then saves.
    /// </summary>
    public void ClickSound()
    {
        if (ControlsBase<UserBaseInfoControl>.Instance.getSoundState())
        {
            m_SoundBtn.sprite = ResourcesLoad.Load<Sprite>("Texture/Fighter/UI/Main_Screen/button_music_02");
            ControlsBase<UserBaseInfoControl>.Instance.setSoundState(false);
        }
        else
        {
            m_SoundBtn.sprite = ResourcesLoad.Load<Sprite>("Texture/Fighter/UI/Main_Screen/button_music_01");
            ControlsBase<UserBaseInfoControl>.Instance.setSoundState(true);
        }
        SaveDataManager.Instance.SaveDate();
    }

    /// <summary>
    /// The same toggle for vibration, whose saved state Vibration reads before each buzz.
    /// </summary>
    public void ClickVibration()
    {
        if (ControlsBase<UserBaseInfoControl>.Instance.getVibrationState())
        {
            m_VibrationBtn.sprite = ResourcesLoad.Load<Sprite>("Texture/Fighter/UI/Main_Screen/button_shock_02");
            ControlsBase<UserBaseInfoControl>.Instance.setVibrationState(false);
        }
        else
        {
            m_VibrationBtn.sprite = ResourcesLoad.Load<Sprite>("Texture/Fighter/UI/Main_Screen/button_shock_01");
            ControlsBase<UserBaseInfoControl>.Instance.setVibrationState(true);
        }
        SaveDataManager.Instance.SaveDate();
    }

    public void ClickTheme()
    {
        ControlsBase<PopDialogControl>.Instance.popSecPageDialog("Prefab/Theme/Theme");
    }

    public void ClickGun()
    {
        ControlsBase<PopDialogControl>.Instance.popSecPageDialog("Prefab/GunShop/GunShop");
    }
    #endregion

    #region 界面刷新
    /// <summary>
    /// 刷新界面
    /// </summary>
    public void RefreshView()
    {
        // Gold is shown in the shortened form from UnitConversion, and redrawing the panel checks
        // again whether the current upgrade can be afforded.
        m_Gold.text = UnitConversion(ControlsBase<UserBaseInfoControl>.Instance.getGold());
        ClickLvUpPanel(m_LvUpTag);
    }
    #endregion
}
