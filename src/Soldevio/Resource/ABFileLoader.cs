using System.Collections;
using UnityEngine;

namespace Soldevio.Resource
{
    /// <summary>
    /// A bundle file: from the local path where the update put it, else from the package.
    /// </summary>
    public class ABFileLoader : AssetBundleLoader
    {
        public ABFileLoader(string strPath, bool isSync) : base(strPath)
        {
        }

        public override IEnumerator Load()
        {
            bool isLocal = 0x01 == (0x01 & UpdateManager.Instance.GetResLocation(strPath));
            assetBundle = AssetBundle.LoadFromFile(isLocal ? ResourcePath.GetDecompressFilePath(strPath) : ResourcePath.GetStreamFilePath(strPath));
            yield break;
        }
    }
}
