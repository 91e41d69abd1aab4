/*
 * Holds the framework's fixed settings and builds the folders and URLs it reads from, from
 * Application.platform and Unity's data, streaming-assets and persistent-data paths. Each path
 * property is recomputed on every read.
 */
using UnityEngine;

public class AppConst
{
    public const bool DebugMode = false;
    public const bool LuaByteMode = false;
    public const bool LuaBundleMode = true;
    public const string LuaTempDir = "LuaFramework/LuaBytes/";

    public const string ExtName = ".assetbundle";
    public const string AppName = "LuaFramework";

    /// <summary>
    /// 返回lua路径
    /// </summary>
    public static string LuaScriptPath(string fileName, bool isEnd = false)
    {
        // Looks in Lua first and falls back to SystemLua without checking that the fallback
        // exists, so a file found in neither folder still yields the SystemLua path.
        string luaPath = string.Format("{0}/LuaFramework/Lua/{1}", Application.dataPath, fileName);
        if (System.IO.File.Exists(luaPath))
        {
            return luaPath;
        }

        luaPath = string.Format("{0}/LuaFramework/SystemLua/{1}", Application.dataPath, fileName);
        return luaPath;
    }

    public static string LuaWinScriptPath(string fileName, int test = 1)
    {
        // Same order under streaming assets: Window/LuaBytes/Lua first, then SystemLua, which is
        // returned unchecked.
        string strPath = string.Format("{0}/Window/LuaBytes/Lua/{1}", Application.streamingAssetsPath, fileName);
        if (System.IO.File.Exists(strPath))
        {
            return strPath;
        }

        strPath = string.Format("{0}/Window/LuaBytes/SystemLua/{1}", Application.streamingAssetsPath, fileName);
        return strPath;
    }

    public static string DataPath
    {
        get
        {
            // Mobile platforms use persistentDataPath plus "/luaframework/". The Windows editor
            // uses the streaming-assets folder itself. The macOS editor uses the folder that holds
            // dataPath: for example, "/proj/Assets" is cut after its last '/' to "/proj/", giving
            // "/proj/luaframework/". Any other platform gets "c:/luaframework/".
            string name = AppName.ToLower();
            if (Application.isMobilePlatform)
            {
                return Application.persistentDataPath + "/" + name + "/";
            }

            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                return Application.streamingAssetsPath + "/";
            }
            if (Application.platform == RuntimePlatform.OSXEditor)
            {
                int i = Application.dataPath.LastIndexOf('/');
                return Application.dataPath.Substring(0, i + 1) + name + "/";
            }
            return "c:/" + name + "/";
        }
    }

    public static string strManifestFile
    {
        get
        {
            return "Android";
        }
    }

    public static string streamingFilePath
    {
        get
        {
            // strManifestFile is fixed to "Android", so every platform but iOS, the editor
            // included, reads the Android folder.
            if (Application.platform == RuntimePlatform.Android)
            {
                return Application.streamingAssetsPath + "/" + strManifestFile + "/";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return Application.streamingAssetsPath + "/IOS/";
            }
            return Application.streamingAssetsPath + "/" + strManifestFile + "/";
        }
    }

    public static string streamingWwwPath
    {
        get
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return Application.streamingAssetsPath + "/" + strManifestFile + "/";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return "file://" + Application.streamingAssetsPath + "/IOS/";
            }
            return "file:///" + Application.streamingAssetsPath + "/" + strManifestFile + "/";
        }
    }

    public static string localFilePath
    {
        get
        {
            return Application.persistentDataPath + "/";
        }
    }

    public static string localWwwPath
    {
        get
        {
            return "file://" + Application.persistentDataPath + "/";
        }
    }

    public static string serverPath
    {
        get
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// These two are static fields, not properties, so they keep the dataPath read at type
    /// initialization. A later change to Application.dataPath does not reach them.
    /// </summary>
    public static string ToLuaRoot = Application.dataPath + "/Scripts/Utilty/ToLua";
    public static string LuaScriptRoot = Application.dataPath + "/LuaFramework";
}
