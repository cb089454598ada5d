/*
 * Level-failed screen that shows the current level and returns to the MergerGameView scene on
 * close.
 */
using UnityEngine;
using UnityEngine.UI;

public class FailView : ViewBase<FailView>
{
    public Text m_Lv;

    void Start()
    {
        InitView();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void InitView()
    {
        m_Lv.text = "第" + ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.Level + "关";
    }

    public void ClickReward()
    {
    }
    public void ClickClose()
    {
        // Closing leaves the level unchanged, unlike the complete screen, before reloading and
        // saving.
        Util.Singleton<SceneManager>.Instance.LoadSceneAsync("MergerGameView");
        Util.Singleton<SaveDataManager>.Instance.SaveDate();
    }
}
