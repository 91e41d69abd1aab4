/*
 * Carries one load request: the asset name, an opaque parameter object and one of two callback
 * kinds, chosen by which constructor is used.
 */
using Soldevio.Configs;

namespace Soldevio.Resource
{
    /// <summary>
    /// Loader Request Value object
    /// </summary>
    public class LoaderRequestVo
    {
        public string strAssetName;
        public ResourceCallback onAssetsCall;

        public AssetBundleLoader.OnLoaderLoaded onLoaderCall;

        public object parms;

        /// <summary>
        /// Sets only onAssetsCall, so onLoaderCall stays null.
        /// </summary>
        public LoaderRequestVo(string strName, ResourceCallback onCall, object parms)
        {
            this.strAssetName = strName;
            this.parms = parms;
            this.onAssetsCall = onCall;
        }

        /// <summary>
        /// Sets only onLoaderCall, so onAssetsCall stays null.
        /// </summary>
        public LoaderRequestVo(string strName, AssetBundleLoader.OnLoaderLoaded onCall, object parms)
        {
            this.strAssetName = strName;
            this.parms = parms;
            this.onLoaderCall = onCall;
        }
    }
}
