// Stand-in for the Unity engine (UnityEngine): Mesh, MeshFilter, renderers, Material, textures, Sprite, Camera, Gizmos and audio; nothing is drawn or heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        internal Vector3[] m_vertices = new Vector3[0];
        internal int[] m_triangles = new int[0];
        internal int m_version;
        Vector3[] m_normals = new Vector3[0];
        Vector2[] m_uv = new Vector2[0];
        Color[] m_colors = new Color[0];
        static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();
        public int vertexCount => m_vertices.Length;
        public Vector3[] vertices { get => Copy(m_vertices); set { m_vertices = Copy(value); m_version++; } }
        public Vector3[] normals { get => Copy(m_normals); set => m_normals = Copy(value); }
        public Vector2[] uv { get => Copy(m_uv); set => m_uv = Copy(value); }
        public Color[] colors { get => Copy(m_colors); set => m_colors = Copy(value); }
        // Like Unity, refused when an index is outside the vertices.
        public int[] triangles
        {
            get => Copy(m_triangles);
            set
            {
                value = Copy(value);
                if (value.Length % 3 != 0 || Array.Exists(value, i => i < 0 || i >= m_vertices.Length)) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices."); return; }
                m_triangles = value; m_version++;
            }
        }
        public void Clear() { m_vertices = new Vector3[0]; m_triangles = new int[0]; m_normals = new Vector3[0]; m_uv = new Vector2[0]; m_colors = new Color[0]; m_version++; }
        public void RecalculateNormals()
        {
            var n = new Vector3[m_vertices.Length];
            for (int i = 0; i + 2 < m_triangles.Length; i += 3)
            {
                int a = m_triangles[i], b = m_triangles[i + 1], c = m_triangles[i + 2];
                Vector3 f = Vector3.Cross(m_vertices[b] - m_vertices[a], m_vertices[c] - m_vertices[a]);
                n[a] += f; n[b] += f; n[c] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_normals = n;
        }
        /// <summary>
        /// This does nothing here, and Mesh keeps no bounds.
        /// </summary>
        public void RecalculateBounds() { }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        bool m_owned;
        public Mesh sharedMesh { get => m_Mesh; set { m_Mesh = value; m_owned = false; } }
        // Like Unity, reading mesh gives this filter its own copy of a shared mesh.
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) m_Mesh = new Mesh();
                else if (!m_owned) { string n = m_Mesh.name; m_Mesh = Instantiate(m_Mesh); m_Mesh.name = n + " Instance"; }
                m_owned = true;
                return m_Mesh;
            }
            set { m_Mesh = value; m_owned = true; }
        }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[1];
        bool m_owned;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public Material sharedMaterial { get => m_Materials.Length > 0 ? m_Materials[0] : null; set { m_Materials = new[] { value }; m_owned = false; } }
        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set { m_Materials = (Material[])value.Clone(); m_owned = false; } }
        // Like Unity, reading material gives this renderer its own copy.
        public Material material { get => materials.Length > 0 ? m_Materials[0] : null; set { sharedMaterial = value; m_owned = true; } }
        public Material[] materials
        {
            get
            {
                if (!m_owned) for (int i = 0; i < m_Materials.Length; i++) m_Materials[i] = m_Materials[i] == null ? new Material() : new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
                m_owned = true;
                return (Material[])m_Materials.Clone();
            }
            set { sharedMaterials = value; m_owned = true; }
        }
    }
    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
    }

    public class Material : Object
    {
        Dictionary<string, float> m_floats = new Dictionary<string, float>();
        Dictionary<string, Color> m_colors = new Dictionary<string, Color> { ["_Color"] = Color.white };
        Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            m_floats = new Dictionary<string, float>(source.m_floats); m_colors = new Dictionary<string, Color>(source.m_colors); m_textures = new Dictionary<string, Texture>(source.m_textures);
        }
        internal override Object CloneAsset() => new Material(this);
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => m_textures.TryGetValue("_MainTex", out var t) ? t : null; set => m_textures["_MainTex"] = value; }
        public void SetFloat(string n, float v) => m_floats[n] = v;
        public float GetFloat(string n) => m_floats.TryGetValue(n, out var v) ? v : 0f;
        public void SetInt(string n, int v) => m_floats[n] = v;
        public int GetInt(string n) => (int)GetFloat(n);
        public void SetColor(string n, Color v) => m_colors[n] = v;
        public Color GetColor(string n) => m_colors.TryGetValue(n, out var v) ? v : Color.clear;
    }

    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }
    public sealed class Texture2D : Texture
    {
        readonly int m_w, m_h;
        Color[] m_pixels;
        public Texture2D(int width, int height) { m_w = Math.Max(0, width); m_h = Math.Max(0, height); m_pixels = new Color[m_w * m_h]; Array.Fill(m_pixels, Color.white); }
        internal override Object CloneAsset() { var t = (Texture2D)MemberwiseClone(); t.m_pixels = (Color[])m_pixels.Clone(); return t; }
        public override int width { get => m_w; set => throw new NotSupportedException(); }
        public override int height { get => m_h; set => throw new NotSupportedException(); }
        int Wrap(int v, int size) => wrapMode == TextureWrapMode.Clamp ? Mathf.Clamp(v, 0, size - 1) : ((v % size) + size) % size;
        public Color GetPixel(int x, int y) => m_pixels.Length == 0 ? Color.clear : m_pixels[Wrap(y, m_h) * m_w + Wrap(x, m_w)];
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < m_w && y < m_h) m_pixels[y * m_w + x] = c; }
        public Color[] GetPixels() => (Color[])m_pixels.Clone();
        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != m_pixels.Length) Debug.LogError("SetPixels: the array size does not match the texture size.");
            else Array.Copy(colors, m_pixels, colors.Length);
        }
        /// <summary>
        /// Apply does nothing here: pixels written by SetPixel or SetPixels show up in GetPixel at
        /// once. In Unity they reach the GPU only after Apply.
        /// </summary>
        public void Apply() { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; } // in pixels, like Unity
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), name = texture?.name ?? "" };
    }

    public class Camera : Behaviour
    {
        [SerializeField] float m_FieldOfView = 60f;
        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }
        // The first enabled camera of an active scene object tagged MainCamera, else the first enabled one.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var c in Engine.cameras)
                {
                    if (c.m_destroyed || !c.enabled || !c.gameObject.activeInHierarchy || !c.gameObject.InScene) continue;
                    if (c.CompareTag("MainCamera")) return c;
                    first ??= c;
                }
                // With no camera tagged MainCamera, the first enabled camera is returned. Unity
                // returns null in that case.
                return first;
            }
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        /// <summary>
        /// The Gizmos draw calls do nothing.
        /// </summary>
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
        /// <summary>
        /// Only the name and the length are kept. The channels and stream arguments are ignored,
        /// and the clip holds no sample data.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
    }

    // No device: every play is counted (stand-in only: playedCount, lastPlayed = the clip's name).
    public class AudioSource : Behaviour
    {
        public static int playedCount;
        public static string lastPlayed;
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        static void Record(AudioClip c) { if (c == null) return; playedCount++; lastPlayed = c.name; }
        public void Play() => Record(m_Clip);
        public void PlayOneShot(AudioClip clip) => Record(clip);
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => Record(clip);
    }
}
