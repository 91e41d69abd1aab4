// The host's part: the engine's paths and platform, the list server and CDN stand-in, the scene's
// objects with their scene values, then frames until Lua's MainStart has run, and quit.
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Soldevio.Core;

string folder = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../.."));
Application.platform = RuntimePlatform.Android;
Application.dataPath = Path.Combine(folder, "Assets");
Application.streamingAssetsPath = Path.Combine(folder, "Assets/StreamingAssets");
Application.persistentDataPath = Path.Combine(folder, "Persistent");

using GameServer server = new GameServer(Path.Combine(folder, "CDN"));

GameObject camera = new GameObject("Main Camera");
AppDefConfig config = camera.AddComponent<AppDefConfig>();
config.strRequestHttpLan = server.root + "/list.php";
config.isUpdate = true;
new GameObject("LuaManager");
camera.AddComponent<ApplicationStart>();

int frames = 0;
for (int after = 0; after < 60 && frames < 3000 && !Application.isQuitRequested; frames++)
{
    PlayerLoop.RunFrame();
    if (null != LuaLoadManager.Instance) after++;
    Thread.Sleep(2);
}
PlayerLoop.Quit();
