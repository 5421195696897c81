// Stand-in for the Unity engine's audio and rendering data (UnityEngine.dll of Unity 4). Audio plays
// silently: a playing AudioSource's time runs with the frames and it stops at the clip's end. Nothing
// is drawn: materials, meshes and textures only hold their data.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return (float)samples / frequency; } }

        /// <summary>A clip of lengthSamples / frequency seconds.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;

        bool m_playing;
        float m_time;

        public bool isPlaying { get { return m_playing; } }
        public float time { get { return m_time; } set { m_time = value; } }

        /// <summary>Plays the clip from `time`.</summary>
        public void Play() { m_playing = clip != null; }

        public void Stop()
        {
            m_playing = false;
            m_time = 0f;
        }

        internal override void OnEngineEnable()
        {
            if (playOnAwake)
            {
                Play();
            }
        }

        internal override void OnEngineDisable() { Stop(); }

        /// <summary>Time runs for playing sources; at the clip's end a loop starts again, else the source stops there.</summary>
        internal static void AdvanceAll(float dt)
        {
            foreach (var go in EngineHost.Objects.ToArray())
            {
                foreach (var source in go.GetComponents<AudioSource>())
                {
                    if (!source.m_playing || source.clip == null)
                    {
                        continue;
                    }
                    // Time runs at dt whatever the pitch; in Unity, a pitch of 2 plays the clip
                    // twice as fast.
                    source.m_time += dt;
                    float length = source.clip.length;
                    if (source.m_time >= length)
                    {
                        if (source.loop && length > 0)
                        {
                            source.m_time %= length;
                        }
                        else
                        {
                            source.m_time = length;
                            source.m_playing = false;
                        }
                    }
                }
            }
        }
    }

    public enum TextureFormat
    {
        ARGB32,
        RGB24,
        RGBA32,
    }

    public enum RenderTextureFormat
    {
        Default,
        ARGB32,
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        readonly Color[] m_pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            m_pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color) { m_pixels[y * width + x] = color; }
        /// <summary>
        /// An x or y outside the texture reads from another row or throws IndexOutOfRangeException
        /// here, while Unity clamps or repeats it by the wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) { return m_pixels[y * width + x]; }
        public void Apply() { }

        /// <summary>Reads nothing: the stand-in renders nothing.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            // Makes a new texture on every call and keeps no pool, while Unity can reuse a
            // released texture of matching size and format.
            return new RenderTexture(width, height, depthBuffer);
        }

        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();
        readonly Dictionary<string, Vector2> m_scales = new Dictionary<string, Vector2>();

        public Color color = Color.white;

        /// <summary>A material from shader source (the stand-in keeps no shader).</summary>
        public Material(string contents) { }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            m_textures = new Dictionary<string, Texture>(source.m_textures);
            m_offsets = new Dictionary<string, Vector2>(source.m_offsets);
            m_scales = new Dictionary<string, Vector2>(source.m_scales);
        }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public Texture GetTexture(string propertyName)
        {
            Texture t;
            return m_textures.TryGetValue(propertyName, out t) ? t : null;
        }

        public void SetTexture(string propertyName, Texture texture) { m_textures[propertyName] = texture; }

        public Vector2 GetTextureOffset(string propertyName)
        {
            Vector2 v;
            return m_offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
        }

        public void SetTextureOffset(string propertyName, Vector2 offset) { m_offsets[propertyName] = offset; }

        public Vector2 GetTextureScale(string propertyName)
        {
            Vector2 v;
            return m_scales.TryGetValue(propertyName, out v) ? v : new Vector2(1, 1);
        }

        public void SetTextureScale(string propertyName, Vector2 scale) { m_scales[propertyName] = scale; }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_SharedMaterial;
        bool m_ownMaterial;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Material sharedMaterial
        {
            get { return m_SharedMaterial; }
            set { m_SharedMaterial = value; m_ownMaterial = false; }
        }

        /// <summary>The renderer's own copy of its material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (!m_ownMaterial && m_SharedMaterial != null)
                {
                    // The copy keeps the source's name, while Unity adds " (Instance)" to the
                    // copy's name.
                    m_SharedMaterial = new Material(m_SharedMaterial);
                    m_ownMaterial = true;
                }
                return m_SharedMaterial;
            }
            set { sharedMaterial = value; }
        }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class Mesh : Object
    {
        Vector2[] m_uv2;

        /// <summary>
        /// Public arrays are shared, so changing an element changes the mesh directly; Unity's
        /// getters return copies that must be assigned back.
        /// </summary>
        public Vector3[] vertices;
        public Vector2[] uv;
        public int[] triangles;

        /// <summary>The second uv set, uv1 and uv2 by its two Unity 4 names.</summary>
        public Vector2[] uv1 { get { return m_uv2; } set { m_uv2 = value; } }
        public Vector2[] uv2 { get { return m_uv2; } set { m_uv2 = value; } }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;

        /// <summary>
        /// mesh and sharedMesh are the same object here, while Unity's mesh makes a copy of the
        /// shared mesh on first use.
        /// </summary>
        public Mesh mesh { get { return m_Mesh; } set { m_Mesh = value; } }
        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
    }

    public sealed class TextMesh : Component
    {
        public string text = string.Empty;
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; private set; }
    }

    /// <summary>Draws nothing: the stand-in has no editor view.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
