/*
 * Loads equipment definitions from the "Equip" JSON config once and keeps them by ID.
 */
using System.Collections.Generic;
using UnityEngine;
using Engine;

public class EquipControl : ControlsBase<EquipControl>
{
    public Dictionary<int, EquipDefine> m_dictEquipData = new Dictionary<int, EquipDefine>();
    public EquipControl()
    { }

    public void LoadEquipDefine()
    {
        // A non-empty dictionary means loading already ran, so repeated calls return at once.
        if (m_dictEquipData.Count > 0) { return; }
       
        List<EquipDefine> allConfig = Util.Singleton<ConfigDataManager>.Instance.LoadJson<EquipDefine>("Equip");
        for (int i = 0; i < allConfig.Count; ++i)
        {
            // Two entries with the same ID make Dictionary.Add throw, stopping the load partway.
            m_dictEquipData.Add(allConfig[i].ID, allConfig[i]);
        }
    }
}
