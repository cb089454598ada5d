/*
 * Builds the shop panel's scroll list in two modes chosen by ClickTab: forty car rows (InitView)
 * or twenty upgrade-card rows (EquipView). Each rebuild destroys the layout's children and
 * instantiates prefabs under m_Layout. Car rows read the unlock level, purchase counts, park
 * spaces and the equipped discount from the shared control singletons to decide which badges and
 * buttons show and what price label to print. Row buttons call back into this class, which
 * forwards car purchases to MergerGameView and card upgrades to UserBaseInfoControl.
 * RefreshView(int) rewrites one car row's price label and depends on m_ShopItem from the last
 * InitView.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class ShopView : ViewBase<ShopView>
{
	/// <summary>
	/// Parent of every generated row; its children are wiped and its local y is reset to 0 on each
	/// rebuild.
	/// </summary>
	public VerticalLayoutGroup m_Layout;

	/// <summary>
	/// Car rows in index order from the last InitView, so m_ShopItem[i] is car number i + 1;
	/// EquipView does not touch this list.
	/// </summary>
	List<GameObject> m_ShopItem;

	/// <summary>
	/// Current tab: 0 for cars, anything else for upgrade cards; it starts at 0, which matches the
	/// car list that Start builds.
	/// </summary>
	private int m_Tag;

	private void Start()
	{
		// The ad is requested with no success or failure callbacks, so building the list does not
		// wait on it.
		ControlsBase<AdControl>.Instance.ShowAd("2", null, null);
		InitView();
	}

	// Update is called once per frame
	private void Update()
	{
	}

	private void InitView()
	{
		m_ShopItem = new List<GameObject>();
		// GetComponentsInChildren also returns m_Layout's own RectTransform, so the name check is
		// the only thing that keeps an object; only objects named "Content" survive.
		RectTransform[] componentsInChildren = m_Layout.GetComponentsInChildren<RectTransform>();
		foreach (RectTransform rectTransform in componentsInChildren)
		{
			if (rectTransform.name != "Content")
			{
				UnityEngine.Object.Destroy(rectTransform.gameObject);
			}
		}
		// Discount fraction of the card whose type is 2 and whose lv equals the user's DiscountLv;
		// it stays 0 when none matches, and a later match overwrites an earlier one.
		double discountRate = 0.0;
		foreach (KeyValuePair<int, EquipDefine> equip in ControlsBase<EquipControl>.Instance.m_dictEquipData)
		{
			if (equip.Value.type == 2 && ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.DiscountLv == equip.Value.lv)
			{
				discountRate = equip.Value.effect;
			}
		}
		int[] buyCarCount = ControlsBase<UserBaseInfoControl>.Instance.getBuyCarCount();
		buyCarCount = ControlsBase<UserBaseInfoControl>.Instance.getBuyCarCount();
		for (int j = 0; j < 40; j++)
		{
			// Per-iteration copy, so each button listener below keeps its own row index instead of
			// the shared loop variable.
			int index = j;
			GameObject shopItem = UnityEngine.Object.Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Shop/shop_item"));
			shopItem.transform.SetParent(m_Layout.transform, false);
			shopItem.transform.Find("number").GetComponent<Text>().text = (index + 1).ToString();
			// D2 padding maps index 0 to plane_01 and index 39 to plane_40.
			shopItem.transform.Find("car").GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/Plane_Parking/plane_" + string.Format("{0:D2}", index + 1));
			shopItem.transform.Find("car").GetComponent<Image>().SetNativeSize();
			// Cars above the unlock level are drawn as black silhouettes with no discount badge;
			// the next branch only sets the badge text, so it does not show the badge again.
			if (index + 1 > ControlsBase<UserBaseInfoControl>.Instance.getUnlockCarLv())
			{
				shopItem.transform.Find("car").GetComponent<Image>().color = Color.black;
				shopItem.transform.Find("discount").gameObject.SetActive(false);
			}
			if (discountRate != 0.0)
			{
				// Effect is a fraction, so 0.1 prints as "10%".
				shopItem.transform.Find("discount").Find("rate").GetComponent<Text>().text = discountRate * 100.0 + "%";
			}
			else
			{
				shopItem.transform.Find("discount").gameObject.SetActive(false);
			}
			// The free button targets exactly the car six levels under the unlock level, e.g.
			// unlock level 10 gives car 4 (index 3), and only while some park space has m_CarId 0.
			if (index + 1 != ControlsBase<UserBaseInfoControl>.Instance.getUnlockCarLv() - 6)
			{
				shopItem.transform.Find("freeBtn").gameObject.SetActive(false);
			}
			else
			{
				shopItem.transform.Find("freeBtn").gameObject.SetActive(true);
				bool hasEmptySpace = false;
				foreach (KeyValuePair<int, ParkSpace> item in ControlsBase<CarParkControl>.Instance.m_dictParkSpaceObj)
				{
					if (item.Value.m_CarId == 0)
					{
						hasEmptySpace = true;
						break;
					}
				}
				if (!hasEmptySpace)
				{
					shopItem.transform.Find("freeBtn").gameObject.SetActive(false);
				}
			}
			if (index + 1 == ControlsBase<UserBaseInfoControl>.Instance.getUnlockCarLv() - 4)
			{
				shopItem.transform.Find("discountBtn").gameObject.SetActive(false);
				bool hasEmptySpace = false;
				foreach (KeyValuePair<int, ParkSpace> item in ControlsBase<CarParkControl>.Instance.m_dictParkSpaceObj)
				{
					if (item.Value.m_CarId == 0)
					{
						hasEmptySpace = true;
						break;
					}
				}
				if (!hasEmptySpace)
				{
					shopItem.transform.Find("discountBtn").gameObject.SetActive(false);
				}
			}
			else
			{
				shopItem.transform.Find("discountBtn").gameObject.SetActive(false);
			}
			// Rows more than four levels below the unlock level skip this block; with unlock level
			// 10 it covers cars 7 to 40.
			if (index + 1 > ControlsBase<UserBaseInfoControl>.Instance.getUnlockCarLv() - 4)
			{
				// The preview sprite is the car four levels up, capped at plane_40 once index + 1
				// + 4 reaches 40 (index 35 and above).
				if (index + 1 + 4 >= 40)
				{
					shopItem.transform.Find("unlockCar").GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/Plane_Parking/plane_40");
					shopItem.transform.Find("unlockCar").GetComponent<Image>().SetNativeSize();
				}
				else
				{
					shopItem.transform.Find("unlockCar").GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/Plane_Parking/plane_" + string.Format("{0:D2}", index + 1 + 4));
					shopItem.transform.Find("unlockCar").GetComponent<Image>().SetNativeSize();
				}
				shopItem.transform.Find("unlockCar").gameObject.SetActive(false);
				// Cars 37 to 40 would point past car 40, so their level label shows "?".
				if (index >= 36)
				{
					shopItem.transform.Find("unlockLv").GetComponent<Text>().text = "?";
				}
				else
				{
					shopItem.transform.Find("unlockLv").GetComponent<Text>().text = (index + 1 + 4).ToString();
				}
				shopItem.transform.Find("unlockLv").gameObject.SetActive(false);
				shopItem.transform.Find("lock").gameObject.SetActive(false);
				// Cars at unlockLv - 3 and unlockLv - 2 (cars 7 and 8 for unlock level 10) get a
				// different currency icon; the zero-duration tween shifts it 10 units left at
				// once.
				if (index + 1 <= ControlsBase<UserBaseInfoControl>.Instance.getUnlockCarLv() - 2)
				{
					shopItem.transform.Find("disBtn").gameObject.SetActive(false);
					shopItem.transform.Find("lock").gameObject.SetActive(false);
					shopItem.transform.Find("unlockCar").gameObject.SetActive(false);
					shopItem.transform.Find("unlockLv").gameObject.SetActive(false);
					shopItem.transform.Find("num").Find("gold").GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/UI/zy/zuanshi");
					shopItem.transform.Find("num").Find("gold").GetComponent<Image>().SetNativeSize();
					shopItem.transform.Find("num").Find("gold").DOBlendableLocalMoveBy(new Vector3(-10f, 0f), 0f);
				}
			}
			else
			{
				shopItem.transform.Find("disBtn").gameObject.SetActive(false);
				shopItem.transform.Find("lock").gameObject.SetActive(false);
				shopItem.transform.Find("unlockCar").gameObject.SetActive(false);
				shopItem.transform.Find("unlockLv").gameObject.SetActive(false);
			}
			shopItem.transform.Find("buy").GetComponent<Button>().onClick.AddListener(delegate
			{
				ClickBuyCar(index);
			});
			shopItem.transform.Find("freeBtn").GetComponent<Button>().onClick.AddListener(delegate
			{
				ClickFreeCar(index);
			});
			shopItem.transform.Find("discountBtn").GetComponent<Button>().onClick.AddListener(delegate
			{
				ClickDiscountCar(index);
			});
			// Price grows with the number of times this car was bought; buyCarCount needs at least
			// 40 entries.
			if (buyCarCount[index] == 0)
			{
				double price = ControlsBase<CarControl>.Instance.m_FirstPrice[index];
				foreach (KeyValuePair<int, EquipDefine> equip in ControlsBase<EquipControl>.Instance.m_dictEquipData)
				{
					if (equip.Value.type == 2 && ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.DiscountLv == equip.Value.lv)
					{
						// Each matching type-2 card removes its fraction, e.g. a price of 200 with
						// effect 0.1 becomes 180.
						price -= price * equip.Value.effect;
					}
				}
				// Equivalent to car number >= unlockLv - 3; those rows show the car number instead
				// of a converted gold price, e.g. with unlock level 10 only cars 1 to 6 show
				// prices.
				if (index + 2 >= ControlsBase<UserBaseInfoControl>.Instance.getUnlockCarLv() - 2)
				{
					shopItem.transform.Find("num").GetComponent<Text>().text = (index + 1).ToString();
				}
				else
				{
					shopItem.transform.Find("num").GetComponent<Text>().text = ViewBase<MergerGameView>.Instance.GoldConversion(price);
				}
			}
			else if (buyCarCount[index] == 1)
			{
				double price = ControlsBase<CarControl>.Instance.m_SecondPrice[index];
				foreach (KeyValuePair<int, EquipDefine> equip in ControlsBase<EquipControl>.Instance.m_dictEquipData)
				{
					if (equip.Value.type == 2 && ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.DiscountLv == equip.Value.lv)
					{
						price -= price * equip.Value.effect;
					}
				}
				if (index + 2 >= ControlsBase<UserBaseInfoControl>.Instance.getUnlockCarLv() - 2)
				{
					shopItem.transform.Find("num").GetComponent<Text>().text = (index + 1).ToString();
				}
				else
				{
					shopItem.transform.Find("num").GetComponent<Text>().text = ViewBase<MergerGameView>.Instance.GoldConversion(price);
				}
			}
			else
			{
				// Simplifies to first * (second / first) ^ count, a geometric series that gives
				// the first price at count 0 and the second price at count 1. With first 100,
				// second 120 and count 2 it is 100 * 1.2^2 = 144. Mathf.Pow works in float
				// precision.
				double price = Mathf.Pow(ControlsBase<CarControl>.Instance.m_FirstPrice[index], 2f) / ControlsBase<CarControl>.Instance.m_SecondPrice[index] * Mathf.Pow(ControlsBase<CarControl>.Instance.m_SecondPrice[index] / ControlsBase<CarControl>.Instance.m_FirstPrice[index], buyCarCount[index] + 1);
				foreach (KeyValuePair<int, EquipDefine> equip in ControlsBase<EquipControl>.Instance.m_dictEquipData)
				{
					if (equip.Value.type == 2 && ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.DiscountLv == equip.Value.lv)
					{
						price -= price * equip.Value.effect;
					}
				}
				if (index + 2 >= ControlsBase<UserBaseInfoControl>.Instance.getUnlockCarLv() - 2)
				{
					shopItem.transform.Find("num").GetComponent<Text>().text = (index + 1).ToString();
				}
				else
				{
					shopItem.transform.Find("num").GetComponent<Text>().text = ViewBase<MergerGameView>.Instance.GoldConversion(price);
				}
			}
			m_ShopItem.Add(shopItem);
		}
		// Scroll back to the top after rebuilding.
		m_Layout.transform.localPosition = new Vector3(m_Layout.transform.localPosition.x, 0f);
	}

	/// <summary>
	/// Lists ten speed cards (equip IDs 1 to 10, compared to TrackLv), then ten discount cards (IDs
	/// 11 to 20, compared to DiscountLv); m_dictEquipData must hold keys 1 to 20.
	/// </summary>
	public void EquipView()
	{
		RectTransform[] componentsInChildren = m_Layout.GetComponentsInChildren<RectTransform>();
		foreach (RectTransform rectTransform in componentsInChildren)
		{
			if (rectTransform.name != "Content")
			{
				UnityEngine.Object.Destroy(rectTransform.gameObject);
			}
		}
		for (int j = 0; j < 10; j++)
		{
			int index = j;
			GameObject equipItem = UnityEngine.Object.Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Shop/equip_item"));
			equipItem.transform.SetParent(m_Layout.transform, false);
			equipItem.transform.Find("name").GetComponent<Text>().text = "增益卡等级" + (index + 1);
			equipItem.transform.Find("equip").GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/UI/jiasuk");
			equipItem.transform.Find("equip").GetComponent<Image>().SetNativeSize();
			equipItem.transform.Find("equip").Find("effect").GetComponent<Text>().text = ControlsBase<EquipControl>.Instance.m_dictEquipData[index + 1].effect * 100.0 + "%";
			equipItem.transform.Find("content").GetComponent<Text>().text = ControlsBase<EquipControl>.Instance.m_dictEquipData[index + 1].content;
			// Owned levels lose both buttons, and only the next level gets a price and a listener;
			// higher levels keep the prefab's buttons with no listener added here. E.g. with
			// TrackLv 3, levels 1 to 3 are owned and level 4 is offered.
			if (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.TrackLv >= index + 1)
			{
				equipItem.transform.Find("disBtn").gameObject.SetActive(false);
				equipItem.transform.Find("buy").gameObject.SetActive(false);
			}
			else if (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.TrackLv + 1 == index + 1)
			{
				equipItem.transform.Find("disBtn").gameObject.SetActive(false);
				// Card cost is goldNum times 10000, the same amount ClickLvUp deducts.
				equipItem.transform.Find("buy").Find("num").GetComponent<Text>().text = ViewBase<MergerGameView>.Instance.GoldConversion(ControlsBase<EquipControl>.Instance.m_dictEquipData[index + 1].goldNum * 10000.0);
				equipItem.transform.Find("buy").GetComponent<Button>().onClick.AddListener(delegate
				{
					ClickLvUp(ControlsBase<EquipControl>.Instance.m_dictEquipData[index + 1].ID);
				});
				// Moves the offered card to the top; the discount card's offer is moved later, so
				// it ends up above the speed card's offer.
				equipItem.transform.SetAsFirstSibling();
			}
		}
		for (int k = 0; k < 10; k++)
		{
			int index = k;
			GameObject equipItem = UnityEngine.Object.Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Shop/equip_item"));
			equipItem.transform.SetParent(m_Layout.transform, false);
			equipItem.transform.Find("name").GetComponent<Text>().text = "打折卡等级" + (index + 1);
			equipItem.transform.Find("equip").GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/UI/dazheka");
			equipItem.transform.Find("equip").GetComponent<Image>().SetNativeSize();
			equipItem.transform.Find("equip").Find("effect").GetComponent<Text>().text = ControlsBase<EquipControl>.Instance.m_dictEquipData[index + 1 + 10].effect * 100.0 + "%";
			equipItem.transform.Find("content").GetComponent<Text>().text = ControlsBase<EquipControl>.Instance.m_dictEquipData[index + 1 + 10].content;
			if (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.DiscountLv >= index + 1)
			{
				equipItem.transform.Find("disBtn").gameObject.SetActive(false);
				equipItem.transform.Find("buy").gameObject.SetActive(false);
			}
			else if (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.DiscountLv + 1 == index + 1)
			{
				equipItem.transform.Find("disBtn").gameObject.SetActive(false);
				equipItem.transform.Find("buy").Find("num").GetComponent<Text>().text = ViewBase<MergerGameView>.Instance.GoldConversion(ControlsBase<EquipControl>.Instance.m_dictEquipData[index + 1 + 10].goldNum * 10000.0);
				equipItem.transform.Find("buy").GetComponent<Button>().onClick.AddListener(delegate
				{
					ClickLvUp(ControlsBase<EquipControl>.Instance.m_dictEquipData[index + 1 + 10].ID);
				});
				equipItem.transform.SetAsFirstSibling();
			}
		}
		m_Layout.transform.localPosition = new Vector3(m_Layout.transform.localPosition.x, 0f);
	}

	public void RefreshView()
	{
	}

	/// <summary>
	/// Rewrites only the price label of car index item, using the same three pricing rules and
	/// label choice as InitView; item must be a valid index into m_ShopItem.
	/// </summary>
	public void RefreshView(int item)
	{
		int[] buyCarCount = ControlsBase<UserBaseInfoControl>.Instance.getBuyCarCount();
		if (buyCarCount[item] == 0)
		{
			double price = ControlsBase<CarControl>.Instance.m_FirstPrice[item];
			foreach (KeyValuePair<int, EquipDefine> equip in ControlsBase<EquipControl>.Instance.m_dictEquipData)
			{
				if (equip.Value.type == 2 && ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.DiscountLv == equip.Value.lv)
				{
					price -= price * equip.Value.effect;
				}
			}
			if (item + 2 >= ControlsBase<UserBaseInfoControl>.Instance.getUnlockCarLv() - 2)
			{
				m_ShopItem[item].transform.Find("num").GetComponent<Text>().text = (item + 1).ToString();
			}
			else
			{
				m_ShopItem[item].transform.Find("num").GetComponent<Text>().text = ViewBase<MergerGameView>.Instance.GoldConversion(price);
			}
		}
		else if (buyCarCount[item] == 1)
		{
			double price = ControlsBase<CarControl>.Instance.m_SecondPrice[item];
			foreach (KeyValuePair<int, EquipDefine> equip in ControlsBase<EquipControl>.Instance.m_dictEquipData)
			{
				if (equip.Value.type == 2 && ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.DiscountLv == equip.Value.lv)
				{
					price -= price * equip.Value.effect;
				}
			}
			if (item + 2 >= ControlsBase<UserBaseInfoControl>.Instance.getUnlockCarLv() - 2)
			{
				m_ShopItem[item].transform.Find("num").GetComponent<Text>().text = (item + 1).ToString();
			}
			else
			{
				m_ShopItem[item].transform.Find("num").GetComponent<Text>().text = ViewBase<MergerGameView>.Instance.GoldConversion(price);
			}
		}
		else
		{
			double price = Mathf.Pow(ControlsBase<CarControl>.Instance.m_FirstPrice[item], 2f) / ControlsBase<CarControl>.Instance.m_SecondPrice[item] * Mathf.Pow(ControlsBase<CarControl>.Instance.m_SecondPrice[item] / ControlsBase<CarControl>.Instance.m_FirstPrice[item], buyCarCount[item] + 1);
			foreach (KeyValuePair<int, EquipDefine> equip in ControlsBase<EquipControl>.Instance.m_dictEquipData)
			{
				if (equip.Value.type == 2 && ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.DiscountLv == equip.Value.lv)
				{
					price -= price * equip.Value.effect;
				}
			}
			if (item + 2 >= ControlsBase<UserBaseInfoControl>.Instance.getUnlockCarLv() - 2)
			{
				m_ShopItem[item].transform.Find("num").GetComponent<Text>().text = (item + 1).ToString();
			}
			else
			{
				m_ShopItem[item].transform.Find("num").GetComponent<Text>().text = ViewBase<MergerGameView>.Instance.GoldConversion(price);
			}
		}
	}

	/// <summary>
	/// Rebuilds only when the tab actually changes, so pressing the active tab keeps the list and
	/// its scroll position.
	/// </summary>
	public void ClickTab(int tag)
	{
		if (m_Tag != tag)
		{
			m_Tag = tag;
			if (m_Tag == 0)
			{
				InitView();
			}
			else
			{
				EquipView();
			}
		}
	}

	/// <summary>
	/// ind is an equip ID: IDs up to 10 are speed cards and raise TrackLv, and larger ones raise
	/// DiscountLv, matching the ID ranges EquipView uses.
	/// </summary>
	private void ClickLvUp(int ind)
	{
		// Cost is passed as a negative gold amount; nothing below runs unless addGold returns
		// true.
		if (ControlsBase<UserBaseInfoControl>.Instance.addGold(0.0 - ControlsBase<EquipControl>.Instance.m_dictEquipData[ind].goldNum * 10000.0))
		{
			AudioManager.PlayEffectAudio("lvup", false, false);
			ViewBase<MergerGameView>.Instance.Vibration();
			if (ind <= 10)
			{
				// The new level comes from the card's lv field, not from ind.
				ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.TrackLv = ControlsBase<EquipControl>.Instance.m_dictEquipData[ind].lv;
				GameObject rewardDialog = ControlsBase<PopDialogControl>.Instance.popSecPageDialog("Prefab/New/ShowReward");
				rewardDialog.transform.Find("background").Find("reward").GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/UI/jiasuk");
				rewardDialog.transform.Find("background").Find("reward").GetComponent<Image>().SetNativeSize();
				rewardDialog.transform.Find("background").Find("reward").Find("Text")
					.gameObject.SetActive(true);
				rewardDialog.transform.Find("background").Find("reward").Find("Text")
					.GetComponent<Text>()
					.text = ControlsBase<EquipControl>.Instance.m_dictEquipData[ind].effect * 100.0 + "%";
				rewardDialog.transform.Find("background").Find("num").GetComponent<Text>()
					.text = ControlsBase<EquipControl>.Instance.m_dictEquipData[ind].content;
			}
			else
			{
				ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.DiscountLv = ControlsBase<EquipControl>.Instance.m_dictEquipData[ind].lv;
				GameObject rewardDialog = ControlsBase<PopDialogControl>.Instance.popSecPageDialog("Prefab/New/ShowReward");
				rewardDialog.transform.Find("background").Find("reward").GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/UI/dazheka");
				rewardDialog.transform.Find("background").Find("reward").GetComponent<Image>().SetNativeSize();
				rewardDialog.transform.Find("background").Find("reward").Find("Text")
					.gameObject.SetActive(true);
				rewardDialog.transform.Find("background").Find("reward").Find("Text")
					.GetComponent<Text>()
					.text = ControlsBase<EquipControl>.Instance.m_dictEquipData[ind].effect * 100.0 + "%";
				rewardDialog.transform.Find("background").Find("num").GetComponent<Text>()
					.text = ControlsBase<EquipControl>.Instance.m_dictEquipData[ind].content;
			}
			// Refreshes the main view so the new level takes effect there, then rebuilds this list
			// so the following level becomes the offered card.
			ViewBase<MergerGameView>.Instance.RefreshView();
			EquipView();
		}
	}

	private void ClickBuyCar(int id)
	{
		// The row index is zero-based while BuyCar takes the car number, hence the + 1.
		ViewBase<MergerGameView>.Instance.BuyCar(id + 1, false, false);
	}

	private void ClickFreeCar(int id)
	{
		// The reward runs only in the success callback: it counts today's watched ad, then buys
		// the car with the second flag set. The failure callback shows a tip instead.
		ControlsBase<AdControl>.Instance.ShowAd("8", delegate
		{
			ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.TodayWatchAd++;
			ViewBase<MergerGameView>.Instance.BuyCar(id + 1, true, false);
		}, delegate
		{
			ControlsBase<PopDialogControl>.Instance.popTipsView("广告未展示或跳过");
		});
	}

	private void ClickDiscountCar(int id)
	{
	}
}
