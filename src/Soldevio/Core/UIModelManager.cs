/*
 * Instantiates loaded prefabs and keeps every instance in a list so DestroyAll can remove them
 * together.
 */
using System.Collections.Generic;
using UnityEngine;
using Soldevio.Resource;

namespace Soldevio.Core
{
    /// <summary>
    /// Loads views through the resource manager and instantiates them under the 2D UI root.
    /// </summary>
    public class UIModelManager : Singleton<UIModelManager>
    {
        public delegate void LoadUIFinish(GameObject obj, object parms);

        private List<GameObject> m_listUI = new List<GameObject>();

        /// <summary>
        /// If the load returns null, the error is logged and call is never run.
        /// </summary>
        public void GetUIGameObject(string strPath, LoadUIFinish call, object parms, bool isSync, GameObject parent)
        {
            ResourceManager.Instance.Load(strPath, (obj, innerParms) =>
            {
                if (null == obj)
                {
                    Debug.LogError("Not Find UI: " + strPath);
                    return;
                }
                // With no parent given, the instance goes under LayerManager's UIRoot2D.
                GameObject go = NGUITools.AddChild(null == parent ? Singleton<LayerManager>.Instance.UIRoot2D : parent, obj as GameObject);
                m_listUI.Add(go);
                call(go, innerParms);
            }, parms, isSync);
        }

        public void UnLoad(string strPath, bool isForce)
        {
            // Only releases the resource; instances already made stay until DestroyAll.
            ResourceManager.Instance.Unload(strPath, isForce, false);
        }

        public void DestroyAll()
        {
            foreach (GameObject go in m_listUI)
            {
                if (null != go)
                {
                    Object.Destroy(go);
                }
            }
            // Cleared even for entries that were already destroyed (null).
            m_listUI.Clear();
        }
    }
}
