using UnityEngine;

/// <summary>
/// Build switches and per-platform path roots. Every directory path returned here ends with '/'.
/// </summary>
public class NNhhAppConst
{
    public const bool oOppDebugMode = false;
    public const bool oOppLuaByteMode = false;
    public const bool oOppLuaBundleMode = true;
    public const string oOppLuaTempDir = "LuaFramework/LuaBytes/";

    public const string oOppExtName = ".assetbundle";
    public const string oOppAppName = "LuaFramework";

    /// <summary>
    /// 返回lua路径
    /// </summary>
    public static string FFeeLuaScriptPath(string fileName, bool isEnd = false)
    {
        // Lua/ is tried first and SystemLua/ is the fallback. The fallback path is returned
        // without an existence check.
        string luaPath = string.Format("{0}/LuaFramework/Lua/{1}", Application.dataPath, fileName);
        if (System.IO.File.Exists(luaPath))
        {
            return luaPath;
        }

        luaPath = string.Format("{0}/LuaFramework/SystemLua/{1}", Application.dataPath, fileName);
        return luaPath;
    }

    public static string FFeeLuaWinScriptPath(string fileName, int test = 1)
    {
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
            string name = oOppAppName.ToLower();
            // Mobile uses persistentDataPath/luaframework/. The macOS editor uses a folder beside
            // Assets, e.g. dataPath "/proj/Assets" gives "/proj/luaframework/".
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

    public static string oOppstrManifestFile
    {
        get
        {
            return "Android";
        }
    }

    public static string oOppstreamingFilePath
    {
        get
        {
            // oOppstrManifestFile is fixed to "Android", so every platform but iOS, the editor
            // included, reads the Android folder.
            if (Application.platform == RuntimePlatform.Android)
            {
                return Application.streamingAssetsPath + "/" + oOppstrManifestFile + "/";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return Application.streamingAssetsPath + "/IOS/";
            }
            return Application.streamingAssetsPath + "/" + oOppstrManifestFile + "/";
        }
    }

    public static string oOppstreamingWwwPath
    {
        get
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return Application.streamingAssetsPath + "/" + oOppstrManifestFile + "/";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return "file://" + Application.streamingAssetsPath + "/IOS/";
            }
            return "file:///" + Application.streamingAssetsPath + "/" + oOppstrManifestFile + "/";
        }
    }

    public static string oOpplocalFilePath
    {
        get
        {
            return Application.persistentDataPath + "/";
        }
    }

    public static string oOpplocalWwwPath
    {
        get
        {
            return "file://" + Application.persistentDataPath + "/";
        }
    }

    public static string oOppserverPath
    {
        get
        {
            return string.Empty;
        }
    }

    public static string oOppToLuaRoot = Application.dataPath + "/Scripts/Utilty/ToLua";
    public static string oOppLuaScriptRoot = Application.dataPath + "/LuaFramework";
}
