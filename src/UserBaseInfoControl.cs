using System.Collections.Generic;

public class UserBaseInfoControl : ControlsBase<UserBaseInfoControl>
{
    public UserInfo m_UserInfo;

    // The time of the last save as it stood when the board loaded; saves made while it starts
    // must not shorten the time away.
    private long m_LastSaveStamp;

    public UserBaseInfoControl()
    {
        LoadUserInfo();
    }

    /// <summary>
    /// Loads the save (or makes a new player) when none is held yet, then puts the saved planes
    /// into CarControl.m_dictCarInfo for the board to build from.
    /// </summary>
    public void Init()
    {
        if (m_UserInfo == null)
        {
            LoadUserInfo();
        }
        m_LastSaveStamp = m_UserInfo.RealTimeStamp;
        ControlsBase<CarControl>.Instance.m_dictCarInfo.Clear();
        foreach (CarInfo info in m_UserInfo.CarList)
        {
            ControlsBase<CarControl>.Instance.m_dictCarInfo[info.Id] = info;
        }
    }

    private void LoadUserInfo()
    {
        m_UserInfo = Util.Singleton<SaveDataManager>.Instance.LoadDate();
        if (m_UserInfo == null)
        {
            m_UserInfo = new UserInfo();
            m_UserInfo.AttributeLvInfo = new int[] { ControlsBase<CarControl>.Instance.m_ShootSpeed[0], ControlsBase<CarControl>.Instance.m_Firepower[0], 0 };
        }
    }

    /// <summary>
    /// Adds n; a spend (n &lt; 0) larger than the gold held is refused with a tip.
    /// </summary>
    public bool addGold(double n)
    {
        if (n < 0 && m_UserInfo.Gold < -n)
        {
            ControlsBase<PopDialogControl>.Instance.popTipsView("金币不足");
            return false;
        }
        m_UserInfo.Gold += n;
        return true;
    }

    public bool addDiamond(int n)
    {
        if (n < 0 && m_UserInfo.Diamond < -n)
        {
            ControlsBase<PopDialogControl>.Instance.popTipsView("钻石不足");
            return false;
        }
        m_UserInfo.Diamond += n;
        return true;
    }

    /// <summary>
    /// Level L needs L*8 experience; the rest carries over and the view shows the level-up.
    /// </summary>
    public void addExp(int n)
    {
        m_UserInfo.Exp += n;
        while (m_UserInfo.Exp >= m_UserInfo.Lv * 8)
        {
            m_UserInfo.Exp -= m_UserInfo.Lv * 8;
            m_UserInfo.Lv++;
            ViewBase<MergerGameView>.Instance.LvUp();
        }
    }

    public double getGold()
    {
        return m_UserInfo.Gold;
    }

    public void setGold(double gold)
    {
        m_UserInfo.Gold = gold;
    }

    public int getLv()
    {
        return m_UserInfo.Lv;
    }

    public int getExp()
    {
        return m_UserInfo.Exp;
    }

    public int getGuideStep()
    {
        return m_UserInfo.GuideStep;
    }

    public void setGuideStep(int step)
    {
        m_UserInfo.GuideStep = step;
    }

    public int getUnlockCarLv()
    {
        return m_UserInfo.UnlockCarLv;
    }

    public void setUnlockCarLv(int lv)
    {
        m_UserInfo.UnlockCarLv = lv;
    }

    public int[] getBuyCarCount()
    {
        return m_UserInfo.BuyCarCount;
    }

    public void setBuyCarCount(int[] count)
    {
        m_UserInfo.BuyCarCount = count;
    }

    public double getSecondGold()
    {
        return m_UserInfo.SecondGold;
    }

    public void setSecondGold(double gold)
    {
        m_UserInfo.SecondGold = gold;
    }

    public int getSpeedUpTime()
    {
        return m_UserInfo.SpeedUpTime;
    }

    public long getRealTimeStamp()
    {
        return m_LastSaveStamp;
    }

    public bool getSoundState()
    {
        return m_UserInfo.SoundState;
    }

    public void setSoundState(bool state)
    {
        m_UserInfo.SoundState = state;
        AudioManager.RefreshBGM();
    }

    public bool getVibrationState()
    {
        return m_UserInfo.VibrationState;
    }

    public void setVibrationState(bool state)
    {
        m_UserInfo.VibrationState = state;
    }
}
