/*
 * Opens a gift box when it is clicked. The box shakes for one second, then a sound plays, an
 * opening effect appears at the box's position under the same parent, and the box is destroyed.
 * The effect has its own two-second timer, so it outlives the box.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Util;
/// <summary>
/// 礼物盒
/// </summary>
public class Gift : MonoBehaviour {

    public int m_CarId;
    // Use this for initialization
    void Start () {
        
    }
	
	// Update is called once per frame
	void Update () {
    }
    /// <summary>
    /// 点击领取礼物
    /// </summary>
    public void ClickGift()
    {
        // Turning off raycasts first stops a second click from starting another shake and a second
        // opening.
        GetComponent<Image>().raycastTarget = false;
        this.transform.DOShakePosition(1 * Time.timeScale, new Vector3(10,10,0), 10, 90, false, true).SetEase(Ease.Linear);
        DOTween.Sequence().AppendInterval(1 * Time.timeScale).AppendCallback(() =>
          {
              AudioManager.PlayEffectAudio("lvup", false, false);
              GameObject effect = GameObject.Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Effect/Box_Open_Effect_01"));
              // The effect is parented to the box's parent, so it stays after the box is destroyed
              // and uses the same local coordinates.
              effect.transform.SetParent(transform.parent.transform,false);
              effect.transform.localPosition = this.transform.localPosition;
              DOTween.Sequence().AppendInterval(2 * Time.timeScale).AppendCallback(() =>
                  {
                      GameObject.Destroy(effect);
                  });
              GameObject.Destroy(base.gameObject);
          });
        
    }
}
