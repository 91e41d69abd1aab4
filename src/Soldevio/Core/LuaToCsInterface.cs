using Soldevio.Resource;
using UnityEngine;

namespace Soldevio.Core
{
    /// <summary>
    /// 游戏Lua脚本和C#脚本之间的回调接口
    /// </summary>
    public class LuaToCsInterface : Singleton<LuaToCsInterface>
    {
        /// <summary>
        /// Set by BackToLogin and consumed in LuaLoadManager.FixedUpdate, so the teardown runs
        /// from a Unity update rather than inside the call that requested it.
        /// </summary>
        public bool isBackToLogin = false;
        bool m_test = true;

        public void BackToLogin()
        {
            m_test = false;
            isBackToLogin = true;
        }

        public void OnBackToLogin()
        {
            // Cleared first so a later FixedUpdate does not start a second teardown.
            isBackToLogin = false;

            StopSilentDown();
            AppFacde.Instance.RemoveProxy("Lua");
            UIModelManager.Instance.DestroyAll();
            IconModelPool.Instance.DestroyAll();
            GameModelPool.Instance.DestroyAll();
            SoundManager.Instance.ClearSoundAndMusic();
            ResourceManager.isForceUnLoad = true;
            ResourceManager.Instance.UnloadUnusedAssets();
            //返回登陆界面
            UpdateManager.Instance.StartCoroutine(UpdateManager.Instance.Load(OnUpdateFinish));
        }

        public void StartSilentDown(bool isAlwayGetDownList = true)
        {
            SilentDownManager.Instance.StartSilentDown(isAlwayGetDownList);
        }

        public void StopSilentDown()
        {
            //停止静默下载
            SilentDownManager.Instance.StopSilentDown();
        }

        public void LoadFile(string[] files)
        {
            SilentDownManager.Instance.DownFile(files);
        }

        /// <summary>
        /// Registering a new LuaProxy runs its OnRegister, which creates a fresh
        /// LuaLoadManager and restarts the script layer.
        /// </summary>
        private void OnUpdateFinish()
        {
            Debug.Log("OnUpdateFinish");
            AppFacde.Instance.RegisterProxy(new LuaProxy());
        }
    }
}
