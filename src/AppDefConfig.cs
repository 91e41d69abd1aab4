/*
 * Holds app-wide settings on a MonoBehaviour: the update mode, SDK and build flags, the crash
 * reporter app ids, the server list request addresses, channel and game ids, and format strings
 * for loading tips. Other code reaches it through the static Instance property, which finds a
 * scene object on first use and reuses that result afterwards.
 */
using UnityEngine;
using LitJson;
using Soldevio.Resource;

public class AppDefConfig : MonoBehaviour
{
	public enum UpdateAppType
	{
		GotoStore = 1,
		DownApp  	  = 2,
	}
	static AppDefConfig m_instance;

    public static UpdateAppType updateAppType = UpdateAppType.DownApp;
    public bool isUpdate;
    public bool isUseSDK;

    public int intBuildTime;

    public string buglyAndrod = "YOUR_BUGLY_ANDROID_APP_ID";
    public string buglyIOS = "YOUR_BUGLY_IOS_APP_ID";

    /// <summary>
    /// On the first call this finds the object named "Main Camera", takes its AppDefConfig or adds
    /// one, and caches it. Later calls return the cached component without searching again.
    /// </summary>
    public static AppDefConfig Instance
    {
        get
        {
            if (null == m_instance) {
                GameObject objMain = GameObject.Find("Main Camera");
                AppDefConfig appConfig = objMain.GetComponent<AppDefConfig>();
                if (null == appConfig) {
                    appConfig = objMain.AddComponent<AppDefConfig>();
                }
                m_instance = appConfig;
            }
            return m_instance;
        }
    }

    public string strRequestHttpLan = "http://lan.gameserver.example/list.php";

    public string strRequestHttpWan = "http://wan.gameserver.example/list.php";

    public int isPreCdn = 1;

    public string strChanneld = "4";
    public string strGameChanneld = "4";
    public string strGameId = "4";
    public string strSdkId = "1000";


    public string networkType = "lan";
    public string versionType = "release_cdn";

    //*******************************************
    public string strTipsLink = "正在连接服务器...";

    /// <summary>
    /// Tip strings like this one are filled through string.Format, so the {0} and {1} placeholders
    /// must stay when the text is edited.
    /// </summary>
    public string strTipsUnpress = "正在解压资源({0}%)";

    public string strTipsCheckUpdate = "正在检查资源更新...";

    public string strTipsPrepareApp = "准备下载新包....";

    public string strTipsDownApp = "正在下载游戏包({0}M/{1}M)";

    public string strTipsDownAppEnd = "下载完成，准备安装...";

    public string strTipsDownRes = "正在下载资源,共({0}/{1})";

    public string strTipsDownResEnd = "资源加载完成";

    public string strTipsApp = "游戏包有更新，是否进行下载.";

    public string strTipsNoFreeSpace = "可用储存空间不足,请清理出足够储存空间后,再运行游戏.";

    //*******************************************
}
