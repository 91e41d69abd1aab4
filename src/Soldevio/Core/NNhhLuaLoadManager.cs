using Soldevio.Resource;
using System;
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;
using System.IO;

namespace Soldevio.Core
{
    /// <summary>
    /// 脚本编码方式
    /// </summary>
    public class NNhhLuaFileLoader : LuaFileUtils
    {
        /// <summary>
        /// Installs itself as LuaFileUtils.instance so tolua routes script reads through ReadFile
        /// below; beZip turns on the bundle search.
        /// </summary>
        public NNhhLuaFileLoader()
        {
            LuaFileUtils.instance = this;
            beZip = true;
        }

        /// <summary>
        /// The first content for a key wins; later inserts with the same key are ignored.
        /// </summary>
        public static void EEffInsertLuaScript(byte[] content, string key)
        {
            if (!oOppm_dicScript.ContainsKey(key))
            {
                oOppm_dicScript.Add(key, content);
            }
        }

        //手机只能这使用绝对路径
        public void AddBundle(string bundleName)
        {
            // Missing files and failed loads are skipped silently. Replace is case-sensitive:
            // "lua/ui.unity3d" registers as "ui.unity3d", but "Lua/ui.unity3d" keeps its prefix as
            // "lua/ui.unity3d".
            string fullPath = NNhhAppConst.DataPath + bundleName.ToLower();
            if (File.Exists(fullPath))
            {
                AssetBundle bundle = AssetBundle.LoadFromFile(fullPath);
                if (bundle != null)
                {
                    bundleName = bundleName.Replace("lua/", string.Empty);
                    AddSearchBundle(bundleName.ToLower(), bundle);
                }
            }
        }
        
        /// <summary>
        /// 获取调用lua脚本
        /// </summary>
        public override byte[] ReadFile(string fileName)
        {
            byte[] content = null;

            // 去掉后缀
            if (fileName.EndsWith(".lua"))
            {
                fileName = fileName.Substring(0, fileName.Length - 4);
            }

            // Lookup order: a file on disk wins, then NNhhWaitForCopyLua; when neither is
            // available the result is an empty array, never null.
            string strPath = NNhhResourcePath.FFeeGetLuaFilePath(fileName);//小写后缀
            if (File.Exists(strPath))
            {
                return File.ReadAllBytes(strPath);
            }
            // 移动到：NNhhWaitForCopyLua  脚本里去执行.
            if ((null != NNhhWaitForCopyLua.Instance))
            {
                fileName = NNhhResourcePath.GetLuaFileName(fileName);
                return NNhhWaitForCopyLua.Instance.GetLuaBytes(fileName);
            }

            return new byte[0];
        }

        private static Dictionary<string, byte[]> oOppm_dicScript = new Dictionary<string, byte[]>();
    }
    /// <summary>
    /// NNhhLua对象代理
    /// </summary>
    public class NhLuaProxy : NhBasicProxy
    {
        public NhLuaProxy() : base("Lua")
        {
        }

        //注册方法
        protected override void OnRegister()
        {
            base.OnRegister();
            NNhhLuaLoadManager.New();
        }
        //销毁
        protected override void OnUnRegister()
        {
            base.OnUnRegister();
            NNhhLuaLoadManager.Destroy();
        }

        public void OnIntoGame()
        {
            UpdateProcessView.Destroy();
        }
    }

    /// <summary>
    /// 引擎启动器。
    /// </summary>
    public class NNhhLuaLoadManager : MonoBehaviour
    {
        /// <summary>
        /// Null until New's callback has run, and again after Destroy.
        /// </summary>
        private static NNhhLuaLoadManager oOppm_intStance = null;
        /// <summary>
        /// Lua state
        /// </summary>
        private LuaState oOppm_luaState = null;
        /// <summary>
        /// 另一个Lua state， 供道具系统使用
        /// </summary>
        private LuaState oOppm_luaState2 = null;

        /// <summary>
        /// 脚本ulua加载器，ios和android
        /// </summary>
        private NNhhLuaFileLoader oOppm_loader = null;
        private NNhhLuaFileLoader oOppm_loader2 = null;
        private LuaLooper oOppm_loop = null;
        private LuaLooper oOppm_loop2 = null;
        /// <summary>
        /// 上次程序退出的时间
        /// </summary>
        private float oOppm_fltLastTime = 0;
        private float oOppm_fltLastTime2 = 0;

        public static NNhhLuaLoadManager Instance
        {
            get
            {
                return oOppm_intStance;
            }
        }
        
        /// <summary>
        /// 对象创建
        /// </summary>
        public static void New()
        {
            // The component is only added once NNhhShaderManager.Init invokes the callback. A
            // "LuaManager" object must exist, or Find returns null and AddComponent throws.
            NNhhSingleton<NNhhShaderManager>.Instance.Init(
                ()=>{
                    GameObject gobj = GameObject.Find("LuaManager");
                    gobj.AddComponent<NNhhLiveAndDontDestroy>();
                    oOppm_intStance = gobj.AddComponent<NNhhLuaLoadManager>();          
                }, true);
        }

        public static void Destroy()
        {
            // MainOnApplicationQuit runs while the Lua state is still alive; Close then calls
            // MainOnDetroy and disposes the state. Only the component is destroyed, not the
            // GameObject.
            if (null != oOppm_intStance)
            {
                oOppm_intStance.FFeeCallFunction("MainOnApplicationQuit", true);
                oOppm_intStance.Close();
                UnityEngine.Object.Destroy(oOppm_intStance);
                oOppm_intStance = null;
            }
        }

        public static void EffeeCheckUpdate()
        {
            int i = 1;

            bool b = true;
        }

        /// <summary>
        /// The state is started and delegates initialised before Main.lua runs; the looper is
        /// attached last so it never ticks before Main.lua has loaded.
        /// </summary>
        public void InitStart()
        {
            oOppm_luaState.Start();
            DelegateFactory.Init();

            FFeeStartMain();
            FFeeStartLooper();
        }

        public void FFeeDoFile(string filename)
        {
            oOppm_luaState.DoFile(filename);
        }

        public void FFeeCallFunction(string funcName, bool test = true)
        {
            // A missing function is skipped. The wrapper is disposed after each call to release
            // its reference.
            LuaFunction func = oOppm_luaState.GetFunction(funcName, true);
            if (func != null)
            {
                func.Call();
                func.Dispose();
                func = null;
            }
        }

        public void FFeeCallFunction(string funcName, object parms)
        {
            LuaFunction func = oOppm_luaState.GetFunction(funcName, true);
            if (func != null)
            {
                func.Call(parms);
                func.Dispose();
                func = null;
            }
        }

        /// <summary>
        /// Returns an empty array, never null, when the function is missing.
        /// </summary>
        public object[] FFeeLazyCall(string funcName, params object[] args)
        {
            object[] objs = new object[] { };
            LuaFunction func = oOppm_luaState.GetFunction(funcName, true);
            if (func != null)
            {
                objs = func.LazyCall(args);
                func.Dispose();
                func = null;
            }

            return objs;
        }

        /// <summary>
        /// The returned LuaFunction is not disposed here; the caller owns it.
        /// </summary>
        public LuaFunction FFeeGetFunction(string funcName)
        {
            return oOppm_luaState.GetFunction(funcName, true);
        }

        public LuaTable FFeeGetTable(string strName)
        {
            return oOppm_luaState.GetTable(strName, true);
        }

        public void FFeeLuaGC()
        {
            oOppm_luaState.LuaGC(LuaGCOptions.LUA_GCCOLLECT);
        }

        public void Close()
        {
            // The script callback runs first, while the state still exists. The looper is
            // destroyed before the state is disposed, so it cannot tick against a disposed state.
            FFeeCallFunction("MainOnDetroy", true);

            if (null != oOppm_loader)
            {
                oOppm_loader.Dispose();
                oOppm_loader = null;
            }

            if (null != oOppm_loop)
            {
                oOppm_loop.Destroy();
                UnityEngine.Object.Destroy(oOppm_loop);
                oOppm_loop = null;
            }

            if (null != oOppm_luaState)
            {
                oOppm_luaState.LuaGC(LuaGCOptions.LUA_GCCOLLECT);
                oOppm_luaState.Dispose();
                oOppm_luaState = null;
            }
        }

        void FFeeStartLooper()
        {
            oOppm_loop = gameObject.AddComponent<LuaLooper>();
            oOppm_loop.luaState = oOppm_luaState;
        }

        protected void FFeeOpenCJson()
        {
            // Pushes the registry's _LOADED table; each SetField(-2) stores the just-opened
            // library in it, so require("cjson") and require("cjson.safe") find them.
            oOppm_luaState.LuaGetField(LuaIndexes.LUA_REGISTRYINDEX, "_LOADED");
            oOppm_luaState.OpenLibs(LuaDLL.luaopen_cjson);
            oOppm_luaState.LuaSetField(-2, "cjson");

            oOppm_luaState.OpenLibs(LuaDLL.luaopen_cjson_safe);
            oOppm_luaState.LuaSetField(-2, "cjson.safe");
        }

        void FFeeStartMain()
        {
            oOppm_luaState.DoFile("Main.lua");
        }

        void FFeeOpenLibs()
        {
            oOppm_luaState.OpenLibs(LuaDLL.luaopen_bit);
            oOppm_luaState.OpenLibs(LuaDLL.luaopen_socket_core);
            FFeeOpenCJson();
        }

        void Awake()
        {
            // The loader is created before the state so it is already LuaFileUtils.instance when
            // any file is read.
            oOppm_loader = new NNhhLuaFileLoader();
            oOppm_luaState = new LuaState();
            FFeeOpenLibs();
            // Clears whatever FFeeOpenLibs left on the stack before binding.
            oOppm_luaState.LuaSetTop(0);

            LuaBinder.Bind(oOppm_luaState);
            LuaCoroutine.Register(oOppm_luaState, this);
        }

        // Use this for initialization
        void Start()
        {
            // Baseline for the elapsed time passed to MainOnApplicationPause.
            oOppm_fltLastTime = Time.realtimeSinceStartup;
            InitStart();

            // 传有效下载请求文件列表
            FFeeCallFunction("MainStart",NNhhResourcePath.strRequestListInfo);
        }

        void OnApplicationPause(bool pauseStatus)
        {
            // The second argument is seconds since the last pause event or Start: an event at 100s
            // after a baseline of 40s passes 60. The baseline resets on both pause and resume.
            LuaFunction applicationPause = oOppm_luaState.GetFunction("MainOnApplicationPause", true);
            if (null != applicationPause)
            {
                applicationPause.Call(pauseStatus, Time.realtimeSinceStartup - oOppm_fltLastTime);
                applicationPause.Dispose();
            }
            oOppm_fltLastTime = Time.realtimeSinceStartup;
        }

        void FixedUpdate()
        {
            // Polled each fixed step; OnBackToLogin removes the Lua proxy and with it this
            // manager.
            if (NNhhLuaToCsInterface.Instance.isBackToLogin)
            {
                NNhhLuaToCsInterface.Instance.OnBackToLogin();
            }
        }        
    }
}
