// Stand-in for the Unity engine's rendering side. Nothing is drawn: renderers, materials, meshes,
// particle systems and cameras hold the state the scripts set; the orthographic camera maps screen
// and world; a texture read back from a render is blank, and EncodeToPNG writes a real PNG.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    /// <summary>
    /// Keeps in memory the state that scripts give textures, materials, renderers, meshes, line
    /// renderers, particle systems, cameras and GUI labels, and draws nothing. Materials store
    /// every property in one dictionary keyed by a type prefix plus the property name, and a
    /// renderer copies its materials on the first read of material or materials. The camera maps
    /// screen and world points with orthographic math, and EncodeToPNG builds a PNG from the pixel
    /// array with zlib and a CRC over each chunk.
    /// </summary>
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture2D : Texture
    {
        internal Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

        /// <summary>
        /// The format and mip chain flag are ignored here, and every texture stores a plain Color
        /// per pixel, unlike Unity, which keeps the data in the format asked for.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        /// <summary>Reads from the active render texture: nothing is rendered here, so the pixels are blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            // The source rect and the destination offset are ignored, and the whole texture turns
            // black, whereas Unity copies only that rect of the active render target to that spot.
            for (int i = 0; i < pixels.Length; i++) pixels[i] = Color.black;
        }

        /// <summary>
        /// Empty in this stub; Unity uploads the changed pixels to the GPU here.
        /// </summary>
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object { }

    public static class ImageConversion
    {
        /// <summary>A real PNG file: 8-bit RGB, no interlace.</summary>
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            MemoryStream raw = new MemoryStream();
            for (int y = tex.height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < tex.width; x++)
                {
                    Color c = tex.pixels[y * tex.width + x];
                    // Only red, green and blue are written, so alpha is dropped even for RGBA32 or
                    // ARGB32 textures, which Unity encodes with an alpha channel.
                    raw.WriteByte(ToByte(c.r));
                    raw.WriteByte(ToByte(c.g));
                    raw.WriteByte(ToByte(c.b));
                }
            }
            MemoryStream z = new MemoryStream();
            using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);

            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            WriteBE(header, 0, tex.width);
            WriteBE(header, 4, tex.height);
            header[8] = 8;
            header[9] = 2;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte ToByte(float v) { return (byte)Math.Round(Mathf.Clamp01(v) * 255f); }

        static void WriteBE(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] len = new byte[4];
            WriteBE(len, 0, data.Length);
            s.Write(len, 0, 4);
            byte[] typeAndData = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) typeAndData[i] = (byte)type[i];
            Array.Copy(data, 0, typeAndData, 4, data.Length);
            s.Write(typeAndData, 0, typeAndData.Length);
            byte[] crc = new byte[4];
            WriteBE(crc, 0, (int)Crc32(typeAndData));
            s.Write(crc, 0, 4);
        }

        static uint Crc32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            return ~crc;
        }
    }

    public class Material : Object
    {
        Dictionary<string, object> m_props = new Dictionary<string, object>();

        public int renderQueue = 2000;

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            renderQueue = source.renderQueue;
            m_props = new Dictionary<string, object>(source.m_props);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public Vector2 mainTextureOffset
        {
            get { return GetTextureOffset("_MainTex"); }
            set { SetTextureOffset("_MainTex", value); }
        }

        public void SetColor(string propertyName, Color value) { m_props["c:" + propertyName] = value; }
        public Color GetColor(string propertyName) { object v; return m_props.TryGetValue("c:" + propertyName, out v) ? (Color)v : Color.white; }
        public void SetFloat(string propertyName, float value) { m_props["f:" + propertyName] = value; }
        public float GetFloat(string propertyName) { object v; return m_props.TryGetValue("f:" + propertyName, out v) ? (float)v : 0f; }
        public void SetTexture(string propertyName, Texture value) { m_props["t:" + propertyName] = value; }
        public Texture GetTexture(string propertyName) { object v; return m_props.TryGetValue("t:" + propertyName, out v) ? (Texture)v : null; }
        public void SetTextureOffset(string propertyName, Vector2 value) { m_props["o:" + propertyName] = value; }
        public Vector2 GetTextureOffset(string propertyName) { object v; return m_props.TryGetValue("o:" + propertyName, out v) ? (Vector2)v : Vector2.zero; }

        internal override Object CloneAsset()
        {
            Material copy = new Material(this);
            copy.name = name + " (Instance)";
            return copy;
        }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        bool m_instanced;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }

        /// <summary>Like Unity, the first read makes this renderer its own copies.</summary>
        public Material material
        {
            get { Instance(); return sharedMaterial; }
            set { sharedMaterial = value; m_instanced = true; }
        }

        public Material[] materials
        {
            get { Instance(); return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); m_instanced = true; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        void Instance()
        {
            if (m_instanced) return;
            m_instanced = true;
            if (m_Materials.Length == 0) m_Materials = new[] { new Material() };
            for (int i = 0; i < m_Materials.Length; i++)
                if (m_Materials[i] != null) m_Materials[i] = (Material)m_Materials[i].CloneAsset();
        }
    }

    public class MeshRenderer : Renderer { }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];
        public Bounds bounds;

        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            Vector3 min = vertices[0], max = vertices[0];
            foreach (Vector3 v in vertices)
            {
                min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
            }
            bounds.SetMinMax(min, max);
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_Positions = new Vector3[0];
        public float startWidth = 1f;
        public float endWidth = 1f;

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { Array.Resize(ref m_Positions, Math.Max(0, value)); }
        }

        public void SetVertexCount(int count) { positionCount = count; }

        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }

        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }

        public Vector3 GetPosition(int index) { return m_Positions[index]; }

        /// <summary>Takes as many positions as positionCount holds.</summary>
        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < m_Positions.Length && i < positions.Length; i++) m_Positions[i] = positions[i];
        }
    }

    public class ParticleSystem : Component
    {
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] MinMaxGradient m_StartColor = new MinMaxGradient(Color.white, Color.white);
        [SerializeField] int m_MaxParticles = 100;
        [SerializeField] float m_Rate = 10f;
        [SerializeField] float m_StartSize = 1f;
        bool m_playing;
        bool m_started;
        Particle[] m_particles = new Particle[0];

        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public bool isPlaying { get { return m_playing; } }
        public bool isStopped { get { return !m_playing; } }
        public float startSize { get { return m_StartSize; } set { m_StartSize = value; } }
        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        internal override void OnEnableInternal()
        {
            if (m_PlayOnAwake && !m_started) m_playing = true;
            m_started = true;
        }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            // Only the flag changes, so no particle is ever emitted or moved here, while Unity
            // spawns and simulates particles at the emission rate once playing.
            foreach (ParticleSystem p in Systems(withChildren)) p.m_playing = true;
        }

        public void Stop() { Stop(true); }

        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem p in Systems(withChildren)) p.m_playing = false;
        }

        public void Clear() { Clear(true); }

        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem p in Systems(withChildren)) p.m_particles = new Particle[0];
        }

        IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            if (!withChildren) return new[] { this };
            return GetComponentsInChildren<ParticleSystem>(true);
        }

        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particles.Length, m_particles.Length);
            Array.Copy(m_particles, particles, n);
            return n;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            if (particles == null) { m_particles = new Particle[0]; return; }
            m_particles = new Particle[Math.Min(size, particles.Length)];
            Array.Copy(particles, m_particles, m_particles.Length);
        }

        public struct Particle
        {
            public Vector3 position;
            public Vector3 velocity;
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public Color colorMin;
            public Color colorMax;
            public MinMaxGradient(Color min, Color max) { colorMin = min; colorMax = max; }
        }

        [Serializable]
        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
        }

        public struct MainModule
        {
            readonly ParticleSystem m_system;
            internal MainModule(ParticleSystem system) { m_system = system; }
            public MinMaxGradient startColor { get { return m_system.m_StartColor; } set { m_system.m_StartColor = value; } }
            public int maxParticles { get { return m_system.m_MaxParticles; } set { m_system.m_MaxParticles = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_system;
            internal EmissionModule(ParticleSystem system) { m_system = system; }
            public MinMaxCurve rateOverTime
            {
                get { return new MinMaxCurve(m_system.m_Rate); }
                set { m_system.m_Rate = value.constant; }
            }
        }
    }

    /// <summary>An orthographic camera; Camera.main is the enabled one tagged "MainCamera".</summary>
    public class Camera : Behaviour
    {
        internal static readonly List<Camera> s_cameras = new List<Camera>();

        public float orthographicSize = 5f;
        public bool orthographic = true;
        public float fieldOfView = 60f;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture;
        public int renderCount;

        public static Camera main
        {
            get
            {
                foreach (Camera c in s_cameras)
                    if (c.isActiveAndEnabled && c.gameObject.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            // The math is always orthographic, even when orthographic is false, and the camera's
            // rotation and rect are ignored; Unity uses the perspective projection with
            // fieldOfView in that case and honours both.
            float h = orthographicSize, w = orthographicSize * aspect;
            return new Vector3(p.x + (position.x / Screen.width * 2f - 1f) * w, p.y + (position.y / Screen.height * 2f - 1f) * h, p.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            float h = orthographicSize, w = orthographicSize * aspect;
            return new Vector3(((position.x - p.x) / w + 1f) / 2f * Screen.width, ((position.y - p.y) / h + 1f) / 2f * Screen.height, position.z - p.z);
        }

        /// <summary>Nothing is drawn; the count says how often it was asked to.</summary>
        public void Render() { renderCount++; }
    }

    public class Canvas : Behaviour
    {
        /// <summary>
        /// Empty here; Unity brings all canvases up to date before returning.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    public class GUIContent
    {
        public string text;
        public GUIContent(string text) { this.text = text; }
    }

    public class GUIStyle
    {
        /// <summary>One line of the plain font: 22 pixels high.</summary>
        public float CalcHeight(GUIContent content, float width) { return 22f; }
    }

    public class GUISkin : Object
    {
        public GUIStyle label = new GUIStyle();
    }

    /// <summary>Immediate-mode labels: those drawn in the last OnGUI pass are kept for the host to show.</summary>
    public static class GUI
    {
        static readonly GUISkin s_skin = new GUISkin();
        public static readonly List<KeyValuePair<Rect, string>> labels = new List<KeyValuePair<Rect, string>>();

        public static Color color { get; set; }
        public static GUISkin skin { get { return s_skin; } }

        public static void Label(Rect position, string text) { labels.Add(new KeyValuePair<Rect, string>(position, text)); }

        internal static void Reset() { labels.Clear(); color = Color.white; }
    }

    public class TextAsset : Object
    {
        readonly string m_text;
        public TextAsset() : this(string.Empty) { }
        public TextAsset(string text) { m_text = text ?? string.Empty; }
        public string text { get { return m_text; } }
    }

    /// <summary>Holds the named assets the host put in it.</summary>
    public class AssetBundle : Object
    {
        readonly Dictionary<string, Object> m_assets = new Dictionary<string, Object>();

        /// <summary>Stand-in only: put an asset in the bundle under its name.</summary>
        public void Add(string assetName, Object asset) { m_assets[assetName] = asset; }

        public T LoadAsset<T>(string name) where T : Object
        {
            Object asset;
            return name != null && m_assets.TryGetValue(name, out asset) ? asset as T : null;
        }
    }

    /// <summary>Nothing is unloaded.</summary>
    public static class Resources
    {
        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }
}
