using UnityEngine;
using Soldevio.Resource;

namespace Soldevio.Core
{
    /// <summary>
    /// Pooled model instance. The pool sets its url, pool type and owner pool when it is created.
    /// </summary>
    public class NNhhGameModelItem:MonoBehaviour
    {
        protected string oOppm_modelUrl;
        protected int oOppm_itemPoolType;
        protected NNhhGameModelPool oOppm_modelPool;
        /// <summary>
        /// True while the instance sits hidden in its pool and can be handed out again.
        /// </summary>
        protected bool oOppm_freeInPool;

        public Chatkeydd ds = new Chatkeydd();
        public string modelUrl
        {
            get { return oOppm_modelUrl; }
            set { oOppm_modelUrl = value; }
        }

        public int itemPoolType
        {
            get { return oOppm_itemPoolType; }
            set { oOppm_itemPoolType = value; }
        }
        public NNhhGameModelPool modelPool
        {
            set { oOppm_modelPool = value; }
        }

        public bool freeInPool
        {
            get { return oOppm_freeInPool; }
            set { oOppm_freeInPool = value; }
        }

        public void FFeeHideItem()
        {
            this.gameObject.SetActive(false);
        }
        public void FFeeShowItem()
        {
            this.gameObject.SetActive(true);
        }
        public bool FFeeIsShow()
        {
            return this.gameObject.activeSelf;
        }

        /// <summary>
        /// Needs modelPool to have been set; an instance made outside the pool throws here.
        /// </summary>
        public void FFeeRelease()
        {
            oOppm_modelPool.FreeModel(this);
        }
        /// <summary>
        /// Destroys the GameObject and unloads the resource. Unlike FFeeRelease, this also removes
        /// it from its pool.
        /// </summary>
        public void Destroy()
        {
            oOppm_modelPool.DestroyModel(this);
        }
        public class Chatkeydd
        {
            public string strTest = "sdfsff";
        }
    }
}
