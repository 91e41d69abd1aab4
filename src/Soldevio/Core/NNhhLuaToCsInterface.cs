using Soldevio.Resource;
using UnityEngine;

namespace Soldevio.Core
{
    /// <summary>
    /// 游戏Lua脚本和C#脚本之间的回调接口
    /// </summary>
    public class NNhhLuaToCsInterface : NNhhSingleton<NNhhLuaToCsInterface>
    {
        /// <summary>
        /// Set by BackToLogin and consumed in NNhhLuaLoadManager.FixedUpdate, so the teardown runs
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
            NhAppFacde.Instance.RemoveProxy("Lua");
            NNhhUIModelManager.Instance.DestroyAll();
            NNhhIconModelPool.Instance.DestroyAll();
            NNhhGameModelPool.Instance.DestroyAll();
            NNhhSoundManager.Instance.ClearSoundAndMusic();
            NNhhResourceManager.isForceUnLoad = true;
            NNhhResourceManager.Instance.UnloadUnusedAssets();
            //返回登陆界面
            NNhhUpdateManager.Instance.StartCoroutine(NNhhUpdateManager.Instance.Load(OnUpdateFinish));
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
        /// Registering a new NhLuaProxy runs its OnRegister, which creates a fresh
        /// NNhhLuaLoadManager and restarts the script layer.
        /// </summary>
        private void OnUpdateFinish()
        {
            Debug.Log("OnUpdateFinish");
            NhAppFacde.Instance.RegisterProxy(new NhLuaProxy());
        }
    }
}
