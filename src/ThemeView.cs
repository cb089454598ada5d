/*
 * Theme picker panel built from the saved user info. It makes one clickable item per entry of the
 * unlock array and scrolls the layout to the selected theme. Each selection refreshes icons, the
 * unlocked count, the doubling unlock price and the buy button. Buying spends gold, marks the
 * theme unlocked and saves, while closing tells the game view to switch theme and slides the panel
 * away before destroying it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class ThemeView : ViewBase<ThemeView> 
{
	public UnityEngine.UI.GridLayoutGroup m_Layout;  //Grid的父物体
	public UnityEngine.UI.Text m_UnlockSchedule;
	public UnityEngine.UI.Text m_BuyNeedGold;
	public UnityEngine.UI.Toggle m_IsRandom;
	private int m_ChildIndex;

	/// <summary>
	/// Count of unlocked themes found by the last RefreshView, which also sets the price.
	/// </summary>
	private int m_ThemeUnlockNum = 0;
	private List<GameObject> m_ThemeList = new List<GameObject>();


	void Start ()
	{
		InitView();
		// The panel opens and closes with the same 1400-unit downward slide over 0.3 seconds.
		transform.DOBlendableLocalMoveBy(new Vector3(0,-1400),0.3f);
	}

	void Update ()
	{
	}

	void InitView()
	{
		m_ThemeList.Clear();
		if(ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.ThemeRandomState == true)
		{
			m_IsRandom.isOn = true ;
		}
		else
		{
			m_IsRandom.isOn = false ;
		}

		Transform [] allChild = m_Layout.GetComponentsInChildren<Transform>() ;
		foreach(var child in allChild )  //清空父物体下面所有孩子
		{
			// Destroys every transform under the layout except the one named Content, clearing
			// items from a previous build.
			if(child.name != "Content")
			{
				GameObject.Destroy(child.gameObject);
			}
		}

		for (int i = 0; i <ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.ThemeUnlockInfo.Length;i ++ )
		{
			// Copying the loop variable gives each click handler its own index instead of the
			// value the loop ends with.
			int index = i;
			GameObject temTheme = GameObject.Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Public/layout_item")) ;
			temTheme.transform.SetParent(m_Layout.transform,false) ;
			temTheme.transform.Find("icon").GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/Fighter/UI/Main_Screen/Theme_Unlock/Theme_Unlock_0"+(i+1));
			temTheme.transform.Find("icon").GetComponent<Image>().SetNativeSize();
			temTheme.GetComponent<Button>().onClick.AddListener(()=>ClickItem(index));
			m_ThemeList.Add(temTheme);
		}
		m_ChildIndex = ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.SelectThemeId ;
		// Items are spaced 230 units apart, so index 0 sits at x 282.5 and index 2 at x -177.5.
		m_Layout.transform.DOLocalMoveX(282.5f  + -230 * m_ChildIndex,0.2f).SetEase(Ease.OutQuad);
		RefreshView();
	}

	void RefreshView()
	{
		m_ThemeUnlockNum = 0;
		// Only an unlocked selection becomes the saved theme; picking a locked one leaves the
		// saved theme unchanged.
		if(ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.ThemeUnlockInfo[m_ChildIndex] == 1)
		{
			ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.SelectThemeId = m_ChildIndex ;
			Util.Singleton<SaveDataManager>.Instance.SaveDate();
		}
		for (int i = 0; i <m_ThemeList.Count;i ++ )
		{
			if(ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.ThemeUnlockInfo[i] == 1)
			{
				m_ThemeList[i].transform.Find("icon").GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/Fighter/UI/Main_Screen/Theme_Unlock/Theme_Unlock_0"+(i+1));
				m_ThemeList[i].transform.Find("icon").GetComponent<Image>().SetNativeSize();
				m_ThemeUnlockNum++;

			}
			else
			{
				m_ThemeList[i].transform.Find("icon").GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/Fighter/UI/Main_Screen/lock_01");
				m_ThemeList[i].transform.Find("icon").GetComponent<Image>().SetNativeSize();
			}
		}

		m_UnlockSchedule.text = m_ThemeUnlockNum + "/" + ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.ThemeUnlockInfo.Length;
		// The price is 50 times two to the power of the unlocked count minus one: 1 unlocked costs
		// 50, 3 cost 200, and none would give 25.
		m_BuyNeedGold.text = "" + 50 * Mathf.Pow(2,(m_ThemeUnlockNum-1)) ;

		// At 10 unlocked the price reaches 25600, so the buy panel is hidden and the confirm
		// button moves at once to local x 0.
		if(50 * Mathf.Pow(2,(m_ThemeUnlockNum-1)) >= 25600 )
		{
			m_BuyNeedGold.transform.parent.gameObject.SetActive(false);
			transform.Find("sureBtn").DOLocalMoveX(0,0);
		}

		// Buying is enabled only when gold covers the price and the selected theme is still
		// locked.
		if(ControlsBase<UserBaseInfoControl>.Instance.getGold() >= 50 * Mathf.Pow(2,(m_ThemeUnlockNum-1)) && ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.ThemeUnlockInfo[m_ChildIndex] ==0)
		{
			m_BuyNeedGold.transform.parent.GetComponent<Button>().interactable = true ;
		}
		else
		{
			m_BuyNeedGold.transform.parent.GetComponent<Button>().interactable = false ;
		}
	}

	public void ClickItem(int index)
	{
		m_ChildIndex = index ;
		m_Layout.transform.parent.parent.GetComponent<ScrollRectCenter>().Stop();
		m_Layout.transform.DOLocalMoveX(282.5f  + -230 * index,0.2f).SetEase(Ease.OutQuad);
		RefreshView();
	}

	public void ClickClose()
	{
		ViewBase<FighterGameView>.Instance.SwitchTheme();

		DOTween.Sequence ()
			.Append (transform.DOBlendableLocalMoveBy(new Vector3(0,-1400),0.3f))
			.AppendCallback(()=>{
				Destroy(gameObject);
			});
	}

	public void SetChildIndex(int index)
	{
		m_ChildIndex = index ;
		Debug.Log(m_ChildIndex);
		RefreshView();
	}

	public void ClickRandomState()
	{
		ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.ThemeRandomState = m_IsRandom.isOn ;
		Util.Singleton<SaveDataManager>.Instance.SaveDate();
	}

	public void ClickBuy()
	{
		// The price is passed negated, and a false result means gold was short, so nothing below
		// runs.
		if(ControlsBase<UserBaseInfoControl>.Instance.addGold((int)(-50 * Mathf.Pow(2,(m_ThemeUnlockNum-1))))) //资源扣除成功(true)   资源不足(false)
		{
			int[] temUnlockInfo = ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.ThemeUnlockInfo ;
			temUnlockInfo[m_ChildIndex] = 1 ;
			ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.ThemeUnlockInfo = temUnlockInfo ;
			RefreshView();
			ViewBase<FighterGameView>.Instance.RefreshView();
			Util.Singleton<SaveDataManager>.Instance.SaveDate();
		}
	}
}
