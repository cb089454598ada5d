using System.Collections.Generic;

public class CarParkControl : ControlsBase<CarParkControl>
{

    public Dictionary<int, ParkSpace> m_dictParkSpaceObj = new Dictionary<int, ParkSpace>();

	public CarParkControl()
	{
		
	}

    /// <summary>
    /// A tag already present keeps its first space; later adds with that tag are ignored.
    /// </summary>
    public void AddParkSpace(int tag, ParkSpace car)
    {
        if (!m_dictParkSpaceObj.ContainsKey(tag))
        {
            m_dictParkSpaceObj.Add(tag, car);
        }
    }

    public ParkSpace GetParkSpaceObj(int npcId)
    {
        // Unknown ids return null instead of throwing.
        if (!m_dictParkSpaceObj.ContainsKey(npcId)) { return null; }
        return m_dictParkSpaceObj[npcId];
    }

    public List<ParkSpace> GetAllParkSpaceObj()
    {
        // A new list each call, so callers can edit it without changing the registry.
        List<ParkSpace> list = new List<ParkSpace>();
        foreach (KeyValuePair<int, ParkSpace> d in m_dictParkSpaceObj)
        {
            list.Add(d.Value);
        }
        return list;
    }

    public void Clear()
    {
        m_dictParkSpaceObj.Clear();
    }

 }
