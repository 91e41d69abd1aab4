/*
 * Extension methods that read and write LuaTable entries by key or index with direct casts. The
 * numeric getters unbox the stored value as double before converting it, and the Get* helpers
 * return a default when the entry is null.
 */
using UnityEngine;

using LuaInterface;

namespace Soldevio.Core
{
public static class LuaTableExTools
{
	public static LuaTable GetTable(this LuaTable luatb, string key)
	{
		// A null entry gives null; a non-table value throws InvalidCastException.
		return (LuaTable)luatb[key];
    }

    public static LuaTable GetTable(this LuaTable luatb, int index)
    {
        return (LuaTable)luatb[index];
    }

    public static T GetValue<T>(this LuaTable luatb, int index)
    {
        return (T)luatb[index];
    }

    public static T GetValue<T>(this LuaTable luatb, string key)
    {
        return (T)luatb[key];
    }

    public static LuaTable GetOrNewTable(this LuaTable luatb, string key)
    {
        object oldTb = luatb[key];
        if (null == oldTb)
        {
            // AddTable creates the table in Lua, which is then read back through the indexer so a
            // LuaTable reference is returned.
            luatb.AddTable(key);
        }
        else
        {
            return (LuaTable)oldTb;
        }

        return (LuaTable)luatb[key];
    }

    public static LuaTable GetOrNewTable(this LuaTable luatb, int index)
    {
        object oldTb = luatb[index];
        if (null == oldTb)
        {
            luatb.AddTable(index);
        }
        else
        {
            return (LuaTable)oldTb;
        }
        return (LuaTable)luatb[index];
    }

    public static float GetFloat(this LuaTable luatb, string key, float delf = 0)
    {
        object oldTb = luatb[key];
        if (null == oldTb)
        {
            return delf;
        }
        else
        {
            // The entry must be a boxed double or the unbox throws. For example, 3.0 gives 3f.
            return (float)(double)luatb[key];
        }
    }

    public static int GetInt(this LuaTable luatb, string key, int delf = 0)
    {
        object oldTb = luatb[key];
        if (null == oldTb)
        {
            return delf;
        }
        else
        {
            // The conversion truncates toward zero, so 2.9 gives 2 and -2.9 gives -2.
            return (int)(double)luatb[key];
        }
    }

    public static double GetDouble(this LuaTable luatb, string key, double delf = 0)
    {
        object oldTb = luatb[key];
        if (null == oldTb)
        {
            return delf;
        }
        else
        {
            return (double)luatb[key];
        }
    }

    public static string GetString(this LuaTable luatb, string key, string delf = null)
    {
        object oldTb = luatb[key];
        if (null == oldTb)
        {
            return delf;
        }
        else
        {
            // A non-string value throws InvalidCastException instead of returning the default.
            return (string)luatb[key];
        }
    }

    public static void Set(this LuaTable luatb, string key, object value)
    {
        luatb[key] = value;
    }
}
}
