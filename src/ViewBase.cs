/*
 * Per-type singleton base for views. OpenView loads a prefab and adds the T component, whose Awake
 * records it as the instance, or it re-activates an existing hidden instance.
 */
using UnityEngine;

public class ViewBase<T> : MonoBehaviour where T : ViewBase<T>
{
    private static T _instance;
    protected static GameObject prefGo;

    public static T Instance => ViewBase<T>._instance;

    #region Static Propertys
    public static bool Exists { get; private set; }

    #endregion

    #region Static Methods

    public static void OpenView(string path)
    {
        // Instance stays null until a T has run Awake, so only the first open loads the prefab.
        if (ViewBase<T>.Instance == null)
        {
            GameObject prefab = ResourcesLoad.Load(path) as GameObject;
            prefGo = GameObject.Instantiate(prefab);
            prefGo.AddComponent<T>();
            return;
        }
        else if (!ViewBase<T>.Instance.gameObject.activeSelf)
        {
            ViewBase<T>.Instance.gameObject.SetActive(true);
        }
    }

    
    #endregion

    protected virtual void Awake()
    {
        if (ViewBase<T>._instance == null)
        {
            ViewBase<T>._instance = this as T;
            ViewBase<T>.Exists = true;
        }
        else if (ViewBase<T>._instance != this)
        {
            Debug.Log(ViewBase<T>._instance.name);
            Destroy(gameObject);
            // A second instance destroys its own object and throws, so only the first registered
            // view stays.
            throw new System.InvalidOperationException("Can't have two instances of a view");
        }
    }

}
