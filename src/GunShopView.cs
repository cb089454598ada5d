/*
 * Gun shop panel that shows one item per gun in a scrolling row and lets the player focus, select
 * and buy guns. InitView rebuilds the items from GunUnlockInfo and scrolls to the saved selected
 * gun. RefreshView redraws the lock icons, the unlocked count and the next price, and enables
 * buying. Any unlocked gun brought into focus becomes the saved SelectGunId. Prices double with
 * each unlock.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class GunShopView : ViewBase<GunShopView> {

    public GridLayoutGroup m_Layout;
    public Text m_UnlockSchedule;
    public Text m_BuyNeedGold;
    public Toggle m_IsRandom;
    /// <summary>
    /// Index of the gun in focus. It also indexes GunUnlockInfo and m_GunList.
    /// </summary>
    private int m_ChildIndex;
    /// <summary>
    /// Count of unlocked guns, recomputed on each RefreshView and used to price the next purchase.
    /// </summary>
    private int m_GunUnlockNum;
    private List<GameObject> m_GunList = new List<GameObject>();
    // Use this for initialization
    void Start () {

        InitView();
        // Shifts the panel by (0, -1400) over 0.3 seconds. ClickClose applies the same shift
        // before destroying it.
        this.transform.DOBlendableLocalMoveBy(new Vector3(0, -1400), 0.3f);
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    private void InitView()
    {
        m_GunList.Clear();
        if (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.GunRandomState)
        {
            m_IsRandom.isOn = true;
        }
        else
        {
            m_IsRandom.isOn = false;
        }
      
         // GetComponentsInChildren also returns the layout's own transform, so anything named
         // "Content" is skipped. Every other child is destroyed before the items are rebuilt.
         Transform[] temTransforms = m_Layout.GetComponentsInChildren<Transform>();
        foreach(Transform item in temTransforms)
        {
            if(item.name != "Content")
            {
                Destroy(item.gameObject);
            }
        }
        for (int i=0;i< ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.GunUnlockInfo.Length; i++)
        {
            // A per-iteration copy, so each button's listener captures its own index and not the
            // shared loop variable.
            int temIndex = i;
            GameObject temGun = GameObject.Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Public/layout_item"));
            temGun.transform.SetParent(m_Layout.transform,false);
            // Gun index i loads the zero-padded number i+1, so index 0 uses "Gun_Unlock_01".
            temGun.transform.Find("icon").GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/Fighter/UI/Main_Screen/Gun_Unlock/Gun_Unlock_" + string.Format("{0:D2}",(i+1)));
            temGun.transform.Find("icon").GetComponent<Image>().SetNativeSize();
            temGun.GetComponent<Button>().onClick.AddListener(() =>
              {
                  ClickItem(temIndex);
              });
            m_GunList.Add(temGun);
        }

        m_ChildIndex = ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.SelectGunId;
        // The row offset is 282.5 - 230 × index: index 0 gives 282.5, index 2 gives -177.5.
        m_Layout.transform.DOLocalMoveX(282.5f + -230 * m_ChildIndex, 0.2f).SetEase(Ease.OutQuad);

        RefreshView();
    }

    private void RefreshView()
    {
        m_GunUnlockNum = 0;
        // Focusing an unlocked gun selects it and saves it. A locked gun leaves the saved
        // selection as it was.
        if (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.GunUnlockInfo[m_ChildIndex] == 1)
        {
            ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.SelectGunId = m_ChildIndex;
            SaveDataManager.Instance.SaveDate();
        }

        for(int i=0;i< m_GunList.Count; i++)
        {
            if (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.GunUnlockInfo[i] == 1)
            {
                m_GunList[i].transform.Find("icon").GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/Fighter/UI/Main_Screen/Gun_Unlock/Gun_Unlock_" + string.Format("{0:D2}", (i + 1)));
                m_GunUnlockNum++;
            }
            else
            {
                m_GunList[i].transform.Find("icon").GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/Fighter/UI/Main_Screen/Gun_Lock/Gun_Lock_" + string.Format("{0:D2}", (i + 1)));
            }
        }

        m_UnlockSchedule.text = m_GunUnlockNum + "/" + ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.GunUnlockInfo.Length;
        // The price is 50 × 2^(unlocked - 1): 1 unlocked gives 50, 3 give 200, 0 gives 25.
        m_BuyNeedGold.text = "" + 50.0f * Mathf.Pow(2.0f, m_GunUnlockNum - 1);
        // From 10 unlocked guns on (50 × 2^9 = 25600), the buy button's parent is hidden and
        // sureBtn moves instantly to x = 0.
        if((50.0f * Mathf.Pow(2.0f, m_GunUnlockNum - 1)) >= 25600)
        {
            m_BuyNeedGold.transform.parent.gameObject.SetActive(false);
            this.transform.Find("sureBtn").DOLocalMoveX(0,0);
        }

        // 所需金币=50.0f*Mathf.Pow(2.0f,已解锁数量-1)
        if (ControlsBase<UserBaseInfoControl>.Instance.getGold() >= (50.0f * Mathf.Pow(2.0f, m_GunUnlockNum - 1)) && ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.GunUnlockInfo[m_ChildIndex] == 0)
        {
            // Buying is enabled only when the player can afford the price and the focused gun is
            // still locked.
            m_BuyNeedGold.transform.parent.GetComponent<Button>().interactable = true;
        }
        else
        {
            m_BuyNeedGold.transform.parent.GetComponent<Button>().interactable = false;
        }
    }

    public void ClickItem(int index)
    {
        m_ChildIndex = index;
        // Stops the scroll centring so it does not fight the tween that follows.
        m_Layout.transform.parent.parent.GetComponent<ScrollRectCenter>().Stop();
        m_Layout.transform.DOLocalMoveX(282.5f+-230 * index, 0.2f).SetEase(Ease.OutQuad);
        RefreshView();
    }

    public void ClickClose()
    {
        // Tells the fighter view to switch guns before the panel slides away and is destroyed.
        ViewBase<FighterGameView>.Instance.SwitchGun();

        DOTween.Sequence().Append(transform.DOBlendableLocalMoveBy(new Vector3(0, -1400), 0.3f)).AppendCallback(() =>
        {
            Destroy(gameObject);
        });
    }

    public void SetChildIndex(int index)
    {
        // Changes focus and redraws without moving the layout, unlike ClickItem.
        m_ChildIndex = index;
        Debug.Log(m_ChildIndex);
        RefreshView();
    }

    public void ClickRandomState()
    {
        ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.GunRandomState = m_IsRandom.isOn;
        SaveDataManager.Instance.SaveDate();
    }

    public void ClickBuy()
    {
        // addGold gets the negative price cast to int. The unlock happens only when it returns
        // true.
        if (ControlsBase<UserBaseInfoControl>.Instance.addGold((-(int)(50.0f * Mathf.Pow(2.0f, m_GunUnlockNum - 1)))))
        {
            int[] temUnlockInfo = ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.GunUnlockInfo;
            // Changes the stored array in place and then assigns it back.
            temUnlockInfo[m_ChildIndex] = 1;
            ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.GunUnlockInfo = temUnlockInfo;
            // Running RefreshView after the unlock counts the new gun, raises the next price and,
            // since the focused gun is now unlocked, makes it the saved selection.
            RefreshView();
            ViewBase<FighterGameView>.Instance.RefreshView();
            SaveDataManager.Instance.SaveDate();
        }
    }
}
