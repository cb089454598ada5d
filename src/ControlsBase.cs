/*
 * Generic base giving each subclass one shared lazily created instance, built by its parameterless
 * constructor on first Instance access.
 */
using System;
using Engine;

public class ControlsBase<T> where T : new()
{
    protected ControlsBase()
    {
    }

    protected static T _instance = default(T);

    private static UnityEngine.Object _objLock = new UnityEngine.Object();

    public static void Depose()
    {
        // After this reset, the next Instance read builds a fresh object.
        _instance = default(T);
    }
    public static T Instance
    {
        get
        {
            // The null test is repeated inside the lock so only one caller creates the object.
            if (_instance == null)
            {
                lock (_objLock)
                {
                    if (_instance == null)
                    {
                        _instance = new T();
                    }
                }
            }
            return _instance;
        }
    }
}
