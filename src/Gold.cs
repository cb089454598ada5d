/*
 * A collectible coin in the fighter game. Its value is set once in Start from the current ball
 * count plus the player's gold attribute bonus, and the value also picks its sprite. When a
 * collider tagged "Gun" touches it, the value is added through FighterGameView.AddGold. A floating
 * text flashes, rocks and rises, then the coin flies off and is destroyed.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class Gold : MonoBehaviour {

    /// <summary>
    /// Coin value, fixed in Start and paid out on the first Gun contact.
    /// </summary>
    private int m_Gold;
	// Use this for initialization
	void Start () {

        // Ball counts map to values in bands of five: 5 or fewer gives 1, 6 to 10 gives 2, and so
        // on up to 46 to 50, which gives 10.
        if(ViewBase<FighterGameView>.Instance.m_BallNum<=5)
        {
            m_Gold = 1;
        }
        else if(ViewBase<FighterGameView>.Instance.m_BallNum> 5 && ViewBase<FighterGameView>.Instance.m_BallNum <= 10)
        {
            m_Gold = 2;
        }
        else if(ViewBase<FighterGameView>.Instance.m_BallNum > 10 && ViewBase<FighterGameView>.Instance.m_BallNum <= 15)
        {
            m_Gold = 3;
        }
        else if(ViewBase<FighterGameView>.Instance.m_BallNum > 15 && ViewBase<FighterGameView>.Instance.m_BallNum <= 20)
        {
            m_Gold = 4;
        }
        else if (ViewBase<FighterGameView>.Instance.m_BallNum > 20 && ViewBase<FighterGameView>.Instance.m_BallNum <= 25)
        {
            m_Gold = 5;
        }
        else if (ViewBase<FighterGameView>.Instance.m_BallNum > 25 && ViewBase<FighterGameView>.Instance.m_BallNum <= 30)
        {
            m_Gold = 6;
        }
        else if (ViewBase<FighterGameView>.Instance.m_BallNum > 30 && ViewBase<FighterGameView>.Instance.m_BallNum <= 35)
        {
            m_Gold = 7;
        }
        else if (ViewBase<FighterGameView>.Instance.m_BallNum > 35 && ViewBase<FighterGameView>.Instance.m_BallNum <= 40)
        {
            m_Gold = 8;
        }
        else if (ViewBase<FighterGameView>.Instance.m_BallNum > 40 && ViewBase<FighterGameView>.Instance.m_BallNum <= 45)
        {
            m_Gold = 9;
        }
        else if (ViewBase<FighterGameView>.Instance.m_BallNum > 45 && ViewBase<FighterGameView>.Instance.m_BallNum <= 50)
        {
            m_Gold = 10;
        }

        int temAttrLv = ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo.AttributeLvInfo[(int)DEFINE.AttributeType.Gold];
        // Integer division gives whole bonus coins of 10% per attribute level. Level 7 gives
        // 70/100 = 0 coins, leaving 70; level 12 gives 1 coin, leaving 20.
        m_Gold = m_Gold + temAttrLv*10/100;

        // The leftover percent is the chance of the extra coin. Random.Range(0, 100) gives 0..99,
        // so a leftover of 0 never adds one.
        int temSurplus = temAttrLv * 10 % 100;

        if (Random.Range(0, 100) < temSurplus)
        {
            m_Gold++;
        }



        // The sprite follows the final value: 1 uses coin_01, 2 to 4 use coin_02, 5 to 9 use
        // coin_05, and any other value uses coin_10.
        if (m_Gold == 1)
        {
            GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/Fighter/UI/Game/Game_get_coin_01");
        }
        else if(m_Gold >= 2 && m_Gold < 5)
        {
            GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/Fighter/UI/Game/Game_get_coin_02");
        }
        else if (m_Gold >=5 && m_Gold < 10)
        {
            GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/Fighter/UI/Game/Game_get_coin_05");
        }
        else 
        {
            GetComponent<Image>().sprite = ResourcesLoad.Load<Sprite>("Texture/Fighter/UI/Game/Game_get_coin_10");
        }
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Only Gun-tagged colliders collect the coin; other contacts are ignored.
        if (collision.transform.tag == "Gun")
        {
            GameObject goldText = GameObject.Instantiate(ResourcesLoad.Load<GameObject>("Prefab/Gold/txtGold"));
            goldText.transform.SetParent(transform.parent, false);
            goldText.transform.localPosition = this.transform.localPosition;
           
            goldText.GetComponent<Text>().text = m_Gold + "￥";
            DOTween.Sequence().AppendCallback(() =>
              {
                  // The text colour alternates between white and orange every quarter second,
                  // looping without end.
                  DOTween.Sequence().Append(goldText.GetComponent<Text>().DOColor(Color.white, 0.25f)).Append(goldText.GetComponent<Text>().DOColor(new Color(1, 0.3529412f, 0), 0.25f)).SetLoops(-1);
              }).AppendCallback(() =>
              {
                  // The text rocks between +15 and -15 degrees, half a second each way.
                  DOTween.Sequence().Append(goldText.transform.DORotate(new Vector3(0, 0, 15), 0.5f)).Append(goldText.transform.DORotate(new Vector3(0, 0, -15), 0.5f)).SetLoops(-1);
              }).AppendCallback(() =>
              {
                  // Random.Range with int bounds excludes the maximum, so the text rises 200 to
                  // 249 units over 1.5 seconds before it is destroyed.
                  DOTween.Sequence().Append(goldText.transform.DOBlendableLocalMoveBy(new Vector3(0, Random.Range(200, 250), 0), 1.5f)).AppendCallback(() =>
                  {
                      GameObject.Destroy(goldText);
                  });
              });
            // Turning the collider off keeps a second contact during the fly-off from paying
            // again.
            this.GetComponent<Collider2D>().enabled = false;
            DOTween.Sequence().AppendInterval(0.1f).Append(this.transform.DOLocalMove(new Vector3(240, 577), 0.5f)).AppendCallback(() =>
                {
                    GameObject.Destroy(gameObject);
                });
            // Gold is added right away, not when the fly-off tween ends.
            ViewBase<FighterGameView>.Instance.AddGold(m_Gold);
        }

    }
}
