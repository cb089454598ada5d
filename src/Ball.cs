/*
 * Drives one numbered ball. InitBall registers the ball with BallControl under a fresh id and sets
 * its number, colour band and size from its level, and RotateBall starts an endless spin.
 * BulletHit lowers the number by the firepower level and pays gold. At zero or below it
 * unregisters the ball and returns it to the pool, then either spawns two smaller halves or, at
 * level 1, drops a coin and asks for a new ball. Platform contacts set bounce height by level, and
 * touching the gun ends the game and freezes every registered ball for 2.5 seconds.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Ball : MonoBehaviour
{
    public Text m_TxtNum;
    /// <summary>
    /// Key under which InitBall registers this ball in BallControl; it is read from the running
    /// m_BallIndex, which is then bumped, so each init gets a new id.
    /// </summary>
    public int m_Id;
    /// <summary>
    /// Starting number that InitBall copies into m_Num, so it must be set before InitBall is
    /// called, as BulletHit does for split halves.
    /// </summary>
    public int m_InitNum;
    public int m_Lv = 1;//半径等级
    /// <summary>
    /// Endless spin started by RotateBall; the gun-touch freeze pauses and later resumes it for
    /// every registered ball.
    /// </summary>
    Tween m_RotateTween;

    /// <summary>
    /// Set when the number reaches zero, so later hits only lower the shown number and return
    /// before scoring or splitting; InitBall clears it for a reused ball.
    /// </summary>
    public bool m_IsBoom = false;

    /// <summary>
    /// Current number; each hit lowers it by the firepower level, and it picks the colour band.
    /// </summary>
    public int m_Num;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// 初始化球
    /// </summary>
    public void InitBall()
    {
        m_IsBoom = false;
        // Random.Range(0,2) returns 0 or 1, so about half of inits switch to the alternate sprite;
        // otherwise the sprite already on the Image stays.
        if(Random.Range(0,2) == 0)
            GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/Fighter/UI/Game/Game_block_02");

        m_Id = ControlsBase<BallControl>.Instance.m_BallIndex;
        ControlsBase<BallControl>.Instance.AddBall(m_Id, this);
        ControlsBase<BallControl>.Instance.m_BallIndex++;

        m_Num = m_InitNum;
        m_TxtNum.text = ViewBase<FighterGameView>.Instance.UnitConversion(m_Num);

        BallRGBDefine ballrgb = null;
        // Colour band search: a number at or above the threshold under key 10 takes colour 10;
        // otherwise the first key from 1 upward whose threshold is at least m_Num wins, so with
        // thresholds 10, 50, 100 a number of 30 gets colour 2. BulletHit and Refresh repeat this
        // search.
        for (int i = 1; i <= ViewBase<FighterGameView>.Instance.m_dictBallColorLv.Count; i++)
        {
            if (m_Num >= ViewBase<FighterGameView>.Instance.m_dictBallColorLv[10])
            {
                ballrgb = ControlsBase<BallControl>.Instance.m_dictBallRgb[10];
                break;
            }

            if (m_Num <= ViewBase<FighterGameView>.Instance.m_dictBallColorLv[i])
            {
                ballrgb = ControlsBase<BallControl>.Instance.m_dictBallRgb[i];
                if (ballrgb == null)
                {
                    Debug.Log(ballrgb);
                }
                break;
            }
        }

        GetComponent<Image>().color = new Color(ballrgb.R / 255f, ballrgb.G / 255f, ballrgb.B / 255f);

        // Size follows the level: 4 is full size, 3 is 0.75, 2 is 0.5 and 1 is 0.35; any other
        // level leaves the scale unchanged.
        switch (m_Lv)
        {
            case 4:
                transform.localScale = Vector3.one;
                break;
            case 3:
                transform.localScale = Vector3.one * 0.75f;
                break;
            case 2:
                transform.localScale = Vector3.one / 2;
                break;
            case 1:
                transform.localScale = Vector3.one * 0.35f;
                break;
        }
    }

    public void RotateBall()
    {
        // A pooled ball comes back with the spin of its last life, which is ended first.
        m_RotateTween.Kill();
        int spinDirection = Random.Range(0, 2);
        if (spinDirection == 0)
        {
            // Each loop turns 180 degrees over 5 seconds with linear easing, and Incremental
            // looping continues from where the last loop ended, giving a steady 36 degrees per
            // second that never stops on its own (-1 loops).
            m_RotateTween = DOTween.Sequence().Append(transform.DOBlendableRotateBy(new Vector3(0, 0, 180), 5, RotateMode.Fast).SetEase(Ease.Linear)).SetLoops(-1, LoopType.Incremental);
        }
        else
        {
            m_RotateTween = DOTween.Sequence().Append(transform.DOBlendableRotateBy(new Vector3(0, 0, -180), 5, RotateMode.Fast).SetEase(Ease.Linear)).SetLoops(-1, LoopType.Incremental);
        }
    }

    /// <summary>
    /// 子弹碰撞
    /// </summary>
    public void BulletHit()
    {
        // While the mouse is held, a ball falling faster than 0.2 has its downward speed trimmed
        // by 0.001 on every hit.
        if (ViewBase<FighterGameView>.Instance.m_isMouseDown)
        {
            if (GetComponent<Rigidbody2D>().velocity.y < -0.2)
            {
                GetComponent<Rigidbody2D>().velocity = new Vector2(GetComponent<Rigidbody2D>().velocity.x, GetComponent<Rigidbody2D>().velocity.y + 0.001f);
            }
        }

        AudioManager.PlayEffectAudio("hit");

        int firepowerLv = ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.AttributeLvInfo[(int)DEFINE.AttributeType.Firepower];
    
        // Gold per hit grows with the attribute level: with firepowerLv 25, addGold is 1 + 250/100 = 3
        // and extraGoldChance is 250 % 100 = 50, so roughly half of hits add one more.
        int addGold = 1 + (firepowerLv * 10 /100);
        int extraGoldChance = firepowerLv * 10 % 100;
        // Random.Range(0,100) yields 0 to 99, so the test passes for extraGoldChance + 1 values
        // out of 100; even at 0, one hit in a hundred gets the extra coin.
        if(Random.Range(0,100) <= extraGoldChance)
        {
            addGold++;
        }

        // The number drops by the raw firepower level, not by addGold: level 25 turns 60 into 35.
        m_Num -= ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.AttributeLvInfo[(int)DEFINE.AttributeType.Firepower];
        m_TxtNum.text = ViewBase<FighterGameView>.Instance.UnitConversion(m_Num);
        // The text is updated before this check, so a ball that is already exploding still shows
        // the lowered number but pays nothing more.
        if (m_IsBoom)
            return;

        if (m_Num <= 0)
        {
            AudioManager.PlayEffectAudio("bomb");
            m_IsBoom = true;
            ViewBase<FighterGameView>.Instance.Shake(5, 0.2f);

            // Removed from the registry so the gun-touch freeze no longer reaches it. The score
            // added next is addGold minus the non-positive m_Num, so overkill counts: m_Num -5
            // with addGold 3 scores 8.
            ControlsBase<BallControl>.Instance.m_dictBallObj.Remove(m_Id);

            //加分数
            ViewBase<FighterGameView>.Instance.AddScore(addGold - m_Num);

            GameObject effect = null;

            //掉落道具
            if(Random.Range(0,22) == 21)
            {
                // Reached on one roll in 22, since Random.Range(0,22) yields 0 to 21.
                CreateProp();
            }

            //创建特效
            int effectVariant = Random.Range(1, 5);
            // effectVariant is 1 to 4 and becomes the last digit of the prefab name. The effect is
            // parented to the ball's parent at the ball's position, so it outlives the despawn
            // below.
            effect = GameObject.Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Effect/Blast_Theme_03/Blast_Theme_03_0" + effectVariant));
            effect.transform.SetParent(transform.parent, false);
            effect.transform.localPosition = transform.localPosition;

            // Particle systems shrink with level: 1, 0.8, 0.6 and 0.45 for levels 4 down to 1.
            switch(m_Lv)
            {
                case 4:
                    foreach (var item in effect.transform.GetComponentsInChildren<ParticleSystem>())
                        item.transform.localScale = Vector3.one;
                    break;
                case 3:
                    foreach (var item in effect.transform.GetComponentsInChildren<ParticleSystem>())
                        item.transform.localScale = Vector3.one * 0.8f;
                    break;
                case 2:
                    foreach (var item in effect.transform.GetComponentsInChildren<ParticleSystem>())
                        item.transform.localScale = Vector3.one * 0.6f;
                    break;
                case 1:
                    foreach (var item in effect.transform.GetComponentsInChildren<ParticleSystem>())
                        item.transform.localScale = Vector3.one * 0.45f;
                    break;
            }

            //生成的时间
            float effectTime = 1f;
            // Theme 8 keeps the blast effect for 5 seconds instead of 1.
            if (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.SelectThemeId == 8)
                effectTime = 5f;
            DOTween.Sequence().AppendInterval(effectTime).AppendCallback(() =>
            {
                GameObject.Destroy(effect);
            });

            // The ball goes back to the pool before the halves are spawned; its localPosition is
            // still read afterwards to place them.
            ViewBase<FighterGameView>.Instance.m_BallSpawnPool.Despawn(transform);
            if (m_Lv > 1)
            {
                // Each half starts at half the parent's initial number, never below 1: 7 gives 3
                // and 1 gives 1.
                int initNum = m_InitNum / 2;
                if (initNum <= 0)
                    initNum = 1;

                // m_InitNum and m_Lv are assigned before InitBall because InitBall reads both to
                // set the number, colour and scale.
                Transform ball1 = ViewBase<FighterGameView>.Instance.m_BallSpawnPool.Spawn("ball");
                ball1.transform.localPosition = transform.localPosition;
                ball1.GetComponent<Ball>().m_InitNum = initNum;
                ball1.GetComponent<Ball>().m_Lv = m_Lv - 1;
                ball1.GetComponent<Ball>().InitBall();
                ball1.GetComponent<Ball>().RotateBall();
                // Each half lands on layer "ball1" or "ball2" at random, since Random.Range(1,3)
                // yields 1 or 2.
                ball1.gameObject.layer = LayerMask.NameToLayer("ball" + Random.Range(1, 3));

                Transform ball2 = ViewBase<FighterGameView>.Instance.m_BallSpawnPool.Spawn("ball");
                ball2.transform.localPosition = transform.localPosition;
                ball2.GetComponent<Ball>().m_InitNum = initNum;
                ball2.GetComponent<Ball>().m_Lv = ball1.GetComponent<Ball>().m_Lv;
                ball2.GetComponent<Ball>().InitBall();
                ball2.GetComponent<Ball>().RotateBall();
                ball2.gameObject.layer = LayerMask.NameToLayer("ball" + Random.Range(1, 3));
                // The launch speeds are applied from a zero-interval tween callback, not inline.
                // ball1 goes left and up and ball2 right and up, each component between 0.15 and
                // 0.35, cut to a tenth when the mouse is not held.
                DOTween.Sequence().AppendInterval(0).AppendCallback(() =>
                {
                    if (ball1 != null)
                    {
                        ball1.GetComponent<Rigidbody2D>().velocity = new Vector2(Random.Range(-0.15f, -0.35f), Random.Range(0.15f, 0.35f));
                        if (!ViewBase<FighterGameView>.Instance.m_isMouseDown)
                        {
                            ball1.GetComponent<Rigidbody2D>().velocity /= 10;
                        }
                    }

                    if (ball2 != null)
                    {
                        ball2.GetComponent<Rigidbody2D>().velocity = new Vector2(Random.Range(0.15f, 0.35f), Random.Range(0.15f, 0.35f));
                        if (!ViewBase<FighterGameView>.Instance.m_isMouseDown)
                        {
                            ball2.GetComponent<Rigidbody2D>().velocity /= 10;
                        }
                    }
                });
            }
            else
            {
                // The smallest ball does not split; instead a coin drops where it was (before the
                // pool hands this ball back as the new one), a new ball is created, and the ball
                // count and progress are refreshed.
                GameObject gold = GameObject.Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Gold/Gold"));
                // The coin goes under the view's gold parent at this ball's position.
                gold.transform.SetParent(ViewBase<FighterGameView>.Instance.m_GoldParent, false);
                gold.transform.localPosition = transform.localPosition;
                ViewBase<FighterGameView>.Instance.CreateBall();
                ++ViewBase<FighterGameView>.Instance.m_BallNum;
                ViewBase<FighterGameView>.Instance.RefreshSchedule();
            }
        }
        else
        {
            //加金币
            ViewBase<FighterGameView>.Instance.AddScore(addGold);
            // Recolours with the same band search as InitBall, so the colour follows the falling
            // number.
            BallRGBDefine ballrgb = null;
            for (int i = 1; i <= ViewBase<FighterGameView>.Instance.m_dictBallColorLv.Count; i++)
            {
                if (m_Num >= ViewBase<FighterGameView>.Instance.m_dictBallColorLv[10])
                {
                    ballrgb = ControlsBase<BallControl>.Instance.m_dictBallRgb[10];
                    break;
                }

                if (m_Num <= ViewBase<FighterGameView>.Instance.m_dictBallColorLv[i])
                {
                    ballrgb = ControlsBase<BallControl>.Instance.m_dictBallRgb[i];
                    if (ballrgb == null)
                    {
                        Debug.Log(ballrgb);
                    }
                    break;
                }
            }

            GetComponent<Image>().color = new Color(ballrgb.R / 255f, ballrgb.G / 255f, ballrgb.B / 255f);
        }
    }

    /// <summary>
    /// Redraws the number text and colour band from the current m_Num using the InitBall search,
    /// without changing any value.
    /// </summary>
    public void Refresh()
    {
        m_TxtNum.text = ViewBase<FighterGameView>.Instance.UnitConversion(m_Num);

        BallRGBDefine ballrgb = null;
        for (int i = 1; i <= ViewBase<FighterGameView>.Instance.m_dictBallColorLv.Count; i++)
        {
            if (m_Num >= ViewBase<FighterGameView>.Instance.m_dictBallColorLv[10])
            {
                ballrgb = ControlsBase<BallControl>.Instance.m_dictBallRgb[10];
                break;
            }

            if (m_Num <= ViewBase<FighterGameView>.Instance.m_dictBallColorLv[i])
            {
                ballrgb = ControlsBase<BallControl>.Instance.m_dictBallRgb[i];
                if (ballrgb == null)
                {
                    Debug.Log(ballrgb);
                }
                break;
            }
        }

        GetComponent<Image>().color = new Color(ballrgb.R / 255f, ballrgb.G / 255f, ballrgb.B / 255f);
    }

    /// <summary>
    /// 生成道具
    /// </summary>
    void CreateProp()
    {
        // The prop appears at the ball's position with a small random drift of up to 0.15 per
        // axis.
        GameObject prop = GameObject.Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Prop/prop"));
        prop.transform.SetParent(ViewBase<FighterGameView>.Instance.m_PropParent, false);
        prop.transform.localPosition = transform.localPosition;

        prop.GetComponent<Rigidbody2D>().velocity = new Vector2(Random.Range(-0.15f, 0.15f), Random.Range(-0.15f, 0.15f));

        // Random.Range(1,4) picks type 1 to 3, which also selects the sprite zt_01 to zt_03.
        int typeId = Random.Range(1, 4);
        prop.GetComponent<PropItemView>().m_TypeId = typeId;
        prop.GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/UI/zt_0" + typeId);
    }

    /// <summary>
    /// 撞击地面
    /// </summary>
    /// <param name="collision"></param>
    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Only the collider named PlatformBox counts. The bounce keeps the horizontal speed and
        // sets a fixed upward speed by level, from 1.55 at level 4 down to 1.25 at level 1.
        if (collision.collider.name == "PlatformBox")
        {
            switch(m_Lv)
            {
                case 4:
                    GetComponent<Rigidbody2D>().velocity = new Vector2(GetComponent<Rigidbody2D>().velocity.x, 1.55f);
                    break;
                case 3:
                    GetComponent<Rigidbody2D>().velocity = new Vector2(GetComponent<Rigidbody2D>().velocity.x, 1.45f);
                    break;
                case 2:
                    GetComponent<Rigidbody2D>().velocity = new Vector2(GetComponent<Rigidbody2D>().velocity.x, 1.35f);
                    break;
                case 1:
                    GetComponent<Rigidbody2D>().velocity = new Vector2(GetComponent<Rigidbody2D>().velocity.x, 1.25f);
                    break;
            }

            ViewBase<FighterGameView>.Instance.Shake(7, 0.25f);

            //创建撞击特效
            GameObject effect = GameObject.Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Effect/Blast_Drop_01"));
            effect.transform.SetParent(collision.transform,false);
            // The landing effect sits under the collided object at the ball's x and y 180, and is
            // destroyed after 2 seconds.
            effect.transform.localPosition = new Vector3(transform.localPosition.x, 180);
            DOTween.Sequence().AppendInterval(2).AppendCallback(()=>
            {
                GameObject.Destroy(effect);
            });
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.transform.tag == "Gun")
        {
            // While invincible, touching the gun has no effect.
            if (ViewBase<FighterGameView>.Instance.m_Invincible)
            {
                return;
            }

            // Only the first touch while the game is still running ends it; later touches in
            // GAME_OVER or GAME_COMPLETE do nothing.
            if (ViewBase<FighterGameView>.Instance.m_GameState != GameState.GAME_OVER && ViewBase<FighterGameView>.Instance.m_GameState != GameState.GAME_COMPLETE)
            {
                ViewBase<FighterGameView>.Instance.GameOver();
                // Ball creation pauses for 2.5 seconds, the same length as the freeze below.
                if (ViewBase<FighterGameView>.Instance.m_CreateBallTween != null)
                {
                    ViewBase<FighterGameView>.Instance.m_CreateBallTween.Pause();
                    DOTween.Sequence().AppendInterval(2.5f).AppendCallback(()=> 
                    {
                        ViewBase<FighterGameView>.Instance.m_CreateBallTween.Play();
                    });
                }

                // Number text and gun image flip red for 0.25 s, then white for 0.25 s, five
                // times, which lasts 2.5 s in all.
                DOTween.Sequence().Append(m_TxtNum.DOColor(Color.red, 0)).Join(ViewBase<FighterGameView>.Instance.m_Gun.transform.Find("gun").GetComponent<Image>().DOColor(Color.red, 0)).AppendInterval(0.25f).Append(m_TxtNum.DOColor(Color.white, 0)).Join(ViewBase<FighterGameView>.Instance.m_Gun.transform.Find("gun").GetComponent<Image>().DOColor(Color.white, 0)).AppendInterval(0.25f).SetLoops(5);
              
                // Each registered ball becomes static with its spin paused, and its velocity is
                // captured per ball for the delayed restore.
                foreach (var item in ControlsBase<BallControl>.Instance.m_dictBallObj)
                {
                    Vector2 velocity = item.Value.GetComponent<Rigidbody2D>().velocity;
                    item.Value.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
                    item.Value.m_RotateTween.Pause();
                    item.Value.m_TxtNum.color = Color.red;
                    DOTween.Sequence().AppendInterval(2.5f).AppendCallback(() =>
                    {
                        // Balls that were at rest stay static with their spin paused; the others
                        // become dynamic again at a tenth of their old speed.
                        if (velocity != Vector2.zero)
                        {
                            item.Value.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
                            item.Value.GetComponent<Rigidbody2D>().velocity = velocity /10;
                            item.Value.m_RotateTween.Play();
                        }
                    });
                }
            }
        }
    }
}
