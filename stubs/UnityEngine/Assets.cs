// Stand-in for the Unity engine's assets (Resources, AssetBundle, WWW, textures, shaders, materials,
// audio, renderers). An asset bundle is a zip of asset files; a view (.prefab) is text, one line per
// object: its path from the root ('.' for the root) and the names of its components.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class Texture : Object { }

    public class Texture2D : Texture { }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_loaded = new Dictionary<string, Shader>();

        public static Shader Find(string name) { Shader s; return s_loaded.TryGetValue(name, out s) ? s : null; }

        internal static Shader Create(string name)
        {
            Shader s = new Shader { name = name };
            s_loaded[name] = s;
            return s;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector4> m_vectors = new Dictionary<string, Vector4>();
        public Shader shader;
        public int renderQueue = 2000;

        public Material(Shader shader) { this.shader = shader; }

        internal Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            renderQueue = source.renderQueue;
            m_textures = new Dictionary<string, Texture>(source.m_textures);
            m_vectors = new Dictionary<string, Vector4>(source.m_vectors);
        }

        public Texture GetTexture(string name) { Texture t; return m_textures.TryGetValue(name, out t) ? t : null; }
        public void SetTexture(string name, Texture value) { m_textures[name] = value; }
        public Vector4 GetVector(string name) { Vector4 v; m_vectors.TryGetValue(name, out v); return v; }
        public void SetVector(string name, Vector4 value) { m_vectors[name] = value; }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        Material m_instance;

        /// <summary>The renderer's own copy of sharedMaterial, made once and then kept, as Unity does.</summary>
        public Material material
        {
            get
            {
                // The copy keeps the source's name, where Unity's instance gets " (Instance)"
                // appended to it.
                if (m_instance != sharedMaterial) sharedMaterial = m_instance = new Material(sharedMaterial);
                return sharedMaterial;
            }
        }
    }

    public class ParticleSystem : Component { }

    public class Camera : Behaviour
    {
        public delegate void CameraCallback(Camera cam);
    }

    public class AudioClip : Object
    {
        public delegate void PCMReaderCallback(float[] data);
        public delegate void PCMSetPositionCallback(int position);
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        float m_start = -1;

        /// <summary>
        /// Derived from Time.time since Play and the clip's length, not from real playback, so a
        /// clip that does not loop counts as playing for exactly its length.
        /// </summary>
        public bool isPlaying { get { return m_start >= 0 && (loop || Time.time - m_start < clip.length); } }
        public float time { get { return m_start < 0 ? 0 : Math.Min(Time.time - m_start, clip.length); } }
        public void Play() { m_start = Time.time; }
        public void Stop() { m_start = -1; }
    }

    public static class Resources
    {
        /// <summary>Reads the first file named path.* under dataPath/Resources.</summary>
        public static Object Load(string path)
        {
            string full = Path.Combine(Application.dataPath, "Resources", path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            string file = Directory.GetFiles(dir, Path.GetFileName(full) + ".*").FirstOrDefault();
            // Only extensions that CreateAsset knows give an asset; any other file, or a missing
            // folder, gives null, while Unity's Resources.Load reads assets built into the player.
            return file == null ? null : AssetBundle.CreateAsset(Path.GetFileName(file), File.ReadAllBytes(file));
        }

        /// <summary>
        /// Frees nothing; it only returns a new operation object.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle;
    }

    public class AssetBundle : Object
    {
        Dictionary<string, KeyValuePair<string, byte[]>> m_files = new Dictionary<string, KeyValuePair<string, byte[]>>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, Object> m_assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return LoadFromMemory(File.ReadAllBytes(path));
        }

        static AssetBundle LoadFromMemory(byte[] bytes)
        {
            AssetBundle ab = new AssetBundle();
            using (ZipArchive zip = new ZipArchive(new MemoryStream(bytes)))
            {
                foreach (ZipArchiveEntry e in zip.Entries)
                {
                    if (e.Name.Length == 0) continue;
                    MemoryStream ms = new MemoryStream();
                    using (Stream s = e.Open()) s.CopyTo(ms);
                    ab.m_files[Path.GetFileNameWithoutExtension(e.Name)] = new KeyValuePair<string, byte[]>(e.Name, ms.ToArray());
                }
            }
            return ab;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            // Loads the whole bundle synchronously before returning, unlike Unity, where the
            // request finishes on a later frame.
            return new AssetBundleCreateRequest { assetBundle = LoadFromFile(path) };
        }

        public Object LoadAsset(string name)
        {
            Object asset;
            KeyValuePair<string, byte[]> file;
            if (!m_assets.TryGetValue(name, out asset) && m_files.TryGetValue(name, out file))
            {
                asset = m_assets[name] = CreateAsset(file.Key, file.Value);
            }
            return asset;
        }

        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name) as T; }

        public T[] LoadAllAssets<T>() where T : Object
        {
            return m_files.Keys.ToArray().Select(LoadAsset).OfType<T>().ToArray();
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (Object o in m_assets.Values) Destroy(o);
            m_assets.Clear();
            m_files.Clear();
            m_destroyed = true;
        }

        internal static Object CreateAsset(string fileName, byte[] bytes)
        {
            string name = Path.GetFileNameWithoutExtension(fileName);
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".prefab": return CreateView(name, Encoding.UTF8.GetString(bytes));
                case ".png":
                // A texture here is only a named object, and no image data is decoded.
                case ".jpg": return new Texture2D { name = name };
                case ".shader": return Shader.Create(Encoding.UTF8.GetString(bytes).Trim());
                case ".wav":
                case ".ogg":
                    int rate = bytes.Length > 44 ? BitConverter.ToInt32(bytes, 28) : 0;
                    return new AudioClip { name = name, length = rate > 0 ? (bytes.Length - 44) / (float)rate : 0 };
            }
            return null;
        }

        static GameObject CreateView(string name, string text)
        {
            GameObject root = new GameObject(name, true);
            foreach (string line in text.Split('\n'))
            {
                string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0) continue;
                GameObject go = root;
                if (parts[0] != ".")
                {
                    foreach (string part in parts[0].Split('/'))
                    {
                        Transform t = go.transform.Find(part);
                        if (t == null)
                        {
                            GameObject child = new GameObject(part, true);
                            child.transform.parent = go.transform;
                            t = child.transform;
                        }
                        go = t.gameObject;
                    }
                }
                foreach (string comp in parts.Skip(1))
                {
                    Type type = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a => a.GetExportedTypes())
                        .FirstOrDefault(t => (t.Name == comp || t.FullName == comp) && typeof(Component).IsAssignableFrom(t));
                    if (type == null) Debug.LogError("Unknown component " + comp + " in " + name);
                    else go.AddComponent(type);
                }
            }
            return root;
        }
    }

    /// <summary>
    /// Real I/O: http GET or POST (over loopback), file:// URLs and plain file paths.
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_http = new HttpClient();
        readonly Task m_task;
        byte[] m_bytes;
        string m_error;
        long m_received;
        public readonly string url;
        public Dictionary<string, string> responseHeaders = new Dictionary<string, string>();

        public WWW(string url) : this(url, null) { }

        public WWW(string url, byte[] postData)
        {
            this.url = url;
            m_task = Task.Run(() => Fetch(postData));
        }

        async Task Fetch(byte[] postData)
        {
            try
            {
                if (url.Contains("://") && !url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                {
                    HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                    if (postData != null) req.Content = new ByteArrayContent(postData);
                    using (HttpResponseMessage resp = await s_http.SendAsync(req, HttpCompletionOption.ResponseHeadersRead))
                    {
                        if (resp.Content.Headers.ContentLength.HasValue)
                        {
                            responseHeaders = new Dictionary<string, string> { { "CONTENT-LENGTH", resp.Content.Headers.ContentLength.ToString() } };
                        }
                        MemoryStream ms = new MemoryStream();
                        using (Stream s = await resp.Content.ReadAsStreamAsync())
                        {
                            byte[] buf = new byte[16384];
                            int n;
                            while ((n = await s.ReadAsync(buf, 0, buf.Length)) > 0) { ms.Write(buf, 0, n); m_received += n; }
                        }
                        m_bytes = ms.ToArray();
                        if (!resp.IsSuccessStatusCode) m_error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    }
                }
                else
                {
                    string path = url.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? "/" + url.Substring(5).TrimStart('/') : url;
                    int q = path.IndexOf('?');
                    if (q >= 0) path = path.Substring(0, q);
                    if (!File.Exists(path)) { m_error = "Couldn't open file " + path; return; }
                    m_bytes = File.ReadAllBytes(path);
                    m_received = m_bytes.Length;
                }
            }
            catch (Exception e)
            {
                m_error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
        }

        public override bool keepWaiting { get { return !isDone; } }
        public bool isDone { get { return m_task.IsCompleted; } }
        public string error { get { return isDone ? m_error : null; } }
        public byte[] bytes { get { return isDone && m_bytes != null ? m_bytes : new byte[0]; } }
        public int bytesDownloaded { get { return (int)m_received; } }

        public string text
        {
            get
            {
                string s = Encoding.UTF8.GetString(bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        /// <summary>
        /// Each read makes a new texture named after the URL's file, with no pixels decoded from
        /// the bytes.
        /// </summary>
        public Texture2D texture { get { return new Texture2D { name = Path.GetFileNameWithoutExtension(url.Split('?')[0]) }; } }

        public float progress
        {
            get
            {
                if (isDone) return 1f;
                string len;
                return responseHeaders.TryGetValue("CONTENT-LENGTH", out len) && long.Parse(len) > 0 ? (float)m_received / long.Parse(len) : 0f;
            }
        }

        /// <summary>
        /// Only drops the bytes, and the fetch task keeps running, whereas Unity's Dispose aborts a
        /// download in progress.
        /// </summary>
        public void Dispose() { m_bytes = null; }
    }
}
