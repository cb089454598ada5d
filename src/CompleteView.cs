/*
 * Level-complete screen: on start it shows an ad and labels the cleared level; either button then
 * raises the shared user level, sets Fighter, adds diamonds, reloads the MergerGameView scene and
 * saves.
 */
using UnityEngine;
using UnityEngine.UI;

public class CompleteView : MonoBehaviour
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

    private void InitView()
    {

        ControlsBase<AdControl>.Instance.ShowAd("3", null, null);
        // Reads the level before any click increments it, so the label shows the level just
        // cleared.
        m_Lv.text = "第" + ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.Level + "关";
    }

    public void ClickContinue()
    {
        // Continue gives 2 diamonds, e.g. level 4 becomes 5 with 2 diamonds added.
        ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.Level++;
        ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.Fighter = true;
        Util.Singleton<SceneManager>.Instance.LoadSceneAsync("MergerGameView");
        ControlsBase<UserBaseInfoControl>.Instance.addDiamond(2);
        Util.Singleton<SaveDataManager>.Instance.SaveDate();
        
    }
    public void ClickThree()
    {
        // The reward path runs only in the ad's success callback; the second callback shows a tip
        // instead.
        ControlsBase<AdControl>.Instance.ShowAd("10", () =>
            {
                ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.Level++;
                ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.Fighter = true;
                Util.Singleton<SceneManager>.Instance.LoadSceneAsync("MergerGameView");
                ControlsBase<UserBaseInfoControl>.Instance.addDiamond(6);
                Util.Singleton<SaveDataManager>.Instance.SaveDate();
            },
            () => { ControlsBase<PopDialogControl>.Instance.popTipsView("广告未展示或跳过"); });
    }
}
