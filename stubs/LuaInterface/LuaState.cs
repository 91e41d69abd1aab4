// Stand-in for ToLua's LuaInterface API, handing on to KeraLua (real Lua 5.4). A C# function
// registered here never raises a Lua error itself: it hands the error back to a Lua wrapper,
// which raises it on the Lua side, so no error unwinds through managed frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using KeraLua;

namespace LuaInterface
{
    public delegate int LuaCSFunction(IntPtr L);

    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type) { }
    }

    public enum LuaGCOptions { LUA_GCSTOP = 0, LUA_GCRESTART = 1, LUA_GCCOLLECT = 2 }

    public static class LuaIndexes
    {
        /// <summary>
        /// Lua 5.4's registry pseudo-index, as KeraLua uses here; ToLua, built on LuaJIT, has
        /// -10000.
        /// </summary>
        public const int LUA_REGISTRYINDEX = -1001000;
    }

    public class LuaException : Exception
    {
        public LuaException(string message) : base(message) { }
    }

    public class LuaState : IDisposable
    {
        const string Prelude = @"
local E = {}
local function chk(a, ...) if a == E then error((...), 2) end return a, ... end
_tolua = { E = E, traceback = debug.traceback }
function print(...) local t = table.pack(...) for i = 1, t.n do t[i] = tostring(t[i]) end _tolua.log(table.concat(t, '\t')) end
function _tolua.wrap(f) return function(...) return chk(f(...)) end end
function _tolua.class(name, T, get, set)
  T.__tolua = true
  T.__index = function(o, k) local v = rawget(T, k) if v ~= nil then return v end local g = get[k] if g then return g(o) end end
  T.__newindex = function(o, k, v) local s = set[k] if s then s(o, v) else error('field ' .. tostring(k) .. ' can not be set', 2) end end
  setmetatable(T, { __index = function(t, k) local g = get[k] if g then return g() end end,
    __newindex = function(t, k, v) local s = set[k] if s then s(v) else rawset(t, k, v) end end })
  _G[name] = T
end
debug.getregistry()._tolua_object = { __tolua = true, __tostring = function(o) return _tolua.tostring(o) end }
table.insert(package.searchers, 2, function(name)
  local b = _tolua.read(name) if b == nil then return '\n\tno file ' .. name end return load(b, '@' .. name)
end)
function coroutine.start(f, ...) local co = coroutine.create(f) local ok, e = coroutine.resume(co, ...) if not ok then error(e, 2) end return co end
function coroutine.wait(t) local co = coroutine.running()
  _tolua.wait(t, function() local ok, e = coroutine.resume(co) if not ok then error(e) end end) return coroutine.yield() end
";
        internal Lua L;
        string m_className;
        Type m_classType;

        public LuaState()
        {
            L = new Lua(true);
            L.Encoding = System.Text.Encoding.UTF8;
            ToLua.s_states[L.Handle] = this;
            L.DoString(Prelude);
            L.GetGlobal("_tolua");
            PushFunction(ReadModule);
            L.SetField(-2, "read");
            PushFunction(ToLua.op_ToString);
            L.SetField(-2, "tostring");
            PushFunction(p =>
            {
                UnityEngine.Debug.Log(Lua.FromIntPtr(p).ToString(1, false));
                return 0;
            });
            L.SetField(-2, "log");
            L.Pop(1);
        }

        /// <summary>
        /// Does nothing here, whereas ToLua's Start loads its base Lua libraries before scripts are
        /// run.
        /// </summary>
        public void Start() { }

        static int ReadModule(IntPtr p)
        {
            Lua l = Lua.FromIntPtr(p);
            byte[] bytes = LuaFileUtils.instance == null ? null : LuaFileUtils.instance.ReadFile(l.ToString(1).Replace('.', '/') + ".lua");
            if (bytes == null) l.PushNil(); else l.PushBuffer(bytes);
            return 1;
        }

        public void DoFile(string fileName)
        {
            byte[] bytes = LuaFileUtils.instance.ReadFile(fileName);
            int top = L.GetTop();
            PushTraceback();
            // A file ReadFile cannot find runs as an empty chunk and nothing is thrown, whereas
            // ToLua's DoFile throws a LuaException saying it cannot open the file.
            if (L.LoadBuffer(bytes ?? new byte[0], "@" + fileName) != LuaStatus.OK || L.PCall(0, 0, top + 1) != LuaStatus.OK)
            {
                string msg = L.ToString(-1);
                L.SetTop(top);
                throw new LuaException(msg);
            }
            L.SetTop(top);
        }

        internal void PushTraceback()
        {
            L.GetGlobal("_tolua");
            L.GetField(-1, "traceback");
            L.Remove(-2);
        }

        object GetPath(string name, bool beLogMiss, LuaType type)
        {
            L.PushGlobalTable();
            foreach (string part in name.Split('.'))
            {
                if (L.Type(-1) != LuaType.Table) break;
                L.GetField(-1, part);
                L.Remove(-2);
            }
            object result = L.Type(-1) == type ? ToLua.ToVar(L, -1) : null;
            L.Pop(1);
            if (result == null && beLogMiss) UnityEngine.Debug.LogWarning("Lua " + type + " " + name + " not exists");
            return result;
        }

        public LuaFunction GetFunction(string name, bool beLogMiss = true) { return (LuaFunction)GetPath(name, beLogMiss, LuaType.Function); }

        public LuaTable GetTable(string name, bool beLogMiss = true) { return (LuaTable)GetPath(name, beLogMiss, LuaType.Table); }

        public void LuaGC(LuaGCOptions what, int data = 0) { L.GarbageCollector((LuaGC)what, data); }

        public void LuaGetField(int index, string key) { L.GetField(index, key); }

        public void LuaSetField(int index, string key) { L.SetField(index, key); }

        public void LuaSetTop(int newTop) { L.SetTop(newTop); }

        /// <summary>Runs a library's open function, leaving what it returns on the stack.</summary>
        public void OpenLibs(LuaCSFunction open)
        {
            PushFunction(open);
            L.Call(0, 1);
        }

        internal void PushFunction(LuaCSFunction f) { ToLua.PushFunction(L, f); }

        /// <summary>
        /// baseType is ignored here, so a registered class is not chained to its base class; in
        /// ToLua it links the class's metatable to the base class's.
        /// </summary>
        public void BeginClass(Type t, Type baseType, string name = null)
        {
            m_classType = t;
            m_className = name ?? t.Name;
            L.NewTable();
            L.NewTable();
            L.NewTable();
        }

        public void RegFunction(string name, LuaCSFunction func)
        {
            PushFunction(func);
            L.SetField(-4, name);
        }

        public void RegVar(string name, LuaCSFunction get, LuaCSFunction set)
        {
            PushFunction(get);
            L.SetField(-3, name);
            if (set != null)
            {
                PushFunction(set);
                L.SetField(-2, name);
            }
        }

        public void EndClass()
        {
            L.PushCopy(-3);
            L.SetField((int)LuaRegistry.Index, m_classType.FullName);
            L.GetGlobal("_tolua");
            L.GetField(-1, "class");
            L.Remove(-2);
            L.PushString(m_className);
            L.Rotate(-5, 2);
            L.Call(4, 0);
        }

        public void Dispose()
        {
            if (L != null) { ToLua.s_states.Remove(L.Handle); L.Close(); }
            L = null;
        }
    }

    public abstract class LuaBaseRef : IDisposable
    {
        internal LuaState m_state;
        internal int m_ref;

        internal void Push() { m_state.L.RawGetInteger(LuaRegistry.Index, m_ref); }

        public void Dispose()
        {
            if (m_state != null && m_state.L != null && m_ref > 0) m_state.L.Unref(LuaRegistry.Index, m_ref);
            m_ref = 0;
        }
    }

    public class LuaFunction : LuaBaseRef
    {
        public void Call(params object[] args) { Invoke(args, 0); }

        public object[] LazyCall(params object[] args) { return Invoke(args, -1); }

        object[] Invoke(object[] args, int nResults)
        {
            Lua L = m_state.L;
            int top = L.GetTop();
            m_state.PushTraceback();
            Push();
            args = args ?? new object[] { null };
            foreach (object a in args) ToLua.Push(L, a);
            if (L.PCall(args.Length, nResults, top + 1) != LuaStatus.OK)
            {
                string msg = L.ToString(-1);
                L.SetTop(top);
                throw new LuaException(msg);
            }
            object[] results = new object[L.GetTop() - top - 1];
            for (int i = 0; i < results.Length; i++) results[i] = ToLua.ToVar(L, top + 2 + i);
            L.SetTop(top);
            return results;
        }
    }

    public class LuaTable : LuaBaseRef
    {
        object Get(Action<Lua> pushKey)
        {
            Lua L = m_state.L;
            Push();
            pushKey(L);
            L.GetTable(-2);
            object v = ToLua.ToVar(L, -1);
            L.Pop(2);
            return v;
        }

        void Set(Action<Lua> pushKey, object value)
        {
            Lua L = m_state.L;
            Push();
            pushKey(L);
            ToLua.Push(L, value);
            L.SetTable(-3);
            L.Pop(1);
        }

        public object this[string key]
        {
            get { return Get(l => l.PushString(key)); }
            set { Set(l => l.PushString(key), value); }
        }

        public object this[int index]
        {
            get { return Get(l => l.PushInteger(index)); }
        }

        public void AddTable(string key) { Set(l => l.PushString(key), new LuaNewTable()); }

        public void AddTable(int index) { Set(l => l.PushInteger(index), new LuaNewTable()); }
    }

    internal class LuaNewTable { }

    public class LuaFileUtils
    {
        public static LuaFileUtils instance;
        public bool beZip;
        protected Dictionary<string, UnityEngine.AssetBundle> zipMap = new Dictionary<string, UnityEngine.AssetBundle>();

        public LuaFileUtils() { instance = this; }

        public void AddSearchBundle(string name, UnityEngine.AssetBundle bundle) { zipMap[name] = bundle; }

        /// <summary>
        /// Reads fileName only as a path on disk; beZip and the bundles given to AddSearchBundle
        /// are never consulted, while ToLua's ReadFile searches its Lua paths and, with beZip,
        /// those bundles.
        /// </summary>
        public virtual byte[] ReadFile(string fileName)
        {
            return System.IO.File.Exists(fileName) ? System.IO.File.ReadAllBytes(fileName) : null;
        }

        public virtual void Dispose()
        {
            zipMap.Clear();
            if (instance == this) instance = null;
        }
    }

    /// <summary>Calls the Lua globals Update, LateUpdate and FixedUpdate each frame where they exist.</summary>
    public class LuaLooper : UnityEngine.MonoBehaviour
    {
        public LuaState luaState;

        void Call(string name, params object[] args)
        {
            if (luaState == null || luaState.L == null) return;
            LuaFunction f = luaState.GetFunction(name, false);
            if (f == null) return;
            f.Call(args);
            f.Dispose();
        }

        /// <summary>
        /// Passes deltaTime as both arguments; ToLua's looper passes Time.unscaledDeltaTime as the
        /// second.
        /// </summary>
        void Update() { Call("Update", UnityEngine.Time.deltaTime, UnityEngine.Time.deltaTime); }
        void LateUpdate() { Call("LateUpdate"); }
        void FixedUpdate() { Call("FixedUpdate", UnityEngine.Time.fixedDeltaTime); }

        public void Destroy() { luaState = null; }
    }

    /// <summary>Lets coroutine.wait(seconds) in Lua wait on the given MonoBehaviour.</summary>
    public static class LuaCoroutine
    {
        public static void Register(LuaState state, UnityEngine.MonoBehaviour behaviour)
        {
            state.L.GetGlobal("_tolua");
            state.PushFunction(p =>
            {
                Lua l = Lua.FromIntPtr(p);
                float seconds = (float)LuaDLL.luaL_checknumber(p, 1);
                LuaFunction resume = (LuaFunction)ToLua.ToVar(l, 2);
                behaviour.StartCoroutine(Wait(state, seconds, resume));
                return 0;
            });
            state.L.SetField(-2, "wait");
            state.L.Pop(1);
        }

        static IEnumerator Wait(LuaState state, float seconds, LuaFunction resume)
        {
            yield return new UnityEngine.WaitForSeconds(seconds);
            if (state.L != null) resume.Call();
            resume.Dispose();
        }
    }
}
