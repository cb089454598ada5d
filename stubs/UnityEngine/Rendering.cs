// Stand-in for the Unity engine, not the engine: rendering types (nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags] public enum HideFlags { DontSave = 52 }
    public enum RenderTextureFormat { Depth = 1, ARGBHalf = 2 }
    [Flags] public enum DepthTextureMode { Depth = 1 }

    public sealed class Sprite : Object { }

    public sealed class Shader : Object
    {
        public bool isSupported { get; set; } = true;
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Shader shader { get; set; }
        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public float GetFloat(string name) { return m_Floats.TryGetValue(name, out float v) ? v : 0; }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 1920;
        public virtual int height { get; set; } = 1080;
        public int anisoLevel { get; set; }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture { width = width, height = height }; }
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public static class Graphics
    {
        // The last Blit's material (null for a plain copy) and pass (-1 when none was given).
        public static Material lastMaterial;
        public static int lastPass = -1;
        public static void Blit(Texture source, RenderTexture dest) { Blit(source, dest, null, -1); }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { Blit(source, dest, mat, -1); }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { lastMaterial = mat; lastPass = pass; }
    }

    public static class SystemInfo
    {
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) { return true; }
        public static int graphicsShaderLevel { get { return 50; } }
        public static bool supportsComputeShaders { get { return true; } }
        public static bool supportsImageEffects { get { return true; } }
        public static bool supportsRenderTextures { get { return true; } }
    }

    public class Renderer : Component
    {
        public int sortingOrder { get; set; }
    }

    public sealed class ParticleSystem : Component { }
    public sealed class Canvas : Behaviour { }
}
