using UnityEngine;

/// <summary>
/// Loads assets by paths relative to Resources/.
/// </summary>
public static class ResourcesLoad
{
    public static Object Load(string path)
    {
        return Resources.Load(path);
    }

    public static T Load<T>(string path) where T : Object
    {
        return Resources.Load<T>(path);
    }
}
