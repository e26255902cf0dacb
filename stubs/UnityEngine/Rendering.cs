// Stand-in for the Unity engine's rendering, animation and audio components as the game's scripts
// use them. Nothing is drawn or heard: renderers hold their values and the visibility the host
// sets, textures hold real pixels (PNG through the BigGustave package), cameras map screen and
// world for an orthographic view, animators hold their state and parameters, and each sound that
// starts playing is recorded in Host.Sounds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BigGustave;

namespace UnityEngine
{
    public partial class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public Material sharedMaterial;
        [NonSerialized] internal bool m_IsVisible;
        public bool isVisible => m_IsVisible;
    }
    public partial class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }
    public partial class MeshRenderer : Renderer { }
    public partial class SkinnedMeshRenderer : Renderer { }
    public partial class MeshFilter : Component { public Mesh sharedMesh; }

    public partial class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Vector4[] tangents = new Vector4[0];
        public int[] triangles = new int[0];
        /// <summary>
        /// Does nothing in this stub, while Unity computes normals from the triangles.
        /// </summary>
        public void RecalculateNormals() { }
    }

    public partial class Shader : Object
    {
        /// <summary>
        /// Gives a new Shader for any name, while Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public partial class Material : Object
    {
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; }
        /// <summary>
        /// Ignores the texture here, while Unity sets the material property.
        /// </summary>
        public void SetTexture(string propertyName, Texture texture) { }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public partial class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    /// <summary>Pixels are kept row by row from y = 0 (the bottom row) upward, as in the engine.</summary>
    public partial class Texture2D : Texture
    {
        Color32[] m_Pixels;
        public TextureFormat format { get; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.format = format;
            Resize(width, height);
        }
        void Resize(int w, int h)
        {
            width = w;
            height = h;
            m_Pixels = new Color32[w * h];
        }

        public Color GetPixel(int x, int y) => m_Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) m_Pixels[y * width + x] = color; }
        public Color32[] GetPixels32() => (Color32[])m_Pixels.Clone();
        public void SetPixels32(Color32[] colors) => Array.Copy(colors, m_Pixels, m_Pixels.Length);
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        /// <summary>RGBA bytes, four per pixel, in the pixel order above.</summary>
        public void LoadRawTextureData(byte[] data)
        {
            // Always reads four RGBA bytes per pixel whatever format was given, while Unity reads
            // the data in the texture's own format.
            for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = new Color32(data[i * 4], data[i * 4 + 1], data[i * 4 + 2], data[i * 4 + 3]);
        }

        public byte[] EncodeToPNG()
        {
            PngBuilder png = PngBuilder.Create(width, height, true);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Color32 c = m_Pixels[y * width + x];
                    png.SetPixel(new Pixel(c.r, c.g, c.b, c.a, false), x, height - 1 - y);
                }
            }
            using var stream = new MemoryStream();
            png.Save(stream);
            return stream.ToArray();
        }

        /// <summary>Replaces size and pixels with those of a PNG file's bytes.</summary>
        public bool LoadImage(byte[] data)
        {
            Png png = Png.Open(data);
            Resize(png.Width, png.Height);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Pixel p = png.GetPixel(x, height - 1 - y);
                    m_Pixels[y * width + x] = new Color32(p.R, p.G, p.B, png.HasAlphaChannel ? p.A : (byte)255);
                }
            }
            return true;
        }
    }

    public partial class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        /// <summary>The sprite's extent in world units, centred on the pivot.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0);
                return new Bounds(new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y, 0), size);
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
    }

    /// <summary>An orthographic camera looking along +z; Screen.height pixels show 2 *
    /// orthographicSize world units.</summary>
    public partial class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 7.68f;

        public static Camera main
        {
            get
            {
                Camera[] cameras = FindObjectsOfType<Camera>();
                // Falls back to any enabled camera when none is tagged MainCamera, while Unity
                // returns null in that case.
                return cameras.FirstOrDefault(c => c.enabled && c.tag == "MainCamera") ?? cameras.FirstOrDefault(c => c.enabled);
            }
        }

        float UnitsPerPixel => 2 * orthographicSize / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
        }

        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), Vector3.forward);
    }

    public partial struct AnimatorStateInfo
    {
        internal string m_Name;
        public bool IsName(string name) => m_Name == name;
    }

    /// <summary>Holds the state played last and the parameters set; the host sends the clips'
    /// animation events as messages.</summary>
    public partial class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();
        string m_State = "Default";
        public void Play(string stateName) => m_State = stateName;
        /// <summary>
        /// The layer index is ignored, and the state is only the name last passed to Play.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { m_Name = m_State };
        public void SetBool(string name, bool value) => m_Parameters[name] = value;
        public bool GetBool(string name) => m_Parameters.TryGetValue(name, out object v) && (bool)v;
        public void SetInteger(string name, int value) => m_Parameters[name] = value;
        public int GetInteger(string name) => m_Parameters.TryGetValue(name, out object v) ? (int)v : 0;
    }

    public partial class AudioClip : Object
    {
        public float length = 1;
    }

    /// <summary>Plays nothing aloud: a play is recorded in Host.Sounds, and a clip that does not
    /// loop stops after its length.</summary>
    public partial class AudioSource : Behaviour
    {
        static readonly List<AudioSource> s_Playing = new List<AudioSource>();
        public AudioClip clip;
        public float volume = 1, pitch = 1, time;
        public bool loop, playOnAwake = true;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            time = 0;
            isPlaying = true;
            if (!s_Playing.Contains(this)) s_Playing.Add(this);
            if (clip) Host.Sounds.Add(new Host.Played { Name = clip.name, Time = Time.time });
        }

        public void Stop() => isPlaying = false;

        internal static void Step(float dt)
        {
            foreach (AudioSource a in s_Playing.ToArray())
            {
                a.time += dt;
                if (!a || (!a.loop && a.clip && a.time >= a.clip.length)) a.isPlaying = false;
                if (!a || !a.isPlaying) s_Playing.Remove(a);
            }
        }
    }

    public partial class ParticleSystem : Component
    {
        public float emissionRate = 10;
        public Color startColor = Color.white;
        public bool enableEmission = true, loop = true;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }
}
