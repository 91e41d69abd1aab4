/*
 * Runs the update flow against the test CDN. A first boot downloads the files that changed and a
 * second finds nothing to fetch, while a run without update copies the package's Lua instead. A
 * newer app version offers the package through an alert, and too little free space stops the flow
 * with an alert. Bad or missing downloads leave the local list alone, and background files arrive
 * only through the silent download or an explicit request.
 */
using System.IO;
using System.Linq;
using Soldevio.Core;
using Soldevio.ModelData;
using Soldevio.Resource;
using UnityEngine;
using Xunit;

public class UpdateTests
{
    /// <summary>
    /// Reads the local copy that a name was downloaded or unpacked to.
    /// </summary>
    static string Local(string name) { return File.ReadAllText(ResourcePath.GetDecompressFilePath(name)); }

    static UpdateStateMVo State { get { return UpdateManager.Instance.updateStateMvo; } }

    [Fact]
    public void FirstRunDownloadsTheChangedFilesAndASecondRunNothing()
    {
        using World w = new World();
        w.Boot();
        Assert.True(w.Frames(() => State.m_updateState == UpdateState.End));
        Assert.Equal(File.ReadAllText(Path.Combine(w.Cdn, "Android/luabytes/Main")), Local("luabytes/Main"));
        Assert.Equal("1.0.0\n1.0.1", Local("version.txt"));
        Assert.Equal("1.0.1", UpdateParmsData.version);
        Assert.Equal(1, State.m_totalUpdateCount);
        Assert.Equal(1, State.m_currentUpdateCount);
        Assert.Equal(0x09, UpdateManager.Instance.GetResLocation("luabytes/Main"));
        Assert.Equal(0, UpdateManager.Instance.GetResLocation("shader/shaderobj"));
        Assert.Equal(0, UpdateManager.Instance.GetResLocation("unknown"));

        // Before the second boot, PlayerLoop is reset and the log cleared; with every file already
        // local, that boot downloads nothing.
        PlayerLoop.Reset();
        w.Logs.Clear();
        w.Boot();
        Assert.True(w.Frames(() => State.m_updateState == UpdateState.End));
        Assert.Equal(0, State.m_currentUpdateCount);
    }

    [Fact]
    public void WithoutUpdateTheFirstRunCopiesThePackagesLuaAndEndsOnLocalData()
    {
        using World w = new World();
        w.Boot(isUpdate: false);
        Assert.True(w.Frames(() => State.m_updateState == UpdateState.End));
        Assert.Equal(File.ReadAllText(Path.Combine(w.Package, "Android/luabytes/Main")), Local("luabytes/Main"));
        // Unpacking finishes with current and total sizes equal and above zero, and no CDN root is
        // set.
        Assert.Equal(State.m_totalUncompressSize, State.m_currentUncompressSize);
        Assert.True(0 < State.m_totalUncompressSize);
        Assert.Equal("1.0.0", UpdateParmsData.version);
        Assert.False(w.Logged("Set cnd root"));
    }

    [Fact]
    public void ANewAppVersionOffersThePackageAndItsLeftButtonDownloadsIt()
    {
        using World w = new World();
        // A first line of 1.1.0 marks a new app version, so the update stops at StartDownApp and
        // shows the alert.
        File.WriteAllText(Path.Combine(w.Cdn, "Android/version.txt"), "1.1.0\n1.0.1\n");
        w.Boot();
        Assert.True(w.Frames(() => State.m_updateState == UpdateState.StartDownApp && GameObject.Find("ObjAlert") != null));
        Assert.Equal("1.1.0", UpdateParmsData.strAppVersion);
        Assert.Equal(AppDefConfig.Instance.strTipsApp, GameObject.Find("ObjAlert/Txt").GetComponent<UILabel>().text);
        // With GotoStore, the left button opens the package URL, and the right button then asks to
        // quit. The type is set back to DownApp before the last left click, so that click
        // downloads the package instead.
        AppDefConfig.updateAppType = AppDefConfig.UpdateAppType.GotoStore;
        World.Click(GameObject.Find("ObjAlert/BtnLeft"));
        AppDefConfig.updateAppType = AppDefConfig.UpdateAppType.DownApp;
        Assert.Equal(new[] { w.Server.root + "/cdn/app/game.apk" }, Application.openedURLs);
        World.Click(GameObject.Find("ObjAlert/BtnRight"));
        Assert.True(Application.isQuitRequested);
        World.Click(GameObject.Find("ObjAlert/BtnLeft"));
        Assert.Equal(UpdateState.DownAppUpdating, State.m_updateState);
        Assert.True(w.Frames(() => State.m_updateState == UpdateState.DownAppEnd));
        // The package is saved under a name carrying the new version and then opened, and its
        // bytes match the CDN's.
        string apk = ResourcePath.GetDecompressFilePath("game1.1.0.apk");
        Assert.Equal(apk, Application.openedURLs.Last());
        Assert.Equal(File.ReadAllBytes(Path.Combine(w.Cdn, "app/game.apk")), File.ReadAllBytes(apk));
        Assert.Equal(1f, DownApk.Instance.GetProgress());
        Assert.Equal(DownApk.Instance.GetTotalFileSize(), DownApk.Instance.GetCurFileSize());
    }

    [Fact]
    public void NoRoomForThePackagesLuaShowsTheQuitAlertAndStops()
    {
        using World w = new World();
        var list = AssetListData.Read(File.ReadAllBytes(Path.Combine(w.Package, "Android/assetlist"))).Values.ToList();
        // 1L << 60 bytes is 2^60, far more than the free space, so the update halts at NoFreeSpace
        // before writing version.txt, with an alert that has no left button.
        list.First(i => i.isLua).size = 1L << 60;
        w.Proto("assetlist", list);
        w.Boot();
        Assert.True(w.Frames(() => GameObject.Find("ObjAlert") != null));
        Assert.Equal(UpdateState.NoFreeSpace, State.m_updateState);
        Assert.Equal(AppDefConfig.Instance.strTipsNoFreeSpace, GameObject.Find("ObjAlert/Txt").GetComponent<UILabel>().text);
        Assert.Null(GameObject.Find("ObjAlert/BtnLeft"));
        Assert.False(File.Exists(ResourcePath.GetDecompressFilePath("version.txt")));
    }

    [Fact]
    public void AFileWithTheWrongMd5OrMissingOnTheCdnIsNotMarkedLocal()
    {
        using World w = new World();
        w.Boot();
        Assert.True(w.Frames(() => State.m_updateState == UpdateState.End));
        UpdateManager manager = UpdateManager.Instance;
        bool? ok = null;
        // A made-up md5 that does not match Main's content makes DownFile report false and log,
        // leaving the md5 in the dicLocal entry as it was.
        UpdateFileInfo info = new UpdateFileInfo { name = "luabytes/Main", md5 = "0123", location = 0x08 };
        manager.StartCoroutine(manager.DownFile(info, b => ok = b));
        Assert.True(w.Frames(() => ok.HasValue));
        Assert.False(ok.Value);
        Assert.True(w.Logged("down file md5 error:" + ResourcePath.GetServerFilePath("luabytes/Main", "0123")));
        Assert.NotEqual("0123", manager.assetListData.dicLocal["luabytes/Main"].md5);

        ok = null;
        // A name the CDN lacks gets a 404, which is logged with the server path, and no dicLocal
        // entry is added.
        info = new UpdateFileInfo { name = "missing", md5 = "0123", location = 0x10 };
        manager.StartCoroutine(manager.DownFile(info, b => ok = b));
        Assert.True(w.Frames(() => ok.HasValue));
        Assert.False(ok.Value);
        Assert.True(w.Logged("load fail:" + ResourcePath.GetServerFilePath("missing", "0123") + " 404"));
        Assert.False(manager.assetListData.dicLocal.ContainsKey("missing"));
    }

    [Fact]
    public void SilentDownloadFetchesTheBackgroundFilesAndNamedFiles()
    {
        using World w = new World();
        Directory.CreateDirectory(Path.Combine(w.Cdn, "Android/background"));
        File.WriteAllText(Path.Combine(w.Cdn, "Android/background/a.txt"), "a");
        File.WriteAllText(Path.Combine(w.Cdn, "Android/background/b.txt"), "b");
        w.Boot();
        Assert.True(w.Frames(() => State.m_updateState == UpdateState.End));
        // Background files are not fetched by the update itself.
        Assert.False(File.Exists(ResourcePath.GetDecompressFilePath("background/a.txt")));

        // LoadFile fetches only the names it is given, so b is still absent afterwards.
        LuaToCsInterface.Instance.LoadFile(new[] { "background/a.txt" });
        Assert.True(w.Frames(() => SilentDownManager.Instance.intCurNum == 1), string.Join("\n", w.Logs));
        Assert.Equal(1, SilentDownManager.Instance.intTotalNum);
        Assert.Equal("a", Local("background/a.txt"));
        Assert.Equal(0x21, UpdateManager.Instance.GetResLocation("background/a.txt"));
        Assert.False(File.Exists(ResourcePath.GetDecompressFilePath("background/b.txt")));

        // StartSilentDown fetches the remaining background file, and intTotalNum stays 1 because
        // only b is fetched.
        LuaToCsInterface.Instance.StartSilentDown();
        Assert.True(w.Frames(() => File.Exists(ResourcePath.GetDecompressFilePath("background/b.txt"))));
        Assert.Equal(1, SilentDownManager.Instance.intTotalNum);
        Assert.Equal("b", Local("background/b.txt"));

        File.WriteAllText(Path.Combine(w.Cdn, "Android/background/a.txt"), "a2");
        // Stopping right after starting fetches nothing, even after 60 frames, so the changed a
        // stays old.
        LuaToCsInterface.Instance.StartSilentDown();
        LuaToCsInterface.Instance.StopSilentDown();
        w.Frames(60);
        Assert.Equal("a", Local("background/a.txt"));

        File.WriteAllText(Path.Combine(w.Cdn, "Android/background/b.txt"), "b2");
        // Starting again after a stop resumes, so both changed files arrive and the counts read 2
        // of 2.
        LuaToCsInterface.Instance.StartSilentDown();
        LuaToCsInterface.Instance.StopSilentDown();
        LuaToCsInterface.Instance.StartSilentDown();
        Assert.True(w.Frames(() => Local("background/a.txt") == "a2" && Local("background/b.txt") == "b2"));
        w.Frames(60);
        Assert.Equal(2, SilentDownManager.Instance.intCurNum);
        Assert.Equal(2, SilentDownManager.Instance.intTotalNum);
    }
}
