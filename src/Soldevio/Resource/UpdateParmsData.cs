/*
 * Holds static update settings copied from AppDefConfig by InitAppInfo, which must run before
 * ResourcePath and UpdateManager read them.
 */
namespace Soldevio.Resource
{
    /// <summary>
    /// The app's settings for the server list and the update, from the scene's AppDefConfig.
    /// </summary>
    public static class UpdateParmsData
    {
        /// <summary>
        /// The resource version in use.
        /// </summary>
        public static string version = string.Empty;
        /// <summary>
        /// Set from the package's version file, and replaced by the server's when a new package is
        /// offered.
        /// </summary>
        public static string strAppVersion = string.Empty;

        public static bool isUpdate;
        public static bool isUseSDK;
        public static bool isPreServer;

        public static NetworkType networkType = NetworkType.LAN;
        public static string versionType = string.Empty;

        public static string strChanneld;
        public static string strGameId;
        public static string strGameChanneld;

        public static void InitAppInfo()
        {
            AppDefConfig config = AppDefConfig.Instance;
            strChanneld = config.strChanneld;
            strGameId = config.strGameId;
            strGameChanneld = config.strGameChanneld;
            isUpdate = config.isUpdate;
            isUseSDK = config.isUseSDK;
            // Only an isPreCdn of exactly 1 selects the pre server.
            isPreServer = 1 == config.isPreCdn;
            SetNetworkType(config.networkType);
            SetVersionType(config.versionType);
        }

        public static void SetNetworkType(string strType)
        {
            // The comparison is case-sensitive: only "wan" gives WAN, while "WAN", null or
            // anything else gives LAN.
            networkType = "wan" == strType ? NetworkType.WAN : NetworkType.LAN;
        }

        public static void SetVersionType(string strType)
        {
            versionType = strType;
        }
    }
}
