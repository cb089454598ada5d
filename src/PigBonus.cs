/*
 * Runs a tappable bonus pig that pays gold on each tap and disappears after five taps or after a
 * random lifetime. Start plays a cloud effect and shows the body effect. Update counts lifetime
 * and, on expiry, hides the pig and destroys it once the cloud effect ends. ClickBonus pays gold
 * and shows a floating amount; on the fifth tap it plays a broken effect, destroys the pig and
 * requests ad "3".
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class PigBonus : MonoBehaviour
{
    private float m_DeltaTime;
    private float m_AliveTime;
    /// <summary>
    /// Taps left before the pig breaks.
    /// </summary>
    int m_ClickCount = 5;

    void Start()
    {
        // Lifetime in seconds, anywhere from 11 to 17.
        m_AliveTime = Random.Range(11f, 17f);
        GameObject cloudEffect = Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Effect/Bonus_Cloud_Effect_01"));
        cloudEffect.transform.SetParent(transform.parent, false);
        cloudEffect.transform.localPosition = transform.localPosition;
        // DOTween counts scaled time, so multiplying by Time.timeScale keeps the cloud on screen
        // about two real seconds.
        DOTween.Sequence().AppendInterval(2 * Time.timeScale).AppendCallback(() =>
        {
            Destroy(cloudEffect);
        });
        transform.Find("Bonus_Body_Effect_01").gameObject.SetActive(true);
    }
	
	void Update()
    {
        m_DeltaTime += Time.deltaTime;
        if (MergerGameView.Instance.m_IsSpeedUp)
        {
            // During speed-up the unscaled frame time is taken back out: at timeScale 2 a real
            // 0.02 s frame adds 0.04 and removes 0.02, so lifetime advances at real-time pace.
            m_DeltaTime -= Time.deltaTime / Time.timeScale;
        }
        if (m_DeltaTime >= m_AliveTime)
        {
            // The reset keeps this expiry block from running again on the frames before the
            // delayed destroy.
            m_DeltaTime = 0;
            GameObject cloudEffect = Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Effect/Bonus_Cloud_Effect_01"));
            cloudEffect.transform.SetParent(transform.parent, false);
            cloudEffect.transform.localPosition = transform.localPosition;
            DOTween.Sequence().AppendInterval(2 * Time.timeScale).AppendCallback(() =>
            {
                Destroy(cloudEffect);
                Destroy(gameObject);
            });
            transform.Find("Bonus_Body_Effect_01").gameObject.SetActive(false);
            // Zero duration hides the image at once, and it takes no taps, while the object waits
            // for its delayed destroy.
            GetComponent<Image>().DOFade(0, 0f);
            GetComponent<Image>().raycastTarget = false;
        }
	}

    public void ClickBonus()
    {
        AudioManager.PlayEffectAudio("bonus");
        GameObject effect = null;
        effect = Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Effect/Get_Coin_Effect_01"));
        effect.transform.SetParent(transform.parent, false);
        effect.transform.localPosition = transform.localPosition;
        DOTween.Sequence().AppendInterval(2 * Time.timeScale).AppendCallback(() =>
        {
            // The check covers the fifth tap, where this effect is destroyed at once; a destroyed
            // Unity object compares equal to null.
            if (effect != null)
            {
                Destroy(effect);
            }
        });
        // Gold is the unlocked level's first price divided by 200 to 209. A price of 10000 with
        // divisor 200 gives 50. getUnlockCarLv is used as a 1-based index.
        int divisor = Random.Range(200, 210);
        double gold = 0;
        gold = CarControl.Instance.m_FirstPrice[UserBaseInfoControl.Instance.getUnlockCarLv() - 1] / divisor;
        UserBaseInfoControl.Instance.addGold(gold);
        GameObject go = null;
        go = Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Goal/AddGold"));
        go.transform.Find("num").GetComponent<Text>().text = MergerGameView.Instance.GoldConversion(gold);
        // The floating amount rises 50 to 99 units over one second, starts fading after half a
        // second and is destroyed after two, each scaled by Time.timeScale.
        DOTween.Sequence().
            AppendCallback(() => {
                int length = Random.Range(50, 100);
                go.transform.DOBlendableLocalMoveBy(new Vector3(0, length), 1 * Time.timeScale);
                DOTween.Sequence().AppendInterval(0.5f * Time.timeScale).AppendCallback(() =>
                {
                    go.transform.Find("Text").GetComponent<Text>().DOFade(0.0f, 1 * Time.timeScale);
                    go.transform.Find("Image").GetComponent<Image>().DOFade(0.0f, 1 * Time.timeScale);
                    go.transform.Find("num").GetComponent<Text>().DOFade(0.0f, 1 * Time.timeScale);
                });
            }).AppendInterval(2 * Time.timeScale).AppendCallback(() =>
            {
                Destroy(go);
            });
        // Shares the pig's parent and sits 50 units above it.
        go.transform.SetParent(transform.parent, false);
        go.transform.localPosition = transform.localPosition + new Vector3(0, 50);
        MergerGameView.Instance.RefreshView();
        m_ClickCount--;
        // On the fifth tap the coin effect gives way to the broken effect, and the pig is removed
        // at once rather than after a delay.
        if (m_ClickCount <= 0)
        {
            Destroy(effect);
            GameObject brokenEffect = null;
            brokenEffect = Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Effect/Bonus_Broken_Effect_01"));
            brokenEffect.transform.SetParent(transform.parent, false);
            brokenEffect.transform.localPosition = transform.localPosition;
            DOTween.Sequence().AppendInterval(2 * Time.timeScale).AppendCallback(() =>
            {
                Destroy(brokenEffect);
            });
            transform.Find("Bonus_Body_Effect_01").gameObject.SetActive(false);
            GetComponent<Image>().DOFade(0, 0f);
            Destroy(gameObject);
            AdControl.Instance.ShowAd("3");
        }
    }
}
