// Stand-in for Unity's meshes, renderers, materials, textures, camera, lights, settings, audio and animation.
// Plain holders where Unity would only render or play sound; real where the game reads a result back.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum IndexFormat { UInt16, UInt32 }
    public enum ShadowCastingMode { Off, On }
    public enum AmbientMode { Trilight = 1 }
}

namespace UnityEngine
{
    public struct CombineInstance { public Mesh mesh; public Matrix4x4 transform; }

    public class Mesh : Object
    {
        Vector3[] v = new Vector3[0], n; Vector2[] uvs; Color[] c; int[] t = new int[0]; Bounds? box;
        public IndexFormat indexFormat;
        public Vector3[] vertices { get => (Vector3[])v.Clone(); set { v = (Vector3[])value.Clone(); box = null; } }
        /// <summary>
        /// uv and colors hand out and keep the stored arrays as they are; Unity returns and takes
        /// copies, so here a change to the array changes the mesh.
        /// </summary>
        public Vector2[] uv { get => uvs; set => uvs = value; }
        public Color[] colors { get => c; set => c = value; }
        public int[] triangles { get => (int[])t.Clone(); set => t = (int[])value.Clone(); }
        internal Vector3[] sharedVertices => v;
        internal int[] sharedTriangles => t;
        public void SetVertices(List<Vector3> list) => vertices = list.ToArray();
        public void SetNormals(List<Vector3> list) => n = list.ToArray();
        /// <summary>
        /// The channel is ignored, so every channel overwrites uv; Unity keeps several UV channels
        /// apart.
        /// </summary>
        public void SetUVs(int channel, List<Vector2> list) => uvs = list.ToArray();
        public void SetColors(List<Color> list) => c = list.ToArray();
        /// <summary>
        /// The submesh is ignored, so each call replaces every index; Unity keeps a separate index
        /// list per submesh.
        /// </summary>
        public void SetTriangles(List<int> list, int submesh) => t = list.ToArray();
        public Bounds bounds => box ??= Measure();
        public void RecalculateBounds() => box = Measure();
        Bounds Measure()
        {
            if (v.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
            Vector3 min = v[0], max = v[0];
            foreach (var p in v) for (int i = 0; i < 3; i++) { min[i] = Mathf.Min(min[i], p[i]); max[i] = Mathf.Max(max[i], p[i]); }
            return new Bounds((min + max) * .5f, max - min);
        }
        public void RecalculateNormals()
        {
            n = new Vector3[v.Length];
            for (int i = 0; i + 2 < t.Length; i += 3) { var f = Vector3.Cross(v[t[i + 1]] - v[t[i]], v[t[i + 2]] - v[t[i]]); n[t[i]] += f; n[t[i + 1]] += f; n[t[i + 2]] += f; }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
        }
        // Merges all parts into one mesh, each moved by its matrix.
        public void CombineMeshes(CombineInstance[] parts)
        {
            var verts = new List<Vector3>(); var norms = new List<Vector3>(); var tris = new List<int>(); var uv0 = new List<Vector2>();
            foreach (var p in parts)
            {
                int start = verts.Count; verts.AddRange(p.mesh.v.Select(x => p.transform.MultiplyPoint3x4(x)));
                if (p.mesh.n != null) norms.AddRange(p.mesh.n.Select(x => p.transform.MultiplyVector(x).normalized));
                if (p.mesh.uvs != null) uv0.AddRange(p.mesh.uvs);
                tris.AddRange(p.mesh.t.Select(i => i + start));
            }
            // Vertex colors are not merged, so the combined mesh keeps the colors array it held
            // before; Unity combines the parts' vertex colors.
            v = verts.ToArray(); t = tris.ToArray(); n = norms.Count == v.Length ? norms.ToArray() : null; uvs = uv0.Count == v.Length ? uv0.ToArray() : null; box = null;
        }
        internal override Object Clone(Transform parent) { var m = (Mesh)base.Clone(parent); m.v = (Vector3[])v.Clone(); m.t = (int[])t.Clone(); return m; }
        static readonly Dictionary<PrimitiveType, Mesh> primitives = new Dictionary<PrimitiveType, Mesh>();
        // Unity's primitive sizes: unit cube and sphere, cylinder and capsule 2 high.
        internal static Mesh Primitive(PrimitiveType type)
        {
            if (primitives.TryGetValue(type, out var mesh)) return mesh;
            var vs = new List<Vector3>(); var ts = new List<int>();
            if (type == PrimitiveType.Cube)
                foreach (var axis in new[] { Vector3.right, Vector3.up, Vector3.forward }) foreach (int s in new[] { 1, -1 })
                    {
                        Vector3 nrm = axis * s, u = new Vector3(axis.y, axis.z, axis.x), w = Vector3.Cross(nrm, u); int b = vs.Count;
                        foreach (var (i, j) in new[] { (-1, -1), (1, -1), (1, 1), (-1, 1) }) vs.Add((nrm + u * i + w * j) * .5f);
                        ts.AddRange(new[] { b, b + 2, b + 1, b, b + 3, b + 2 });
                    }
            else
            {
                const int around = 16, rows = 12;
                for (int r = 0; r <= rows; r++) for (int a = 0; a <= around; a++)
                    {
                        float lat = Mathf.PI * r / rows - Mathf.PI / 2, lon = 2 * Mathf.PI * a / around, y = Mathf.Sin(lat) * .5f, radius = Mathf.Cos(lat) * .5f;
                        if (type == PrimitiveType.Cylinder) { y = r < rows / 2 ? -1 : 1; radius = r == 0 || r == rows ? 0 : .5f; }
                        if (type == PrimitiveType.Capsule) y += r < rows / 2 ? -.5f : .5f;
                        vs.Add(new Vector3(Mathf.Cos(lon) * radius, y, Mathf.Sin(lon) * radius));
                        if (r < rows && a < around) { int i = r * (around + 1) + a; ts.AddRange(new[] { i, i + around + 1, i + 1, i + 1, i + around + 1, i + around + 2 }); }
                    }
            }
            mesh = new Mesh { name = type.ToString() }; mesh.SetVertices(vs); mesh.SetTriangles(ts, 0); mesh.RecalculateNormals();
            return primitives[type] = mesh;
        }
    }

    public class MeshFilter : Component { public Mesh sharedMesh; }

    public class Renderer : Component
    {
        public bool enabled = true;
        public ShadowCastingMode shadowCastingMode;
        public Material[] sharedMaterials { get; set; } = new Material[0];
        public Material sharedMaterial { get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null; set => sharedMaterials = new[] { value }; }
        // World box around the mesh.
        public Bounds bounds
        {
            get
            {
                var mesh = GetComponent<MeshFilter>()?.sharedMesh; if (mesh == null) return new Bounds(transform.position, Vector3.zero);
                Bounds b = mesh.bounds; var m = transform.localToWorldMatrix; Vector3 min = Vector3.one * float.MaxValue, max = -min;
                for (int i = 0; i < 8; i++) { var p = m.MultiplyPoint3x4(b.center + Vector3.Scale(b.extents, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1))); for (int k = 0; k < 3; k++) { min[k] = Mathf.Min(min[k], p[k]); max[k] = Mathf.Max(max[k], p[k]); } }
                return new Bounds((min + max) * .5f, max - min);
            }
        }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { public bool updateWhenOffscreen; }
    public class LineRenderer : Renderer
    {
        public bool useWorldSpace, loop;
        public float widthMultiplier;
        public Color startColor, endColor;
        Vector3[] points = new Vector3[0];
        public int positionCount { get => points.Length; set => Array.Resize(ref points, value); }
        public void SetPosition(int index, Vector3 p) => points[index] = p;
    }
    public enum TextAnchor { UpperLeft, UpperRight, MiddleLeft, MiddleCenter, MiddleRight }
    public class TextMesh : Component { public string text; public float characterSize; public int fontSize; public TextAnchor anchor; public Color color; }

    public struct LOD { public LOD(float screenRelativeTransitionHeight, Renderer[] renderers) { } }
    public class LODGroup : Component { public void SetLODs(LOD[] lods) { } public void RecalculateBounds() { } }

    /// <summary>
    /// Any name gives a shader of that name; Unity returns null when no shader by that name exists.
    /// </summary>
    public class Shader : Object { public static Shader Find(string name) => new Shader { name = name }; }
    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        public Shader shader;
        public Color color = Color.white;
        public Texture mainTexture;
        public bool enableInstancing;
        public int renderQueue;
        public Material(Shader shader) { this.shader = shader; name = shader.name; }
        public void SetFloat(string property, float value) => properties[property] = value;
        public void SetColor(string property, Color value) => properties[property] = value;
        public void SetTexture(string property, Texture value) => properties[property] = value;
        public void EnableKeyword(string keyword) => properties[keyword] = true;
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }
    public class Texture : Object { public int width { get; protected set; } public int height { get; protected set; } }
    public class Font : Object { }
    public class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipChain = true) { this.width = width; this.height = height; pixels = new Color[width * height]; }
        static Texture2D white;
        public static Texture2D whiteTexture => white ??= new Texture2D(4, 4) { pixels = Enumerable.Repeat(Color.white, 16).ToArray() };
        public Color[] GetPixels() => (Color[])pixels.Clone();
        public void SetPixels(Color[] colors) => pixels = (Color[])colors.Clone();
        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
        // Nothing is rendered: what is read from a render target is black.
        public void ReadPixels(Rect source, int x, int y) { for (int i = 0; i < pixels.Length; i++) pixels[i] = Color.black; }
        // Rows run bottom up, as in Unity.
        internal static Texture2D FromPng(byte[] data, string name)
        {
            var png = BigGustave.Png.Open(data); var t = new Texture2D(png.Width, png.Height) { name = name };
            for (int y = 0; y < png.Height; y++) for (int x = 0; x < png.Width; x++) { var p = png.GetPixel(x, png.Height - 1 - y); t.pixels[y * png.Width + x] = new Color(p.R / 255f, p.G / 255f, p.B / 255f, p.A / 255f); }
            return t;
        }
        public byte[] EncodeToPNG()
        {
            var png = BigGustave.PngBuilder.Create(width, height, true);
            static byte B(float f) => (byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255);
            for (int y = 0; y < height; y++) for (int x = 0; x < width; x++) { var c = pixels[y * width + x]; png.SetPixel(new BigGustave.Pixel(B(c.r), B(c.g), B(c.b), B(c.a), false), x, height - 1 - y); }
            return png.Save();
        }
    }
    public enum RenderTextureFormat { ARGB32 }
    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; }
        public bool Create() => true;
        public void Release() { }
    }

    public class Camera : Behaviour
    {
        internal static readonly List<Camera> cameras = new List<Camera>();
        public float fieldOfView = 60, nearClipPlane = .3f, farClipPlane = 1000;
        public bool allowHDR;
        public Color backgroundColor;
        public RenderTexture targetTexture;
        public static Camera main => cameras.FirstOrDefault(c => c.isActiveAndEnabled && c.tag == "MainCamera");
        internal override void OnAttached() => cameras.Add(this);
        internal override void OnDestroyed() { base.OnDestroyed(); cameras.Remove(this); }
        public void Render() { }
        float TanHalf => Mathf.Sin(fieldOfView * Mathf.Deg2Rad / 2) / Mathf.Cos(fieldOfView * Mathf.Deg2Rad / 2);
        float Aspect => Screen.width / (float)Screen.height;
        // Perspective, screen origin bottom left, z the depth along the view.
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            // Screen.width and Screen.height are used even when targetTexture is set; Unity maps
            // to the target's pixel size then.
            return new Vector3((local.x / (local.z * TanHalf * Aspect) + 1) / 2 * Screen.width, (local.y / (local.z * TanHalf) + 1) / 2 * Screen.height, local.z);
        }
        public Ray ScreenPointToRay(Vector3 s)
        {
            Vector3 local = new Vector3((s.x / Screen.width * 2 - 1) * TanHalf * Aspect, (s.y / Screen.height * 2 - 1) * TanHalf, 1);
            return new Ray(transform.position + transform.rotation * local * nearClipPlane, transform.rotation * local);
        }
    }

    public enum LightType { Directional }
    public enum LightShadows { None, Hard, Soft }
    public class Light : Behaviour { public LightType type; public Color color; public float intensity, shadowStrength, shadowBias; public LightShadows shadows; }
    public enum FogMode { ExponentialSquared = 3 }
    public static class RenderSettings
    {
        public static AmbientMode ambientMode;
        public static Color ambientSkyColor, ambientEquatorColor, ambientGroundColor, fogColor;
        public static bool fog;
        public static FogMode fogMode;
        public static float fogDensity;
        public static Material skybox;
        public static Light sun;
    }
    public enum ShadowQuality { Disable, All = 2 }
    public enum ShadowResolution { Medium = 1 }
    public static class QualitySettings
    {
        public static int antiAliasing;
        public static ShadowQuality shadows;
        public static float shadowDistance;
        public static ShadowResolution shadowResolution;
    }

    public class AudioClip : Object
    {
        float[] samples;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name, samples = new float[lengthSamples * channels] };
        public bool SetData(float[] data, int offset) { Array.Copy(data, 0, samples, offset, Math.Min(data.Length, samples.Length - offset)); return true; }
    }
    public class AudioListener : Behaviour { }
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1, pitch = 1, spatialBlend;
        public void Play() { }
        public void PlayOneShot(AudioClip oneShot, float volumeScale) { }
    }

    public enum WrapMode { Loop = 2, ClampForever = 8 }
    public enum AnimationCullingType { AlwaysAnimate }
    public class AnimationClip : Object { public bool legacy; public WrapMode wrapMode; }
    public class AnimationState { public WrapMode wrapMode; public bool enabled; public float speed = 1; }
    public class Animator : Behaviour { }
    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        public AnimationCullingType cullingType;
        public AnimationState this[string name] => states.TryGetValue(name, out var s) ? s : null;
        public void AddClip(AnimationClip clip, string name) => states[name] = new AnimationState { wrapMode = clip.wrapMode };
        public void Stop() { foreach (var s in states.Values) s.enabled = false; }
        public bool Play(string name) { Stop(); if (this[name] == null) return false; states[name].enabled = true; return true; }
        /// <summary>
        /// Switches at once: fadeLength is ignored and no blend happens, unlike Unity's cross-fade
        /// over that time.
        /// </summary>
        public void CrossFade(string name, float fadeLength) => Play(name);
    }
}
