// Stand-in for UnityEngine's rendering types. Nothing is drawn: renderers, materials, meshes,
// textures, sprites, text meshes, Gizmos, GL, QualitySettings, particle systems and animations
// hold their values. Texture2D.LoadImage reads the PNG's size with System.Drawing.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public partial class Renderer : Component
    {
        Material[] m_Materials = new Material[] { new Material("Default-Material") };
        bool m_Instanced;

        public bool enabled { get; set; }

        public Renderer() { enabled = true; }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { m_Materials = new Material[] { value }; m_Instanced = false; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = (Material[])value.Clone(); m_Instanced = false; }
        }

        // As in Unity, the first use of material(s) gives this renderer its own copies.
        public Material material
        {
            get { Instance(); return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { m_Materials = new Material[] { value }; m_Instanced = true; }
        }

        public Material[] materials
        {
            get { Instance(); return (Material[])m_Materials.Clone(); }
            set { m_Materials = (Material[])value.Clone(); m_Instanced = true; }
        }

        void Instance()
        {
            if (m_Instanced) return;
            m_Materials = (Material[])m_Materials.Clone();
            for (int i = 0; i < m_Materials.Length; i++)
                if (m_Materials[i] != null)
                    m_Materials[i] = (Material)Instantiate(m_Materials[i]);
            m_Instanced = true;
        }

        internal override void OnCloned() { m_Instanced = false; }
    }

    public partial class MeshRenderer : Renderer { }

    public partial class SpriteRenderer : Renderer
    {
        public SpriteRenderer() { color = Color.white; }

        public Sprite sprite { get; set; }
        public Color color { get; set; }
    }

    public partial class Sprite : Object
    {
        public Texture2D texture { get; set; }
    }

    public partial class Material : Object
    {
        Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
        Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

        /// <summary>
        /// The string is kept as the name. Unity's Material(string) reads that string as shader
        /// source instead.
        /// </summary>
        public Material(string name) { this.name = name; renderQueue = 2000; }

        public Material(Material source)
        {
            name = source.name;
            renderQueue = source.renderQueue;
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
        }

        internal override Object CloneAsset() { return new Material(this); }

        public int renderQueue { get; set; }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        // A colour never set reads as white, the usual tint of a sprite material.
        public Color GetColor(string propertyName)
        {
            Color c;
            return m_Colors.TryGetValue(propertyName, out c) ? c : Color.white;
        }

        public void SetColor(string propertyName, Color color) { m_Colors[propertyName] = color; }

        public void SetTextureOffset(string propertyName, Vector2 offset) { m_Offsets[propertyName] = offset; }

        public Vector2 GetTextureOffset(string propertyName)
        {
            Vector2 v;
            return m_Offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
        }

        public Texture mainTexture
        {
            get { Texture t; return m_Textures.TryGetValue("_MainTex", out t) ? t : null; }
            set { m_Textures["_MainTex"] = value; }
        }
    }

    public partial class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        Vector2[] m_Uv = new Vector2[0];
        Color[] m_Colors = new Color[0];
        int[][] m_SubMeshes = new int[][] { new int[0] };

        public Mesh() { name = ""; }

        // Arrays go in and out as copies, as in Unity.
        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])m_Uv.Clone(); } set { m_Uv = (Vector2[])value.Clone(); } }
        public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = (Color[])value.Clone(); } }

        public int subMeshCount
        {
            get { return m_SubMeshes.Length; }
            set
            {
                int[][] s = new int[Math.Max(value, 0)][];
                for (int i = 0; i < s.Length; i++) s[i] = i < m_SubMeshes.Length ? m_SubMeshes[i] : new int[0];
                m_SubMeshes = s;
            }
        }

        public int[] triangles
        {
            get
            {
                List<int> all = new List<int>();
                foreach (int[] s in m_SubMeshes) all.AddRange(s);
                return all.ToArray();
            }
            set { m_SubMeshes = new int[][] { (int[])value.Clone() }; }
        }

        /// <summary>
        /// The indices are stored without checks. Unity logs an error and rejects a list whose
        /// length is not a multiple of three or that points past the vertices.
        /// </summary>
        public void SetTriangles(int[] triangles, int submesh)
        {
            int[][] s = (int[][])m_SubMeshes.Clone();
            s[submesh] = (int[])triangles.Clone();
            m_SubMeshes = s;
        }

        public int[] GetTriangles(int submesh) { return (int[])m_SubMeshes[submesh].Clone(); }

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_Uv = new Vector2[0];
            m_Colors = new Color[0];
            m_SubMeshes = new int[][] { new int[0] };
        }

        /// <summary>
        /// Both do nothing here, and no bounds or normals are kept. Unity recomputes them from the
        /// vertices and triangles.
        /// </summary>
        public void RecalculateBounds() { }
        public void RecalculateNormals() { }
    }

    public partial class MeshFilter : Component
    {
        Mesh m_Mesh;
        bool m_Instanced;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; m_Instanced = false; } }

        // As in Unity, reading mesh gives this filter its own copy of the shared mesh.
        public Mesh mesh
        {
            get
            {
                if (!m_Instanced && m_Mesh != null) m_Mesh = (Mesh)Instantiate(m_Mesh);
                if (m_Mesh == null) m_Mesh = new Mesh();
                m_Instanced = true;
                return m_Mesh;
            }
            set { m_Mesh = value; m_Instanced = true; }
        }

        internal override void OnCloned() { m_Instanced = false; }
    }

    public partial class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public partial class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        // Reads the image's size; the pixels are not kept (nothing is drawn).
        public bool LoadImage(byte[] data)
        {
            try
            {
                using (System.Drawing.Image img = System.Drawing.Image.FromStream(new MemoryStream(data)))
                {
                    width = img.Width;
                    height = img.Height;
                }
                return true;
            }
            catch (Exception)
            {
                // Unity shows a red 8x8 "missing" texture for data it cannot decode.
                width = 8;
                height = 8;
                return false;
            }
        }
    }

    public partial class TextAsset : Object
    {
        public TextAsset(string text, byte[] bytes)
        {
            this.text = text;
            this.bytes = bytes;
        }

        public string text { get; private set; }
        public byte[] bytes { get; private set; }
    }

    public partial class TextMesh : Component
    {
        public TextMesh() { color = Color.white; text = ""; }

        public string text { get; set; }
        public Color color { get; set; }
        public FontStyle fontStyle { get; set; }
    }

    public partial class GUIElement : Behaviour { }

    public partial class GUIText : GUIElement
    {
        public string text { get; set; }
    }

    public partial class GUI { }

    public partial class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public partial class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }

    public partial class QualitySettings
    {
        internal static readonly string[] s_DefaultNames = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        internal static string[] s_Names = s_DefaultNames;
        internal static int s_Level = 5;

        // The project's quality levels (EngineHost.SetQualityLevels; Unity's defaults until then).
        public static string[] names { get { return (string[])s_Names.Clone(); } }

        public static void SetQualityLevel(int index) { s_Level = Mathf.Clamp(index, 0, names.Length - 1); }

        public static int GetQualityLevel() { return s_Level; }
    }

    public partial class ParticleSystem : Component
    {
        public ParticleSystem()
        {
            playOnAwake = true;
            duration = 5f;
            emissionRate = 10f;
            startLifetime = 5f;
        }

        public bool isPlaying { get; private set; }
        public bool playOnAwake { get; set; }
        public float duration { get; set; }
        public float emissionRate { get; set; }
        public float startLifetime { get; set; }

        /// <summary>
        /// This only sets the flag, which stays true until Stop. Unity's system emits particles,
        /// and one that does not loop stops playing by itself after its duration.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public partial class ParticleEmitter : Component
    {
        public float minEmission { get; set; }
        public float maxEmission { get; set; }
    }

    public partial class AnimationState
    {
        public string name { get; set; }
    }

    // No clips exist here: nothing plays, so PlayQueued returns null as Unity does for a missing clip.
    public partial class Animation : Behaviour
    {
        public bool isPlaying { get { return false; } }

        public AnimationState PlayQueued(string animation, QueueMode queue, PlayMode mode)
        {
            Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
            return null;
        }

        public void Stop() { }
    }
}
