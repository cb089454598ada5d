/*
 * Runs one parked car in the merge view. Update counts time, and once per cycle it pays gold
 * through Goal and reports the car's level to MergerGameView. Goal shows a floating gold amount
 * that rises, fades and is destroyed. The drag callbacks only set shared flags on MergerGameView;
 * ending a drag clears them, hides every parking-space tip and may animate a temporary copy of the
 * car.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Car : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public int m_CarLv = 1;
    public int m_CarId;
    public int m_ParkSpaceId;
    public double m_CarPrice;
    public Image m_Car;
    public Tweener m_Tweener;
    float m_Time;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // The cycle shortens by 0.25 s per level and never drops below 1 s: level 1 takes 5.75 s,
        // and level 20 or higher takes 1 s.
        double totalTime = -0.25 * m_CarLv + 6;
        if(totalTime < 1)
        {
            totalTime = 1;
        }

        m_Time += Time.deltaTime;
        if(m_Time >= totalTime)
        {
            m_Time = 0;
            Goal();

            ViewBase<MergerGameView>.Instance.CarGoal(m_CarLv);
        }
    }

    void Goal()
    {
        // Base payout doubles per level: level 3 pays 25 × 4 = 100.
        double addGold = 25f * Mathf.Pow(2, (m_CarLv - 1));//每辆车产出
        foreach (var item in ControlsBase<EquipControl>.Instance.m_dictEquipData)
        {
            if(item.Value.type == 1)
            {
                // Each type-1 equipment entry whose level equals the track level multiplies the
                // payout by 1 + effect, so an effect of 0.5 turns 100 into 150; several matches
                // compound.
                if (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.TrackLv == item.Value.lv)
                {
                    addGold += addGold * item.Value.effect;
                }
            }
        }

        GameObject addGoldObj = GameObject.Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Goal/AddGold"));
        addGoldObj.transform.SetParent(transform.parent, false);
        addGoldObj.transform.Find("num").GetComponent<Text>().text = ViewBase<MergerGameView>.Instance.GoldConversion(addGold);
        // The label rises 50 to 99 units over 1 unit of time and starts fading at 0.5, then is
        // destroyed at 1.5. All durations are scaled by Time.timeScale read at that moment.
        DOTween.Sequence().AppendCallback(()=> 
        {
            int rand = Random.Range(50, 100);
            addGoldObj.transform.DOBlendableLocalMoveBy(new Vector3(0, rand), 1 * Time.timeScale);
            DOTween.Sequence().AppendInterval(0.5f * Time.timeScale).AppendCallback(()=> 
            {
                addGoldObj.transform.Find("Text").GetComponent<Text>().DOFade(0, 1 * Time.timeScale);
                addGoldObj.transform.Find("Image").GetComponent<Image>().DOFade(0, 1 * Time.timeScale);
                addGoldObj.transform.Find("num").GetComponent<Text>().DOFade(0, 1 * Time.timeScale);
            });
        }).AppendInterval(1.5f * Time.timeScale).AppendCallback(()=> 
        {
            Destroy(addGoldObj);
        });
    }

    public void InitCar()
    {
        // The level is zero-padded to two digits, so level 3 loads plane_03.
        m_Car.sprite = ResourcesLoad.Load<Sprite>("Texture/Plane_Parking/plane_" + string.Format("{0:D2}", m_CarLv));
        m_Car.SetNativeSize();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        ViewBase<MergerGameView>.Instance.m_IsDrag = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
        ViewBase<MergerGameView>.Instance.m_IsChange = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        foreach(var item in ControlsBase<CarParkControl>.Instance.m_dictParkSpaceObj)
        {
            item.Value.transform.Find("tips").gameObject.SetActive(false);
        }
        ViewBase<MergerGameView>.Instance.m_Recycl.transform.localScale = new Vector3(1f, 1f);
        ViewBase<MergerGameView>.Instance.m_PickCarId = 0;
        ViewBase<MergerGameView>.Instance.m_IsDrag = false;
        ViewBase<MergerGameView>.Instance.m_IsTouchCar = false;
        // The temporary copy is built from the level that CarControl holds for this car id.
        if (ViewBase<MergerGameView>.Instance.m_IsChange)
        {
            GameObject itemCar = GameObject.Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Car/itemCar"));
            itemCar.GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/Plane_Parking/plane_" + string.Format("{0:D2}", ControlsBase<CarControl>.Instance.m_dictCarObj[m_CarId].m_CarLv));
            itemCar.GetComponent<Image>().SetNativeSize();
            itemCar.transform.SetParent(ViewBase<MergerGameView>.Instance.transform, false);

            Vector2 pointerPos;
            // The mouse position is turned into local coordinates of the view's RectTransform so
            // the copy starts under the pointer.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(ViewBase<MergerGameView>.Instance.transform as RectTransform, Input.mousePosition, Camera.main, out pointerPos);
            itemCar.transform.localPosition = pointerPos;

            // Reparenting with worldPositionStays true keeps the copy where it is on screen,
            // before it shrinks to 0.3 and moves to (0, 20) in the car's parent.
            itemCar.transform.SetParent(transform.parent, true);

            itemCar.transform.localScale = new Vector3(0.3f,0.3f);
            itemCar.transform.DOLocalMove(new Vector3(0,20), 0.3f * Time.timeScale);
            DOTween.Sequence().AppendInterval(0.3f * Time.timeScale).AppendCallback(()=> 
            {
                GetComponent<Image>().color = new Color(1, 1, 1, 1);
            });
            DOTween.Sequence().AppendInterval(0.35f * Time.timeScale).AppendCallback(()=> 
            {
                GameObject.Destroy(itemCar);
            });
        }
        // The flag is set back to true after every drag end, whichever branch ran.
        ViewBase<MergerGameView>.Instance.m_IsChange = true;
    }
}
