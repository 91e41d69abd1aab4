/*
 * Tests that start the game and hand control to Lua, driving the Lua state through the
 * LuaLoadManager singleton. Start boots a World and steps frames until "MainStart" is logged. Run
 * writes source to the local Lua file path and executes it, which puts its globals into the
 * running state. The tests then check calls, table access, file lookup order, library bindings,
 * delegate conversion, restarting through back-to-login, and closing the update view.
 */
using System;
using System.IO;
using LuaInterface;
using Soldevio.Core;
using Soldevio.Resource;
using UnityEngine;
using Xunit;

public class LuaTests
{
    static LuaLoadManager Manager { get { return LuaLoadManager.Instance; } }

    /// <summary>Boots to a running Lua state, as the game does after the update.</summary>
    static World Start()
    {
        World w = new World();
        w.Boot();
        Assert.True(w.Frames(() => w.Logged("MainStart")));
        return w;
    }

    static void Run(string name, string code)
    {
        File.WriteAllText(ResourcePath.GetLuaFilePath(name), code);
        Manager.DoFile(name + ".lua");
    }

    [Fact]
    public void TheStartHandsOverToMainLuaAndItsCallbacksRunToTheEnd()
    {
        using World w = Start();
        Assert.True(w.Logged("MainStart (updated) cdn list: " + w.Server.root + "/cdnlist?platform=android&channel=4"));
        Assert.NotNull(AppFacde.Instance.RetrieveProxy<LuaProxy>("Lua"));
        Assert.NotNull(ShaderManager.Instance.GetShader("nx_clip"));
        w.Frames(30);
        GameObject.Find("LuaManager").SendMessage("OnApplicationPause", true);
        string pause = w.Logs.Find(l => l.StartsWith("MainOnApplicationPause true "));
        // The prefix "MainOnApplicationPause true " is 28 characters long, so the number after it
        // is parsed. It must be about 1, and the 30 frames just run at the stub's fixed 1/30 s
        // step add up to exactly one second.
        Assert.InRange(double.Parse(pause.Substring(28), System.Globalization.CultureInfo.InvariantCulture), 0.99, 1.01);
        PlayerLoop.Quit();
        Assert.True(w.Logged("MainOnApplicationQuit"));
        Assert.True(w.Logged("MainOnDetroy"));
        // After quitting, both the manager singleton and the registered "Lua" proxy must be gone.
        Assert.Null(LuaLoadManager.Instance);
        Assert.Null(AppFacde.Instance.RetrieveProxy<LuaProxy>("Lua"));
    }

    [Fact]
    public void PublicCallsWorkOnTheRunningState()
    {
        using World w = Start();
        Run("Calls", "G = { n = 2.5, s = 'x', t = { 7 } } function Add(a, b) return a + b, 'sum' end function Fail() error('bad thing') end");
        // Lua returns all of its results as an array. 2 + 3.5 gives the number 5.5, which arrives
        // as a double, followed by the string.
        object[] r = Manager.LazyCall("Add", 2, 3.5);
        Assert.Equal(new object[] { 5.5, "sum" }, r);
        Assert.Empty(Manager.LazyCall("Missing"));
        // Calling a function that does not exist must not throw, whatever the argument. Only an
        // error raised inside Lua surfaces as a LuaException.
        Manager.CallFunction("Missing", true);
        Manager.CallFunction("Missing", "x");
        LuaException e = Assert.Throws<LuaException>(() => Manager.CallFunction("Fail", true));
        Assert.Contains("bad thing", e.Message);
        Assert.Contains("unexpected symbol", Assert.Throws<LuaException>(() => Run("Broken", "x = = 1")).Message);

        LuaTable g = Manager.GetTable("G");
        Assert.Equal(2, g.GetInt("n"));
        // The field n holds 2.5. GetInt truncates it to 2, while GetFloat keeps 2.5.
        Assert.Equal(2.5f, g.GetFloat("n"));
        // The key is missing, so the supplied default 9 is returned.
        Assert.Equal(9, g.GetInt("none", 9));
        Assert.Equal("x", g.GetString("s"));
        Assert.Equal(7.0, g.GetTable("t").GetValue<double>(1));
        g.GetOrNewTable("u").Set("k", "v");
        // GetOrNewTable reuses the existing t and creates t[2]; the Lua assert on the next line
        // checks both writes.
        g.GetOrNewTable("t").GetOrNewTable(2).Set("k", 1);
        Run("Check", "assert(G.u.k == 'v' and G.t[2].k == 1)");
        Run("Loop", "function Update(dt) Ticks = (Ticks or 0) + dt end function LateUpdate() Late = true end function FixedUpdate() Fixed = true end");
        w.Frames(3);
        // Three frames of 1/30 s sum to about 0.1. A Ticks above 0.09 therefore shows that Update
        // received dt on every frame, and LateUpdate and FixedUpdate ran too.
        Run("Looped", "assert(Ticks > 0.09 and Late and Fixed)");
        Manager.LuaGC();
        LuaFunction add = Manager.GetFunction("Add");
        Assert.Equal(3.0, add.LazyCall(1, 2)[0]);
        add.Dispose();
    }

    [Fact]
    public void LuaFilesAreReadLocalFirstThenFromThePackage()
    {
        using World w = Start();
        LuaFileLoader loader = (LuaFileLoader)LuaFileUtils.instance;
        Assert.Contains("(updated)", System.Text.Encoding.UTF8.GetString(loader.ReadFile("Main.lua")));
        File.Delete(ResourcePath.GetLuaFilePath("Main"));
        // With the local file deleted, the loader must fall back to the packaged bytes under
        // Android/luabytes.
        Assert.Equal(File.ReadAllBytes(Path.Combine(w.Package, "Android/luabytes/Main")), loader.ReadFile("Main.lua"));
        Assert.Empty(loader.ReadFile("Nothing.lua"));
        File.WriteAllText(ResourcePath.GetLuaFilePath("Mod"), "return { v = 42 }");
        Run("Req", "assert(require('game.Mod').v == 42)");
    }

    [Fact]
    public void LibrariesAndTheWebViewHelperWrapAreCallableFromLua()
    {
        using World w = Start();
        GameObject go = new GameObject("Web");
        Manager.GetTable("_G").Set("go", go);
        // The Replace swaps the placeholder GO for the global go set just above. The calls cover
        // the wrong argument count, the wrong argument type in position five, and a missing
        // argument.
        Run("Libs", @"
assert(require('cjson').decode and require('cjson.safe').decode and bit.band and socket.gettime)
assert(UniWebViewHelper.screenWidth == 1280 and UniWebViewHelper.screenHeight == 720 and UniWebViewHelper.screenScale == 1)
assert(UniWebViewHelper.streamingAssetURLForPath('a.html'):sub(-7) == '/a.html')
local h = UniWebViewHelper.New()
assert(tostring(h) == 'UniWebViewHelper')
local ok, e = pcall(UniWebViewHelper.New, 1)
assert(not ok and e:find('invalid arguments to ctor method'))
ok, e = pcall(UniWebViewHelper.CreateUniWebView, GO, 'u', 1, 2, 'x', 4)
assert(not ok and e:find('bad argument #5'))
ok, e = pcall(UniWebViewHelper.streamingAssetURLForPath)
assert(not ok and e:find('no overload'))
View = UniWebViewHelper.CreateUniWebView(GO, 'http://page', 1, 2, 3, 4.9)
coroutine.start(function() coroutine.wait(1) Waited = true end)
function IsWaited() return Waited end
".Replace("GO", "go"));
        Assert.Equal("http://page", go.GetComponent<UniWebView>().url);
        // Passing 4.9 for an int inset yields 4, so the number is truncated rather than rounded.
        Assert.Equal(new[] { 1, 2, 3, 4 }, go.GetComponent<UniWebView>().insets);
        Assert.Null(Manager.LazyCall("IsWaited")[0]);
        // coroutine.wait(1) needs about 30 frames at 1/30 s. Up to 40 frames are allowed before
        // the test fails.
        Assert.True(w.Frames(() => true.Equals(Manager.LazyCall("IsWaited")[0]), 40));
    }

    [Fact]
    public void DelegateFactoryTurnsLuaFunctionsIntoEachSlotsDelegateType()
    {
        using World w = Start();
        Run("Bridge", "Got = {} function Keep(...) Got[#Got + 1] = select('#', ...) return ... end function Long(s) return #s > 2 end function Str() return 'ab' end function Num() return 65.7 end");
        LuaFunction keep = Manager.GetFunction("Keep");
        foreach (System.Reflection.FieldInfo f in typeof(DelegateFactory).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic))
        {
            // Every static non-public delegate-typed field of DelegateFactory must have a type
            // that CreateDelegate can build from a Lua function.
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) Assert.NotNull(DelegateFactory.CreateDelegate(f.FieldType, keep));
        }
        ((Action)DelegateFactory.CreateDelegate(typeof(Action), keep))();
        GameObject go = new GameObject("Clicked");
        ((UIEventListener.VoidDelegate)DelegateFactory.CreateDelegate(typeof(UIEventListener.VoidDelegate), keep))(go);
        Assert.Equal(7, ((Func<int, int>)DelegateFactory.CreateDelegate(typeof(Func<int, int>), keep))(7));
        Predicate<string> longer = (Predicate<string>)DelegateFactory.CreateDelegate(typeof(Predicate<string>), Manager.GetFunction("Long"));
        Assert.True(longer("abc"));
        Assert.False(longer("ab"));
        // The Lua string "ab" comes back as its bytes 97 and 98.
        Assert.Equal(new byte[] { 97, 98 }, ((Localization.LoadFunction)DelegateFactory.CreateDelegate(typeof(Localization.LoadFunction), Manager.GetFunction("Str")))("p"));
        // 65.7 becomes the character 'A' (code 65) here, and the int 65 on the next line, so the
        // fraction is dropped.
        Assert.Equal('A', ((UIInput.OnValidate)DelegateFactory.CreateDelegate(typeof(UIInput.OnValidate), Manager.GetFunction("Num")))("", 0, 'x'));
        Assert.Equal(65, ((Func<int, int>)DelegateFactory.CreateDelegate(typeof(Func<int, int>), Manager.GetFunction("Num")))(0));
        // Keep records its argument count per call. Action passed 0 arguments, VoidDelegate passed
        // 1 and Func<int,int> passed 1, and Lua numbers read back as doubles.
        Assert.Equal(new object[] { 0.0, 1.0, 1.0 }, new object[] { Manager.GetTable("Got")[1], Manager.GetTable("Got")[2], Manager.GetTable("Got")[3] });
    }

    [Fact]
    public void BackToLoginTearsDownAndStartsMainOnAFreshState()
    {
        using World w = Start();
        Run("Mark", "Marked = true");
        LuaLoadManager first = Manager;
        w.Logs.Clear();
        LuaToCsInterface.Instance.BackToLogin();
        // Frames are stepped until MainStart is logged again by a manager instance different from
        // the first one.
        Assert.True(w.Frames(() => w.Logged("MainStart") && null != Manager && Manager != first));
        Assert.True(w.Logged("MainOnApplicationQuit"));
        Assert.True(w.Logged("MainOnDetroy"));
        Assert.True(w.Logged("OnUpdateFinish"));
        // The global set before the restart is absent, which shows the new Lua state did not carry
        // over the old one.
        Run("Check", "assert(Marked == nil)");
        Assert.False(LuaToCsInterface.Instance.isBackToLogin);
    }

    [Fact]
    public void OnIntoGameClosesTheUpdateView()
    {
        using World w = Start();
        UpdateProcessView.Init(UpdateManager.Instance.updateStateMvo, () => { });
        Assert.True(w.Frames(() => null != GameObject.Find("UIUpdateView")));
        ObjComTools.OnIntoGame();
        Assert.Null(GameObject.Find("UIUpdateView"));
    }
}
