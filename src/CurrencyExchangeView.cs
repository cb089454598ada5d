/*
 * Lets the player buy units of UserInfo.CarGold with gold, at a per-unit price that Start may
 * discount from 10000 based on the user's gain level. The max, min, + and - buttons only change
 * the pending amount m_CarGold and redraw the amount and total-price labels. Gold and CarGold
 * change only in ClickExchange. ClickAdd and ClickMax check against the gold on hand from getGold,
 * while ClickSub and ClickMin hold the amount at 1.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup that spends gold for m_CarGold units of the other currency (UserInfo.CarGold); m_CarGold
/// stays at least 1 and m_CarGoldRate is the gold price of one unit.
/// </summary>
public class CurrencyExchangeView : ViewBase<CurrencyExchangeView> 
{
    public Text Rate;
    public Text CarGold;
    public Text Gold;
    public Image goldImg_1;
    public Image goldImg_2;

    private double m_CarGold = 1;
    /// <summary>
    /// Base gold price per unit before Start applies any discount.
    /// </summary>
    private double m_CarGoldRate = 10000;

    void Start()
    {
        // At a GainLv[2] of 0 the loop is skipped and the price stays at 10000.
        if (UserBaseInfoControl.Instance.m_UserInfo.GainLv[2] > 0)
        {
            foreach (var temp in CarControl.Instance.m_dictGainData)
            {
                if (temp.Value.type == 3 && temp.Value.lv == UserBaseInfoControl.Instance.m_UserInfo.GainLv[2])
                {
                    // Each matching entry lowers the price by its rate fraction, e.g. 0.2 turns
                    // 10000 into 8000; if several entries match, the cuts compound.
                    m_CarGoldRate -= m_CarGoldRate * temp.Value.rate;
                }
            }
        }

        goldImg_1.sprite = ResourcesLoad.Load<Sprite>("Texture/Merger/UI/game/crm_gold_1");
        goldImg_2.sprite = ResourcesLoad.Load<Sprite>("Texture/Merger/UI/game/crm_gold_1");

        Rate.text = "(" + MergerGameView.Instance.GoldConversion(m_CarGoldRate);
        CarGold.text = "" + m_CarGold;
        Gold.text = MergerGameView.Instance.GoldConversion(m_CarGold * m_CarGoldRate);
    }
	void Update () {
		
	}
    // click btn
    public void ClickExchange()
    {
        // A negative amount spends gold; the units, the reward dialog and refresh only come when
        // addGold reports success.
        if (UserBaseInfoControl.Instance.addGold(m_CarGold * (-m_CarGoldRate)))
        {
            UserBaseInfoControl.Instance.m_UserInfo.CarGold += m_CarGold;
            var go = PopDialogControl.Instance.popSecPageDialog("Prefab/New/ShowReward");
            go.transform.Find("background").Find("reward").GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/Merger/UI/new/icon_gold_02");
            go.transform.Find("background").Find("reward").GetComponent<Image>().SetNativeSize();
            go.transform.Find("background").Find("reward").localScale = Vector3.one;
            go.transform.Find("background").Find("num").GetComponent<Text>().text = MergerGameView.Instance.GoldConversion(m_CarGold);
            
            MergerGameView.Instance.RefreshView();

            AudioManager.PlayEffectAudio("lvup", false, false);
            MergerGameView.Instance.Vibration();
        }
    }
    public void ClickMax()
    {
        // Sets the amount only when at least one whole unit is affordable; the quotient is not
        // rounded, so 25000 gold at 10000 per unit gives 2.5.
        if (UserBaseInfoControl.Instance.getGold() / m_CarGoldRate >= 1)
        {
            m_CarGold = UserBaseInfoControl.Instance.getGold() / m_CarGoldRate;
        }
        CarGold.text = MergerGameView.Instance.GoldConversion(m_CarGold);
        Gold.text = MergerGameView.Instance.GoldConversion(m_CarGold * m_CarGoldRate);
    }
    public void ClickMin()
    {
        m_CarGold = 1;
        CarGold.text = MergerGameView.Instance.GoldConversion(m_CarGold);
        Gold.text = MergerGameView.Instance.GoldConversion(m_CarGold * m_CarGoldRate);
    }
    public void ClickAdd()
    {
        // Refuses the step unless the gold on hand covers the next amount, e.g. going from 2 to 3
        // units at 10000 each needs 30000 gold.
        if (UserBaseInfoControl.Instance.getGold() < (m_CarGold + 1) * m_CarGoldRate)
        {
            return;
        }
        m_CarGold++;
        CarGold.text = MergerGameView.Instance.GoldConversion(m_CarGold);
        Gold.text = MergerGameView.Instance.GoldConversion(m_CarGold * m_CarGoldRate);
    }
    public void ClickSub()
    {
        m_CarGold--;
        // Clamps back to 1 so the amount never reaches zero or below.
        if(m_CarGold <= 0)
        {
            m_CarGold = 1;
        }
        CarGold.text = MergerGameView.Instance.GoldConversion(m_CarGold);
        Gold.text = MergerGameView.Instance.GoldConversion(m_CarGold * m_CarGoldRate);
    }
}
