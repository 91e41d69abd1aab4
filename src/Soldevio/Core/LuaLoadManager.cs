/*
 * Hosts the Lua runtime and its script loading. Registering LuaProxy calls LuaLoadManager.New,
 * which adds the component to the "LuaManager" object once ShaderManager initialisation calls
 * back. Awake then builds the file loader and a LuaState, opens bit, socket and cjson, and binds
 * C# types. Start runs Main.lua, attaches a LuaLooper and calls MainStart. Unregistering calls
 * MainOnApplicationQuit and then Close, which runs MainOnDetroy and disposes the loader, looper
 * and state in that order. LuaFileLoader serves script bytes from disk first and otherwise from
 * WaitForCopyLua.
 */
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
    public class LuaFileLoader : LuaFileUtils
    {
        public LuaFileLoader()
        {
            // Each construction replaces the global LuaFileUtils.instance, so the loader made last
            // (in Awake) is the one the state uses.
            LuaFileUtils.instance = this;
            beZip = true;
        }

        public static void InsertLuaScript(byte[] content, string key)
        {
            // Duplicate keys are ignored, so the first content inserted for a key is kept.
            if (!m_dicScript.ContainsKey(key))
            {
                m_dicScript.Add(key, content);
            }
        }

        //手机只能这使用绝对路径
        public void AddBundle(string bundleName)
        {
            // The full path is AppConst.DataPath plus the lower-cased name. A missing file or a
            // failed load is silently skipped.
            string fullPath = AppConst.DataPath + bundleName.ToLower();
            if (File.Exists(fullPath))
            {
                AssetBundle bundle = AssetBundle.LoadFromFile(fullPath);
                if (bundle != null)
                {
                    // The "lua/" prefix is stripped before the bundle is registered, so "lua/foo"
                    // is searched as "foo".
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
            // 去掉后缀
            if (fileName.EndsWith(".lua"))
            {
                // The extension is stripped, so "ui/Main.lua" becomes "ui/Main" before the path
                // lookup.
                fileName = fileName.Substring(0, fileName.Length - 4);
            }

            // Lookup order: a file on disk wins, then WaitForCopyLua; when neither is
            // available the result is an empty array, never null.
            string strPath = ResourcePath.GetLuaFilePath(fileName);//小写后缀
            if (File.Exists(strPath))
            {
                return File.ReadAllBytes(strPath);
            }
            // 移动到：WaitForCopyLua  脚本里去执行.
            if ((null != WaitForCopyLua.Instance))
            {
                fileName = ResourcePath.GetLuaFileName(fileName);
                return WaitForCopyLua.Instance.GetLuaBytes(fileName);
            }

            return new byte[0];
        }

        private static Dictionary<string, byte[]> m_dicScript = new Dictionary<string, byte[]>();
    }
    /// <summary>
    /// Lua对象代理
    /// </summary>
    public class LuaProxy : BasicProxy
    {
        public LuaProxy() : base("Lua")
        {
        }

        //注册方法
        protected override void OnRegister()
        {
            base.OnRegister();
            // Creation is deferred through ShaderManager, so Instance stays null until that
            // callback has run.
            LuaLoadManager.New();
        }
        //销毁
        protected override void OnUnRegister()
        {
            base.OnUnRegister();
            LuaLoadManager.Destroy();
        }

        public void OnIntoGame()
        {
            UpdateProcessView.Destroy();
        }
    }

    /// <summary>
    /// 引擎启动器。
    /// </summary>
    public class LuaLoadManager : MonoBehaviour
    {
        private static LuaLoadManager m_instance = null;
        /// <summary>
        /// Lua state
        /// </summary>
        private LuaState m_luaState = null;
        /// <summary>
        /// 另一个Lua state， 供道具系统使用
        /// </summary>
        private LuaState m_luaState2 = null;

        /// <summary>
        /// 脚本ulua加载器，ios和android
        /// </summary>
        private LuaFileLoader m_loader = null;
        private LuaFileLoader m_loader2 = null;
        private LuaLooper m_loop = null;
        private LuaLooper m_loop2 = null;
        /// <summary>
        /// 上次程序退出的时间
        /// </summary>
        private float m_fltLastTime = 0;
        private float m_fltLastTime2 = 0;

        public static LuaLoadManager Instance
        {
            get
            {
                // Null before New's callback runs and again after Destroy.
                return m_instance;
            }
        }
        
        /// <summary>
        /// 对象创建
        /// </summary>
        public static void New()
        {
            // The component is only added once ShaderManager.Init invokes the callback. A
            // "LuaManager" object must exist, or Find returns null and AddComponent throws.
            Singleton<ShaderManager>.Instance.Init(
                ()=>{
                    GameObject gobj = GameObject.Find("LuaManager");
                    gobj.AddComponent<LiveAndDontDestroy>();
                    m_instance = gobj.AddComponent<LuaLoadManager>();          
                }, true);
        }

        public static void Destroy()
        {
            if (null != m_instance)
            {
                // The quit hook must run before Close disposes the state it lives in.
                m_instance.CallFunction("MainOnApplicationQuit", true);
                m_instance.Close();
                // Only the component is destroyed; the "LuaManager" GameObject stays.
                UnityEngine.Object.Destroy(m_instance);
                m_instance = null;
            }
        }

        public static void CheckUpdate()
        {
        }

        public void InitStart()
        {
            // The order matters: the state is started and delegates registered before Main.lua
            // runs, and the looper is attached only after the main script is loaded.
            m_luaState.Start();
            DelegateFactory.Init();

            StartMain();
            StartLooper();
        }

        public void DoFile(string filename)
        {
            m_luaState.DoFile(filename);
        }

        public void CallFunction(string funcName, bool test = true)
        {
            // A missing function yields null and the call is skipped. The reference is disposed
            // right after the call so it is not held.
            LuaFunction func = m_luaState.GetFunction(funcName, true);
            if (func != null)
            {
                func.Call();
                func.Dispose();
                func = null;
            }
        }

        public void CallFunction(string funcName, object parms)
        {
            LuaFunction func = m_luaState.GetFunction(funcName, true);
            if (func != null)
            {
                func.Call(parms);
                func.Dispose();
                func = null;
            }
        }

        public object[] LazyCall(string funcName, params object[] args)
        {
            // When the function is missing, the result is an empty array rather than null.
            object[] objs = new object[] { };
            LuaFunction func = m_luaState.GetFunction(funcName, true);
            if (func != null)
            {
                objs = func.LazyCall(args);
                func.Dispose();
                func = null;
            }

            return objs;
        }

        public LuaFunction GetFunction(string funcName)
        {
            // Unlike CallFunction, this does not dispose the returned function, so the caller
            // keeps that reference.
            return m_luaState.GetFunction(funcName, true);
        }

        public LuaTable GetTable(string strName)
        {
            return m_luaState.GetTable(strName, true);
        }

        public void LuaGC()
        {
            m_luaState.LuaGC(LuaGCOptions.LUA_GCCOLLECT);
        }

        public void Close()
        {
            // The script's destroy hook is called first, while the state is still alive.
            CallFunction("MainOnDetroy", true);

            if (null != m_loader)
            {
                m_loader.Dispose();
                m_loader = null;
            }

            if (null != m_loop)
            {
                m_loop.Destroy();
                UnityEngine.Object.Destroy(m_loop);
                m_loop = null;
            }

            if (null != m_luaState)
            {
                // A full collection runs before the state is disposed.
                m_luaState.LuaGC(LuaGCOptions.LUA_GCCOLLECT);
                m_luaState.Dispose();
                m_luaState = null;
            }
        }

        void StartLooper()
        {
            m_loop = gameObject.AddComponent<LuaLooper>();
            m_loop.luaState = m_luaState;
        }

        protected void OpenCJson()
        {
            // The registry's _LOADED table is pushed, and each library table left on top is stored
            // into it by LuaSetField(-2, name), so require finds "cjson" and "cjson.safe".
            m_luaState.LuaGetField(LuaIndexes.LUA_REGISTRYINDEX, "_LOADED");
            m_luaState.OpenLibs(LuaDLL.luaopen_cjson);
            m_luaState.LuaSetField(-2, "cjson");

            m_luaState.OpenLibs(LuaDLL.luaopen_cjson_safe);
            m_luaState.LuaSetField(-2, "cjson.safe");
        }

        void StartMain()
        {
            m_luaState.DoFile("Main.lua");
        }

        void OpenLibs()
        {
            m_luaState.OpenLibs(LuaDLL.luaopen_bit);
            m_luaState.OpenLibs(LuaDLL.luaopen_socket_core);
            OpenCJson();
        }

        void Awake()
        {
            m_loader = new LuaFileLoader();
            m_luaState = new LuaState();
            OpenLibs();
            // Clears whatever OpenLibs left on the stack before binding.
            m_luaState.LuaSetTop(0);

            LuaBinder.Bind(m_luaState);
            LuaCoroutine.Register(m_luaState, this);
        }

        // Use this for initialization
        void Start()
        {
            // This is the baseline for the elapsed time passed to the pause hook.
            m_fltLastTime = Time.realtimeSinceStartup;
            InitStart();

            // 传有效下载请求文件列表
            CallFunction("MainStart",ResourcePath.strRequestListInfo);
        }

        void OnApplicationPause(bool pauseStatus)
        {
            LuaFunction applicationPause = m_luaState.GetFunction("MainOnApplicationPause", true);
            if (null != applicationPause)
            {
                // The second argument is the seconds since the last pause change or Start. For
                // example, with Start at 10s and a pause at 70s it receives 60, and a resume at
                // 100s then receives 30.
                applicationPause.Call(pauseStatus, Time.realtimeSinceStartup - m_fltLastTime);
                applicationPause.Dispose();
            }
            m_fltLastTime = Time.realtimeSinceStartup;
        }

        void FixedUpdate()
        {
            // The login-return flag is polled every fixed step, and OnBackToLogin unregisters the
            // proxy that owns this component.
            if (LuaToCsInterface.Instance.isBackToLogin)
            {
                LuaToCsInterface.Instance.OnBackToLogin();
            }
        }        
    }
}
