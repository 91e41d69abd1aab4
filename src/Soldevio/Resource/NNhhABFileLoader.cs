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

        public override IEnumerator FFeeLoad()
        {
            bool isLocal = 0x01 == (0x01 & NNhhUpdateManager.Instance.FFeeGetResLocation(strPath));
            assetBundle = AssetBundle.LoadFromFile(isLocal ? NNhhResourcePath.FFeeGetDecompressFilePath(strPath) : NNhhResourcePath.FFeeGetStreamFilePath(strPath));
            yield break;
        }
    }
}
