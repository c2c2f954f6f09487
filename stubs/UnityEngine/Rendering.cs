// Stands in for the engine's rendering objects: textures with pixels (and PNG encoding), render textures,
// materials, renderers with their own material copies, cameras with their matrices, lights. Nothing is drawn:
// a camera's Render copies its parent's renderer texture into its target texture.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public partial class Texture2D : Texture
    {
        Color[] pixels;
        readonly TextureFormat format;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, false) { }

        /// <summary>
        /// mipChain is ignored and only one level of pixels is kept; Unity allocates mipmap levels
        /// when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            this.format = format;
            pixels = new Color[width * height];
        }

        /// <summary>
        /// Out-of-range coordinates are always clamped to the edge, and GetPixelBilinear samples
        /// its borders the same way; Unity clamps or repeats them by the texture's wrap mode, which
        /// is Repeat for a new texture.
        /// </summary>
        public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];

        public Color GetPixelBilinear(float u, float v)
        {
            float fx = u * width - 0.5f, fy = v * height - 0.5f;
            int x = Mathf.FloorToInt(fx), y = Mathf.FloorToInt(fy);
            float tx = fx - x, ty = fy - y;
            return Color.Lerp(Color.Lerp(GetPixel(x, y), GetPixel(x + 1, y), tx), Color.Lerp(GetPixel(x, y + 1), GetPixel(x + 1, y + 1), tx), ty);
        }

        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }

        /// <summary>The pixels would go to the graphics card; here they are already where everything reads them.</summary>
        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            int channels = format == TextureFormat.RGB24 ? 3 : 4;
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[y * width + x];
                    raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b);
                    if (channels == 4) raw.WriteByte(c.a);
                }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            Big(ihdr, 0, (uint)width); Big(ihdr, 4, (uint)height);
            ihdr[8] = 8; ihdr[9] = (byte)(channels == 4 ? 6 : 2);
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Big(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var b = new byte[12 + data.Length];
            Big(b, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
            data.CopyTo(b, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            Big(b, 8 + data.Length, ~crc);
            s.Write(b);
        }
    }

    public class RenderTexture : Texture
    {
        /// <summary>Filled by Camera.Render; null until the texture is created.</summary>
        internal Color[] pixels;

        static RenderTexture() { Engine.Resetting += () => active = null; }

        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }

        /// <summary>What Texture2D.ReadPixels reads while this texture is active; black outside or before it is created.</summary>
        internal Color GetPixel(int x, int y) => pixels != null && x >= 0 && y >= 0 && x < width && y < height ? pixels[y * width + x] : Color.black;

        public bool IsCreated() => pixels != null;
        public bool Create() { if (pixels == null) pixels = new Color[width * height]; return true; }
        public void Release() { pixels = null; }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader with that name, never null; Unity returns null for a shader
        /// it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public partial class Material : Object
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        public Shader shader;
        public int renderQueue = 2000;
        public Vector2 mainTextureOffset;

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : "Material"; }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            renderQueue = source.renderQueue;
            mainTextureOffset = source.mainTextureOffset;
            foreach (var kv in source.textures) textures[kv.Key] = kv.Value;
        }

        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public void SetTexture(string name, Texture value) => textures[name] = value;
        public Texture GetTexture(string name) => textures.TryGetValue(name, out Texture t) ? t : null;
    }

    public class Renderer : Component
    {
        Material[] mats = new Material[0];
        bool ownCopies;

        public Material sharedMaterial { get => mats.Length > 0 ? mats[0] : null; set { mats = new[] { value }; ownCopies = false; } }
        public Material[] sharedMaterials { get => (Material[])mats.Clone(); set { mats = (Material[])value.Clone(); ownCopies = false; } }

        /// <summary>The renderer's own copy of its first material, made on first use.</summary>
        public Material material { get { MakeOwnCopies(); return sharedMaterial; } }
        public Material[] materials { get { MakeOwnCopies(); return (Material[])mats.Clone(); } }

        /// <summary>A clone shares its original's materials until it makes its own copies.</summary>
        internal override void AfterClone(Component original)
        {
            mats = (Material[])mats.Clone();
            ownCopies = false;
        }

        void MakeOwnCopies()
        {
            if (ownCopies) return;
            for (int i = 0; i < mats.Length; i++)
                if (mats[i] != null) mats[i] = new Material(mats[i]) { name = mats[i].name + " (Instance)" };
            ownCopies = true;
        }
    }

    public class MeshRenderer : Renderer { }

    public class Light : Behaviour { }

    public partial class Camera : Behaviour
    {
        float? aspectSet;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float orthographicSize = 5f;
        public RenderTexture targetTexture;

        /// <summary>Width over height; the screen's until set.</summary>
        public float aspect
        {
            get => aspectSet ?? (Screen.height > 0 ? (float)Screen.width / Screen.height : 1f);
            set => aspectSet = value;
        }

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                    if (c.isActiveAndEnabled && c.tag == "MainCamera") return c;
                return null;
            }
        }

        /// <summary>World to camera space, where the camera looks down -z.</summary>
        public Matrix4x4 worldToCameraMatrix =>
            Matrix4x4.Scale(new Vector3(1, 1, -1)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;

        public Matrix4x4 projectionMatrix => Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);

        /// <summary>Copies the texture of the parent's renderer, resampled, into targetTexture.</summary>
        public void Render()
        {
            Renderer source = transform.parent != null ? transform.parent.GetComponent<Renderer>() : null;
            Texture2D frame = source != null && source.sharedMaterial != null ? source.sharedMaterial.mainTexture as Texture2D : null;
            RenderTexture target = targetTexture;
            if (target == null || frame == null) return;
            target.Create();
            for (int y = 0; y < target.height; y++)
                for (int x = 0; x < target.width; x++)
                    target.pixels[y * target.width + x] = frame.GetPixelBilinear((x + 0.5f) / target.width, (y + 0.5f) / target.height);
        }
    }
}
