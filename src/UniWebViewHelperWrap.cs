/// <summary>
/// Exposes the static helpers of UniWebViewHelper to Lua through ToLua. Register builds the Lua
/// class table, binding a constructor, two functions and three read-only properties to static
/// callbacks here. Each callback reads and checks its arguments from the Lua stack, calls the
/// matching C# member and pushes one value. It then returns 1, the number of results Lua receives.
/// Any C# exception is caught and passed to toluaL_exception, so it surfaces as a Lua error and
/// does not escape across the native callback boundary.
/// </summary>
public class UniWebViewHelperWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		// Every registration between BeginClass and EndClass goes into this class table, so
		// EndClass must come after the last one.
		L.BeginClass(typeof(UniWebViewHelper), typeof(System.Object), null);
		L.RegFunction("streamingAssetURLForPath", streamingAssetURLForPath);
		L.RegFunction("CreateUniWebView", CreateUniWebView);
		L.RegFunction("New", _CreateUniWebViewHelper);
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		// A null setter leaves the property readable from Lua while any assignment to it is
		// rejected.
		L.RegVar("screenHeight", get_screenHeight, null);
		L.RegVar("screenWidth", get_screenWidth, null);
		L.RegVar("screenScale", get_screenScale, null);
		L.EndClass();
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int _CreateUniWebViewHelper(System.IntPtr L)
	{
		try
		{
			int count = LuaInterface.LuaDLL.lua_gettop(L);

			// Only a call with no arguments builds an instance; passing anything raises a Lua
			// error instead.
			if (count == 0)
			{
				UniWebViewHelper obj = new UniWebViewHelper();
				LuaInterface.ToLua.PushObject(L, obj);
				return 1;
			}
			else
			{
				return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to ctor method: UniWebViewHelper.New");
			}
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int streamingAssetURLForPath(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			System.String arg0 = LuaInterface.ToLua.CheckString(L, 1);
			System.String o = UniWebViewHelper.streamingAssetURLForPath(arg0);
			LuaInterface.LuaDLL.lua_pushstring(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int CreateUniWebView(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 6);
			UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaInterface.ToLua.CheckObject(L, 1, typeof(UnityEngine.GameObject));
			System.String arg1 = LuaInterface.ToLua.CheckString(L, 2);
			// luaL_checknumber yields a double, and the int cast truncates toward zero, so 10.7
			// becomes 10 and -2.5 becomes -2.
			int arg2 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 3);
			int arg3 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 4);
			int arg4 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 5);
			int arg5 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 6);
			UniWebView o = UniWebViewHelper.CreateUniWebView(arg0, arg1, arg2, arg3, arg4, arg5);
			// The cast to UnityEngine.Object picks the Push overload for Unity objects.
			LuaInterface.ToLua.Push(L, (UnityEngine.Object)o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_screenHeight(System.IntPtr L)
	{
		try
		{
			LuaInterface.LuaDLL.lua_pushinteger(L, UniWebViewHelper.screenHeight);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_screenWidth(System.IntPtr L)
	{
		try
		{
			LuaInterface.LuaDLL.lua_pushinteger(L, UniWebViewHelper.screenWidth);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_screenScale(System.IntPtr L)
	{
		try
		{
			LuaInterface.LuaDLL.lua_pushinteger(L, UniWebViewHelper.screenScale);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
}
