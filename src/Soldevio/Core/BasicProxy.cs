/*
 * Base class for a named module. AppFacde calls the internal Register and UnRegister, and
 * subclasses override OnRegister and OnUnRegister, which do nothing here.
 */
namespace Soldevio.Core
{
    /// <summary>
    /// A named module that AppFacde registers and removes.
    /// </summary>
    public class BasicProxy
    {
        private string m_strName;

        public BasicProxy(string strName)
        {
            m_strName = strName;
        }

        public string proxyName
        {
            get { return m_strName; }
        }

        protected virtual void OnRegister()
        {
        }

        protected virtual void OnUnRegister()
        {
        }

        internal void Register()
        {
            OnRegister();
        }

        internal void UnRegister()
        {
            OnUnRegister();
        }
    }
}
