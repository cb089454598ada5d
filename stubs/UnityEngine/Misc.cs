// Stand-in for the Unity engine, not the engine: Input, Application, Debug, Camera, LayerMask, RectTransformUtility.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { WindowsEditor = 7, Android = 11, LinuxPlayer = 13 }

    public enum KeyCode
    {
        Escape = 27
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> s_Released = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; set; }
        // GetKeyUp(key) is true during the next frame.
        public static void ReleaseKey(KeyCode key) { s_Released.Add(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Released.Contains(key); }
    }

    public static class Application
    {
        public static bool quitRequested;
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static void Quit() { quitRequested = true; }
        // $GAME_DATA_PATH, else a folder under the temp folder.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "GameData");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(message); }
        public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + message); }
        public static void LogException(Exception exception) { Console.Out.WriteLine(exception); }
    }

    public struct LayerMask
    {
        static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>();
        // A stable number per name, from 8 on.
        public static int NameToLayer(string layerName)
        {
            if (!s_Layers.TryGetValue(layerName, out int layer)) s_Layers[layerName] = layer = 8 + s_Layers.Count;
            return layer;
        }
    }

    public sealed class Camera : Behaviour
    {
        internal static Camera s_Main;
        // An object "Main Camera" tagged MainCamera, made when first asked.
        public static Camera main
        {
            get
            {
                if (s_Main == null)
                {
                    GameObject go = new GameObject("Main Camera");
                    go.tag = "MainCamera";
                    s_Main = go.AddComponent<Camera>();
                }
                return s_Main;
            }
        }
        public DepthTextureMode depthTextureMode { get; set; }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
    }
}
