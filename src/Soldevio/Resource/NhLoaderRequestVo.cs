using Soldevio.Configs;

namespace Soldevio.Resource
{
    /// <summary>
    /// Loader Request Value object
    /// </summary>
    public class NhLoaderRequestVo
    {
        public string strAssetName;
        public ResourceCallback onAssetsCall;

        public NNhhAssetBundleLoader.OnLoaderLoaded onLoaderCall;

        public object parms;

        public NhLoaderRequestVo(string strName, ResourceCallback onCall, object parms)
        {
            this.strAssetName = strName;
            this.parms = parms;
            this.onAssetsCall = onCall;
        }

        public NhLoaderRequestVo(string strName, NNhhAssetBundleLoader.OnLoaderLoaded onCall, object parms)
        {
            this.strAssetName = strName;
            this.parms = parms;
            this.onLoaderCall = onCall;
        }
    }
}
