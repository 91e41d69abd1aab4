using LuaInterface;

/// <summary>
/// Registers the project's wraps with a Lua state.
/// </summary>
public static class LuaBinder
{
    public static void Bind(LuaState L)
    {
        UniWebViewHelperWrap.Register(L);
    }
}
