// Stand-in for the game's list server and CDN, bound to 127.0.0.1 on a port the system picks.
// POST /list.php answers the encrypted server list; GET /cdnlist the CDN list; GET /cdn/... the
// files of the CDN folder, with each folder's assetlist computed from the files in it (location
// 0x08 for files under luabytes/, 0x20, downloaded in the background, for those under background/).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using LitJson;
using Soldevio.Core;
using Soldevio.ModelData;
using Soldevio.Resource;

public class GameServer : IDisposable
{
    readonly HttpListener m_listener = new HttpListener();
    readonly string m_cdnFolder;
    public readonly int port;
    /// <summary>The requests /list.php decrypted, in order.</summary>
    public readonly System.Collections.Concurrent.ConcurrentQueue<string> listRequests = new System.Collections.Concurrent.ConcurrentQueue<string>();

    public GameServer(string cdnFolder)
    {
        m_cdnFolder = cdnFolder;
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        m_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        m_listener.Start();
        Task.Run(Serve);
    }

    public string root { get { return "http://127.0.0.1:" + port; } }

    async Task Serve()
    {
        while (m_listener.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = await m_listener.GetContextAsync(); }
            catch (Exception) { return; }
            try { Answer(ctx); }
            catch (Exception e) { Console.WriteLine("[GameServer] " + e.Message); ctx.Response.StatusCode = 500; }
            ctx.Response.Close();
        }
    }

    void Answer(HttpListenerContext ctx)
    {
        string path = ctx.Request.Url.AbsolutePath;
        byte[] body;
        if (path == "/list.php" && ctx.Request.HttpMethod == "POST")
        {
            string request = UnityUtils.DecryptPostString(new StreamReader(ctx.Request.InputStream).ReadToEnd());
            Console.WriteLine("[GameServer] list.php request: " + request);
            listRequests.Enqueue(request);
            JsonData jd = JsonMapper.ToObject(request);
            string[] list = new string[10];
            for (int i = 0; i < list.Length; i++) list[i] = string.Empty;
            list[0] = root + "/cdnlist?platform=" + (string)jd[0] + "&channel=" + (string)jd[2];
            list[4] = root + "/whitelist";
            list[9] = root + "/list.php";
            body = Encoding.ASCII.GetBytes(UnityUtils.EncryptString(JsonMapper.ToJson(list)));
        }
        else if (path == "/cdnlist")
        {
            string cdn = "127.0.0.1:" + port + "/cdn";
            body = Encoding.UTF8.GetBytes(JsonMapper.ToJson(new[] { cdn, cdn, root + "/cdn/app/game.apk", root + "/cdn/app/game.apk" }));
        }
        else if (path.StartsWith("/cdn/"))
        {
            string file = Path.Combine(m_cdnFolder, Uri.UnescapeDataString(path.Substring(5)));
            if (Path.GetFileName(file) == UpdateFileDef.resAssetListName) body = AssetList(Path.GetDirectoryName(file));
            else if (File.Exists(file)) body = File.ReadAllBytes(file);
            else { ctx.Response.StatusCode = 404; return; }
        }
        else
        {
            ctx.Response.StatusCode = 404;
            return;
        }
        ctx.Response.ContentLength64 = body.Length;
        ctx.Response.OutputStream.Write(body, 0, body.Length);
    }

    static byte[] AssetList(string folder)
    {
        var list = Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
            .Select(f => Path.GetRelativePath(folder, f).Replace('\\', '/'))
            .Where(n => n != UpdateFileDef.versionFileName && n != UpdateFileDef.resAssetListName)
            .OrderBy(n => n, StringComparer.Ordinal)
            .Select(n => new UpdateFileInfo
            {
                name = n,
                md5 = UpdateUtils.GetMD5(File.ReadAllBytes(Path.Combine(folder, n))),
                size = new FileInfo(Path.Combine(folder, n)).Length,
                location = n.StartsWith("luabytes/") ? 0x08 : n.StartsWith("background/") ? 0x20 : 0,
            });
        return AssetListData.Write(list);
    }

    public void Dispose() { m_listener.Close(); }
}
