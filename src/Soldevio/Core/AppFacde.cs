/*
 * Keeps BasicProxy objects by proxyName and calls their register and unregister hooks as they are
 * added and removed.
 */
using System.Collections.Generic;

namespace Soldevio.Core
{
    /// <summary>
    /// Holds the registered proxies by name.
    /// </summary>
    public class AppFacde : Singleton<AppFacde>
    {
        private Dictionary<string, BasicProxy> m_dicProxy = new Dictionary<string, BasicProxy>();

        public void RegisterProxy(BasicProxy proxy)
        {
            // A second proxy with the same name replaces the first without unregistering it. The
            // new one is still registered.
            m_dicProxy[proxy.proxyName] = proxy;
            proxy.Register();
        }

        public void RemoveProxy(string strName)
        {
            BasicProxy proxy;
            if (m_dicProxy.TryGetValue(strName, out proxy))
            {
                m_dicProxy.Remove(strName);
                proxy.UnRegister();
            }
        }

        public T RetrieveProxy<T>(string strName) where T : BasicProxy
        {
            BasicProxy proxy;
            // Returns null both for an unknown name and for a proxy that is not a T.
            return m_dicProxy.TryGetValue(strName, out proxy) ? proxy as T : null;
        }
    }
}
