using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The free-upgrade dialog: shows plane lv, then turns it into lv+1 with a scale pulse.
/// </summary>
public class FreeUpgrade : MonoBehaviour
{
    public void PlayAnimation(int lv)
    {
        Image car = transform.Find("background").Find("car").GetComponent<Image>();
        car.sprite = PlaneSprite(lv);
        DOTween.Sequence().AppendInterval(0.5f)
            .Append(car.transform.DOScale(new Vector3(1.3f, 1.3f, 1f), 0.15f))
            .AppendCallback(() => { car.sprite = PlaneSprite(lv + 1); })
            .Append(car.transform.DOScale(Vector3.one, 0.15f));
    }

    private Sprite PlaneSprite(int lv)
    {
        return ResourcesLoad.Load<Sprite>("Texture/Plane_Parking/plane_" + string.Format("{0:D2}", lv));
    }
}
