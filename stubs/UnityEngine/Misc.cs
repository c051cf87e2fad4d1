// Stand-in for Unity's Application, PlayerPrefs, Screen, Input, Resources, textures, sprites and small components (not the real engine)
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static partial class Application
    {
        public static RuntimePlatform platform => Engine.Platform;
        public static NetworkReachability internetReachability => Engine.InternetReachability;
        public static string version => Engine.Version;
        public static string persistentDataPath
        {
            get
            {
                // Unity gives a per-application folder chosen by the platform; this stub uses an
                // environment variable when it is set, otherwise a fixed hidden folder in the
                // user's profile, and creates the folder on every read.
                var env = Environment.GetEnvironmentVariable("LORLERIA_DATA");
                var p = string.IsNullOrEmpty(env) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".lorleria") : env;
                Directory.CreateDirectory(p);
                return p;
            }
        }
        /// <summary>
        /// Unity opens the address in a browser or app; this stub only prints it.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
        public static void Quit() { Console.WriteLine("Application.Quit"); Engine.ApplicationQuit(); }
    }

    public static partial class PlayerPrefs
    {
        static Dictionary<string, object> prefs;
        static string file;

        static Dictionary<string, object> Prefs
        {
            get
            {
                var f = Path.Combine(Application.persistentDataPath, "playerprefs.json");
                if (f != file)
                {
                    file = f;
                    prefs = new Dictionary<string, object>();
                    if (File.Exists(f))
                        foreach (var kv in JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(f)))
                            prefs[kv.Key] = kv.Value is long l ? (int)l : kv.Value is double d ? (float)d : kv.Value;
                }
                return prefs;
            }
        }
        /// <summary>
        /// Every set rewrites the whole JSON file, whereas Unity keeps changes in memory until Save
        /// or quit.
        /// </summary>
        static void Set(string key, object value) { Prefs[key] = value; Save(); }
        public static void Save() => File.WriteAllText(file ?? Path.Combine(Application.persistentDataPath, "playerprefs.json"), JsonConvert.SerializeObject(Prefs));
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void DeleteAll() { Prefs.Clear(); Save(); }
    }

    public static partial class Screen
    {
        static ScreenOrientation _orientation = ScreenOrientation.LandscapeLeft;
        /// <summary>
        /// Settable and fixed at 1920x1080 here; in Unity these are read-only and report the real
        /// display.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; } = true;
        public static ScreenOrientation orientation
        {
            get => _orientation;
            set
            {
                _orientation = value;
                bool portrait = value == ScreenOrientation.Portrait || value == ScreenOrientation.PortraitUpsideDown;
                if (value != ScreenOrientation.AutoRotation && portrait != height > width) (width, height) = (height, width);
            }
        }
    }

    public static partial class Input
    {
        internal static readonly HashSet<KeyCode> pending = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        internal static void BeginFrame() { down.UnionWith(pending); pending.Clear(); }
        internal static void EndFrame() => down.Clear();
        public static bool multiTouchEnabled { get; set; } = true;
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
        public static Vector3 mousePosition => Vector3.zero;
        /// <summary>
        /// A key queued before a frame counts as both held and newly pressed for that one frame
        /// only, unlike Unity, where GetKey stays true while the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) => down.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButton(int button) => false;
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;
    }

    public static partial class SystemInfo
    {
        /// <summary>
        /// Memory available to the .NET garbage collector in MB, not the physical RAM that Unity
        /// reports.
        /// </summary>
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static string operatingSystem => System.Runtime.InteropServices.RuntimeInformation.OSDescription;
        public static string deviceModel => Environment.MachineName;
        public static string deviceUniqueIdentifier
        {
            get
            {
                var id = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName + "/" + Environment.UserName;
                return Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(id))).ToLowerInvariant();
            }
        }
    }

    public static partial class Resources
    {
        static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();
        public static Object Load(string path) => Load<GameObject>(path);
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        /// <summary>
        /// Unity returns null when no asset is at the path; this stub never does, building a blank
        /// object, component, 2x2 sprite or new instance named after the last path part, cached per
        /// path and type.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            if (loaded.TryGetValue((path, type), out var o) && o != null) return o;
            var name = Path.GetFileName(path);
            if (type == typeof(GameObject) || type == typeof(Object)) o = Engine.BlankAsset(name);
            else if (typeof(Component).IsAssignableFrom(type)) o = Engine.BlankAsset(name).GetComponent(type);
            else if (type == typeof(Sprite)) { var t = new Texture2D(2, 2); o = Sprite.Create(t, new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f), 100f); }
            else o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return loaded[(path, type)] = o;
        }
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { done = true };
    }

    public partial class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public partial class Texture2D : Texture
    {
        internal Color32[] pixels;
        public TextureFormat format { get; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        // Pixels from the last LoadImage of a PNG; otherwise (JPEG is not decoded, or a new texture) Unity's blank grey.
        public Color32[] GetPixels32()
        {
            if (pixels is null || pixels.Length != width * height)
            {
                pixels = new Color32[width * height];
                Array.Fill(pixels, new Color32(205, 205, 205, 205));
            }
            return (Color32[])pixels.Clone();
        }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { this.width = width; this.height = height; format = textureFormat; }
        Texture2D() : this(2, 2) { }
    }

    public static partial class ImageConversion
    {
        // Reads the real size from PNG/JPEG headers; pixels are not decoded. Unity leaves an 8x8 image for unreadable data.
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable = false)
        {
            // markNonReadable is ignored, so GetPixels32 still works afterwards, unlike Unity.
            if (ImageSize(data, out int w, out int h))
            {
                tex.width = w; tex.height = h;
                try { tex.pixels = data[0] == 0x89 ? DecodePng(data, w, h) : null; } catch (Exception) { tex.pixels = null; }
                return true;
            }
            tex.width = 8; tex.height = 8;
            return false;
        }

        // 8-bit, non-interlaced PNG (grey, RGB, palette, grey+alpha, RGBA); rows bottom-up as in Unity.
        static Color32[] DecodePng(byte[] d, int w, int h)
        {
            int pos = 8, depth = 0, type = 0, lace = 0;
            byte[] plte = null, trns = null;
            var idat = new MemoryStream();
            while (pos + 8 <= d.Length)
            {
                int len = (d[pos] << 24) | (d[pos + 1] << 16) | (d[pos + 2] << 8) | d[pos + 3], st = pos + 8;
                var kind = System.Text.Encoding.ASCII.GetString(d, pos + 4, 4);
                if (kind == "IHDR") { depth = d[st + 8]; type = d[st + 9]; lace = d[st + 12]; }
                else if (kind == "PLTE") plte = d[st..(st + len)];
                else if (kind == "tRNS") trns = d[st..(st + len)];
                else if (kind == "IDAT") idat.Write(d, st, len);
                else if (kind == "IEND") break;
                pos = st + len + 4;
            }
            int ch = type switch { 0 => 1, 2 => 3, 3 => 1, 4 => 2, 6 => 4, _ => 0 };
            // Other bit depths and interlaced images leave pixels null, so GetPixels32 gives grey,
            // while Unity decodes them.
            if (depth != 8 || lace != 0 || ch == 0) return null;
            idat.Position = 0;
            var raw = new MemoryStream();
            using (var z = new System.IO.Compression.ZLibStream(idat, System.IO.Compression.CompressionMode.Decompress)) z.CopyTo(raw);
            var b = raw.ToArray();
            int stride = w * ch, i = 0;
            var prev = new byte[stride];
            var px = new Color32[w * h];
            for (int y = 0; y < h; y++)
            {
                int f = b[i++];
                var cur = b[i..(i + stride)];
                i += stride;
                for (int x = 0; x < stride; x++)
                {
                    int a = x >= ch ? cur[x - ch] : 0, up = prev[x], c = x >= ch ? prev[x - ch] : 0;
                    int p = a + up - c, pa = Math.Abs(p - a), pb = Math.Abs(p - up), pc = Math.Abs(p - c);
                    cur[x] += (byte)(f switch { 1 => a, 2 => up, 3 => (a + up) / 2, 4 => pa <= pb && pa <= pc ? a : pb <= pc ? up : c, _ => 0 });
                }
                for (int x = 0; x < w; x++)
                {
                    int o = x * ch;
                    px[(h - 1 - y) * w + x] = type switch
                    {
                        0 => new Color32(cur[o], cur[o], cur[o], 255),
                        2 => new Color32(cur[o], cur[o + 1], cur[o + 2], 255),
                        3 => new Color32(plte[cur[o] * 3], plte[cur[o] * 3 + 1], plte[cur[o] * 3 + 2], trns is not null && cur[o] < trns.Length ? trns[cur[o]] : (byte)255),
                        4 => new Color32(cur[o], cur[o], cur[o], cur[o + 1]),
                        _ => new Color32(cur[o], cur[o + 1], cur[o + 2], cur[o + 3]),
                    };
                }
                prev = cur;
            }
            return px;
        }

        static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d is null || d.Length < 24) return false;
            if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return w > 0 && h > 0;
            }
            if (d[0] != 0xFF || d[1] != 0xD8) return false;
            int i = 2;
            while (i + 9 < d.Length)
            {
                if (d[i] != 0xFF) { i++; continue; }
                int m = d[i + 1];
                if (m == 0xFF) { i++; continue; }
                if (m == 0xD8 || m == 0x01 || (m >= 0xD0 && m <= 0xD7)) { i += 2; continue; }
                int len = (d[i + 2] << 8) | d[i + 3];
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    h = (d[i + 5] << 8) | d[i + 6];
                    w = (d[i + 7] << 8) | d[i + 8];
                    return w > 0 && h > 0;
                }
                i += 2 + len;
            }
            return false;
        }
    }

    public partial class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        /// <summary>
        /// pixelsPerUnit is ignored here; Unity keeps it on the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture?.name };
    }

    public partial class Material : Object { }

    public partial class Animator : Behaviour
    {
        internal readonly List<string> triggers = new List<string>();
        public void SetTrigger(string name) { if (!triggers.Contains(name)) triggers.Add(name); }
        public void Rebind() => triggers.Clear();
        public void StopPlayback() { }
    }

    public partial class Camera : Behaviour
    {
        static Camera main_;
        /// <summary>
        /// Unity gives the first enabled camera tagged MainCamera, or null; this stub makes a blank
        /// camera on first use and keeps it.
        /// </summary>
        public static Camera main => main_ != null ? main_ : main_ = Engine.BlankAsset("Main Camera").GetComponent<Camera>();
    }

    public partial class Canvas : Behaviour
    {
        public bool overrideSorting { get; set; }
    }

    public partial class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
    }

    public static partial class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            var r = rect.rect;
            var p = rect.position;
            // cam is ignored and the rect is only offset by position, with none of the rotation,
            // scale or camera projection Unity applies.
            return new Rect(p.x + r.x, p.y + r.y, r.width, r.height).Contains(screenPoint);
        }
    }
}

namespace UnityEngine.Device { public static partial class Screen { } }
namespace UnityEngine.U2D { internal class _ { } }
namespace UnityEngine.Video { internal class _ { } }
namespace UnityEngine.SocialPlatforms { internal class _ { } }
namespace UnityEngine.Rendering { internal class _ { } }
namespace UnityEngine.Android { internal class _ { } }

namespace UnityEngine.SceneManagement
{
    public static partial class SceneManager
    {
        // The app has one scene here: any name reloads the start scene at the end of the frame.
        public static void LoadScene(string sceneName) => Engine.RequestLoadScene();
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestLoadScene();
    }
}

namespace UnityEngine.Pool
{
    public partial class ObjectPool<T> : IDisposable where T : class
    {
        readonly Stack<T> free = new Stack<T>();
        readonly Func<T> create;
        readonly Action<T> onGet, onRelease, onDestroy;
        readonly bool check;
        readonly int maxSize;

        public ObjectPool(Func<T> createFunc, Action<T> actionOnGet = null, Action<T> actionOnRelease = null, Action<T> actionOnDestroy = null,
            bool collectionCheck = true, int defaultCapacity = 10, int maxSize = 10000)
        {
            create = createFunc ?? throw new ArgumentNullException(nameof(createFunc));
            onGet = actionOnGet; onRelease = actionOnRelease; onDestroy = actionOnDestroy; check = collectionCheck; this.maxSize = maxSize;
        }

        public int CountAll { get; private set; }

        public T Get()
        {
            T item;
            if (free.Count == 0) { item = create(); CountAll++; }
            else item = free.Pop();
            onGet?.Invoke(item);
            return item;
        }

        public void Release(T element)
        {
            if (check && free.Contains(element)) throw new InvalidOperationException("Trying to release an object that has already been released to the pool.");
            onRelease?.Invoke(element);
            if (free.Count < maxSize) free.Push(element);
            else { CountAll--; onDestroy?.Invoke(element); }
        }

        public void Clear()
        {
            while (free.Count > 0) onDestroy?.Invoke(free.Pop());
            CountAll = 0;
        }

        public void Dispose() => Clear();
    }
}
