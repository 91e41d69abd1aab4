/*
 * Loads textures into NGUI UITexture widgets and ties each one to an AutoTexture component that
 * records the path it was asked for. GetIconTexture2D loads through an ABWwwLoader and
 * GetIconTexture loads through ResourceManager.Load; otherwise the two follow the same steps. Each
 * one skips the load when AutoTexture already holds the same path, and releases the current
 * texture when given an empty path. When a load finishes, the asset is unloaded instead of shown
 * if the widget has since asked for another path or its AutoTexture was destroyed. DestroyAll
 * hands the paths listed under one id in mdicIconLiveAcross to ResourceManager.Cache.
 */
using UnityEngine;
using System.Collections.Generic;
using Soldevio.Resource;

namespace Soldevio.Core
{
    /// <summary>
    /// // 自动资源释放
    /// </summary>
    public class IconModelPool : Singleton<IconModelPool>
    {

        /// <summary>
        /// Auto-releasing texture loader for NGUI UITextures; each texture's lifetime is tied to an
        /// AutoTexture component on it.
        /// </summary>
        public Dictionary<int, List<string>> mdicIconLiveAcross = new Dictionary<int, List<string>>();
        public IconModelPool()
        {

        }
        private bool m_test = false;
        private int m_test2 = 1;
        private long m_test3 = 1;
        private float m_test4 = 1f;
        private double m_test5 = 1.0;
        public void UnloadAsset(string path)
        {
            ResourceManager.Instance.Unload(path, true, false);
        }

        public void GetIconTexture2D(string path, UITexture uitexture, TextureLoadedCall call = null, bool makePerfect = false)
        {

            // A missing widget is logged and nothing is loaded, so the callback never fires.
            if (null == uitexture)
            {
                Debug.LogError("uitexture is null:" + path);
                return;
            }
            if (!string.IsNullOrEmpty(path))
            {
                AutoTexture autoTex = uitexture.GetComponent<AutoTexture>();
                // 自动资源释放组件
                if (null != autoTex)
                {
                    // The path is already shown, so the callback gets the existing texture at once
                    // and no load is issued.
                    if (path == autoTex.strName && null != uitexture.mainTexture)
                    {
                        if (null != call)
                            call(uitexture.mainTexture);
                        return;
                    }

                    else if (path == autoTex.strName)
                    {
                        return;
                    }
                }

                // The path is recorded on AutoTexture before the load starts, so the completion
                // check can spot a newer request. For example, if A is requested and then B before
                // A arrives, strName becomes B, and A's completion sees strName != A and unloads
                // A.
                autoTex = AutoTexture.Get(uitexture, path, true);
                ABWwwLoader Loader = new ABWwwLoader(path, true, false);
                ResourceManager.Instance.LoadLoader(Loader, (innerLoader) =>
                {
                    // The closure reads autoTex, the component captured at request time, so a
                    // replaced or destroyed component sends the asset back to UnloadAsset.
                    if (autoTex.strName != path || autoTex.isDestroy)
                    {
                        this.UnloadAsset(path);
                    }
                    else
                    {
                        UnityEngine.Texture2D uitex = ((ABWwwLoader)innerLoader).texture;
                        uitexture.mainTexture = uitex;

                        // MakePixelPerfect resizes the widget to the texture's native pixel size,
                        // and it runs before the callback sees the texture.
                        if (makePerfect)
                        {
                            uitexture.MakePixelPerfect();
                        }

                        if (null != call)
                            call(uitex);
                    }

                }, true);

            }
            else
            {
                // An empty or null path clears the widget's texture through its AutoTexture, if it
                // has one.
                AutoTexture autoTex = uitexture.GetComponent<AutoTexture>();
                if (null != autoTex)
                {
                    // 释放掉
                    autoTex.ReleaseRes();
                }
            }
        }
        public void GetIconTexture(string path, UITexture uitexture, TextureLoadedCall call=null, bool makePerfect = false)
        {
            
            if(null==uitexture){
                Debug.LogError("uitexture is null:" + path);
                return;   
            } 
             if (!string.IsNullOrEmpty(path))
            {
                AutoTexture autoTex = uitexture.GetComponent<AutoTexture>();
                // 自动资源释放组件
                if (null != autoTex)
                {
                    if (path == autoTex.strName && null != uitexture.mainTexture)
                    {
                        if(null!=call)
                            call(uitexture.mainTexture);
                        return;
                    }
                    else if(path == autoTex.strName)
                    {
                        return;
                    }
                }

                    autoTex = AutoTexture.Get(uitexture, path, true);
                    // The path is checked against AutoTexture in the same way as the asset bundle
                    // variant.
                    ResourceManager.Instance.Load(path, (obj, parms2) =>
                    {
                        if (autoTex.strName != path||autoTex.isDestroy)
                        {
                            this.UnloadAsset(path);
                        }
                        else
                        {
                            uitexture.mainTexture = (UnityEngine.Texture)obj;
                            if (makePerfect)
                            {
                                uitexture.MakePixelPerfect();
                            }

                            if(null!=call)
                                call((UnityEngine.Texture)obj);
                        }

                    }, uitexture, true);
            }
            else
            {
                AutoTexture autoTex = uitexture.GetComponent<AutoTexture>();
                if (null != autoTex)
                {
                    // 释放掉
                    autoTex.ReleaseRes();
                }
            }
        }

      

        /// <summary>
        /// Caches the icon paths kept for intIconId; the forced clear-up that follows unloads the rest.
        /// </summary>
        public void DestroyAll(int intIconId = -1)
        {
            List<string> listLive;
            // The default id -1 only has an effect if an entry was stored under -1. A missing key
            // or a null list does nothing.
            if (this.mdicIconLiveAcross.TryGetValue(intIconId, out listLive) && null != listLive)
            {
                foreach (string strPath in listLive)
                {
                    ResourceManager.Instance.Cache(strPath);
                }
            }
        }
    }
}
