/*
 * Pools instantiated model GameObjects per resolved resource path and hands them out through
 * callbacks. GetPath turns a url and pool type into the path that serves both as the pool key and
 * as the ResourceManager path. GetModel reuses a free item, or loads that path and instantiates a
 * new copy under the model root. FreeModel deactivates an item for reuse. DestroyModel and
 * DestroyAll destroy instances and unload their resource once per instance. dicLiveAcross names
 * the paths that DestroyAll keeps for a given id.
 */
using System.Collections.Generic;
using UnityEngine;
using Soldevio.Resource;
namespace Soldevio.Core
{
    public class GameModelPool : Singleton<GameModelPool>
    {
        /// <summary>
        /// Settings for one pool type. strPath is a format string whose {0} takes the model url.
        /// The other fields are only stored and are not read by this class.
        /// </summary>
        public class PoolTypeVo
        {
            public string strPath;
            public bool bContain;
            public bool bContainAnim;
            public bool bCharacter;
            public bool bEffectReset;
            public int intCount;
            public PoolTypeVo(string path, bool anim, bool character, bool effect = false, bool contain = true, int count = 0)
            {
                strPath = path;
                bContainAnim = anim;
                bCharacter = character;
                bEffectReset = effect;
                bContain = contain;
                intCount = count;
            }
        }
        /// <summary>
        /// Assigned once by the static constructor and never changed afterwards.
        /// </summary>
        private static Dictionary<int, PoolTypeVo> m_dicPoolType;
        /// <summary>
        /// Key is the formatted path from GetPath, not the raw model url, so the same url under
        /// two pool types gives two separate pools.
        /// </summary>
        private Dictionary<string, List<GameModelItem>> m_pooledObjects;
        private Dictionary<string, List<GameModelItem>> m_pooledObjects2;
        public static float fltAutoClearTime = 10f;
        /// <summary>
        /// Per id, the paths that DestroyAll keeps. Entries must be resolved paths, as GetPath
        /// returns them, because they are matched against pool keys and passed to
        /// ResourceManager.Cache.
        /// </summary>
        public Dictionary<int, List<string>> dicLiveAcross = new Dictionary<int, List<string>>();
        public GameModelPool()
        {
            m_pooledObjects = new Dictionary<string, List<GameModelItem>>();
        }
        static GameModelPool()
        {
            Dictionary<int, PoolTypeVo> dic = new Dictionary<int, PoolTypeVo>();
            // For example, url "Hero" with SPRITE resolves to "Prefabs/Sprite/Hero", while
            // EPREFAB's "{0}" leaves the url unchanged.
            dic.Add((int)_enmPoolType.SPRITE, new PoolTypeVo("Prefabs/Sprite/{0}", true, true));
            dic.Add((int)_enmPoolType.EFFECT, new PoolTypeVo("Prefabs/Effect/{0}", true, false, true));
            dic.Add((int)_enmPoolType.PREFAB, new PoolTypeVo("Prefabs/{0}", true, false, true));
            dic.Add((int)_enmPoolType.EPREFAB, new PoolTypeVo("{0}",true,true));
            m_dicPoolType = dic;
        }

        /// <summary>
        /// Null for a type not registered in the static constructor, whose path GetPath takes
        /// from the raw url.
        /// </summary>
        public static PoolTypeVo GetPoolType(int itemPoolType)
        {
            PoolTypeVo vo = null;
            m_dicPoolType.TryGetValue(itemPoolType, out vo);
            return vo;
        }

        public static string GetPath(string modelUrl, int itemPoolType)
        {
            string path = modelUrl;
            if (m_dicPoolType.ContainsKey(itemPoolType))
            {
                path = string.Format(m_dicPoolType[itemPoolType].strPath,modelUrl);
            }
            return path;
        }

        /// <summary>
        /// Adds an empty pool entry for the path as a side effect. Any item counts as a seed,
        /// whether busy or free.
        /// </summary>
        public bool HaveSeed(string modelUrl,int itemPoolType)
        {
            List<GameModelItem> pool = null;
            string path = GetPath(modelUrl, itemPoolType);
            if (!this.m_pooledObjects.TryGetValue(path, out pool))
            {
                pool = new List<GameModelItem>();
                this.m_pooledObjects.Add(path, pool);
            }
            return 0 < pool.Count;
        }
        //创建种子
        public void SeedModel(string modelUrl, int itemPoolType, GetSeedFinish callBack)
        {
            // If an item already exists, the callback gets true at once. Otherwise one instance is
            // loaded and freed straight away so that a later GetModel finds it free, and the
            // callback learns whether the load succeeded.
            if (HaveSeed(modelUrl, itemPoolType))
            {
                callBack(true);
            }
            else
            {
                GetModel(modelUrl, itemPoolType, delegate(GameModelItem modeItem)
                {
                    if (null != modeItem)
                    {
                        modeItem.Release();
                    }
                    callBack(null != modeItem);
                });
            }
        }

        //获得模型
        public bool GetModel(string modelUrl, int itemPoolType, GetModeFinish callBack, int intMaxPool = 0)
        {
            // Returns false without calling the callback, for a null url or a full pool. True
            // means the callback has run or will run when the load finishes.
            if (modelUrl == null)
            {
                Debug.Log("Path is null modelUrl=" + modelUrl + " itemPoolType=" + itemPoolType);
                return false;
            }
            string path = GetPath(modelUrl,itemPoolType);
            List<GameModelItem> pool = null;
            if (!this.m_pooledObjects.TryGetValue(path, out pool))
            {
                pool = new List<GameModelItem>();
                this.m_pooledObjects.Add(path, pool);
            }
            // intMaxPool caps the items in use, not the total. For example, with a cap of 2 and
            // three items of which one is free, two are busy (2 >= 2), so the request is refused
            // even though a free item exists.
            if (0 < intMaxPool)
            {
                int num = 0;
                for (int i = 0; i < pool.Count; i++)
                {
                    if (!pool[i].freeInPool)
                    {
                        num++;
                    }
                }
                if (num >= intMaxPool)
                {
                    return false;
                }
            }
            GameModelItem result = null;
            // Takes the first free item, reactivates it and marks it busy before calling the
            // callback.
            for (int i = 0, iLength = pool.Count; i < iLength; ++i)
            {
                if (pool[i].freeInPool)
                {
                    result = pool[i];
                    result.gameObject.SetActive(true);
                    result.freeInPool = false;
                    callBack(result);
                    return true;
                }
            }
            // Each successful load instantiates a fresh copy of the loaded prefab, already marked
            // busy, and adds it to this path's list. A failed load gives the callback null and
            // adds nothing.
            ResourceManager.Instance.Load(path, (obj, param) =>
            {
                if (null == obj)
                {
                    Debug.LogError("Not Find Obj: " + path);
                    callBack(null);
                }
                else
                {
                    if (null == obj)
                    {
                        callBack(null);
                    }
                    else
                    {
                        GameModelItem modelObject = InstantiateGameObject(obj as GameObject,modelUrl ,itemPoolType);
                        pool.Add(modelObject);
                        callBack(modelObject);
                    }
                }
            }, null, true);
            return true;
        }

        //释放
        public void FreeModel(GameModelItem model)
        {
            // Only the first free of an item has effect. Position and rotation are reset so a
            // reused item starts at the origin. The item stays in its list.
            if (!model.freeInPool) {
                model.freeInPool = true;
                model.gameObject.SetActive(false);
                model.gameObject.transform.position = Vector3.zero;
                model.gameObject.transform.rotation = Quaternion.identity;
            }
        }
        //释放
        public void DestroyModel(GameModelItem model)
        {
            // An item whose resolved path has no pool entry is neither destroyed nor unloaded.
            List<GameModelItem> pool = null;
            string modelUrl = model.modelUrl;
            int itemPoolType = model.itemPoolType;
            if (this.m_pooledObjects.TryGetValue(GetPath(modelUrl,itemPoolType), out pool))
            {
                if (null != model.gameObject)
                {
                    {
                        GameObject.Destroy(model.gameObject);
                    }
                }
                pool.Remove(model);
                this.UnLoad(modelUrl, itemPoolType);
            }
        }

        public void UnLoad(string modelUrl, int itemPoolType)
        {
            ResourceManager.Instance.Unload(GetPath(modelUrl, itemPoolType), true, false);
        }

        //清理所有没有使用的
        public void DestroyAll(int intIconId = -1)
        {
            // Paths listed for intIconId survive: each is passed to ResourceManager.Cache, and its
            // list, if it has one, moves to the new dictionary untouched, busy items included. The
            // items of every other path are destroyed, busy or free. With the default -1 and no
            // entry for it, nothing survives. A listed path with a pool must appear only once,
            // because Dictionary.Add throws on a repeated key.
            List<string> listTempLive = new List<string>();
            if (this.dicLiveAcross.ContainsKey(intIconId))
            {
                if (this.dicLiveAcross[intIconId] != null)
                {
                    listTempLive = this.dicLiveAcross[intIconId];
                }
            }
            string sPath;
            Dictionary<string, List<GameModelItem>> dicDestry = new Dictionary<string, List<GameModelItem>>();
            Dictionary<string, List<GameModelItem>> pooledObjects2 = new Dictionary<string, List<GameModelItem>>();
            for (int i = 0, iLength = listTempLive.Count; i < iLength; ++i)
            {
                sPath = listTempLive[i];
                ResourceManager.Instance.Cache(sPath);
                if (this.m_pooledObjects.ContainsKey(sPath))
                {
                    pooledObjects2.Add(sPath, this.m_pooledObjects[sPath]);
                }
            }
            foreach (KeyValuePair<string, List<GameModelItem>> kv in this.m_pooledObjects)
            {
                if (!pooledObjects2.ContainsKey(kv.Key))
                {
                    dicDestry.Add(kv.Key, kv.Value);
                }
            }

            foreach (KeyValuePair<string, List<GameModelItem>> kv in dicDestry)
            {
                List<GameModelItem> tempItems = kv.Value;
                foreach (GameModelItem model in tempItems)
                {
                    if (null != model && null != model.gameObject)
                    {
                        {
                            GameObject.Destroy(model.gameObject);
                        }
                    }
                    // One unload per instance, as DestroyModel does.
                    this.UnLoad(model.modelUrl, model.itemPoolType);
                }
                tempItems.Clear();
            }

            dicDestry.Clear();
            // Replacing the dictionary drops the emptied lists. The lists of kept paths are the
            // same objects as before.
            this.m_pooledObjects = pooledObjects2;
        }

        private GameModelItem InstantiateGameObject(GameObject prefabObj, string modelUrl, int poolType)
        {
            // NGUITools.AddChild instantiates the prefab under LayerManager's ModelRoot. The copy
            // is then stamped with its url, type and this pool, so that Release and Destroy can
            // reach back here.
            GameObject obj = NGUITools.AddChild(Singleton<LayerManager>.Instance.ModelRoot, prefabObj);//模型类
            GameModelItem modeItem = UnityUtils.CheckComponent<GameModelItem>(obj);
            modeItem.gameObject.SetActive(true);
            modeItem.itemPoolType = poolType;
            modeItem.modelUrl = modelUrl;
            modeItem.freeInPool = false;
            modeItem.modelPool = this;
            return modeItem;
        }

        /// <summary>
        /// modeItem is null when the resource failed to load.
        /// </summary>
        public delegate void GetModeFinish(GameModelItem modeItem);
        public delegate void GetSeedFinish(bool bSucess);
    }
}
