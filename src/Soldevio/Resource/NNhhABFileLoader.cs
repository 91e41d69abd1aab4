using System.Collections;
using UnityEngine;

namespace Soldevio.Resource
{
    /// <summary>
    /// A bundle file: from the local path where the update put it, else from the package.
    /// </summary>
    public class NNhhABFileLoader : NNhhAssetBundleLoader
    {
        public NNhhABFileLoader(string strPath, bool isSync) : base(strPath)
        {
        }

        public override IEnumerator Load()
        {
            bool isLocal = 0x01 == (0x01 & NNhhUpdateManager.Instance.GetResLocation(strPath));
            assetBundle = AssetBundle.LoadFromFile(isLocal ? NNhhResourcePath.GetDecompressFilePath(strPath) : NNhhResourcePath.GetStreamFilePath(strPath));
            yield break;
        }
    }
}
