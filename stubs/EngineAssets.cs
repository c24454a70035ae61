// Stand-in for the Unity engine (UnityEngine): Resources, assets, PlayerPrefs, Input, WWW and the plain
// components the game touches. Part of a plain stand-in that lets the game's scripts run headless; it is not Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;

namespace UnityEngine
{
    public static class Application
    {
        internal static string data = AppContext.BaseDirectory.TrimEnd('/', '\\');
        internal static string persistent = Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? Path.Combine(AppContext.BaseDirectory, "PersistentData");

        /// <summary>The folder that holds Resources.</summary>
        public static string dataPath { get { return data; } }
        public static string streamingAssetsPath { get { return data + "/StreamingAssets"; } }
        public static string persistentDataPath { get { return persistent; } }
    }

    /// <summary>Reads Application.dataPath/Resources by path without extension; null where no file is.</summary>
    public static class Resources
    {
        private static Dictionary<string, Object> cache = new Dictionary<string, Object>();
        private static readonly string[] extensions = { ".bytes", ".json", ".txt", ".prefab", ".png", ".jpg", ".wav" };

        public static Object Load(string path)
        {
            foreach (string ext in extensions)
            {
                string file = Path.Combine(Application.dataPath, "Resources", path + ext);
                if (!File.Exists(file))
                {
                    continue;
                }
                // The same asset comes back on every load while its file is unchanged.
                string key = file + "|" + File.GetLastWriteTimeUtc(file).Ticks;
                Object asset;
                if (!cache.TryGetValue(key, out asset))
                {
                    asset = Read(file, ext);
                    asset.name = Path.GetFileName(path);
                    cache[key] = asset;
                }
                return asset;
            }
            return null;
        }

        private static Object Read(string file, string ext)
        {
            switch (ext)
            {
                case ".prefab":
                    GameObject prefab = new GameObject(Path.GetFileNameWithoutExtension(file), false);
                    prefab.placeholder = true;
                    // Each line of the file is the path of a child that starts inactive.
                    prefab.startInactive = File.ReadAllLines(file);
                    return prefab;
                case ".png":
                case ".jpg":
                    return Texture2D.FromImageHeader(File.ReadAllBytes(file));
                case ".wav":
                    // A .wav file gives an AudioClip with no sound data, unlike Unity, which
                    // imports the audio.
                    return new AudioClip();
                default:
                    return new TextAsset(File.ReadAllText(file));
            }
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }

        public static ResourceRequest LoadAsync(string path)
        {
            return LoadAsync<Object>(path);
        }

        /// <summary>
        /// The load finishes before this returns, so the request is done at once; in Unity the
        /// asset loads over later frames.
        /// </summary>
        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            ResourceRequest req = new ResourceRequest();
            req.asset = Load<T>(path);
            req.progress = 1;
            req.isDone = true;
            return req;
        }

        /// <summary>
        /// Frees nothing: the Resources cache keeps every asset read, unlike Unity, which unloads
        /// assets nothing refers to.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.isDone = true;
            op.progress = 1;
            return op;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class TextAsset : Object
    {
        private readonly string content;

        public TextAsset(string text)
        {
            content = text;
        }

        public string text { get { return content; } }
    }

    public class AudioClip : Object
    {
    }

    public class AssetBundle : Object
    {
    }

    public enum TextureFormat
    {
        ARGB32 = 5
    }

    public class Texture2D : Object
    {
        private readonly int w;
        private readonly int h;
        private readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            w = width;
            h = height;
            pixels = new Color[width * height];
        }

        /// <summary>
        /// The format and mipmap flag are ignored in this stub.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        public int width { get { return w; } }
        public int height { get { return h; } }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (x < 0 || y < 0 || x + blockWidth > w || y + blockHeight > h || colors.Length < blockWidth * blockHeight)
            {
                throw new ArgumentException("Texture2D.SetPixels: the block is outside the texture");
            }
            for (int j = 0; j < blockHeight; j++)
            {
                Array.Copy(colors, j * blockWidth, pixels, (y + j) * w + x, blockWidth);
            }
        }

        /// <summary>
        /// Does nothing here; Unity uploads changed pixels to the GPU, while this stub's SetPixels
        /// already stores them.
        /// </summary>
        public void Apply() { }

        /// <summary>Reads from the screen, which the stand-in never draws on: a blank, opaque black frame.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int j = 0; j < (int)source.height && destY + j < h; j++)
            {
                for (int i = 0; i < (int)source.width && destX + i < w; i++)
                {
                    pixels[(destY + j) * w + destX + i] = new Color(0, 0, 0, 1);
                }
            }
        }

        /// <summary>A real RGBA PNG of the pixels, top row first.</summary>
        public byte[] EncodeToPNG()
        {
            MemoryStream raw = new MemoryStream();
            for (int j = h - 1; j >= 0; j--)
            {
                raw.WriteByte(0);
                for (int i = 0; i < w; i++)
                {
                    Color c = pixels[j * w + i];
                    raw.WriteByte(ToByte(c.r));
                    raw.WriteByte(ToByte(c.g));
                    raw.WriteByte(ToByte(c.b));
                    raw.WriteByte(ToByte(c.a));
                }
            }
            MemoryStream packed = new MemoryStream();
            using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Fastest, true))
            {
                raw.Position = 0;
                raw.CopyTo(z);
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            BigEndian(header, 0, w);
            BigEndian(header, 4, h);
            header[8] = 8;
            header[9] = 6;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static byte ToByte(float f) { return (byte)Math.Round(Mathf.Clamp(f, 0, 1) * 255); }

        private static void BigEndian(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++)
            {
                body[i] = (byte)type[i];
            }
            Array.Copy(data, 0, body, 4, data.Length);
            byte[] number = new byte[4];
            BigEndian(number, 0, data.Length);
            s.Write(number, 0, 4);
            s.Write(body, 0, body.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            BigEndian(number, 0, (int)~crc);
            s.Write(number, 0, 4);
        }

        /// <summary>A blank texture of the size a PNG or JPEG header gives; 8 x 8 for anything else.</summary>
        internal static Texture2D FromImageHeader(byte[] bytes)
        {
            if (bytes.Length >= 24 && bytes[0] == 137 && bytes[1] == 'P')
            {
                return new Texture2D(ReadBigEndian(bytes, 16, 4), ReadBigEndian(bytes, 20, 4));
            }
            for (int i = 2; bytes.Length > 1 && bytes[0] == 0xFF && bytes[1] == 0xD8 && i + 9 < bytes.Length;)
            {
                byte marker = bytes[i + 1];
                if (marker >= 0xC0 && marker <= 0xC2)
                {
                    return new Texture2D(ReadBigEndian(bytes, i + 7, 2), ReadBigEndian(bytes, i + 5, 2));
                }
                i += 2 + ReadBigEndian(bytes, i + 2, 2);
            }
            return new Texture2D(8, 8);
        }

        private static int ReadBigEndian(byte[] bytes, int offset, int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++)
            {
                value = value << 8 | bytes[offset + i];
            }
            return value;
        }
    }

    public class Sprite : Object
    {
        internal Rect rect { get; private set; }

        /// <summary>
        /// Only the rect is kept: the texture and pivot are dropped, unlike Unity, whose sprite
        /// keeps both.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            if (texture == null)
            {
                throw new ArgumentNullException("texture");
            }
            return new Sprite { rect = rect };
        }
    }

    public class Shader : Object
    {
        private static Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        /// <summary>
        /// An unknown name yields a new, empty shader in this stub, unlike Unity, which returns
        /// null.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader shader;
            if (!shaders.TryGetValue(name, out shader))
            {
                shader = new Shader { name = name };
                shaders[name] = shader;
            }
            return shader;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
            color = Color.white;
        }

        public Shader shader { get; set; }
        public Color color { get; set; }
        public void SetFloat(string name, float value) { properties[name] = value; }
        public void SetColor(string name, Color value) { properties[name] = value; }
    }

    /// <summary>Player settings kept in a plain text file, one key a line, under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0)
                            {
                                values[line.Substring(0, tab)] = line.Substring(tab + 1);
                            }
                        }
                    }
                }
                return values;
            }
        }

        private static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in Values)
            {
                lines.Add(pair.Key + "\t" + pair.Value);
            }
            File.WriteAllLines(FilePath, lines);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string value;
            int result;
            return Values.TryGetValue(key, out value) && int.TryParse(value, out result) ? result : defaultValue;
        }

        /// <summary>
        /// Each SetInt writes the whole file at once, unlike Unity, which writes PlayerPrefs to
        /// disk on PlayerPrefs.Save or when the application quits.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            Values[key] = value.ToString();
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }
    }

    public enum KeyCode
    {
        None = 0,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public struct Touch
    {
        public int fingerId { get; }
    }

    /// <summary>Input set by the host for one frame.</summary>
    public static class Input
    {
        private static HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        private static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        private static int pendingMouse = -1;
        private static int mouseDown = -1;
        private static int mouseUp = -1;

        public static Vector3 mousePosition { get; internal set; }
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return mouseDown == button; }
        public static bool GetMouseButtonUp(int button) { return mouseUp == button; }
        /// <summary>The host has no touch screen, so there is never a touch, and GetTouch throws as Unity does.</summary>
        public static int touchCount { get { return 0; } }

        public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
        internal static bool PointerDown { get { return mouseDown >= 0; } }

        internal static void PressKey(KeyCode key) { pendingKeys.Add(key); }

        /// <summary>The button goes down in the next frame and up in the one after.</summary>
        internal static void PressMouse(int button, Vector3 position)
        {
            pendingMouse = button;
            mousePosition = position;
        }

        internal static void BeginFrame()
        {
            HashSet<KeyCode> swap = keys;
            keys = pendingKeys;
            pendingKeys = swap;
            mouseUp = mouseDown;
            mouseDown = pendingMouse;
            pendingMouse = -1;
        }

        internal static void EndFrame()
        {
            keys.Clear();
        }
    }

    /// <summary>Reads file:// paths, plain paths and http(s):// URLs, at once.</summary>
    public class WWW
    {
        private readonly byte[] data;

        /// <summary>
        /// The download or file read blocks until it ends, so isDone is always true; in Unity WWW
        /// loads over later frames.
        /// </summary>
        public WWW(string url)
        {
            try
            {
                if (url.StartsWith("http://") || url.StartsWith("https://"))
                {
                    using (HttpClient client = new HttpClient())
                    {
                        HttpResponseMessage response = client.GetAsync(url).Result;
                        if (!response.IsSuccessStatusCode)
                        {
                            error = (int)response.StatusCode + " " + response.ReasonPhrase;
                            return;
                        }
                        data = response.Content.ReadAsByteArrayAsync().Result;
                    }
                }
                else
                {
                    string path = url.StartsWith("file://") ? "/" + url.Substring("file://".Length).TrimStart('/') : url;
                    data = File.ReadAllBytes(path);
                }
            }
            catch (Exception e)
            {
                error = e.GetBaseException().Message;
            }
        }

        public bool isDone { get { return true; } }
        public string error { get; private set; }
        /// <summary>
        /// Only the size is read from the bytes and the pixels stay blank, unlike Unity, which
        /// decodes the image.
        /// </summary>
        public Texture2D texture { get { return Texture2D.FromImageHeader(data ?? new byte[0]); } }
    }

    public static class RectTransformUtility
    {
        /// <summary>With no camera (an overlay canvas) the screen point is the world x and y.</summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            // The camera is ignored even when one is given, so a canvas drawn by a camera gets the
            // same point; Unity projects through that camera.
            return new Vector2(worldPoint.x, worldPoint.y);
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector3 p = rect.position;
            Vector3 s = rect.lossyScale;
            // The camera and any rotation are ignored, and sizeDelta serves as the rect's size,
            // which in Unity holds only when the anchors meet at one point.
            float width = rect.sizeDelta.x * s.x, height = rect.sizeDelta.y * s.y;
            float left = p.x - rect.pivot.x * width, bottom = p.y - rect.pivot.y * height;
            return screenPoint.x >= left && screenPoint.x <= left + width && screenPoint.y >= bottom && screenPoint.y <= bottom + height;
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Returns whatever camera FindObjectOfType finds, with no check of the MainCamera tag that
        /// Unity requires.
        /// </summary>
        public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }
    }

    public class Animator : Behaviour
    {
        internal string state;

        public void Play(string stateName) { state = stateName; }
        public void Stop() { state = null; }
    }

    public class AudioSource : Behaviour
    {
        internal bool playing;
        internal AudioClip lastOneShot;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public void Play() { playing = clip != null; }
        public void PlayOneShot(AudioClip oneShot) { lastOneShot = oneShot; }
    }

    public class ParticleSystem : Component
    {
        public float startSize { get; set; } = 1;
    }

    public class ParticleSystemRenderer : Component
    {
        public float lengthScale { get; set; } = 2;
        public float velocityScale { get; set; }
    }

    public class Mesh : Object
    {
        private readonly List<string> blendShapes = new List<string>();

        public int blendShapeCount { get { return blendShapes.Count; } }
        public string GetBlendShapeName(int shapeIndex) { return blendShapes[shapeIndex]; }

        /// <summary>
        /// Only the shape name is kept; the weight and delta arrays are ignored, unlike Unity,
        /// which stores them as a frame of the shape.
        /// </summary>
        public void AddBlendShapeFrame(string shapeName, float frameWeight, Vector3[] deltaVertices, Vector3[] deltaNormals, Vector3[] deltaTangents)
        {
            if (!blendShapes.Contains(shapeName))
            {
                blendShapes.Add(shapeName);
            }
        }
    }

    public class SkinnedMeshRenderer : Component
    {
        public Mesh sharedMesh { get; set; }
    }
}
