// Stand-in for the Unity engine's assets (Texture2D, Sprite, AudioClip, Font, TextAsset, …),
// ScriptableObject and Resources: assets hold their sizes and data and render nothing.
// Resources.Load reads files under UnityStub.ResourceFolder.Path.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        static Texture2D white;
        public static Texture2D whiteTexture => white ??= Filled(4, 4, Color.white);
        static Texture2D Filled(int w, int h, Color c) { var t = new Texture2D(w, h); t.pixels = Enumerable.Repeat(c, w * h).ToArray(); return t; }

        Color[] Pixels => pixels ??= new Color[width * height];
        public Color[] GetPixels() => (Color[])Pixels.Clone();
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = GetPixel(x + i, y + j);
            return r;
        }
        /// <summary>
        /// Out-of-range coordinates are always clamped to the edge, whatever wrapMode says, unlike
        /// Unity, which repeats them when wrapMode is Repeat.
        /// </summary>
        public Color GetPixel(int x, int y) => Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) Pixels[y * width + x] = c; }
        public void SetPixels(Color[] colors) { if (colors.Length != width * height) throw new ArgumentException("Array size must match the texture size"); pixels = (Color[])colors.Clone(); }
        public void Apply() { }
        public bool Resize(int w, int h) { width = w; height = h; pixels = null; return true; }

        /// <summary>Decodes a PNG or JPEG (StbImageSharp) into the pixels, bottom row first as Unity keeps them; other data gives a blank 8×8.</summary>
        public bool LoadImage(byte[] data)
        {
            StbImageSharp.ImageResult image;
            try { image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { Resize(8, 8); return false; }
            Resize(image.Width, image.Height);
            var px = Pixels;
            for (int i = 0; i < px.Length; i++)
            {
                int row = height - 1 - i / width, at = 4 * (row * width + i % width);
                px[i] = new Color32(image.Data[at], image.Data[at + 1], image.Data[at + 2], image.Data[at + 3]);
            }
            return true;
        }

        /// <summary>A valid RGBA PNG of the texture's pixels.</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            var px = Pixels;
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++) { Color32 c = px[y * width + x]; raw.Write(new[] { c.r, c.g, c.b, c.a }); }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            var ihdr = new byte[13];
            PutBE(ihdr, 0, width); PutBE(ihdr, 4, height); ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void PutBE(byte[] b, int i, int v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8]; PutBE(head, 0, data.Length); Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            s.Write(head); s.Write(data);
            uint crc = 0xFFFFFFFF;
            foreach (var b in head.Skip(4).Concat(data))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            var c = new byte[4]; PutBE(c, 0, (int)~crc); s.Write(c);
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture active { get; set; }
        public void Release() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public Vector4 border => Vector4.zero;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, pivot = pivot };
        internal static Sprite Blank(Texture2D t, string name) { var s = Create(t, new Rect(0, 0, t.width, t.height), new Vector2(.5f, .5f)); s.name = name; return s; }
    }

    public class Font : Object
    {
    }

    public class TextAsset : Object
    {
        readonly byte[] mBytes;
        internal TextAsset(byte[] bytes) { mBytes = bytes; }
        public string text => Encoding.UTF8.GetString(mBytes);
        public byte[] bytes => mBytes;
    }

    public class Shader : Object
    {
        /// <summary>
        /// A new Shader is returned for any name, unlike Unity, which returns null when no shader
        /// has that name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader { get; }
        public Material(Shader shader) { this.shader = shader; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
        public void Clear() { vertices = new Vector3[0]; colors32 = new Color32[0]; uv = new Vector2[0]; triangles = new int[0]; }
    }

    public class AssetBundle : Object
    {
        readonly byte[] data;
        AssetBundle(byte[] data) { this.data = data; }
        public static AssetBundle LoadFromMemory(byte[] binary) => binary == null || binary.Length == 0 ? null : new AssetBundle(binary);
        /// <summary>
        /// LoadAsset always gives null and Contains always gives false here, whatever the bundle
        /// holds, while in Unity they find the bundle's assets.
        /// </summary>
        public T LoadAsset<T>(string name) where T : Object => null;
        public bool Contains(string name) => false;
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var o = (ScriptableObject)Activator.CreateInstance(type, true);
            foreach (var m in new[] { "Awake", "OnEnable" })
                type.GetMethod(m, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(o, null);
            return o;
        }
    }

    /// <summary>Loads the files of the Resources folder (UnityStub.ResourceFolder.Path) by their path without extension.</summary>
    public static class Resources
    {
        static readonly string[] textExt = { ".txt", ".csv", ".json", ".xml", ".bytes", ".html", ".htm", ".yaml", ".md" };
        static readonly string[] imageExt = { ".png", ".jpg", ".jpeg" };
        static readonly string[] audioExt = { ".wav", ".mp3", ".ogg" };
        static readonly string[] videoExt = { ".mp4", ".webm", ".mov" };

        static string FindFile(string path, string[] ext)
        {
            var root = UnityStub.ResourceFolder.Path;
            if (root == null || path == null) return null;
            var full = System.IO.Path.Combine(root, path);
            var dir = System.IO.Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            var name = System.IO.Path.GetFileName(full);
            return Directory.GetFiles(dir).FirstOrDefault(f => System.IO.Path.GetFileNameWithoutExtension(f) == name && ext.Contains(System.IO.Path.GetExtension(f).ToLowerInvariant()));
        }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            Object o = null;
            string f;
            string name = System.IO.Path.GetFileName(path);
            if (type.IsAssignableFrom(typeof(TextAsset)) && (f = FindFile(path, textExt)) != null) o = new TextAsset(File.ReadAllBytes(f));
            else if ((type.IsAssignableFrom(typeof(Texture2D)) || type == typeof(Sprite)) && (f = FindFile(path, imageExt)) != null)
            {
                var t = new Texture2D(2, 2) { name = name };
                t.LoadImage(File.ReadAllBytes(f));
                o = type == typeof(Sprite) ? Sprite.Blank(t, name) : t;
            }
            else if (type.IsAssignableFrom(typeof(AudioClip)) && (f = FindFile(path, audioExt)) != null) o = AudioClip.FromFile(f);
            else if (type.IsAssignableFrom(typeof(Video.VideoClip)) && (f = FindFile(path, videoExt)) != null) o = Video.VideoClip.FromFile(f);
            if (o != null) o.name = name;
            return o;
        }
        public static void UnloadAsset(Object assetToUnload) { }
        /// <summary>
        /// No memory is freed, and the operation is complete on return instead of after Unity
        /// unloads the unused assets.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
    }
}

namespace UnityStub
{
    /// <summary>Host side: the folder Resources.Load reads. Set by the host; else the setting
    /// UNITY_RESOURCES_PATH; else 004_Calrorio/Resources found upward from the current or the base directory.</summary>
    public static class ResourceFolder
    {
        static string path;
        public static string Path
        {
            get => path ??= Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH") ?? Find(Directory.GetCurrentDirectory()) ?? Find(AppContext.BaseDirectory);
            set => path = value;
        }
        static string Find(string dir)
        {
            for (var d = new DirectoryInfo(dir); d != null; d = d.Parent)
            {
                var p = System.IO.Path.Combine(d.FullName, "004_Calrorio", "Resources");
                if (Directory.Exists(p)) return p;
            }
            return null;
        }
    }
}
