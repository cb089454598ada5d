/*
 * Handles a bullet's trigger contacts. When the bullet leaves through the object named
 * DestoryLine, or strikes a Ball, it stops and goes back to the bullet pool. A ball strike also
 * shows a 0.1-second hit effect and calls that ball's BulletHit.
 */
using DG.Tweening;
using UnityEngine;

public class Bullet : MonoBehaviour
{
    /// <summary>
    /// Set on the first ball strike so later contacts are ignored; nothing in this class sets it
    /// back to false.
    /// </summary>
    public bool m_IsCollision = false;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// 碰撞
    /// </summary>
    /// <param name="collision"></param>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (m_IsCollision)
        {
            return;
        }

        if (collision.transform.name == "DestoryLine")
        {
            GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            ViewBase<FighterGameView>.Instance.m_BulletSpawnPool.Despawn(transform);
        }

        if (collision.transform.tag == "Ball")
        {
            // After game over, a bullet touching a ball is neither despawned nor counted.
            if (ViewBase<FighterGameView>.Instance.m_GameState == GameState.GAME_OVER)
            {
                return;
            }

            //创建特效
            var effect = GameObject.Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Effect/Blast_Hit_01"));
            effect.transform.SetParent(ViewBase<FighterGameView>.Instance.m_BallParent, false);
            effect.transform.localPosition = transform.localPosition;
            DOTween.Sequence().AppendInterval(0.1f).AppendCallback(() =>
            {
                GameObject.Destroy(effect);
            });

            // The flag is set and the bullet is despawned before BulletHit runs, so the bullet
            // cannot strike again.
            m_IsCollision = true;
            GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            ViewBase<FighterGameView>.Instance.m_BulletSpawnPool.Despawn(transform);
               collision.GetComponent<Ball>().BulletHit();
        }
    }
}
