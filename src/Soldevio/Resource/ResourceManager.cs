using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Soldevio.Configs;
using Soldevio.Core;

namespace Soldevio.Resource
{
    /// <summary>
    /// Loads assets from Resources (isDebug) or from counted asset bundles, mapping names through
    /// localrespathconfig and mergeconfig and loading the bundles they depend on first.
    /// </summary>
    public class ResourceManager : Singleton<ResourceManager>
    {
        public static bool isForceUnLoad = false;
        public static bool isDebug = false;

        private Dictionary<string, AssetBundleLoader> m_dicLoader = new Dictionary<string, AssetBundleLoader>();
        private HashSet<string> m_setCache = new HashSet<string>();
        /// <summary>
        /// Cleared once an update has written files, so that the configs are read again.
        /// </summary>
        public bool isConfigLoaded;
        private ResDependeceConfig m_dependConfig;
        private MergeResConfigB m_mergeConfig;
        private RelfectionResConfig m_relfectionConfig;

        public void Load(string strPath, ResourceCallback call, object parms, bool isSync)
        {
            if (isDebug)
            {
                call(Resources.Load(strPath), parms);
                return;
            }
            string strAsset;
            string strBundle = GetBundle(strPath, out strAsset);
            string[] arrDependence = GetDependence(strBundle);
            foreach (string strDepend in arrDependence)
            {
                LoadLoader(new ABFileLoader(strDepend, isSync) { arrDependence = GetDependence(strDepend) }, null, isSync);
            }
            LoadLoader(new ABFileLoader(strBundle, isSync) { arrDependence = arrDependence }, inner => call(inner.LoadAsset<Object>(strAsset, true), parms), isSync);
        }

        private string[] GetDependence(string strBundle)
        {
            return null == m_dependConfig ? new string[0] : m_dependConfig.GetAllDependence(strBundle);
        }

        /// <summary>
        /// Starts a loader once per path and counts one use; call runs once it is loaded. Returns
        /// the loader the manager holds for the path.
        /// </summary>
        public AssetBundleLoader LoadLoader(AssetBundleLoader loader, AssetBundleLoader.OnLoaderLoaded call, bool isSync)
        {
            AssetBundleLoader holder;
            if (!m_dicLoader.TryGetValue(loader.strPath, out holder))
            {
                holder = loader;
                m_dicLoader[loader.strPath] = loader;
                UpdateManager.Instance.StartCoroutine(RunLoader(loader));
            }
            holder.intRefCount++;
            if (null != call)
            {
                holder.listRequest.Add(new LoaderRequestVo(holder.strPath, call, null));
                CallRequest(holder);
            }
            return holder;
        }

        private IEnumerator RunLoader(AssetBundleLoader loader)
        {
            yield return loader.Load();
            loader.isDone = true;
            CallRequest(loader);
        }

        private void CallRequest(AssetBundleLoader loader)
        {
            while (loader.isDone && 0 < loader.listRequest.Count)
            {
                LoaderRequestVo request = loader.listRequest[0];
                loader.listRequest.RemoveAt(0);
                request.onLoaderCall(loader);
            }
        }

        /// <summary>
        /// Releases the uses that Load counted: one of the path's bundle and one of each bundle it
        /// depends on; a bundle that nothing uses is unloaded, unless it is cached.
        /// </summary>
        public void Unload(string strPath, bool isForce, bool isAll)
        {
            AssetBundleLoader loader;
            if (!m_dicLoader.TryGetValue(strPath, out loader))
            {
                string strAsset;
                if (isDebug || !m_dicLoader.TryGetValue(GetBundle(strPath, out strAsset), out loader))
                {
                    return;
                }
            }
            Release(loader);
            foreach (string strDepend in loader.arrDependence)
            {
                AssetBundleLoader depend;
                if (m_dicLoader.TryGetValue(strDepend, out depend))
                {
                    Release(depend);
                }
            }
        }

        private void Release(AssetBundleLoader loader)
        {
            loader.intRefCount--;
            if (0 >= loader.intRefCount && !m_setCache.Contains(loader.strPath))
            {
                Remove(loader);
            }
        }

        /// <summary>
        /// Keeps the loader held under the path, or else the path's bundle, through the next clear-up.
        /// </summary>
        public void Cache(string strPath)
        {
            string strAsset;
            m_setCache.Add(isDebug || m_dicLoader.ContainsKey(strPath) ? strPath : GetBundle(strPath, out strAsset));
        }

        /// <summary>
        /// Unloads the bundles that nothing uses; with isForceUnLoad, once, every bundle that is not
        /// cached, whatever its count, and the cache is cleared after it.
        /// </summary>
        public void UnloadUnusedAssets()
        {
            foreach (AssetBundleLoader loader in m_dicLoader.Values.ToArray())
            {
                if ((isForceUnLoad || 0 >= loader.intRefCount) && !m_setCache.Contains(loader.strPath))
                {
                    Remove(loader);
                }
            }
            if (isForceUnLoad)
            {
                m_setCache.Clear();
                isForceUnLoad = false;
            }
            Resources.UnloadUnusedAssets();
        }

        private void Remove(AssetBundleLoader loader)
        {
            m_dicLoader.Remove(loader.strPath);
            loader.Unload();
        }

        private string GetBundle(string strPath, out string strAsset)
        {
            if (!isConfigLoaded)
            {
                isConfigLoaded = true;
                m_dependConfig = ResConfigs.Read<ResDependeceConfig>(UpdateFileDef.manifestFileName);
                m_mergeConfig = ResConfigs.Read<MergeResConfigB>(UpdateFileDef.mergeConfigName);
                m_relfectionConfig = ResConfigs.Read<RelfectionResConfig>(UpdateFileDef.localrespathconfigName);
            }
            string strName = strPath.ToLower();
            string strReal;
            if (null != m_relfectionConfig && m_relfectionConfig.dicRealRes.TryGetValue(strName, out strReal))
            {
                strName = strReal.ToLower();
            }
            MergeBundleConfigBVo merge;
            if (null != m_mergeConfig && m_mergeConfig.dicMerge.TryGetValue(strName, out merge))
            {
                strAsset = merge.strAssetName;
                return merge.strBundle;
            }
            strAsset = strName.Substring(strName.LastIndexOf('/') + 1);
            return strName;
        }
    }
}
