/*
 * Builds the scrolling list of task rows and pays out their rewards. RefreshView destroys the
 * previous rows and builds up to two slot rows. One slot is drawn from type 2 tasks and measured
 * by TodayWatchAd, the other from type 3 tasks and measured by TodayMergeCar. A row then follows
 * for each unclaimed type 1 task, measured by GetCarCount. Slot state lives in the shared user
 * info: DailyTask[0] and DailyTask[1] hold 0 before a draw, the drawn task ID afterwards, and 1
 * once claimed. ClickGetReward marks the task claimed, credits diamonds or gold, shows a reward
 * dialog and calls RefreshView again so the claimed row disappears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using JsonFx.Json;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.EventSystems;


public class TaskView : ViewBase<TaskView>
{
    /// <summary>
    /// Parent of every generated row; RefreshView clears and refills its children on each call.
    /// </summary>
    public VerticalLayoutGroup m_Layout;
    private void Start()
    {
        RefreshView();
    }

    private void Update()
    {
      
    }

    public void RefreshView()
    {
        // The search covers m_Layout's own object as well as all its descendants, so the name
        // check decides what survives the sweep. Destroy is deferred to the end of the frame, so
        // the old rows still exist while the new ones are added below.
        RectTransform[] rects = m_Layout.GetComponentsInChildren<RectTransform>();
        foreach (var rect in rects)
        {
            if (rect.name != "Content")
            {
                Destroy(rect.gameObject);
            }
        }
        // A slot value of 1 means its reward was already claimed, so no row is built; 0 means
        // nothing has been drawn yet; any other value is the ID of the drawn task.
        if (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.DailyTask[0] != 1)
        {
            if(ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.DailyTask[0] == 0)
            {
                List<TaskDefine> taskList = new List<TaskDefine>();
                foreach (var task in ControlsBase<TaskControl>.Instance.m_dictTaskData)
                {
                    if (task.Value.type == 2)
                    {
                        taskList.Add(task.Value);
                    }
                }
                // Random.Range with integer bounds excludes the upper bound, so index runs from 0
                // to Count-1; with no type 2 tasks the list is empty and taskList[0] throws. The
                // drawn ID is written back to user info, so later refreshes reuse it instead of
                // drawing again.
                int index = UnityEngine.Random.Range(0, taskList.Count);
                ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.DailyTask[0] = taskList[index].ID;
            }
            GameObject item = Instantiate<GameObject>(ResourcesLoad.Load<GameObject>("Prefab/New/task_item"));
            item.transform.SetParent(m_Layout.transform, false);
            item.transform.Find("icon").GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/UI/rw/pic-sp");
            item.transform.Find("content").GetComponent<Text>().text = ControlsBase<TaskControl>.Instance.m_dictTaskData[ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.DailyTask[0]].content;
            // The condition is split on dashes and only its third field, the target count, is used
            // for this slot. For example, a target of 5 with TodayWatchAd at 3 gives a fill of 0.6
            // and the label （3/5）.
            string[] condition = ControlsBase<TaskControl>.Instance.m_dictTaskData[ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.DailyTask[0]].condition.Split('-');
            int taskCount = int.Parse(condition[2]);
            // Unity clamps fillAmount to the range 0 to 1, so progress past the target still shows
            // a full bar.
            item.transform.Find("progress").Find("fill").GetComponent<Image>().fillAmount = (float)ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.TodayWatchAd / (float)taskCount;
            item.transform.Find("progress").Find("schedule").GetComponent<Text>().text = "（" + ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.TodayWatchAd + "/" + taskCount + "）";
            item.transform.Find("num").GetComponent<Text>().text = ControlsBase<TaskControl>.Instance.m_dictTaskData[ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.DailyTask[0]].reward.ToString();
            // Below the target, the button gets the unfinished sprite and stops receiving
            // raycasts, so it cannot be clicked; at or above the target, a click listener claims
            // the reward.
            if (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.TodayWatchAd < taskCount)
            {
                item.transform.Find("get").GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/UI/rw/btn-wwc");
                item.transform.Find("get").GetComponent<Image>().raycastTarget = false;
            }
            else
            {
                // The lambda reads DailyTask[0] at click time rather than capturing the ID now.
                item.transform.Find("get").GetComponent<Button>().onClick.AddListener(() => {
                    ClickGetReward(ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.DailyTask[0]);
                });
            }
        }
        // The second slot follows the same 0, ID and 1 rules as the first, using type 3 tasks and
        // TodayMergeCar, and it also swaps the reward icon to a gold sprite.
        if (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.DailyTask[1] != 1)
        {
            if(ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.DailyTask[1] == 0)
            {
                List<TaskDefine> taskList = new List<TaskDefine>();
                foreach (var task in ControlsBase<TaskControl>.Instance.m_dictTaskData)
                {
                    if (task.Value.type == 3)
                    {
                        taskList.Add(task.Value);
                    }
                }
                int index = UnityEngine.Random.Range(0, taskList.Count);
                ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.DailyTask[1] = taskList[index].ID;
            }
            GameObject item = Instantiate<GameObject>(ResourcesLoad.Load<GameObject>("Prefab/New/task_item"));
            item.transform.SetParent(m_Layout.transform, false);
            item.transform.Find("icon").GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/UI/rw/pic-jias");
            item.transform.Find("content").GetComponent<Text>().text = ControlsBase<TaskControl>.Instance.m_dictTaskData[ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.DailyTask[1]].content;
            string[] condition = ControlsBase<TaskControl>.Instance.m_dictTaskData[ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.DailyTask[1]].condition.Split('-');
            int taskCount = int.Parse(condition[2]);
            item.transform.Find("progress").Find("fill").GetComponent<Image>().fillAmount = (float)ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.TodayMergeCar / (float)taskCount;
            item.transform.Find("progress").Find("schedule").GetComponent<Text>().text = "（" + ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.TodayMergeCar + "/" + taskCount + "）";
            item.transform.Find("num").Find("reward").GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/UI/zy/jinbi");
            item.transform.Find("num").Find("reward").GetComponent<Image>().SetNativeSize();
            item.transform.Find("num").GetComponent<Text>().text = ControlsBase<TaskControl>.Instance.m_dictTaskData[ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.DailyTask[1]].reward.ToString();
            if (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.TodayMergeCar < taskCount)
            {
                item.transform.Find("get").GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/UI/rw/btn-wwc");
                item.transform.Find("get").GetComponent<Image>().raycastTarget = false;
            }
            else
            {
                item.transform.Find("get").GetComponent<Button>().onClick.AddListener(() => {
                    ClickGetReward(ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.DailyTask[1]);
                });
            }
        }
        // Type 1 tasks get one row each, and their claimed flags live in TaskState rather than
        // DailyTask.
        List<TaskDefine> taskDailyList = new List<TaskDefine>();
        foreach (var task in ControlsBase<TaskControl>.Instance.m_dictTaskData)
        {
            if (task.Value.type == 1)
            {
                taskDailyList.Add(task.Value);
            }
        }
        for (int i = 0; i < taskDailyList.Count; i++)
        {
            // Copying i into a per-iteration local gives each click lambda its own value;
            // capturing the for-loop variable itself would leave every button using i's final
            // value.
            int index = i;
            // TaskState is read by list position here but written at taskId-1 by ClickGetReward,
            // so the two agree only when the type 1 tasks enumerate with IDs 1, 2, 3 and so on in
            // that order.
            if (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.TaskState[index] != 1)
            {
                GameObject item = Instantiate<GameObject>(ResourcesLoad.Load<GameObject>("Prefab/New/task_item"));
                item.transform.SetParent(m_Layout.transform, false);
                item.transform.Find("icon").GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/UI/rw/pic-cj1");
                // Type 1 rows hide the daily child and move the content text to a fixed position.
                item.transform.Find("content").Find("daily").gameObject.SetActive(false);
                item.transform.Find("content").GetComponent<Text>().text = ControlsBase<TaskControl>.Instance.m_dictTaskData[taskDailyList[index].ID].content;
                item.transform.Find("content").localPosition = new Vector3(-35,25);
                string[] condition = ControlsBase<TaskControl>.Instance.m_dictTaskData[taskDailyList[index].ID].condition.Split('-');
                int taskCount = int.Parse(condition[2]);
                // For type 1, the second condition field selects a 1-based counter. For example, a
                // condition of the form x-3-10 compares GetCarCount[2] against a target of 10.
                int taskType = int.Parse(condition[1]);
                item.transform.Find("progress").Find("fill").GetComponent<Image>().fillAmount = (float)ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.GetCarCount[taskType-1] / (float)taskCount;
                item.transform.Find("progress").Find("schedule").GetComponent<Text>().text = "（" + ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.GetCarCount[taskType - 1] + "/" + taskCount + "）";
                item.transform.Find("num").GetComponent<Text>().text = ControlsBase<TaskControl>.Instance.m_dictTaskData[taskDailyList[index].ID].reward.ToString();
                if (ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.GetCarCount[taskType - 1] < taskCount)
                {
                    item.transform.Find("get").GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/UI/rw/btn-wwc");
                    item.transform.Find("get").GetComponent<Image>().raycastTarget = false;
                }
                else
                {
                    item.transform.Find("get").GetComponent<Button>().onClick.AddListener(()=>
                    {
                        ClickGetReward(taskDailyList[index].ID);
                    });
                }
            }
        }
        // Resets the layout's vertical position to 0 while keeping x, so the rebuilt list is shown
        // from its starting position.
        m_Layout.transform.localPosition = new Vector3(m_Layout.transform.localPosition.x, 0f);
    }

    /// <summary>
    /// Plays the sound and vibration first, then branches on the task's type to pick which claimed
    /// flag to set and which currency to credit. A type outside 1 to 3 gets only the sound,
    /// vibration and refreshes.
    /// </summary>
    public void ClickGetReward(int taskId)
    {
        AudioManager.PlayEffectAudio("lvup", false, false);
        MergerGameView.Instance.Vibration();
        if (ControlsBase<TaskControl>.Instance.m_dictTaskData[taskId].type == 1)
        {
            // Marks the type 1 task claimed at ID minus one, the slot RefreshView checks by list
            // position.
            ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.TaskState[taskId-1] = 1;
            ControlsBase<UserBaseInfoControl>.Instance.addDiamond(ControlsBase<TaskControl>.Instance.m_dictTaskData[taskId].reward);
            GameObject rewardDialog = ControlsBase<PopDialogControl>.Instance.popSecPageDialog("Prefab/New/ShowReward");
            rewardDialog.transform.Find("background").Find("reward").GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/UI/zuanshi");
            rewardDialog.transform.Find("background").Find("reward").GetComponent<Image>().SetNativeSize();
            rewardDialog.transform.Find("background").Find("num").GetComponent<Text>().text = "X" + ControlsBase<TaskControl>.Instance.m_dictTaskData[taskId].reward;
        }
        else if (ControlsBase<TaskControl>.Instance.m_dictTaskData[taskId].type == 2)
        {
            // Setting 1 rather than 0 stops the slot from drawing a new task on the next refresh,
            // because RefreshView skips slots holding 1.
            ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.DailyTask[0] = 1;
            ControlsBase<UserBaseInfoControl>.Instance.addDiamond(ControlsBase<TaskControl>.Instance.m_dictTaskData[taskId].reward);
            GameObject rewardDialog = ControlsBase<PopDialogControl>.Instance.popSecPageDialog("Prefab/New/ShowReward");
            rewardDialog.transform.Find("background").Find("reward").GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/UI/zuanshi");
            rewardDialog.transform.Find("background").Find("reward").GetComponent<Image>().SetNativeSize();
            rewardDialog.transform.Find("background").Find("num").GetComponent<Text>().text = "X" + ControlsBase<TaskControl>.Instance.m_dictTaskData[taskId].reward;
        }
        else if (ControlsBase<TaskControl>.Instance.m_dictTaskData[taskId].type == 3)
        {
            ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.DailyTask[1] = 1;
            GameObject rewardDialog = ControlsBase<PopDialogControl>.Instance.popSecPageDialog("Prefab/New/ShowReward");
            rewardDialog.transform.Find("background").Find("reward").GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/UI/daduijinbi");
            rewardDialog.transform.Find("background").Find("reward").GetComponent<Image>().SetNativeSize();
            rewardDialog.transform.Find("background").Find("reward").localScale = Vector3.one;
            // Gold rewards are formatted through GoldConversion, while diamond rewards are shown
            // raw with an X prefix. The dialog is filled in before addGold runs.
            rewardDialog.transform.Find("background").Find("num").GetComponent<Text>().text = MergerGameView.Instance.GoldConversion(ControlsBase<TaskControl>.Instance.m_dictTaskData[taskId].reward);
            ControlsBase<UserBaseInfoControl>.Instance.addGold(ControlsBase<TaskControl>.Instance.m_dictTaskData[taskId].reward);
        }
        // Both views are refreshed after the user info changes. The local RefreshView rebuilds
        // every row, which removes the claimed one and destroys the old buttons along with their
        // listeners.
        MergerGameView.Instance.RefreshView();
        RefreshView();
    }
}
