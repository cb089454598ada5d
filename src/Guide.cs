/*
 * Loops a tap hint. A hand scales up to 1.3 and back, then a circle restarts at zero scale, full
 * alpha, grows to 1.25 and fades out. Each loop lasts 1.35 seconds, the same as the fade.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class Guide : MonoBehaviour {

    public Image m_Hand;
    public Image m_Circle;
	// Use this for initialization
	void Start () {

        DOTween.Sequence().Append(m_Hand.transform.DOScale(new Vector3(1.3f,1.3f), 0.75f*Time.timeScale)).Append(m_Hand.transform.DOScale(new Vector3(1, 1), 0.6f* Time.timeScale)).AppendCallback(() =>
            {  m_Circle.transform.localScale = Vector3.zero;
               // A zero-length fade sets alpha straight back to 1, so each loop's circle starts
               // fully visible.
               m_Circle.DOFade(1,0* Time.timeScale);
                m_Circle.transform.DOScale(new Vector3(1.25f, 1.25f), 0.75f* Time.timeScale);
                m_Circle.DOFade(0, 1.35f* Time.timeScale);
             }).SetLoops(-1);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
