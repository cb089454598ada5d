/*
 * Registry of ParkSpace objects keyed by an integer tag, reached through one shared lazily created
 * instance.
 */
using System.Collections.Generic;

public class CarParkControl : ControlsBase<CarParkControl>
{

    public Dictionary<int, ParkSpace> m_dictParkSpaceObj = new Dictionary<int, ParkSpace>();

	public CarParkControl()
	{
		
	}

    /// <summary>
    /// A tag already present is ignored, so the first object added under a tag stays until Clear.
    /// </summary>
    public void AddParkSpace(int tag, ParkSpace parkSpace)
    {
        if (!m_dictParkSpaceObj.ContainsKey(tag))
        {
            m_dictParkSpaceObj.Add(tag, parkSpace);
        }
    }

    public ParkSpace GetParkSpaceObj(int parkSpaceId)
    {
        // Missing ids return null rather than throwing, so callers must check the result.
        if (!m_dictParkSpaceObj.ContainsKey(parkSpaceId)) { return null; }
        return m_dictParkSpaceObj[parkSpaceId];
    }

    public List<ParkSpace> GetAllParkSpaceObj()
    {
        // A new list is built on each call, so changing it leaves the dictionary untouched.
        List<ParkSpace> list = new List<ParkSpace>();
        foreach (KeyValuePair<int, ParkSpace> entry in m_dictParkSpaceObj)
        {
            list.Add(entry.Value);
        }
        return list;
    }

    public void Clear()
    {
        m_dictParkSpaceObj.Clear();
    }

 }
