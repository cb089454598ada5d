/*
 * Holds data only: every field is public and there is no logic, so whatever reads or writes the
 * save sets the fields directly.
 */
using System.Collections.Generic;

/// <summary>
/// The player's save. The initial values are a new player's; fractional fields are double for the JSON
/// reader.
/// </summary>
public class UserInfo
{
    public double Gold = 1000;
    public int Diamond = 20;
    public int Exp = 0;
    public int Lv = 1;
    public int Level = 1;
    public int GuideStep = 0;
    public int UnlockCarLv = 1;
    /// <summary>
    /// Forty entries, one per plane level, the same count as CarControl's per-level arrays.
    /// </summary>
    public int[] BuyCarCount = new int[40];
    public bool SoundState = true;
    public bool VibrationState = true;
    public double SecondGold = 0;
    public double CarGold = 0;
    public int SpeedUpTime = 0;
    public long RealTimeStamp = 0;
    public List<CarInfo> CarList = new List<CarInfo>();

    public bool Fighter = false;
    public int SelectThemeId = 0;
    public int SelectGunId = 0;
    public bool GunRandomState = false;
    public bool ThemeRandomState = false;
    /// <summary>
    /// Ten entries each, with only the first set to 1 for a new player.
    /// </summary>
    public int[] GunUnlockInfo = new int[] { 1, 0, 0, 0, 0, 0, 0, 0, 0, 0 };
    public int[] ThemeUnlockInfo = new int[] { 1, 0, 0, 0, 0, 0, 0, 0, 0, 0 };
    /// <summary>
    /// AttributeLvInfo and GainLv hold three entries each, all zero at the start.
    /// </summary>
    public int[] AttributeLvInfo = new int[3];
    public int[] GainLv = new int[3];
    public int TrackLv = 0;
    public int DiscountLv = 0;
    public int TodayWatchAd = 0;
    public int TodayFreeLottery = 0;
    public int TodayMergeCar = 0;
    public string LastTaskTime = "";
    public int[] DailyTask = new int[2];
    public int[] TaskState = new int[40];
    public int[] GetCarCount = new int[40];
    public string SignDate = "";
    public int SignCount = 0;
}
