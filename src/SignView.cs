/*
 * Shows a seven-day sign-in calendar and grants diamonds once per calendar day. InitView compares
 * today's date string with SignDate to choose between showing the sign buttons or the
 * already-signed content, and marks the days before SignCount as collected. ClickSign picks the
 * reward from SignCount and can double it behind an ad. It then saves the date, advances SignCount
 * with wrap-around after day 7, and calls InitView to redraw.
 */
using UnityEngine;

public class SignView : ViewBase<SignView> 
{
    public Transform[] m_Item;
    public GameObject m_SignBtn;
    public GameObject m_DoubleBtn;
    public GameObject m_Content;

	void Start () 
    {
        InitView();
	}
	
	void Update () 
    {
		
	}
    // 初始化界面
    public void InitView()
    {
        // Built as Year/Month/Day with no zero padding; it must match the string ClickSign stores
        // in SignDate for this check to hold.
        string date = System.DateTime.Now.Year + "/" + System.DateTime.Now.Month + "/" + System.DateTime.Now.Day;
        if (date != UserBaseInfoControl.Instance.m_UserInfo.SignDate)
        {
            m_SignBtn.gameObject.SetActive(true);
            m_DoubleBtn.gameObject.SetActive(true);
            m_Content.gameObject.SetActive(false);
            // Highlights today's slot. SignCount is 0 to 6 here because ClickSign wraps it at 7,
            // and m_Item needs at least seven entries.
            m_Item[UserBaseInfoControl.Instance.m_UserInfo.SignCount].Find("select").gameObject.SetActive(true);
            m_Item[UserBaseInfoControl.Instance.m_UserInfo.SignCount].GetComponent<UnityEngine.UI.Mask>().enabled = false;
        }
        else
        {
            m_SignBtn.gameObject.SetActive(false);
            m_DoubleBtn.gameObject.SetActive(false);
            m_Content.gameObject.SetActive(true);
        }

        // Items with an index below SignCount are shown as collected; right after the wrap to 0,
        // none are.
        for(int i = 0; i < 7; i++)
        {
            if(UserBaseInfoControl.Instance.m_UserInfo.SignCount > i)
            {
                m_Item[i].Find("mask").gameObject.SetActive(true);
                m_Item[i].Find("get").gameObject.SetActive(true);
            } 
            else
            {
                m_Item[i].Find("mask").gameObject.SetActive(false);
                m_Item[i].Find("get").gameObject.SetActive(false);
            }
        }
    }
    // 点击签到
    public void ClickSign(bool isDouble)
    {
        int reward = 20;
        int mul = 1;
        if (isDouble)
        {
            mul *= 2;
        }
        // Rewards for days 1 to 7 are 20, 30, 40, 50, 60, 60 and 80 diamonds; e.g. a SignCount of
        // 3 with isDouble gives 50 × 2 = 100.
        switch(UserBaseInfoControl.Instance.m_UserInfo.SignCount)
        {
            case 0:
                reward = 20;
                break;
            case 1:
                reward = 30;
                break;
            case 2:
                reward = 40;
                break;
            case 3:
                reward = 50;
                break;
            case 4:
                reward = 60;
                break;
            case 5:
                reward = 60;
                break;
            case 6:
                reward = 80;
                break;
        }
        if (isDouble)
        {
            // For the doubled reward every state change happens inside the ad success callback, so
            // a skipped ad leaves the day unsigned; the closure captures reward and mul as
            // computed above.
            AdControl.Instance.ShowAd("4", () =>
            {
                string date = System.DateTime.Now.Year + "/" + System.DateTime.Now.Month + "/" + System.DateTime.Now.Day;
                UserBaseInfoControl.Instance.m_UserInfo.SignDate = date;
                UserBaseInfoControl.Instance.m_UserInfo.SignCount++;
                // Wraps after the seventh day, so the next sign-in starts the cycle again at 20.
                if (UserBaseInfoControl.Instance.m_UserInfo.SignCount >= 7)
                {
                    UserBaseInfoControl.Instance.m_UserInfo.SignCount = 0;
                }
                UserBaseInfoControl.Instance.addDiamond(reward * mul);

                var go1 = PopDialogControl.Instance.popSecPageDialog("Prefab/New/ShowReward");
                go1.transform.Find("background").Find("reward").GetComponent<UnityEngine.UI.Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/UI/zuanshi");
                go1.transform.Find("background").Find("reward").GetComponent<UnityEngine.UI.Image>().SetNativeSize();
                go1.transform.Find("background").Find("num").GetComponent<UnityEngine.UI.Text>().text = "钻石X" + reward * mul;
                MergerGameView.Instance.RefreshView();
                InitView();
            },
            () =>
            {
                PopDialogControl.Instance.popTipsView("广告未展示或跳过");
            });
        }
        else
        {
            string date = System.DateTime.Now.Year + "/" + System.DateTime.Now.Month + "/" + System.DateTime.Now.Day;
            UserBaseInfoControl.Instance.m_UserInfo.SignDate = date;
            UserBaseInfoControl.Instance.m_UserInfo.SignCount++;
            if (UserBaseInfoControl.Instance.m_UserInfo.SignCount >= 7)
            {
                UserBaseInfoControl.Instance.m_UserInfo.SignCount = 0;
            }
            UserBaseInfoControl.Instance.addDiamond(reward * mul);

            var go1 = PopDialogControl.Instance.popSecPageDialog("Prefab/New/ShowReward");
            go1.transform.Find("background").Find("reward").GetComponent<UnityEngine.UI.Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/UI/zuanshi");
            go1.transform.Find("background").Find("reward").GetComponent<UnityEngine.UI.Image>().SetNativeSize();
            go1.transform.Find("background").Find("num").GetComponent<UnityEngine.UI.Text>().text = "钻石X" + reward * mul;
            MergerGameView.Instance.RefreshView();
            InitView();
        }
    }
}
