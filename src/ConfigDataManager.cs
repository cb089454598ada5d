using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// Loads the data tables: each table is Resources/Config/&lt;name&gt;.json, an array of rows.
/// </summary>
public class ConfigDataManager : Util.Singleton<ConfigDataManager>
{
    public ConfigDataManager()
    { }

    public List<T> LoadJson<T>(string tableName)
    {
        TextAsset text = ResourcesLoad.Load<TextAsset>("Config/" + tableName);
        return JsonMapper.ToObject<List<T>>(text.text);
    }
}
