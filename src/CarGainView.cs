/*
 * Shows three upgrade rows and lets the player raise each one by trading in planes. Row i is gain
 * type i+1, and its level is kept in GainLv[i]. RefreshView fills each row from the CarControl
 * gain table, the player's levels and the planes now held: the current rate and, below level 10,
 * the next rate, the plane level it needs and a held/required count. The three click handlers
 * follow one pattern: find the next level's entry, remove carNum planes of its carLv, show a
 * reward popup, then raise the level, save and call RefreshView. Start must cache the button
 * sprites before the first refresh.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CarGainView : MonoBehaviour {
    /// <summary>
    /// All UI arrays here are read by row index 0 to 2, so each must hold at least three elements
    /// in that row order.
    /// </summary>
    public Text[] GainLv;
    public Text[] NowRate;
    public Text[] NextRate;
    public Image[] Arrow;
    public Image[] Car;
    public Text[] Schedule;
    public Text[] Text;
    public Button[] LvUpBtn;
    /// <summary>
    /// Holds the sprite each level-up button had when the view started, so RefreshView can put it
    /// back after swapping in the grey one.
    /// </summary>
    private Sprite[] m_LvUpSprite = new Sprite[3];
    // Use this for initialization
    void Start () {
        for (int i = 0; i < 3; i++)
        {
            // This runs before RefreshView, so it captures the prefab's sprite and not the grey
            // one that a refresh may assign.
            m_LvUpSprite[i] = LvUpBtn[i].GetComponent<Image>().sprite;
        }
        RefreshView();
    }
	
	// Update is called once in frame
	void Update () {
		
	}

    public void RefreshView()
    {
        for(int i = 0; i < 3; i++)
        {
            // The level is shown as a bare number, and the same value drives both entry lookups
            // below.
            GainLv[i].text = ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.GainLv[i].ToString();
            // Every gain entry is scanned for every row. The two type/level tests below pick the
            // entries that matter; the max-level block does not depend on the entry and gives the
            // same result on each pass.
            foreach(KeyValuePair<int,GainDefine> item in ControlsBase<CarControl>.Instance.m_dictGainData)
            {
                if(item.Value.type == i + 1 && item.Value.lv == ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.GainLv[i])
                {
                    // The current-level entry sets the shown rate, e.g. rate 0.5 gives "50%".
                    NowRate[i].text = item.Value.rate*100 + "%";
                }
                //已满级
                if(ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.GainLv[i] >= 10)
                {
                    // At level 10 or above, the row hides everything about the next level and the
                    // upgrade button, leaving only the level and current rate.
                    NextRate[i].gameObject.SetActive(false);
                    Arrow[i].gameObject.SetActive(false);
                    Car[i].gameObject.SetActive(false);
                    Schedule[i].gameObject.SetActive(false);
                    Text[i].gameObject.SetActive(false);
                    LvUpBtn[i].gameObject.SetActive(false);
                }
                else
                {
                    NextRate[i].gameObject.SetActive(true);
                    Arrow[i].gameObject.SetActive(true);
                    Car[i].gameObject.SetActive(true);
                    Schedule[i].gameObject.SetActive(true);
                    Text[i].gameObject.SetActive(true);
                    LvUpBtn[i].gameObject.SetActive(true);

                    // Matches the next level's entry, e.g. level 4 looks for lv 5 of type i+1.
                    if (item.Value.type == i + 1 && item.Value.lv == ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.GainLv[i] + 1)
                    {
                        NextRate[i].text = item.Value.rate * 100 + "%";
                        // carLv is zero-padded to two digits, so carLv 3 loads "plane_03".
                        Car[i].sprite = ResourcesLoad.Load<Sprite>("Texture/Plane_Parking/plane_" + string.Format("{0:D2}", item.Value.carLv));
                        int temCarNum = 0;
                        // Counts the planes currently held at the required level, across every
                        // parking space.
                        foreach(KeyValuePair<int, Car> temItem in ControlsBase<CarControl>.Instance.m_dictCarObj)
                        {
                            if(temItem.Value.m_CarLv == item.Value.carLv)
                            {
                                temCarNum = temCarNum + 1;
                            }
                        }

                        // Shown as held/required, e.g. 2 held of 3 needed gives "2/3".
                        Schedule[i].text = temCarNum + "/" + item.Value.carNum;
                        // The button is greyed and made non-clickable when too few planes are
                        // held, and gets the prefab's sprite and clicks back when enough are.
                        if (temCarNum < item.Value.carNum)
                        {
                            LvUpBtn[i].GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/UI/rw/btn-wwc");
                            LvUpBtn[i].GetComponent<Button>().GetComponent<Image>().raycastTarget = false;
                        }
                        else
                        {
                            LvUpBtn[i].GetComponent<Image>().sprite = m_LvUpSprite[i];
                            LvUpBtn[i].GetComponent<Image>().raycastTarget = true;
                        }
                    }
                }
               
            }
         }
    }

    /// <summary>
    /// 离线收益
    /// </summary>
    public void ClickOffline()
    {
        // A maxed offline-income row does nothing. The same level 10 cap hides this button in
        // RefreshView.
        if(ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.GainLv[0] >= 10)
        {
            return;
        }
        foreach (KeyValuePair<int, GainDefine> item in ControlsBase<CarControl>.Instance.m_dictGainData)
        {
            // Type 1 is this row; the entry wanted is the one for the next level.
            if (item.Value.type == 1 && item.Value.lv == ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.GainLv[0] + 1)
            {
                List<int> temList = new List<int>();
                foreach (KeyValuePair<int, Car> temItem in ControlsBase<CarControl>.Instance.m_dictCarObj)
                {
                    if (temItem.Value.m_CarLv == item.Value.carLv)
                    {
                        temList.Add(temItem.Value.m_CarId);
                    }
                }
                // carNum planes of the required level are traded in; any others stay. The ids are
                // collected first because removing entries from m_dictCarObj while iterating it
                // would throw.
                if (temList.Count < item.Value.carNum)
                {
                    // With too few planes the handler returns before any plane is removed or the
                    // level changes.
                    ControlsBase<PopDialogControl>.Instance.popTipsView("未满足升级条件");
                    return;
                }

                // Exactly carNum ids are used, taken from the front of temList, which follows the
                // dictionary's enumeration order. Any further planes of that level stay parked.
                for (int i = 0; i < item.Value.carNum; i++)
                {

                    // Looks up the parking space the plane occupies and hides its "recover" child.
                    ControlsBase<CarParkControl>.Instance.m_dictParkSpaceObj[ControlsBase<CarControl>.Instance.m_dictCarObj[temList[i]].m_ParkSpaceId].transform.Find("recover").gameObject.SetActive(false);
                    // Clears the space's car id to 0 so it no longer points at the removed plane.
                    ControlsBase<CarParkControl>.Instance.m_dictParkSpaceObj[ControlsBase<CarControl>.Instance.m_dictCarObj[temList[i]].m_ParkSpaceId].m_CarId = 0;
                    // Unity destroys the object at the end of the frame. The dictionary entry is
                    // removed at once on the next line, so later lookups no longer find it.
                    GameObject.Destroy(ControlsBase<CarControl>.Instance.m_dictCarObj[temList[i]].gameObject);
                    ControlsBase<CarControl>.Instance.m_dictCarObj.Remove(temList[i]);

                }
                // Called after the removals so it works from the reduced plane set.
                ViewBase<MergerGameView>.Instance.CalculationSecondGold();
                AudioManager.PlayEffectAudio("lvup", false, false);
                ViewBase<MergerGameView>.Instance.Vibration();
                GameObject go = ControlsBase<PopDialogControl>.Instance.popSecPageDialog("Prefab/New/ShowReward");
                go.transform.Find("background").Find("reward").GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/UI/shouyi");
                go.transform.Find("background").Find("reward").GetComponent<Image>().SetNativeSize();
                // The popup text shows the new level's rate as a percentage.
                go.transform.Find("background").Find("num").GetComponent<Text>().text = "增加离线收益" + item.Value.rate * 100 + "%";
            }
        }
        // The level is raised after the loop. The early return on too few planes is what keeps it
        // unchanged when the upgrade fails.
        ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.GainLv[0]++;
        SaveDataManager.Instance.SaveDate();
        // Refreshes after saving so the row shows the new level, its new next entry and the new
        // plane count.
        RefreshView();
    }

    /// <summary>
    /// 加速
    /// </summary>
    public void ClickSpeed()
    {
        // Type 2 uses GainLv[1] and the same cap of 10.
        if (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.GainLv[1] >= 10)
        {
            return;
        }
        foreach (KeyValuePair<int, GainDefine> item in ControlsBase<CarControl>.Instance.m_dictGainData)
        {
            // Same next-level lookup as the offline handler, for type 2.
            if (item.Value.type == 2 && item.Value.lv == ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.GainLv[1] + 1)
            {
                List<int> temList = new List<int>();
                foreach (KeyValuePair<int, Car> temItem in ControlsBase<CarControl>.Instance.m_dictCarObj)
                {
                    if (temItem.Value.m_CarLv == item.Value.carLv)
                    {
                        temList.Add(temItem.Value.m_CarId);
                    }
                }
                // Same plane check and removal as ClickOffline, applied to the speed entry.
                if (temList.Count < item.Value.carNum)
                {
                    ControlsBase<PopDialogControl>.Instance.popTipsView("未满足升级条件");
                    return;
                }

                for (int i = 0; i < item.Value.carNum; i++)
                {

                    ControlsBase<CarParkControl>.Instance.m_dictParkSpaceObj[ControlsBase<CarControl>.Instance.m_dictCarObj[temList[i]].m_ParkSpaceId].transform.Find("recover").gameObject.SetActive(false);
                    ControlsBase<CarParkControl>.Instance.m_dictParkSpaceObj[ControlsBase<CarControl>.Instance.m_dictCarObj[temList[i]].m_ParkSpaceId].m_CarId = 0;
                    GameObject.Destroy(ControlsBase<CarControl>.Instance.m_dictCarObj[temList[i]].gameObject);
                    ControlsBase<CarControl>.Instance.m_dictCarObj.Remove(temList[i]);

                }
                // Runs after every removal, as in the other handlers.
                ViewBase<MergerGameView>.Instance.CalculationSecondGold();
                AudioManager.PlayEffectAudio("lvup", false, false);
                ViewBase<MergerGameView>.Instance.Vibration();
                GameObject go = ControlsBase<PopDialogControl>.Instance.popSecPageDialog("Prefab/New/ShowReward");
                go.transform.Find("background").Find("reward").GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/UI/jisu");
                go.transform.Find("background").Find("reward").GetComponent<Image>().SetNativeSize();
                // The popup reports the next-level entry's rate, e.g. 0.5 as "50%".
                go.transform.Find("background").Find("num").GetComponent<Text>().text = "增加所有飞机速度" + item.Value.rate * 100 + "%";
            }
        }
        ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.GainLv[1]++;
        // Unlike the other two handlers, this one also refreshes the main merger view after
        // raising the level.
        ViewBase<MergerGameView>.Instance.RefreshView();
        SaveDataManager.Instance.SaveDate();
        RefreshView();
    }

    /// <summary>
    /// 兑换
    /// </summary>
    public void ClickExchange()
    {
        // Type 3 uses GainLv[2] and the same cap of 10.
        if (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.GainLv[2] >= 10)
        {
            return;
        }
        foreach (KeyValuePair<int, GainDefine> item in ControlsBase<CarControl>.Instance.m_dictGainData)
        {
            // Same next-level lookup as the other handlers, for type 3.
            if (item.Value.type == 3 && item.Value.lv == ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.GainLv[2] + 1)
            {
                List<int> temList = new List<int>();
                foreach (KeyValuePair<int, Car> temItem in ControlsBase<CarControl>.Instance.m_dictCarObj)
                {
                    if (temItem.Value.m_CarLv == item.Value.carLv)
                    {
                        temList.Add(temItem.Value.m_CarId);
                    }
                }
                // Same guard as the other handlers: with too few planes nothing is removed and
                // nothing is saved.
                if (temList.Count < item.Value.carNum)
                {
                    ControlsBase<PopDialogControl>.Instance.popTipsView("未满足升级条件");
                    return;
                }

                // Removes the first carNum collected planes in the same order of steps as
                // ClickOffline.
                for (int i = 0; i < item.Value.carNum; i++)
                {

                    ControlsBase<CarParkControl>.Instance.m_dictParkSpaceObj[ControlsBase<CarControl>.Instance.m_dictCarObj[temList[i]].m_ParkSpaceId].transform.Find("recover").gameObject.SetActive(false);
                    ControlsBase<CarParkControl>.Instance.m_dictParkSpaceObj[ControlsBase<CarControl>.Instance.m_dictCarObj[temList[i]].m_ParkSpaceId].m_CarId = 0;
                    GameObject.Destroy(ControlsBase<CarControl>.Instance.m_dictCarObj[temList[i]].gameObject);
                    ControlsBase<CarControl>.Instance.m_dictCarObj.Remove(temList[i]);

                }
                ViewBase<MergerGameView>.Instance.CalculationSecondGold();
                AudioManager.PlayEffectAudio("lvup", false, false);
                ViewBase<MergerGameView>.Instance.Vibration();
                GameObject go = ControlsBase<PopDialogControl>.Instance.popSecPageDialog("Prefab/New/ShowReward");
                // The icon differs from the other handlers; otherwise the popup is built the same
                // way.
                go.transform.Find("background").Find("reward").GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/Merger/UI/new/icon_gold_02");
                go.transform.Find("background").Find("reward").GetComponent<Image>().SetNativeSize();
                go.transform.Find("background").Find("num").GetComponent<Text>().text = "降低汇率" + item.Value.rate * 100 + "%";
            }
        }
        // The level is raised, saved and redrawn in the same order as ClickOffline.
        ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.GainLv[2]++;
        SaveDataManager.Instance.SaveDate();
        RefreshView();
    }
}
