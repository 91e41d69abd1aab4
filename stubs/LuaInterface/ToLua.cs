// Stand-in for ToLua's LuaDLL and ToLua helpers over KeraLua: value conversion, objects pushed to
// Lua and read back, argument checks, and the cjson, bit and socket.core libraries (cjson hands on
// to LitJson).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using KeraLua;
using LitJson;

namespace LuaInterface
{
    public static class LuaDLL
    {
        [ThreadStatic] internal static string s_error;

        public static int lua_gettop(IntPtr L) { return Lua.FromIntPtr(L).GetTop(); }

        public static void lua_pushstring(IntPtr L, string s) { Lua.FromIntPtr(L).PushString(s); }

        public static void lua_pushinteger(IntPtr L, long n) { Lua.FromIntPtr(L).PushInteger(n); }

        public static double luaL_checknumber(IntPtr L, int pos)
        {
            Lua l = Lua.FromIntPtr(L);
            if (!l.IsNumber(pos)) throw ToLua.ArgError(l, pos, "number");
            return l.ToNumber(pos);
        }

        /// <summary>Hands msg back as a Lua error, raised by the Lua wrapper of the calling function.</summary>
        public static int luaL_throw(IntPtr L, string msg)
        {
            s_error = msg;
            return 0;
        }

        public static int toluaL_exception(IntPtr L, Exception e) { return luaL_throw(L, e.Message); }

        public static int luaopen_cjson(IntPtr L) { return OpenJson(L, false); }

        public static int luaopen_cjson_safe(IntPtr L) { return OpenJson(L, true); }

        static int OpenJson(IntPtr p, bool safe)
        {
            Lua l = Lua.FromIntPtr(p);
            l.NewTable();
            ToLua.PushFunction(l, s =>
            {
                Lua sl = Lua.FromIntPtr(s);
                JsonWriter w = new JsonWriter();
                WriteJson(sl, 1, w, 0);
                sl.PushString(w.ToString());
                return 1;
            }, safe);
            l.SetField(-2, "encode");
            ToLua.PushFunction(l, s =>
            {
                Lua sl = Lua.FromIntPtr(s);
                PushJson(sl, JsonMapper.ToObject(ToLua.CheckString(s, 1)));
                return 1;
            }, safe);
            l.SetField(-2, "decode");
            return 1;
        }

        static void PushJson(Lua l, JsonData d)
        {
            // JSON null decodes to nil here, leaving a hole in an array or an absent key, whereas
            // cjson gives its cjson.null sentinel.
            if (d == null) l.PushNil();
            else if (d.IsBoolean) l.PushBoolean((bool)d);
            else if (d.IsString) l.PushString((string)d);
            else if (d.IsInt) l.PushInteger((int)d);
            else if (d.IsLong) l.PushInteger((long)d);
            else if (d.IsDouble) l.PushNumber((double)d);
            else
            {
                l.NewTable();
                if (d.IsArray) for (int i = 0; i < d.Count; i++) { PushJson(l, d[i]); l.RawSetInteger(-2, i + 1); }
                else foreach (string key in d.Keys) { PushJson(l, d[key]); l.SetField(-2, key); }
            }
        }

        static void WriteJson(Lua l, int idx, JsonWriter w, int depth)
        {
            if (depth > 100) throw new LuaException("Cannot serialise, excessive nesting");
            idx = l.AbsIndex(idx);
            switch (l.Type(idx))
            {
                case LuaType.Nil: w.Write(null); break;
                case LuaType.Boolean: w.Write(l.ToBoolean(idx)); break;
                case LuaType.Number:
                    if (l.IsInteger(idx)) w.Write(l.ToInteger(idx)); else w.Write(l.ToNumber(idx));
                    break;
                case LuaType.String: w.Write(l.ToString(idx)); break;
                case LuaType.Table:
                    int n = (int)l.RawLen(idx);
                    bool isArray = true;
                    l.PushNil();
                    while (l.Next(idx))
                    {
                        if (!l.IsInteger(-2) || l.ToInteger(-2) < 1 || l.ToInteger(-2) > n) isArray = false;
                        l.Pop(1);
                    }
                    if (isArray && n > 0)
                    {
                        w.WriteArrayStart();
                        for (int i = 1; i <= n; i++) { l.RawGetInteger(idx, i); WriteJson(l, -1, w, depth + 1); l.Pop(1); }
                        w.WriteArrayEnd();
                        break;
                    }
                    w.WriteObjectStart();
                    l.PushNil();
                    while (l.Next(idx))
                    {
                        l.PushCopy(-2);
                        w.WritePropertyName(l.ToString(-1));
                        l.Pop(1);
                        WriteJson(l, -1, w, depth + 1);
                        l.Pop(1);
                    }
                    w.WriteObjectEnd();
                    break;
                default: throw new LuaException("Cannot serialise " + l.TypeName(idx) + ": type not supported");
            }
        }

        /// <summary>
        /// Offers only tobit, band, bor, bxor, bnot, lshift and rshift; LuaBitOp's bit also has
        /// tohex, arshift, rol, ror and bswap.
        /// </summary>
        const string BitLib = @"
local function t(x) x = math.floor(x) & 0xffffffff if x >= 0x80000000 then x = x - 0x100000000 end return x end
local function fold(op) return function(a, ...) local r = t(a) for _, b in ipairs({...}) do r = t(op(r, t(b))) end return r end end
bit = { tobit = t, band = fold(function(a, b) return a & b end), bor = fold(function(a, b) return a | b end),
  bxor = fold(function(a, b) return a ~ b end), bnot = function(a) return t(~t(a)) end,
  lshift = function(a, n) return t(t(a) << (n & 31)) end, rshift = function(a, n) return t((t(a) & 0xffffffff) >> (n & 31)) end }
return bit";

        public static int luaopen_bit(IntPtr L)
        {
            Lua l = Lua.FromIntPtr(L);
            l.LoadString(BitLib, "bit");
            l.Call(0, 1);
            return 1;
        }

        public static int luaopen_socket_core(IntPtr L)
        {
            Lua l = Lua.FromIntPtr(L);
            // Only gettime is provided; LuaSocket's socket.core also has tcp, udp, select and
            // sleep, among others.
            l.NewTable();
            ToLua.PushFunction(l, s =>
            {
                Lua.FromIntPtr(s).PushNumber((DateTime.UtcNow - DateTime.UnixEpoch).TotalSeconds);
                return 1;
            });
            l.SetField(-2, "gettime");
            l.PushCopy(-1);
            l.SetGlobal("socket");
            return 1;
        }
    }

    public static class ToLua
    {
        static readonly Dictionary<LuaCSFunction, KeraLua.LuaFunction[]> s_functions = new Dictionary<LuaCSFunction, KeraLua.LuaFunction[]>();
        static readonly List<object> s_objects = new List<object>();
        internal static readonly Dictionary<IntPtr, LuaState> s_states = new Dictionary<IntPtr, LuaState>();

        /// <summary>
        /// Pushes f wrapped so that an error it hands back (luaL_throw, or any exception) is raised
        /// in Lua; with safe, the wrapper returns nil and the message instead.
        /// </summary>
        internal static void PushFunction(Lua l, LuaCSFunction f, bool safe = false)
        {
            KeraLua.LuaFunction[] kf;
            if (!s_functions.TryGetValue(f, out kf))
            {
                kf = new KeraLua.LuaFunction[] { p => Dispatch(p, f, false), p => Dispatch(p, f, true) };
                s_functions[f] = kf;
            }
            l.GetGlobal("_tolua");
            l.GetField(-1, "wrap");
            l.Remove(-2);
            l.PushCFunction(kf[safe ? 1 : 0]);
            l.Call(1, 1);
        }

        static int Dispatch(IntPtr p, LuaCSFunction f, bool safe)
        {
            int n = 0;
            LuaDLL.s_error = null;
            try { n = f(p); }
            catch (Exception e) { LuaDLL.s_error = e.Message; }
            string error = LuaDLL.s_error;
            LuaDLL.s_error = null;
            if (error == null) return n;
            Lua l = Lua.FromIntPtr(p);
            l.SetTop(0);
            if (safe) l.PushNil();
            else
            {
                l.GetGlobal("_tolua");
                l.GetField(-1, "E");
                l.Remove(-2);
            }
            l.PushString(error);
            return 2;
        }

        internal static LuaException ArgError(Lua l, int pos, string expected)
        {
            return new LuaException(string.Format("bad argument #{0} ({1} expected, got {2})", pos, expected, l.TypeName(pos)));
        }

        static LuaState StateOf(Lua l) { return s_states[l.MainThread.Handle]; }

        internal static void Push(Lua l, object o)
        {
            if (o == null || (o is UnityEngine.Object && (UnityEngine.Object)o == null)) l.PushNil();
            else if (o is bool) l.PushBoolean((bool)o);
            else if (o is string) l.PushString((string)o);
            else if (o is byte[]) l.PushBuffer((byte[])o);
            else if (o is int || o is long || o is short || o is byte || o is uint) l.PushInteger(Convert.ToInt64(o));
            else if (o is float || o is double || o is decimal) l.PushNumber(Convert.ToDouble(o));
            else if (o is LuaBaseRef) ((LuaBaseRef)o).Push();
            else if (o is LuaNewTable) l.NewTable();
            else PushObject(l, o);
        }

        static void PushObject(Lua l, object o)
        {
            int id = s_objects.IndexOf(o);
            if (id < 0) { id = s_objects.Count; s_objects.Add(o); }
            Marshal.WriteInt32(l.NewUserData(4), id);
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                if (l.GetField((int)LuaRegistry.Index, t.FullName) == LuaType.Table) break;
                l.Pop(1);
            }
            if (l.Type(-1) != LuaType.Table) l.GetField((int)LuaRegistry.Index, "_tolua_object");
            l.SetMetaTable(-2);
        }

        internal static object ToVar(Lua l, int idx)
        {
            switch (l.Type(idx))
            {
                case LuaType.Boolean: return l.ToBoolean(idx);
                case LuaType.Number: return l.ToNumber(idx);
                case LuaType.String: return l.ToString(idx, false);
                case LuaType.Table:
                case LuaType.Function:
                    l.PushCopy(idx);
                    LuaBaseRef r = l.Type(idx) == LuaType.Table ? (LuaBaseRef)new LuaTable() : new LuaFunction();
                    r.m_state = StateOf(l);
                    r.m_ref = l.Ref(LuaRegistry.Index);
                    return r;
                case LuaType.UserData:
                    if (l.GetMetaField(idx, "__tolua") == LuaType.Nil) return null;
                    l.Pop(1);
                    return s_objects[Marshal.ReadInt32(l.ToUserData(idx))];
            }
            return null;
        }

        public static int op_ToString(IntPtr L)
        {
            object o = ToVar(Lua.FromIntPtr(L), 1);
            Lua.FromIntPtr(L).PushString(o == null ? "null" : o.ToString());
            return 1;
        }

        public static void PushObject(IntPtr L, object o) { Push(Lua.FromIntPtr(L), o); }

        public static void Push(IntPtr L, UnityEngine.Object o) { Push(Lua.FromIntPtr(L), o); }

        public static void CheckArgsCount(IntPtr L, int count)
        {
            int n = Lua.FromIntPtr(L).GetTop();
            if (n != count) throw new LuaException(string.Format("no overload for method takes '{0}' arguments", n));
        }

        public static string CheckString(IntPtr L, int pos)
        {
            Lua l = Lua.FromIntPtr(L);
            if (l.IsNil(pos)) return null;
            if (!l.IsStringOrNumber(pos)) throw ArgError(l, pos, "string");
            return l.ToString(pos, false);
        }

        public static object CheckObject(IntPtr L, int pos, Type type)
        {
            Lua l = Lua.FromIntPtr(L);
            if (l.IsNil(pos)) return null;
            object o = ToVar(l, pos);
            if (!type.IsInstanceOfType(o)) throw ArgError(l, pos, type.Name);
            return o;
        }
    }
}
