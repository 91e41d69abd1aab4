using System.Collections.Generic;

namespace Soldevio.Core
{
    /// <summary>
    /// Starts the game's modules (the Lua proxy) and removes them again.
    /// </summary>
    public class NhModulesLoader : NNhhSingleton<NhModulesLoader>
    {
        private List<string> m_listName = new List<string>();

        public void InitModules()
        {
            NhLuaProxy proxy = new NhLuaProxy();
            m_listName.Add(proxy.proxyName);
            NhAppFacde.Instance.RegisterProxy(proxy);
        }

        public void DestroyModels()
        {
            foreach (string strName in m_listName)
            {
                NhAppFacde.Instance.RemoveProxy(strName);
            }
            m_listName.Clear();
        }
    }
}
