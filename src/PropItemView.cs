/*
 * Keeps a collectible prop on screen for 10 seconds, blinking from the 7th second on. When an
 * object tagged Gun touches it, it passes its type id to FighterGameView's prop handler.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PropItemView : MonoBehaviour {

    public int m_TypeId;

    float m_Time;

    bool m_IsFlicker;

    Tween m_FlickerTween;

    void Start() {
    }
	
	void Update () {
        // m_Time adds up scaled seconds since the first frame. m_IsFlicker makes Flicker start
        // only once.
        m_Time += Time.deltaTime;

        // 判断闪烁条件
        if (m_Time >= 7 && !m_IsFlicker)
        {
            // 设置已经闪烁
            m_IsFlicker = true;
            // 执行闪烁
            Flicker();
        }

        // 判断消失条件
        if (m_Time >= 10)
        {
            Destroy(gameObject);
        }
    }

    // 闪烁
    void Flicker()
    {
        // The loop keeps fading every 0.5s until the object is destroyed, which ends it.
        m_FlickerTween = DOTween.Sequence().Append(GetComponent<Image>().DOFade(0, 0.25f)).Append(GetComponent<Image>().DOFade(1, 0.25f)).SetLoops(-1).SetEase(Ease.Linear);
    }

    void OnDestroy()
    {
        m_FlickerTween.Kill();
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.transform.tag == "Gun")
        {
            ViewBase<FighterGameView>.Instance.UsePropStart(m_TypeId);
            Destroy(gameObject);
        }
    }
}
