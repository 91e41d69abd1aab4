/*
 * A behaviour on each pooled model instance that records its url, pool type and owning
 * GameModelPool. The pool sets all of these when it instantiates the item. Release and Destroy
 * hand the item back to that pool, so both need modelPool to have been set first.
 */
using UnityEngine;
using Soldevio.Resource;

namespace Soldevio.Core
{
    public class GameModelItem:MonoBehaviour
    {
        protected string m_modelUrl;
        protected int m_itemPoolType;
        protected GameModelPool m_modelPool;
        /// <summary>
        /// True while the item sits idle in its pool. GetModel reuses only items with this flag
        /// set.
        /// </summary>
        protected bool m_freeInPool;

        public Chatkeydd ds = new Chatkeydd();
        public string modelUrl
        {
            get { return m_modelUrl; }
            set { m_modelUrl = value; }
        }

        public int itemPoolType
        {
            get { return m_itemPoolType; }
            set { m_itemPoolType = value; }
        }
        public GameModelPool modelPool
        {
            set { m_modelPool = value; }
        }

        public bool freeInPool
        {
            get { return m_freeInPool; }
            set { m_freeInPool = value; }
        }

        public void HideItem()
        {
            this.gameObject.SetActive(false);
        }
        public void ShowItem()
        {
            this.gameObject.SetActive(true);
        }
        public bool IsShow()
        {
            return this.gameObject.activeSelf;
        }

        /// <summary>
        /// Only deactivates the item and marks it free. The object and its loaded resource stay in
        /// the pool for reuse.
        /// </summary>
        public void Release()
        {
            m_modelPool.FreeModel(this);
        }
        /// <summary>
        /// Destroys the GameObject and unloads the resource. Unlike Release, this also removes
        /// it from its pool.
        /// </summary>
        public void Destroy()
        {
            m_modelPool.DestroyModel(this);
        }
        public class Chatkeydd
        {
            public string strTest = "sdfsff";
        }
    }
}
