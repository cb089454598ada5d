/*
 * Sells gold equal to a set number of hours of passive income, paid for in diamonds. Each offer
 * multiplies MergerGameView's per-second gold m_SecGold by hours times 3600: 4 hours for 55
 * diamonds, 24 hours for 255 and 48 hours for 400. Start writes the three amounts into Gold once,
 * while each click handler recomputes its amount at click time, so the labels can lag if m_SecGold
 * changes while the view is open.
 */
using UnityEngine;
using UnityEngine.UI;
using JsonFx.Json;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.EventSystems;


public class TimePropView : ViewBase<TimePropView>
{
    /// <summary>
    /// Labels for the 4 hour, 1 day and 2 day offers, in that order; Start needs at least three
    /// entries or it throws.
    /// </summary>
    public Text[] Gold;
    private void Start()
    {
        // With m_SecGold at 10, this label shows the conversion of 10 × 4 × 3600 = 144000 gold.
        Gold[0].text = MergerGameView.Instance.GoldConversion((MergerGameView.Instance.m_SecGold * 4d) * 60d * 60d);
        Gold[1].text = MergerGameView.Instance.GoldConversion((MergerGameView.Instance.m_SecGold * 24d) * 60d * 60d);
        Gold[2].text = MergerGameView.Instance.GoldConversion((MergerGameView.Instance.m_SecGold * 48d) * 60d * 60d);
    }

    private void Update()
    {
      
    }

    //4小时
    public void ClickFourHour()
    {
        // addDiamond with a negative amount acts as the payment. The gold, dialog, view refresh,
        // sound and vibration all follow only when it returns true, so a failed payment changes
        // nothing here.
        if (ControlsBase<UserBaseInfoControl>.Instance.addDiamond(-55))
        {
            ControlsBase<UserBaseInfoControl>.Instance.addGold((MergerGameView.Instance.m_SecGold * 4d) * 60d * 60d);
            GameObject rewardDialog = ControlsBase<PopDialogControl>.Instance.popSecPageDialog("Prefab/New/ShowReward");
            rewardDialog.transform.Find("background").Find("reward").GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/UI/shijian");
            rewardDialog.transform.Find("background").Find("reward").GetComponent<Image>().SetNativeSize();
            // Resets the icon's scale after SetNativeSize, so any scale left on the prefab's
            // reward icon does not alter the sprite's native size.
            rewardDialog.transform.Find("background").Find("reward").localScale = Vector3.one;
            rewardDialog.transform.Find("background").Find("num").GetComponent<Text>().text = MergerGameView.Instance.GoldConversion((MergerGameView.Instance.m_SecGold * 4d) * 60d * 60d);
            MergerGameView.Instance.RefreshView();
            AudioManager.PlayEffectAudio("lvup", false, false);
            MergerGameView.Instance.Vibration();
        }
    }

    //1天
    public void ClickOneDay()
    {
        // Same flow as ClickFourHour, charging 255 diamonds for 24 hours of income.
        if (ControlsBase<UserBaseInfoControl>.Instance.addDiamond(-255))
        {
            ControlsBase<UserBaseInfoControl>.Instance.addGold((MergerGameView.Instance.m_SecGold * 24d) * 60d * 60d);
            GameObject rewardDialog = ControlsBase<PopDialogControl>.Instance.popSecPageDialog("Prefab/New/ShowReward");
            rewardDialog.transform.Find("background").Find("reward").GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/UI/shijian");
            rewardDialog.transform.Find("background").Find("reward").GetComponent<Image>().SetNativeSize();
            rewardDialog.transform.Find("background").Find("reward").localScale = Vector3.one;
            rewardDialog.transform.Find("background").Find("num").GetComponent<Text>().text = MergerGameView.Instance.GoldConversion((MergerGameView.Instance.m_SecGold * 24d) * 60d * 60d);
            MergerGameView.Instance.RefreshView();
            AudioManager.PlayEffectAudio("lvup", false, false);
            MergerGameView.Instance.Vibration();
        }
    }

    //2天
    public void ClickTwoDay()
    {
        // Same flow, charging 400 diamonds for 48 hours of income; with m_SecGold at 10 that is
        // 1728000 gold.
        if (ControlsBase<UserBaseInfoControl>.Instance.addDiamond(-400))
        {
            ControlsBase<UserBaseInfoControl>.Instance.addGold((MergerGameView.Instance.m_SecGold * 48d) * 60d * 60d);
            GameObject rewardDialog = ControlsBase<PopDialogControl>.Instance.popSecPageDialog("Prefab/New/ShowReward");
            rewardDialog.transform.Find("background").Find("reward").GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/UI/shijian");
            rewardDialog.transform.Find("background").Find("reward").GetComponent<Image>().SetNativeSize();
            rewardDialog.transform.Find("background").Find("reward").localScale = Vector3.one;
            rewardDialog.transform.Find("background").Find("num").GetComponent<Text>().text = MergerGameView.Instance.GoldConversion((MergerGameView.Instance.m_SecGold * 48d) * 60d * 60d);
            MergerGameView.Instance.RefreshView();
            AudioManager.PlayEffectAudio("lvup", false, false);
            MergerGameView.Instance.Vibration();
        }
    }
}
