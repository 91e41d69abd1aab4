/*
 * A base loader whose Load finishes at once with no bundle, so subclasses override Load to set
 * assetBundle. LoadAsset returns null until they do.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Soldevio.Resource
{
    /// <summary>
    /// Loads one asset bundle for the resource manager, which counts its uses.
    /// </summary>
    public class AssetBundleLoader
    {
        public delegate void OnLoaderLoaded(AssetBundleLoader loader);

        public string strPath;
        public AssetBundle assetBundle;
        public bool isDone;
        public int intRefCount;
        public string[] arrDependence = new string[0];
        public List<LoaderRequestVo> listRequest = new List<LoaderRequestVo>();

        public AssetBundleLoader(string strPath)
        {
            this.strPath = strPath;
        }

        public virtual IEnumerator Load()
        {
            yield break;
        }

        public T LoadAsset<T>(string strName, bool isCache) where T : Object
        {
            return null == assetBundle ? null : assetBundle.LoadAsset<T>(strName);
        }

        public virtual void Unload()
        {
            if (null != assetBundle)
            {
                // Passing true also unloads assets already taken from the bundle.
                assetBundle.Unload(true);
                assetBundle = null;
            }
        }
    }
}
