// Stand-in for the Unity engine, not the engine: the Android bridge, answered by a pretend device.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        // The method name of every Call, in order.
        public static List<string> calls = new List<string>();
        // Whether the pretend device reports a watched ad (SuccCallback) or not (FailCallback).
        public static bool adFinishes;

        public AndroidJavaObject(string className) { }

        public T GetStatic<T>(string fieldName)
        {
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(fieldName) : default(T);
        }

        public void Call(string methodName, params object[] args)
        {
            calls.Add(methodName);
            if (methodName == "showAd") GameObject.Find("AndroidHelper")?.SendMessage(adFinishes ? "SuccCallback" : "FailCallback");
            else if (methodName == "exit") Application.Quit();
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
