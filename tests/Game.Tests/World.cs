using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using Soldevio.Core;
using Soldevio.Resource;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh engine world for one test: the example's package, a new local folder, the scene reset
/// and the project's singletons and statics cleared; optionally a list server and CDN stand-in
/// serving a copy of the example's CDN folder.
/// </summary>
public sealed class World : IDisposable
{
    public static readonly string Example = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../example"));
    public readonly string Temp = Directory.CreateTempSubdirectory("game-test").FullName;
    public readonly List<string> Logs = new List<string>();
    GameServer m_server;

    public World()
    {
        PlayerLoop.Reset();
        Assembly game = typeof(UnityUtils).Assembly;
        foreach (Type t in game.GetTypes().Where(t => t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == typeof(Singleton<>)))
        {
            t.BaseType.GetField("m_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }
        foreach (Type t in new[] { typeof(LayerManager), typeof(UIModelManager) })
        {
            typeof(Singleton<>).MakeGenericType(t).GetField("m_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }
        typeof(ChoiceAppInfoView).GetField("m_intStep", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0);
        UnityUtils.bQuitApp = false;
        ResourceManager.isDebug = ResourceManager.isForceUnLoad = false;
        ResourcePath.strCdnListUrl = string.Empty;
        ApplicationStart.isDebugApp = false;
        Application.platform = RuntimePlatform.Android;
        Copy(Path.Combine(Example, "Assets"), Path.Combine(Temp, "Assets"));
        Application.dataPath = Path.Combine(Temp, "Assets");
        Application.streamingAssetsPath = Package;
        Application.persistentDataPath = Path.Combine(Temp, "Persistent");
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        AppDefConfig.updateAppType = AppDefConfig.UpdateAppType.DownApp;
        Application.openedURLs.Clear();
        Application.isQuitRequested = false;
        Application.logMessageReceived += OnLog;
    }

    void OnLog(string condition, string stackTrace, LogType type) { lock (Logs) Logs.Add(condition); }

    public bool Logged(string text) { lock (Logs) return Logs.Any(l => l.Contains(text)); }

    /// <summary>The stand-in serving a copy of the example's CDN folder, at Cdn.</summary>
    public GameServer Server
    {
        get
        {
            if (m_server == null)
            {
                Copy(Path.Combine(Example, "CDN"), Path.Combine(Temp, "CDN"));
                m_server = new GameServer(Path.Combine(Temp, "CDN"));
            }
            return m_server;
        }
    }

    public string Cdn { get { return Path.Combine(Temp, Server == null ? null : "CDN"); } }

    /// <summary>The package (streaming assets), a copy of the example's.</summary>
    public string Package { get { return Path.Combine(Temp, "Assets/StreamingAssets"); } }

    static void Copy(string from, string to)
    {
        foreach (string f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(to, Path.GetRelativePath(from, f));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(f, target);
        }
    }

    /// <summary>Writes an asset bundle (a zip of the given files) into the package's Android folder.</summary>
    public void Bundle(string name, params string[] fileAndText)
    {
        string path = Path.Combine(Package, "Android", name);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
        {
            for (int i = 0; i < fileAndText.Length; i += 2)
            {
                using (StreamWriter sw = new StreamWriter(zip.CreateEntry(fileAndText[i]).Open())) sw.Write(fileAndText[i + 1]);
            }
        }
    }

    /// <summary>Writes a protobuf config (or list) into the package's Android folder.</summary>
    public void Proto<T>(string name, T value)
    {
        using (FileStream fs = File.Create(Path.Combine(Package, "Android", name))) ProtoBuf.Serializer.Serialize(fs, value);
    }

    /// <summary>Clicks go, as NGUI's camera does.</summary>
    public static void Click(GameObject go) { UICamera.Notify(go, "OnClick", null); }

    /// <summary>The scene of the start: Main Camera with AppDefConfig and ApplicationStart, and LuaManager.</summary>
    public AppDefConfig Boot(bool isUpdate = true, string listUrl = null)
    {
        GameObject camera = new GameObject("Main Camera");
        AppDefConfig config = camera.AddComponent<AppDefConfig>();
        config.strRequestHttpLan = listUrl ?? Server.root + "/list.php";
        config.isUpdate = isUpdate;
        new GameObject("LuaManager");
        camera.AddComponent<ApplicationStart>();
        return config;
    }

    /// <summary>Runs frames until done holds, for at most max frames.</summary>
    public bool Frames(Func<bool> done, int max = 5000)
    {
        for (int i = 0; i < max; i++)
        {
            if (done()) return true;
            PlayerLoop.RunFrame();
            Thread.Sleep(1);
        }
        return done();
    }

    public void Frames(int count) { for (int i = 0; i < count; i++) PlayerLoop.RunFrame(); }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        PlayerLoop.Quit();
        PlayerLoop.Reset();
        if (m_server != null) m_server.Dispose();
        Directory.Delete(Temp, true);
    }
}
