/*
 * Keeps the planes on the board by id, plus per-level tables read from JSON. The constructor fills
 * four 40-entry arrays from the Car config, and LoadCarGainDefine fills the gain table once.
 * AddCar replaces any plane already stored under that id, and GetAllCarObj returns a copy, so the
 * dictionary may change while a caller loops over the list.
 */
using System.Collections.Generic;

public class CarControl : ControlsBase<CarControl>
{
    public Dictionary<int, Car> m_dictCarObj = new Dictionary<int, Car>();
    public Dictionary<int, CarInfo> m_dictCarInfo = new Dictionary<int, CarInfo>();
    public Dictionary<int, GainDefine> m_dictGainData = new Dictionary<int, GainDefine>();

    // Indexed by plane level - 1.
    public float[] m_FirstPrice = new float[40];
    public float[] m_SecondPrice = new float[40];
    public int[] m_ShootSpeed = new int[40];
    public int[] m_Firepower = new int[40];

    public CarControl()
    {
        List<CarDefine> allConfig = Util.Singleton<ConfigDataManager>.Instance.LoadJson<CarDefine>("Car");
        for (int i = 0; i < allConfig.Count; ++i)
        {
            // ID 1 goes to index 0 and ID 40 to index 39; an ID outside 1 to 40 throws
            // IndexOutOfRangeException.
            int index = allConfig[i].ID - 1;
            m_FirstPrice[index] = (float)allConfig[i].firstPrice;
            m_SecondPrice[index] = (float)allConfig[i].secondPrice;
            m_ShootSpeed[index] = allConfig[i].shootSpeed;
            m_Firepower[index] = allConfig[i].firepower;
        }
    }

    public void LoadCarGainDefine()
    {
        // Loads only once.
        if (m_dictGainData.Count > 0)
        {
            return;
        }

        List<GainDefine> allConfig = Util.Singleton<ConfigDataManager>.Instance.LoadJson<GainDefine>("CarGain");
        for (int i = 0; i < allConfig.Count; ++i)
        {
            m_dictGainData.Add(allConfig[i].ID, allConfig[i]);
        }
    }

    public void AddCar(int id, Car car)
    {
        m_dictCarObj[id] = car;
    }

    public List<Car> GetAllCarObj()
    {
        return new List<Car>(m_dictCarObj.Values);
    }

    /// <summary>
    /// Forgets the planes on the board; the saved ones (m_dictCarInfo) stay.
    /// </summary>
    public void Clear()
    {
        m_dictCarObj.Clear();
    }
}
