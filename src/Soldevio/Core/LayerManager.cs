/*
 * Lazily creates two persistent scene roots: one for 2D UI, which carries an NGUI UIRoot, and one
 * for models. Each getter builds its root on first access and again whenever Unity reports the old
 * one destroyed.
 */
using UnityEngine;

namespace Soldevio.Core
{
    /// <summary>
    /// The scene's roots: 2D UI and models, made on first use and kept across scene loads.
    /// </summary>
    public class LayerManager : Singleton<LayerManager>
    {
        private GameObject m_objUIRoot2D;
        private GameObject m_objModelRoot;

        public GameObject UIRoot2D
        {
            get
            {
                // A destroyed GameObject compares equal to null in Unity, so the root is rebuilt
                // rather than returned dead.
                if (null == m_objUIRoot2D)
                {
                    m_objUIRoot2D = CreateRoot("UIRoot2D");
                    m_objUIRoot2D.AddComponent<UIRoot>();
                }
                return m_objUIRoot2D;
            }
        }

        public GameObject ModelRoot
        {
            get
            {
                if (null == m_objModelRoot)
                {
                    m_objModelRoot = CreateRoot("ModelRoot");
                }
                return m_objModelRoot;
            }
        }

        private GameObject CreateRoot(string strName)
        {
            GameObject go = new GameObject(strName);
            // Marking the object DontDestroyOnLoad keeps the cached reference valid across scene
            // changes.
            Object.DontDestroyOnLoad(go);
            return go;
        }
    }
}
