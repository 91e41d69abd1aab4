using System.Collections.Generic;

namespace Soldevio.Core
{
    /// <summary>
    /// Holds the registered proxies by name.
    /// </summary>
    public class NhAppFacde : NNhhSingleton<NhAppFacde>
    {
        private Dictionary<string, NhBasicProxy> m_dicProxy = new Dictionary<string, NhBasicProxy>();

        public void RegisterProxy(NhBasicProxy proxy)
        {
            m_dicProxy[proxy.proxyName] = proxy;
            proxy.Register();
        }

        public void RemoveProxy(string strName)
        {
            NhBasicProxy proxy;
            if (m_dicProxy.TryGetValue(strName, out proxy))
            {
                m_dicProxy.Remove(strName);
                proxy.UnRegister();
            }
        }

        public T RetrieveProxy<T>(string strName) where T : NhBasicProxy
        {
            NhBasicProxy proxy;
            return m_dicProxy.TryGetValue(strName, out proxy) ? proxy as T : null;
        }
    }
}
