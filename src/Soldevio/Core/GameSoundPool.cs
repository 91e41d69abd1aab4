/*
 * Pools SoundResItem objects per sound url and loads their clips through ResourceManager from
 * "Sound/" plus the url. GetSound takes a free item out of the url's list or makes a new one, and
 * loads a clip when the item has none. FreeSound stops an item and puts it back in the list.
 * ClearPool and ClearAllPool destroy the listed items and unload the resource once per item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Soldevio.Resource;
namespace Soldevio.Core
{
    public class GameSoundPool : Singleton<GameSoundPool>
    {
        /// <summary>
        /// Per id, the entries are passed to ResourceManager.Cache unchanged, with no "Sound/"
        /// prefix added.
        /// </summary>
        public Dictionary<int, List<string>> mdicLiveAcross = new Dictionary<int, List<string>>();
        /// <summary>
        /// Keyed by the bare sound url. A list holds only free items, because GetSound removes the
        /// items it hands out.
        /// </summary>
        private Dictionary<string, List<SoundResItem>> m_pooledObjects = new Dictionary<string, List<SoundResItem>>();
        private Dictionary<string, List<int>> Objs = new Dictionary<string, List<int>>();
        public GameSoundPool()
        {

        }

        /// <summary>
        /// Destroys every pooled, free sound object whatever intId is, with one unload each, then
        /// caches the live paths listed for intId. Items in use are not touched.
        /// </summary>
        public void ClearAllPool(int intId)
        {
            foreach (KeyValuePair<string, List<SoundResItem>> kv in this.m_pooledObjects)
            {
                for (int i = 0, iLength = kv.Value.Count; i < iLength; ++i)
                {
                    this.DestroySound(kv.Value[i]);
                }
            }
            this.m_pooledObjects.Clear();

            List<string> listTempLive = new List<string>();
            if (this.mdicLiveAcross.ContainsKey(intId))
            {
                if (this.mdicLiveAcross[intId] != null)
                {
                    listTempLive = this.mdicLiveAcross[intId];
                }
            }
            for (int i = 0, iLength = listTempLive.Count; i < iLength; ++i)
            {
                ResourceManager.Instance.Cache(listTempLive[i]);
            }
        }
        //释放池中的声音
        public void ClearPool(string soundName)
        {
            // The load path carries the "Sound/" prefix, while the dictionary key is the bare
            // name. The resource is unloaded once for each pooled item.
            string path = "Sound/" + soundName;
            if (this.m_pooledObjects.ContainsKey(soundName))
            {
                List<SoundResItem> pool = this.m_pooledObjects[soundName];
                for (int i = 0, iLength = pool.Count; i < iLength; ++i)
                {
                    UnityEngine.GameObject.Destroy(pool[i].gameObject);
                 
                    ResourceManager.Instance.Unload(path, true, false);
                }

                this.m_pooledObjects.Remove(soundName);
            }
        }
        //获取声音
        public SoundResItem GetSound(string soundUrl, GetSoundFinish callBack, bool isLoop=false, bool isDontDestroy = true)
        {
            List<SoundResItem> pool = null;
            if (!this.m_pooledObjects.TryGetValue(soundUrl, out pool))
            {
                pool = new List<SoundResItem>();
                this.m_pooledObjects.Add(soundUrl, pool);
            }
            SoundResItem result = null;
            if (0 < pool.Count)
            {
                // Takes a free item out of the list; FreeSound adds it back.
                result = pool[0];
               pool.RemoveAt(0);
            }
            else
            {
                // A new item starts busy. isDontDestroy is applied only here, so a reused item
                // keeps the value it was created with.
                result = new SoundResItem(soundUrl);
                result.soundPool = this;
                result.freeInPool = false;
                result.isDontDestroy = isDontDestroy;
            }
            // An item whose clip is already loaded is reactivated and handed to the callback at
            // once.
            if(result.hasLoadAudio)
            {
                result.gameObject.SetActive(true);
                result.freeInPool = false;
                if(null!=callBack)callBack(result,isLoop);
            }else{
                string path ="Sound/" + soundUrl;
                // load tells the callback whether Load has returned yet. 0 means no result so far,
                // 1 means a failure happened inside the Load call, and 2 means Load has returned.
                // A failure during the call is freed after Load returns, and a later failure is
                // freed at once, so either way the item is freed one time.
                int load = 0;
                ResourceManager.Instance.Load(path, (obj, parms) =>
                {
                    // An item destroyed while its clip was loading gets neither the clip nor the
                    // callback.
                    if (result.hasDestroy)
                    {
                        if(2 == load)
                        {
                            result.Free(true);
                        }
                        else
                        {
                            load = 1;
                        }


                    }
                    else
                    {
                        // On failure the callback is never called; the item is only freed.
                        if (null == obj)
                        {
                            Debug.LogError("Not Find Sound ==="+parms+" Exists:"+System.IO.File.Exists(ResourcePath.GetDecompressFilePath(path.ToLower()))+", location:"+UpdateManager.Instance.GetResLocation(path.ToLower()));
                            if (2 == load)
                            {
                                result.Free(true);
                            }
                            else
                            {
                                load = 1;
                            }
                        }
                        else
                        {
                            result.SetAudioClip(obj as AudioClip);
                            if(null!=callBack)callBack(result,isLoop);
                        }
                    }
                }, null, true);


                // Reached only when the callback ran and failed inside the Load call.
                if (1 == load)
                {
                    result.Free(true);
                }

                load = 2;
            }
            // Returned whether or not the clip has loaded yet. The callback is the signal that the
            // clip is ready.
            return result;
        }
        //释放
        public void FreeSound(SoundResItem soundObject)
        {
            // A second free is ignored. An item whose url has no list, for example after ClearPool
            // removed it, is stopped but neither pooled nor deactivated.
            if(soundObject.freeInPool) return;

            soundObject.StopSound();
            List<SoundResItem> pool=null;
            if (this.m_pooledObjects.TryGetValue(soundObject.soundUrl, out pool))
            {
                pool.Add(soundObject);
                soundObject.freeInPool = true;
                soundObject.gameObject.SetActive(false);
            }
        }
        //删除
        public void DestroySound(SoundResItem soundObject)
        {
            // Does not remove the item from its list; ClearAllPool clears the lists itself
            // afterwards.
            UnityEngine.GameObject.Destroy(soundObject.gameObject);
            // Uses the same "Sound/" prefix that GetSound loads from.
            ResourceManager.Instance.Unload(string.Format("Sound/{0}", soundObject.soundUrl), true, false);
        }

        /// <summary>
        /// isLoop is the flag given to GetSound, passed on unchanged.
        /// </summary>
        public delegate void GetSoundFinish(SoundResItem soundItem, bool isLoop);
    }
}
