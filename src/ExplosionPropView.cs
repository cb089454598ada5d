/*
 * Plays a chain of explosion objects. Each entry in m_Explosion appears 0.2 s after the previous
 * one, stays active for 0.5 s and is then hidden. The whole object destroys itself after 2 s.
 */
using UnityEngine;
using DG.Tweening;

public class ExplosionPropView : MonoBehaviour {

    public GameObject[] m_Explosion;

    void Start() {

        for (int i = 0; i < m_Explosion.Length; i++)
        {
            int tempI = i;
            DOTween.Sequence().AppendInterval(i * 0.2f).AppendCallback(()=>{
                Debug.Log(tempI);
                m_Explosion[tempI].gameObject.SetActive(true);
            }).AppendInterval(0.5f).AppendCallback(()=> {
                m_Explosion[tempI].gameObject.SetActive(false);
            });

        }
        DOTween.Sequence().AppendInterval(2f).AppendCallback(()=> {
            Destroy(gameObject);
        });
    }

    void Update () {
	
	}


}
