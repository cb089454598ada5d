/*
 * Drop target that sells a dragged car: it ends the drag state on MergerGameView, then, if a car
 * is picked and the guide has reached Step_6, frees its parking space, pays half its price in
 * gold, destroys and unregisters it, refreshes income and view, plays an effect and saves.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class Recycl : MonoBehaviour, IDropHandler
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void OnDrop(PointerEventData eventData)
    {
        // Tips markers are hidden first, so drag hints clear even when the drop is ignored below.
        foreach (var space in ControlsBase<CarParkControl>.Instance.m_dictParkSpaceObj)
            space.Value.transform.Find("tips").gameObject.SetActive(false);


        ViewBase<MergerGameView>.Instance.m_Recycl.transform.localScale = new Vector3(1f, 1f);
        ViewBase<MergerGameView>.Instance.m_IsDrag = false;
        // A picked car id of 0 means nothing is being dragged.
        if (ViewBase<MergerGameView>.Instance.m_PickCarId == 0)
            return;

        if (ControlsBase<UserBaseInfoControl>.Instance.getGuideStep() < (int)GUIDE.MergeGuideStep.Step_6)
        {
            ControlsBase<PopDialogControl>.Instance.popTipsView("请先完成新手引导");
            ViewBase<MergerGameView>.Instance.m_PickCarId = 0;
            return;
        }

        ViewBase<MergerGameView>.Instance.m_IsChange = false;
        AudioManager.PlayEffectAudio("lvup", false, false);
        ViewBase<MergerGameView>.Instance.Vibration();
        // This lookup and the price read below both index m_dictCarObj by the picked id, so they
        // must run before the Remove call.
        ControlsBase<CarParkControl>.Instance.m_dictParkSpaceObj[ControlsBase<CarControl>.Instance.m_dictCarObj[ViewBase<MergerGameView>.Instance.m_PickCarId]
                .m_ParkSpaceId].m_CarId = 0;
        // Sale pays half the price, e.g. a car priced 300 adds 150 gold.
        ControlsBase<UserBaseInfoControl>.Instance.addGold(ControlsBase<CarControl>.Instance.m_dictCarObj[ViewBase<MergerGameView>.Instance.m_PickCarId].m_CarPrice / 2d);
        Destroy(ControlsBase<CarControl>.Instance.m_dictCarObj[ViewBase<MergerGameView>.Instance.m_PickCarId].gameObject);

        ControlsBase<CarControl>.Instance.m_dictCarObj.Remove(ViewBase<MergerGameView>.Instance.m_PickCarId);
        ViewBase<MergerGameView>.Instance.m_PickCarId = 0;
        ViewBase<MergerGameView>.Instance.CalculationSecondGold();
        ViewBase<MergerGameView>.Instance.RefreshView();
        GameObject effect = null;
        effect = Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Effect/Sale_Car_Effect_01"));
        effect.transform.SetParent(transform, false);
        // The effect is destroyed after 1 second multiplied by Time.timeScale.
        DOTween.Sequence().AppendInterval(1f * Time.timeScale).AppendCallback(() => { Destroy(effect); });
        Util.Singleton<SaveDataManager>.Instance.SaveDate();
    }
}
