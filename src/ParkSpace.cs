/*
 * Handles one parking space on the merge board, where cars are pressed, tapped and dropped. Each
 * space stores its own id and the id of the car it holds, with 0 meaning empty. Cars are found by
 * id in CarControl's dictionary and spaces in CarParkControl's. OnTouchDown marks a car as picked
 * in MergerGameView's shared flags, and OnTouchUp puts it back after a plain tap. OnDrop moves,
 * merges or swaps the picked car with this space's occupant. Guide-step checks can refuse a drop,
 * and completed changes are saved through SaveDataManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class ParkSpace : MonoBehaviour,IDropHandler {

    // 车位Id
    public int m_ParkSpaceId;

    // 车Id
    public int m_CarId;

	/// <summary>
	/// Pulses the tips child between 0.9 and 1.0 scale, one second each way; -1 loops makes it
	/// repeat endlessly.
	/// </summary>
	void Start () {
        //提示动效
        DOTween.Sequence().Append(transform.Find("tips").DOScale(new Vector3(0.9f, 0.9f), 1.0f)).Append(transform.Find("tips").DOScale(new Vector3(1.0f, 1.0f), 1.0f)).SetLoops(-1);

    }
	
	
	void Update () {
	
	}

    // 按下
    public void OnTouchDown()
    {
        // 判断车位上是否有车
        if (m_CarId != 0)
        {


            // 设置view控制器上已经点击置点
            ViewBase<MergerGameView>.Instance.m_IsTouchCar = true;

            // 设置view控制器上选择的车Id
            ViewBase<MergerGameView>.Instance.m_PickCarId = m_CarId;

            // 隐藏被拿起的车
            ControlsBase<CarControl>.Instance.m_dictCarObj[m_CarId].GetComponent<Image>().DOFade(0.5f, 0f);

            // 遍历每个车位
            foreach (var parkSpace in ControlsBase<CarParkControl>.Instance.m_dictParkSpaceObj)
            {
                // 判断车位上有没有车，并且不是自己，并且和被选中的车等级相同
                if (parkSpace.Value.m_CarId!=0 && parkSpace.Value.m_ParkSpaceId != m_ParkSpaceId && ControlsBase<CarControl>.Instance.m_dictCarObj[m_CarId].m_CarLv == ControlsBase<CarControl>.Instance.m_dictCarObj[parkSpace.Value.m_CarId].m_CarLv)
                {
                    // 显示合成表示
                    parkSpace.Value.transform.Find("tips").gameObject.SetActive(true);
                }
            }

            // The held car is faded to 0.5 instantly (duration 0), not hidden. Tips light only on
            // spaces that hold a car, are not this space, and carry a car of the same level. The
            // recycle target grows to 1.2 while a car is held, and OnTouchUp and OnDrop set it
            // back to 1.
            ViewBase<MergerGameView>.Instance.m_Recycl.transform.localScale = new Vector3(1.2f, 1.2f);
        }
    }

    // 抬起
    public void OnTouchUp()
    {

        // 遍历每个车位
        foreach (var parkSpace in ControlsBase<CarParkControl>.Instance.m_dictParkSpaceObj)
        {
            // 隐藏合成表示
            parkSpace.Value.transform.Find("tips").gameObject.SetActive(false);
        }

        // This runs on every release, dragged or not, so the merge tips and the enlarged recycle
        // target are cleared whenever the touch ends.
        ViewBase<MergerGameView>.Instance.m_Recycl.transform.localScale = new Vector3(1f, 1f);

        // 判断车位上是否有车
        if (m_CarId != 0 && !ViewBase<MergerGameView>.Instance.m_IsDrag)
        {
            // 设置view控制器上已经点击置点
            ViewBase<MergerGameView>.Instance.m_IsChange = true;

            // 设置view控制器上已经点击置点
            ViewBase<MergerGameView>.Instance.m_IsTouchCar = false;

            // 设置view控制器上选择的车Id
            ViewBase<MergerGameView>.Instance.m_PickCarId = 0;

            // 显示被拿起的车
            ControlsBase<CarControl>.Instance.m_dictCarObj[m_CarId].GetComponent<Image>().DOFade(1f, 0f);

            // 设置车的位置还原
            ControlsBase<CarControl>.Instance.m_dictCarObj[m_CarId].transform.localPosition = new Vector3(0, 20);

            // Only a tap without a drag reaches this save. The car is made opaque and put back at
            // (0,20), the seat offset used for every car inside a space, and the pick is cleared.
            // When m_IsDrag is set, the pick is left for OnDrop to settle.
            Util.Singleton<SaveDataManager>.Instance.SaveDate();
        }
    }

    // 放下
    public void OnDrop(PointerEventData eventData)
    {
        // 遍历每个车位
        foreach (var parkSpace in ControlsBase<CarParkControl>.Instance.m_dictParkSpaceObj)
        {
            // 隐藏合成表示
            parkSpace.Value.transform.Find("tips").gameObject.SetActive(false);
        }

        ViewBase<MergerGameView>.Instance.m_Recycl.transform.localScale = new Vector3(1f, 1f);

        // 设置view控制器上已经点击置点
        ViewBase<MergerGameView>.Instance.m_IsTouchCar = false;

        // The drag flag is cleared before any return, so the next release is treated as a tap
        // unless a new drag sets it again.
        ViewBase<MergerGameView>.Instance.m_IsDrag = false;

        // 判断该车的id是0
        if (ViewBase<MergerGameView>.Instance.m_PickCarId == 0)
        {
            // A drop with no car picked stops here. The tip, recycle and flag resets above have
            // already run.
            return;
        }

        // 判断该车位的id是0
        if (m_CarId==0)
        {
            // An empty space takes the picked car as a plain move, but only once the guide has
            // reached Step_6; before that a tip is shown and the pick dropped. For car 7 moving
            // from space 2 to empty space 5, the code records space 2 before overwriting the car's
            // space id. It then sets car 7 to space 5, space 5 to car 7, and space 2 to 0.
            if (ControlsBase<UserBaseInfoControl>.Instance.getGuideStep()<(int)GUIDE.MergeGuideStep.Step_6)
            {
                ControlsBase<PopDialogControl>.Instance.popTipsView("请先完成新手引导");

                // 设置view控制器上已经拖拽状态
                ViewBase<MergerGameView>.Instance.m_IsChange = true;
                // 设置view控制器上选择的车Id
                ViewBase<MergerGameView>.Instance.m_PickCarId = 0;


                return;
            }

            // 设置view控制器上已经拖拽状态
            ViewBase<MergerGameView>.Instance.m_IsChange = true;

            // 获取被选中的车的车位号
            int parkSpaceId = 0;

            // 设置车的车位
            ControlsBase<CarControl>.Instance.m_dictCarObj[ViewBase<MergerGameView>.Instance.m_PickCarId].transform.SetParent(transform,true);

            // 本地坐标归零
            ControlsBase<CarControl>.Instance.m_dictCarObj[ViewBase<MergerGameView>.Instance.m_PickCarId].transform.localPosition = new Vector3(0,20);

            // 记录被选中的车原本的车位号
            parkSpaceId = ControlsBase<CarControl>.Instance.m_dictCarObj[ViewBase<MergerGameView>.Instance.m_PickCarId].m_ParkSpaceId;

            // 修改被选中车的车位号
            ControlsBase<CarControl>.Instance.m_dictCarObj[ViewBase<MergerGameView>.Instance.m_PickCarId].m_ParkSpaceId = m_ParkSpaceId;

            // 修改车位上的车Id
            m_CarId = ViewBase<MergerGameView>.Instance.m_PickCarId;

            // 将原来的车位上的车清空
            ControlsBase<CarParkControl>.Instance.m_dictParkSpaceObj[parkSpaceId].m_CarId = 0;

            // 设置view控制器上选择的车Id
            ViewBase<MergerGameView>.Instance.m_PickCarId = 0;
        }
        else
        {
            // 如果放的是同一辆车
            if (m_CarId == ViewBase<MergerGameView>.Instance.m_PickCarId)
            {
                // 设置view控制器上已经拖拽状态
                ViewBase<MergerGameView>.Instance.m_IsChange = true;

                // Dropping a car back onto its own space changes nothing. This return also skips
                // the save at the end of the method.
                return;
            }

            // 判断两辆车是否等级相同
            if (ControlsBase<CarControl>.Instance.m_dictCarObj[m_CarId].m_CarLv == ControlsBase<CarControl>.Instance.m_dictCarObj[ViewBase<MergerGameView>.Instance.m_PickCarId].m_CarLv)
            {
                // 判断是否完成了新手引导
                if (ControlsBase<UserBaseInfoControl>.Instance.getGuideStep()<(int)GUIDE.MergeGuideStep.Step_6&&ControlsBase<UserBaseInfoControl>.Instance.getGuideStep()==(int)GUIDE.MergeGuideStep.Step_2&&m_ParkSpaceId!=1)
                {
                    // Merges are refused only when the guide step is exactly Step_2 and this
                    // space's id is not 1. At any other step, earlier or later, equal-level merges
                    // go ahead.
                    ControlsBase<PopDialogControl>.Instance.popTipsView("请先完成新手引导");

                    // 设置view控制器上已经拖拽状态
                    ViewBase<MergerGameView>.Instance.m_IsChange = true;
                    // 设置view控制器上选择的车Id
                    ViewBase<MergerGameView>.Instance.m_PickCarId = 0;

                    return;
                }

                // 判断车辆是否达到最高级
                if (ControlsBase<CarControl>.Instance.m_dictCarObj[m_CarId].m_CarLv==40)
                {
                    // Two level-40 cars cannot merge. The tip is shown and the method returns
                    // before any car changes or anything is saved.
                    ControlsBase<PopDialogControl>.Instance.popTipsView("已达到最高级");

                    // 设置view控制器上已经拖拽状态
                    ViewBase<MergerGameView>.Instance.m_IsChange = true;

                    return;
                }

                // A merge made at Step_2, which the check above allows only on space 1, moves the
                // guide to Step_3 and shows its next prompt.
                if (ControlsBase<UserBaseInfoControl>.Instance.getGuideStep() == (int)GUIDE.MergeGuideStep.Step_2)
                {
                    ControlsBase<UserBaseInfoControl>.Instance.setGuideStep((int)GUIDE.MergeGuideStep.Step_3);
                    // 显示引导
                    ViewBase<MergerGameView>.Instance.ShowGuide();
                }

                // 设置view控制器上已经拖拽状态
                ViewBase<MergerGameView>.Instance.m_IsChange = false;

                // From here the picked car is merged into this space's car. The picked car is
                // destroyed and removed from the dictionary, its old space is emptied, and this
                // space's car gains one level.
                ViewBase<MergerGameView>.Instance.Vibration();

                // 播放合成音效
                AudioManager.PlayEffectAudio("merger", false, false);

                // 合成的动效
                ViewBase<MergerGameView>.Instance.CarMerger();

                // 获取被选中的车的车位Id
                int parkSpaceId = 0;

                // 获取被选中的车的车位Id
                parkSpaceId = ControlsBase<CarControl>.Instance.m_dictCarObj[ViewBase<MergerGameView>.Instance.m_PickCarId].m_ParkSpaceId;

                // 销毁被拿起的车
                Destroy(ControlsBase<CarControl>.Instance.m_dictCarObj[ViewBase<MergerGameView>.Instance.m_PickCarId].gameObject);
                // 移除字典中的车
                ControlsBase<CarControl>.Instance.m_dictCarObj.Remove(ViewBase<MergerGameView>.Instance.m_PickCarId);

                // 将原来的车位上的车Id清空
                ControlsBase<CarParkControl>.Instance.m_dictParkSpaceObj[parkSpaceId].m_CarId = 0;

                // 设置没被拿起的车半透明
                ControlsBase<CarControl>.Instance.m_dictCarObj[m_CarId].GetComponent<Image>().DOFade(0.5f, 0f);

                // 创建拿起的车
                GameObject itemCar1 = Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Car/itemCar"));
                // Both temporary copies show the sprite of the level before the merge, because the
                // level is raised only after they are built. The level is padded to two digits in
                // the sprite name, so level 4 loads plane_04.
                itemCar1.GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/Plane_Parking/plane_"+string.Format("{0:D2}",ControlsBase<CarControl>.Instance.m_dictCarObj[m_CarId].m_CarLv));
                itemCar1.GetComponent<Image>().SetNativeSize();
                itemCar1.transform.SetParent(transform, false);
                itemCar1.transform.localPosition = new Vector3(0, 20);
                itemCar1.transform.localScale = new Vector3(0.3f, 0.3f);

                // 创建没被拿起的车
                GameObject itemCar2 = Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Car/itemCar"));
                itemCar2.GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/Plane_Parking/plane_" + string.Format("{0:D2}", ControlsBase<CarControl>.Instance.m_dictCarObj[m_CarId].m_CarLv));
                itemCar2.GetComponent<Image>().SetNativeSize();
                itemCar2.transform.SetParent(transform, false);
                itemCar2.transform.localPosition = new Vector3(0, 20);
                itemCar2.transform.localScale = new Vector3(0.3f, 0.3f);

                // 动效
                DOTween.Sequence().AppendCallback(() => {
                        // 设置碰撞
                        itemCar1.transform.DOBlendableLocalMoveBy(new Vector3(-100, 0), 0.1f * Time.timeScale);
                        // The copies split 100 units apart in opposite directions over 0.1 s.
                        // Every duration here is multiplied by Time.timeScale, read once when the
                        // sequence is built.
                        itemCar2.transform.DOBlendableLocalMoveBy(new Vector3(100, 0), 0.1f * Time.timeScale);

                    }).AppendInterval(0.1f * Time.timeScale)
                      .AppendCallback(()=> {

                          // 车辆震动特效
                          itemCar1.transform.DOShakePosition(0.2f*Time.timeScale, new Vector3(10, 10, 0), 10, 90, false, true);
                          // Shake arguments are 0.2 s duration, strength 10 on x and y, vibrato
                          // 10, randomness 90, no snapping, and fade-out on.
                          itemCar2.transform.DOShakePosition(0.2f * Time.timeScale, new Vector3(10, 10, 0), 10, 90, false, true);

                      }).AppendInterval(0.2f * Time.timeScale)
                      .AppendCallback(()=> {

                          // 设置车辆弹开
                          itemCar1.transform.DOBlendableLocalMoveBy(new Vector3(100, 0), 0.1f * Time.timeScale);
                          // Moving back by 100 each undoes the opening split, so both copies end
                          // on the seat at (0,20) before the 0.4 s callback destroys them.
                          itemCar2.transform.DOBlendableLocalMoveBy(new Vector3(-100, 0), 0.1f * Time.timeScale);
                      });

                // 把合成的车的等级加一
                ControlsBase<CarControl>.Instance.m_dictCarObj[m_CarId].m_CarLv++;
                // The level is raised before the delayed callback. CalculationSecondGold, the
                // price lookup and the experience grant therefore all use the new level.
                ViewBase<MergerGameView>.Instance.CalculationSecondGold();

                // 这辆车的购买量加一
                ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.GetCarCount[ControlsBase<CarControl>.Instance.m_dictCarObj[m_CarId].m_CarLv - 1]++;

                // The index from here is the new level minus one, which equals the old level.
                // Merging two level-3 cars makes a level-4 car and uses slot 3 for counts and
                // prices.
                int[] buyCarCount = ControlsBase<UserBaseInfoControl>.Instance.getBuyCarCount();
                double price = 0;
                // The upgrade price depends on how many cars of this level were bought. None gives
                // the first price, one gives the second, and more follow a geometric series
                // through those two.
                if (buyCarCount[ControlsBase<CarControl>.Instance.m_dictCarObj[m_CarId].m_CarLv - 1] == 0)
                {
                    price = ControlsBase<CarControl>.Instance.m_FirstPrice[ControlsBase<CarControl>.Instance.m_dictCarObj[m_CarId].m_CarLv - 1];
                }
                else if(buyCarCount[ControlsBase<CarControl>.Instance.m_dictCarObj[m_CarId].m_CarLv - 1]==1)
                {
                    price = ControlsBase<CarControl>.Instance.m_SecondPrice[ControlsBase<CarControl>.Instance.m_dictCarObj[m_CarId].m_CarLv - 1];
                }
                else
                {
                    // With first price F, second price S and count n, price = F²/S × (S/F)^(n+1),
                    // which gives F at n = 0 and S at n = 1. For F = 100, S = 200 and n = 2:
                    // 10000/200 = 50, times 2³ = 8, gives 400. At n = 3 the result is 800.
                    price = Mathf.Pow(ControlsBase<CarControl>.Instance.m_FirstPrice[ControlsBase<CarControl>.Instance.m_dictCarObj[m_CarId].m_CarLv - 1],2) / ControlsBase<CarControl>.Instance.m_SecondPrice[ControlsBase<CarControl>.Instance.m_dictCarObj[m_CarId].m_CarLv - 1] * 
                    Mathf.Pow(ControlsBase<CarControl>.Instance.m_SecondPrice[ControlsBase<CarControl>.Instance.m_dictCarObj[m_CarId].m_CarLv - 1]/ ControlsBase<CarControl>.Instance.m_FirstPrice[ControlsBase<CarControl>.Instance.m_dictCarObj[m_CarId].m_CarLv - 1], buyCarCount[ControlsBase<CarControl>.Instance.m_dictCarObj[m_CarId].m_CarLv - 1] + 1);
                }

                // 修改车位上车的升级价格
                ControlsBase<CarControl>.Instance.m_dictCarObj[m_CarId].m_CarPrice = price;

                // 等待0.4s后执行以下代码
                DOTween.Sequence().AppendInterval(0.4f * Time.timeScale).AppendCallback(() => {
                    // 删除被合成的车
                    Destroy(itemCar1);
                    // After 0.4 s the copies are removed and the surviving car redraws itself
                    // through InitCar with its raised level. Once this callback has run, the
                    // sequence scales the surviving car to 0.4 and back to 0.3, 0.15 s each way.
                    Destroy(itemCar2);



                    // 刷新车
                    ControlsBase<CarControl>.Instance.m_dictCarObj[m_CarId].InitCar();


                    // 检查车辆是否达到新高度
                    if (ControlsBase<CarControl>.Instance.m_dictCarObj[m_CarId].m_CarLv > ControlsBase<UserBaseInfoControl>.Instance.getUnlockCarLv())
                    {
                        // 播放升级音效
                        AudioManager.PlayEffectAudio("lv", false, false);

                        // 刷新已解锁车辆
                        ControlsBase<UserBaseInfoControl>.Instance.setUnlockCarLv(ControlsBase<CarControl>.Instance.m_dictCarObj[m_CarId].m_CarLv);

                        // 弹出解锁界面
                        GameObject go = ControlsBase<PopDialogControl>.Instance.popSecPageDialog("Prefab/UnlockCar/UnlockCar");
                        // The unlock popup appears only when the new level is above the highest
                        // unlocked level. Its speed and firepower text come from the arrays at the
                        // new level minus one, so a first level-4 car shows entry 3.
                        go.transform.Find("background").Find("car").GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/Plane_Parking/plane_" + string.Format("{0:D2}", ControlsBase<CarControl>.Instance.m_dictCarObj[m_CarId].m_CarLv));
                        go.transform.Find("background").Find("speed").GetComponent<Text>().text = "射速: "+ ControlsBase<CarControl>.Instance.m_ShootSpeed[ControlsBase<CarControl>.Instance.m_dictCarObj[m_CarId].m_CarLv - 1]+"/s";
                        go.transform.Find("background").Find("firepower").GetComponent<Text>().text = "火力: " + ControlsBase<CarControl>.Instance.m_Firepower[ControlsBase<CarControl>.Instance.m_dictCarObj[m_CarId].m_CarLv - 1];
                        // 刷新介绍界面
                        ViewBase<MergerGameView>.Instance.RefreshView();
                    }

                    // 将没被拿起的车归正
                    ControlsBase<CarControl>.Instance.m_dictCarObj[m_CarId].GetComponent<Image>().DOFade(1f, 0f);


                    // 创建出合成特效
                    GameObject effect = Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Effect/Compose_Car_Effect_01"));
                    // The merge effect is parented to the car's parent, the space, so the car's
                    // pulse does not scale it. It is destroyed after 1 s times timeScale.
                    effect.transform.SetParent(ControlsBase<CarControl>.Instance.m_dictCarObj[m_CarId].transform.parent, false);

                    // 1秒后销毁特效
                    DOTween.Sequence().AppendInterval(1 * Time.timeScale).AppendCallback(()=> {
                        Destroy(effect);
                    });


                    

                }).Append(ControlsBase<CarControl>.Instance.m_dictCarObj[m_CarId].transform.DOScale(new Vector3(0.4f,0.4f), 0.15f * Time.timeScale))
                  .Append(ControlsBase<CarControl>.Instance.m_dictCarObj[m_CarId].transform.DOScale(new Vector3(0.3f, 0.3f), 0.15f * Time.timeScale));

                // 加经验
                ControlsBase<UserBaseInfoControl>.Instance.addExp(ControlsBase<CarControl>.Instance.m_dictCarObj[m_CarId].m_CarLv);
            }
            else
            {
                // 设置车辆透明度
                ControlsBase<CarControl>.Instance.m_dictCarObj[ViewBase<MergerGameView>.Instance.m_PickCarId].GetComponent<Image>().DOFade(1f, 0f);

                // Cars of different levels swap places. A swap is refused with a tip until the
                // guide reaches Step_6, and the picked car has already been made fully opaque
                // above.
                if (ControlsBase<UserBaseInfoControl>.Instance.getGuideStep() < (int)GUIDE.MergeGuideStep.Step_6)
                {
                    ControlsBase<PopDialogControl>.Instance.popTipsView("请先完成新手引导");

                    // 设置view控制器上已经拖拽状态
                    ViewBase<MergerGameView>.Instance.m_IsChange = true;
                    // 设置view控制器上选择的车Id
                    ViewBase<MergerGameView>.Instance.m_PickCarId = 0;

                    return;
                }

                // m_IsChange is left false on a swap, like the merge path and unlike the move path.
                ViewBase<MergerGameView>.Instance.m_IsChange = false;

                // 创建新的车
                GameObject itemCarTemp = Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Car/itemCar"));
                // A temporary copy of the picked car is placed at its old space. The space is read
                // from the car's parent before the real car is moved here, and the copy then
                // animates over to this space.
                itemCarTemp.GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/Plane_Parking/plane_" + string.Format("{0:D2}", ControlsBase<CarControl>.Instance.m_dictCarObj[ViewBase<MergerGameView>.Instance.m_PickCarId].m_CarLv));
                itemCarTemp.GetComponent<Image>().SetNativeSize();
                itemCarTemp.transform.SetParent(ControlsBase<CarControl>.Instance.m_dictCarObj[ViewBase<MergerGameView>.Instance.m_PickCarId].transform.parent, false);
                itemCarTemp.transform.localPosition = new Vector3(0,20);
                itemCarTemp.transform.localScale = new Vector3(0.3f, 0.3f);

                // 设置车的车位
                ControlsBase<CarControl>.Instance.m_dictCarObj[ViewBase<MergerGameView>.Instance.m_PickCarId].transform.SetParent(transform, true);

                // 本地坐标归零
                ControlsBase<CarControl>.Instance.m_dictCarObj[ViewBase<MergerGameView>.Instance.m_PickCarId].transform.localPosition = new Vector3(0, 20);

                // The car is held in a local, so the delayed callbacks fade this object directly
                // rather than looking it up by id later.
                Car tempCar = ControlsBase<CarControl>.Instance.m_dictCarObj[ViewBase<MergerGameView>.Instance.m_PickCarId];
                // 碰撞效果
                DOTween.Sequence().AppendCallback(() =>
                {
                    // 设置车辆透明度
                    tempCar.GetComponent<Image>().DOFade(0.5f, 0f);

                    DOTween.Sequence().Append(itemCarTemp.transform.DOScale(new Vector3(0.6f, 0.6f), 0.1f * Time.timeScale))
                    .Append(itemCarTemp.transform.DOScale(new Vector3(0.3f, 0.3f), 0.1f * Time.timeScale));

                    // The copy keeps its world position while it is reparented here, then slides
                    // to the seat at (0,20) over 0.2 s while pulsing to 0.6 and back to 0.3. The
                    // real car stays at half alpha until the slide ends, and the copy is destroyed
                    // 0.1 s after that.
                    itemCarTemp.transform.SetParent(transform, true);
                    itemCarTemp.transform.DOLocalMove(new Vector3(0, 20), 0.2f * Time.timeScale);

                    DOTween.Sequence().AppendInterval(0.2f * Time.timeScale).AppendCallback(() =>
                    {
                        // 设置车辆透明度
                        tempCar.GetComponent<Image>().DOFade(1f, 0f);

                        DOTween.Sequence().AppendInterval(0.1f * Time.timeScale).AppendCallback(() =>
                        {
                            // 销毁动效车辆
                            Destroy(itemCarTemp);
                        });

                    });
                });


                // Say car 7 in space 2 is dropped on space 5, which holds car 9. Car 7 gets space
                // 5 and space 5 gets car 7. Then car 9 is reparented to space 2 and seated at
                // (0,20), and space 2 gets car 9. Both old ids are read first because the next
                // assignments overwrite them.
                int oldParkId = ControlsBase<CarControl>.Instance.m_dictCarObj[ViewBase<MergerGameView>.Instance.m_PickCarId].m_ParkSpaceId;
                int oldCarId = m_CarId;

                // 互换车的位置编号
                ControlsBase<CarControl>.Instance.m_dictCarObj[ViewBase<MergerGameView>.Instance.m_PickCarId].m_ParkSpaceId = m_ParkSpaceId;

                m_CarId = ViewBase<MergerGameView>.Instance.m_PickCarId;

                ControlsBase<CarControl>.Instance.m_dictCarObj[oldCarId].transform.SetParent(ControlsBase<CarParkControl>.Instance.m_dictParkSpaceObj[oldParkId].transform, true);
                ControlsBase<CarControl>.Instance.m_dictCarObj[oldCarId].transform.localPosition = new Vector3(0, 20);

                ControlsBase<CarControl>.Instance.m_dictCarObj[oldCarId].m_ParkSpaceId = oldParkId;

                ControlsBase<CarParkControl>.Instance.m_dictParkSpaceObj[oldParkId].m_CarId = oldCarId;

                // 创建新的车
                GameObject itemCarTemp1 = Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Car/itemCar"));
                // The second copy mirrors the first. It starts here with the displaced car's
                // sprite and travels to that car's new space.
                itemCarTemp1.GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/Plane_Parking/plane_" + string.Format("{0:D2}", ControlsBase<CarControl>.Instance.m_dictCarObj[oldCarId].m_CarLv));
                itemCarTemp1.GetComponent<Image>().SetNativeSize();
                itemCarTemp1.transform.SetParent(transform, false);
                itemCarTemp1.transform.localPosition = new Vector3(0,20);
                itemCarTemp1.transform.localScale = new Vector3(0.3f, 0.3f);

                Car tempCar1 = ControlsBase<CarControl>.Instance.m_dictCarObj[oldCarId];
                // 碰撞效果
                DOTween.Sequence().AppendCallback(() =>
                {
                    // 设置车辆透明度
                    tempCar1.GetComponent<Image>().DOFade(0.5f, 0f);

                    DOTween.Sequence().Append(itemCarTemp1.transform.DOScale(new Vector3(0.6f, 0.6f), 0.1f * Time.timeScale))
                    .Append(itemCarTemp1.transform.DOScale(new Vector3(0.3f, 0.3f), 0.1f * Time.timeScale));

                    // The displaced car was reparented above, so its parent is now the picked
                    // car's old space, and the copy slides there.
                    itemCarTemp1.transform.SetParent(tempCar1.transform.parent, true);
                    itemCarTemp1.transform.DOLocalMove(new Vector3(0, 20), 0.2f * Time.timeScale);

                    DOTween.Sequence().AppendInterval(0.2f * Time.timeScale).AppendCallback(() =>
                    {
                        // 设置车辆透明度
                        tempCar1.GetComponent<Image>().DOFade(1f, 0f);

                        DOTween.Sequence().AppendInterval(0.1f * Time.timeScale).AppendCallback(() =>
                        {
                            // 销毁动效车辆
                            Destroy(itemCarTemp1);
                        });

                    });
                });

            }
        }

        // 设置view控制器上选择的车Id
        ViewBase<MergerGameView>.Instance.m_PickCarId = 0;

        // Only a completed move, merge or swap reaches this point; every early return skips the
        // save.
        Util.Singleton<SaveDataManager>.Instance.SaveDate();
    }
}
