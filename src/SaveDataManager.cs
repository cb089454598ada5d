using System.Collections.Generic;
using System.IO;
using UnityEngine;
using LitJson;

/// <summary>
/// Saves the player as JSON in persistentDataPath/save.json.
/// </summary>
public class SaveDataManager : Util.Singleton<SaveDataManager>
{
    public SaveDataManager()
    { }

    private string SavePath
    {
        get
        {
            return Path.Combine(Application.persistentDataPath, "save.json");
        }
    }

    /// <summary>
    /// While the merge board is up (view live, slots registered), the planes and the speed-up
    /// time left are taken from it; elsewhere the player keeps the ones saved last.
    /// </summary>
    public void SaveDate()
    {
        UserInfo info = ControlsBase<UserBaseInfoControl>.Instance.m_UserInfo;
        MergerGameView view = ViewBase<MergerGameView>.Instance;
        if (view != null && ControlsBase<CarParkControl>.Instance.m_dictParkSpaceObj.Count > 0)
        {
            info.CarList = new List<CarInfo>();
            foreach (Car car in ControlsBase<CarControl>.Instance.m_dictCarObj.Values)
            {
                CarInfo saved = new CarInfo();
                saved.Id = car.m_CarId;
                saved.parkId = car.m_ParkSpaceId;
                saved.Lv = car.m_CarLv;
                saved.price = car.m_CarPrice;
                info.CarList.Add(saved);
            }
            info.SpeedUpTime = (int)view.m_SpeedUpTime;
        }
        info.RealTimeStamp = TimeUtil.GetTimeStamp();
        File.WriteAllText(SavePath, JsonMapper.ToJson(info));
    }

    /// <summary>
    /// The saved player, or null when there is no save.
    /// </summary>
    public UserInfo LoadDate()
    {
        if (!File.Exists(SavePath))
        {
            return null;
        }
        return JsonMapper.ToObject<UserInfo>(File.ReadAllText(SavePath));
    }
}
