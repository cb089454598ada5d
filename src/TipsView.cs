using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tip popup that scales to full size, stays about a second, fades its image and content text over
/// 0.3 s, then destroys itself.
/// </summary>
public class TipsView : MonoBehaviour
{
    private float m_DeltaTime;
    private bool m_isDestroy;
    void Start()
    {
        transform.DOScale(new Vector3(1f, 1f, 1f), 0.1f * Time.timeScale);
    }

    // Update is called once per frame
    void Update()
    {
        m_DeltaTime += Time.deltaTime;
        if (m_DeltaTime >= 1f && !m_isDestroy)
        {
            // Set before starting the sequence, so later frames, still adding time during the
            // fade, don't start it again.
            m_isDestroy = true;
            DOTween.Sequence().AppendCallback(() =>
            {
                GetComponent<Image>().DOFade(0, 0.3f * Time.timeScale);
                transform.Find("content").GetComponent<Text>().DOFade(0, 0.3f * Time.timeScale);
            }).AppendInterval(0.3f * Time.timeScale).AppendCallback(() => { Destroy(gameObject); });
        }
    }
}
