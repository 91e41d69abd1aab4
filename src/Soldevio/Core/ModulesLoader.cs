/*
 * Registers a LuaProxy with AppFacde and keeps its proxyName, so DestroyModels can later remove
 * each registered proxy by name and then forget them; InitModules must run before DestroyModels
 * has anything to remove.
 */
using System.Collections.Generic;

namespace Soldevio.Core
{
    /// <summary>
    /// Starts the game's modules (the Lua proxy) and removes them again.
    /// </summary>
    public class ModulesLoader : Singleton<ModulesLoader>
    {
        private List<string> m_listName = new List<string>();

        public void InitModules()
        {
            LuaProxy proxy = new LuaProxy();
            m_listName.Add(proxy.proxyName);
            AppFacde.Instance.RegisterProxy(proxy);
        }

        public void DestroyModels()
        {
            foreach (string strName in m_listName)
            {
                AppFacde.Instance.RemoveProxy(strName);
            }
            // Cleared so a repeated DestroyModels call removes nothing twice.
            m_listName.Clear();
        }
    }
}
