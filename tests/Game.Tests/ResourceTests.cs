/*
 * Exercises the resource layer from end to end. ResourceManager resolves a path without regard to
 * case, through the alias and merge configs. It loads a bundle's dependencies with it and counts
 * holds on each loader, so a bundle is cleared only when its last holder lets go. Cache and the
 * force flag decide what UnloadUnusedAssets keeps. The model, sound and icon pools reuse released
 * items and give their holds back when they are cleared or the game returns to login, while
 * ParticleClip and SortBehavior clip and order effects inside an NGUI panel.
 */
using System.Collections.Generic;
using System.IO;
using Soldevio.Core;
using Soldevio.Resource;
using UnityEngine;
using Xunit;

public class ResourceTests
{
    /// <summary>
    /// The dependency table below is keyed and filled with encrypted bundle paths, while the merge
    /// and alias tables take plain ones, so only the dependency entries go through this helper.
    /// </summary>
    static string Enc(string s) { return UnityUtils.EncryptString(s); }

    /// <summary>
    /// Writes a text file under Application.dataPath/Resources and creates any missing folders
    /// first, because File.WriteAllText throws when the directory does not exist. The tests that
    /// use it set ResourceManager.isDebug, and the pools then find the file by its path under
    /// Resources without the extension.
    /// </summary>
    static void Resource(string path, string text)
    {
        string file = Path.Combine(Application.dataPath, "Resources", path);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, text);
    }

    [Fact]
    public void BundlesAreMappedLoadedWithTheirDependenciesAndCounted()
    {
        using World w = new World();
        w.Bundle("prefabs/effect/fx", "fx.prefab", ". SortBehavior\nmesh Renderer");
        w.Bundle("common/mat", "mat.png", "");
        w.Bundle("common/tex", "tex.png", "");
        w.Bundle("prefabs/heroes", "hero.prefab", ". UIWidget");
        ResDependeceConfig depend = new ResDependeceConfig();
        // fx depends on mat and tex, and mat depends on tex again, so tex is held through two
        // loaders at once; every reference count asserted below rests on this shape.
        depend.dicResDependece[Enc("prefabs/effect/fx")] = new[] { Enc("common/mat"), Enc("common/tex") };
        depend.dicResDependece[Enc("common/mat")] = new[] { Enc("common/tex") };
        w.Proto("manifestconfig", depend);
        MergeResConfigB merge = new MergeResConfigB();
        merge.dicMerge["prefabs/sprite/hero"] = new MergeBundleConfigBVo { strBundle = "prefabs/heroes", strAssetName = "hero" };
        w.Proto("mergeconfig", merge);
        RelfectionResConfig reflection = new RelfectionResConfig();
        reflection.dicRealRes["prefabs/effect/alias"] = "prefabs/effect/fx";
        w.Proto("localrespathconfig", reflection);
        ResourceManager rm = ResourceManager.Instance;

        Object fx = null, mat = null;
        object got = null;
        // The path differs in case from the alias key and names the alias rather than the bundle,
        // so this call checks both the case folding and the alias lookup. The callback has already
        // run when Load returns, and it receives the parms object passed here.
        rm.Load("Prefabs/Effect/Alias", (o, p) => { fx = o; got = p; }, "parms", true);
        Assert.Equal("fx", fx.name);
        Assert.Equal("parms", got);
        rm.Load("Common/Mat", (o, p) => mat = o, null, true);
        // The count of 3 is one hold from fx's loader, one from mat's loader (which fx's load
        // created) and one from this call. Loading Common/Mat a second time raised mat's own
        // count, not tex's.
        AssetBundleLoader tex = rm.LoadLoader(new ABFileLoader("common/tex", true), null, true);
        Assert.Equal(3, tex.intRefCount);
        Assert.NotNull(tex.LoadAsset<Texture2D>("tex", true));
        // Dropping the direct hold and one of mat's two loads still leaves mat alive. Unloading
        // the alias then frees fx, which lets go of mat and tex in turn, so both objects are
        // destroyed and tex's bundle is cleared.
        rm.Unload("common/tex", true, false);
        rm.Unload("Common/Mat", true, false);
        Assert.True(mat);
        rm.Unload("Prefabs/Effect/Alias", true, false);
        Assert.False(fx);
        Assert.False(mat);
        Assert.Null(tex.assetBundle);

        // The same graph is loaded in the other order, mat first and then fx. After the direct
        // hold and fx are released, tex keeps the single hold taken by mat's loader, and only
        // unloading mat clears its bundle.
        rm.Load("common/mat", (o, p) => mat = o, null, true);
        rm.Load("prefabs/effect/fx", (o, p) => fx = o, null, true);
        tex = rm.LoadLoader(new ABFileLoader("common/tex", true), null, true);
        rm.Unload("common/tex", true, false);
        rm.Unload("prefabs/effect/fx", true, false);
        Assert.Equal(1, tex.intRefCount);
        rm.Unload("common/mat", true, false);
        Assert.Null(tex.assetBundle);

        Object hero = null;
        // The merge config maps this path, which is not itself a bundle, to the asset named hero
        // inside the prefabs/heroes bundle.
        rm.Load("Prefabs/Sprite/Hero", (o, p) => hero = o, null, true);
        Assert.Equal("hero", hero.name);
        bool called = false;
        // A path with no bundle still gets its callback, with a null object.
        rm.Load("none/such", (o, p) => { called = true; Assert.Null(o); }, null, true);
        Assert.True(called);

        // Cache marks the hero path, so neither pass of UnloadUnusedAssets below frees it; only
        // the explicit Unload at the end does. The plain pass keeps the loaded fx and the forced
        // pass unloads it, and isForceUnLoad reads false again after that one pass.
        rm.Cache("Prefabs/Sprite/Hero");
        rm.Load("prefabs/effect/fx", (o, p) => fx = o, null, true);
        rm.UnloadUnusedAssets();
        Assert.True(fx);
        ResourceManager.isForceUnLoad = true;
        rm.UnloadUnusedAssets();
        Assert.False(fx);
        Assert.True(hero);
        Assert.False(ResourceManager.isForceUnLoad);
        rm.Unload("Prefabs/Sprite/Hero", true, false);
        Assert.False(hero);

        // This test built no bundle under the name prefabs/hero. The load is served by the copy
        // placed in persistentDataPath and entered in dicLocal.
        Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "prefabs"));
        File.Copy(Path.Combine(w.Package, "Android/prefabs/heroes"), Path.Combine(Application.persistentDataPath, "prefabs/hero"));
        UpdateManager.Instance.assetListData.dicLocal["prefabs/hero"] = new UpdateFileInfo { name = "prefabs/hero", location = 0x01 };
        rm.Load("prefabs/hero", (o, p) => hero = o, null, true);
        Assert.Equal("hero", hero.name);
    }

    /// <summary>Boots from the package's bundles (isDebugLoad off) to Main.lua's MainStart.</summary>
    static void StartFromBundles(World w)
    {
        w.Boot().GetComponent<ApplicationStart>().isDebugLoad = false;
        Assert.True(w.Frames(() => w.Logged("MainStart")));
        // Clearing the log lets a later Logged("MainStart") check see only the next start, not
        // this one.
        w.Logs.Clear();
    }

    [Fact]
    public void BackToLoginUnloadsEveryBundleButTheCachedOnes()
    {
        using World w = new World();
        w.Bundle("prefabs/effect/fire", "fire.prefab", ".");
        w.Bundle("sound/click", "click.wav", "");
        StartFromBundles(w);
        ResourceManager rm = ResourceManager.Instance;
        GameModelItem fire = null;
        // Each pool takes a hold on its bundle, and the test also takes direct holds through
        // LoadLoader. The asserts after BackToLogin show that the bundles are cleared even so.
        GameModelPool.Instance.GetModel("fire", (int)_enmPoolType.EFFECT, m => fire = m);
        GameSoundPool.Instance.GetSound("click", (s, loop) => { });
        AssetBundleLoader model = rm.LoadLoader(new ABFileLoader("prefabs/effect/fire", true), null, true);
        AssetBundleLoader sound = rm.LoadLoader(new ABFileLoader("sound/click", true), null, true);
        List<UITexture> icons = new List<UITexture>();
        foreach (string name in new[] { "Shown", "Hidden", "Live" })
        {
            File.WriteAllBytes(Path.Combine(w.Package, name + ".png"), new byte[0]);
            icons.Add(new GameObject(name).AddComponent<UITexture>());
            // The icons load over several frames, so the wait below polls until every UITexture
            // has a texture.
            IconModelPool.Instance.GetIconTexture2D("file://" + Path.Combine(w.Package, name + ".png"), icons[icons.Count - 1]);
        }
        Assert.True(w.Frames(() => icons.TrueForAll(t => null != t.mainTexture)));
        // Hidden is deactivated and Live is listed in mdicIconLiveAcross, so the return to login
        // meets an inactive holder and a listed one. Only the listed icon keeps its texture.
        icons[1].gameObject.SetActive(false);
        IconModelPool.Instance.mdicIconLiveAcross[-1] = new List<string> { "file://" + Path.Combine(w.Package, "Live.png") };

        LuaToCsInterface.Instance.BackToLogin();
        Assert.True(w.Frames(() => w.Logged("MainStart")));
        Assert.False(fire);
        Assert.Null(model.assetBundle);
        Assert.Null(sound.assetBundle);
        Assert.False(icons[0].mainTexture);
        Assert.False(icons[1].mainTexture);
        Assert.True(icons[2].mainTexture);
        // Unlike the bundles above, the clip shader survives the restart.
        Assert.NotNull(ShaderManager.Instance.GetShader("nx_clip"));
    }

    [Fact]
    public void ConfigsThatTheUpdateDownloadsAreReadInTheSameRun()
    {
        using World w = new World();
        w.Bundle("prefabs/heroes", "hero.prefab", ".");
        MergeResConfigB merge;
        // The package's own mergeconfig is read back, extended with the hero mapping and written
        // to the CDN, so the hero path resolves only if this run uses the downloaded copy.
        using (FileStream fs = File.OpenRead(Path.Combine(w.Package, "Android/mergeconfig"))) merge = ProtoBuf.Serializer.Deserialize<MergeResConfigB>(fs);
        merge.dicMerge["prefabs/sprite/hero"] = new MergeBundleConfigBVo { strBundle = "prefabs/heroes", strAssetName = "hero" };
        using (FileStream fs = File.Create(Path.Combine(w.Cdn, "Android/mergeconfig"))) ProtoBuf.Serializer.Serialize(fs, merge);
        StartFromBundles(w);
        Object hero = null;
        ResourceManager.Instance.Load("Prefabs/Sprite/Hero", (o, p) => hero = o, null, true);
        Assert.Equal("hero", hero.name);
    }

    [Fact]
    public void ModelsAreReusedLimitedAndDestroyedByThePool()
    {
        using World w = new World();
        ResourceManager.isDebug = true;
        Resource("Prefabs/Effect/fx.prefab", ". Renderer\nchild");
        Resource("Prefabs/keep.prefab", ".");
        GameModelPool pool = GameModelPool.Instance;
        int effect = (int)_enmPoolType.EFFECT;

        // A null name is refused at once with false.
        Assert.False(pool.GetModel(null, effect, m => { }));
        GameModelItem a = null;
        Assert.True(pool.GetModel("fx", effect, m => a = m));
        Assert.Equal("fx", a.modelUrl);
        // New models are parented under LayerManager's ModelRoot and keep the prefab's children.
        Assert.Same(LayerManager.Instance.ModelRoot.transform, a.transform.parent);
        Assert.NotNull(a.transform.Find("child"));
        bool called = false;
        // With a final argument of 1 and one fx already shown, the request is refused and the
        // callback never runs. After Release hides a, the same request returns that very item,
        // shown again.
        Assert.False(pool.GetModel("fx", effect, m => called = true, 1));
        Assert.False(called);
        a.Release();
        Assert.False(a.IsShow());
        GameModelItem b = null;
        Assert.True(pool.GetModel("fx", effect, m => b = m, 1));
        Assert.Same(a, b);
        Assert.True(b.IsShow());

        // Starting missing at a non-null value lets the null assert prove the callback ran with
        // null, rather than not at all.
        GameModelItem missing = a;
        pool.GetModel("none", effect, m => missing = m);
        Assert.Null(missing);
        // The lookup path is the pool type's folder plus the name, as the logged
        // Prefabs/Effect/none shows.
        Assert.True(w.Logged("Not Find Obj: Prefabs/Effect/none"));

        bool seeded = true;
        // SeedModel reports through its callback whether the prefab was found; seeded starts true
        // so that a false result is visible.
        pool.SeedModel("none", effect, ok => seeded = ok);
        Assert.False(seeded);
        pool.SeedModel("keep", (int)_enmPoolType.PREFAB, ok => seeded = ok);
        Assert.True(seeded);
        Assert.True(pool.HaveSeed("keep", (int)_enmPoolType.PREFAB));
        GameModelItem kept = null;
        pool.GetModel("keep", (int)_enmPoolType.PREFAB, m => kept = m);

        b.Destroy();
        Assert.False(b);
        // DestroyAll with a key keeps the models listed under that key in dicLiveAcross along with
        // their seeds, and drops the seeds of the others, as it does for fx here.
        pool.dicLiveAcross[3] = new List<string> { "Prefabs/keep" };
        pool.DestroyAll(3);
        Assert.True(kept);
        Assert.True(pool.HaveSeed("keep", (int)_enmPoolType.PREFAB));
        Assert.False(pool.HaveSeed("fx", effect));
    }

    [Fact]
    public void ClearedPoolsGiveBackTheirBundles()
    {
        using World w = new World();
        w.Bundle("prefabs/effect/fire", "fire.prefab", ".");
        w.Bundle("sound/click", "click.wav", "");
        ResourceManager rm = ResourceManager.Instance;
        // The model is released back to its pool and the sound freed to its pool, so both pools
        // still hold their bundles until they are cleared.
        GameModelPool.Instance.GetModel("fire", (int)_enmPoolType.EFFECT, m => m.Release());
        GameSoundPool.Instance.FreeSound(GameSoundPool.Instance.GetSound("click", (s, loop) => { }));

        GameModelPool.Instance.DestroyAll();
        SoundManager.Instance.ClearSoundAndMusic();
        // A fresh LoadLoader reads 1, which is its own hold, so clearing each pool gave back every
        // hold that pool had taken.
        Assert.Equal(1, rm.LoadLoader(new ABFileLoader("prefabs/effect/fire", true), null, true).intRefCount);
        Assert.Equal(1, rm.LoadLoader(new ABFileLoader("sound/click", true), null, true).intRefCount);
    }

    [Fact]
    public void SoundsAreLoadedFreedToThePoolAndCleared()
    {
        using World w = new World();
        ResourceManager.isDebug = true;
        byte[] wav = new byte[44 + 8];
        System.BitConverter.GetBytes(16).CopyTo(wav, 28);
        Directory.CreateDirectory(Path.Combine(Application.dataPath, "Resources/Sound"));
        File.WriteAllBytes(Path.Combine(Application.dataPath, "Resources/Sound/click.wav"), wav);
        GameSoundPool pool = GameSoundPool.Instance;

        SoundResItem got = null;
        SoundResItem item = pool.GetSound("click", (s, loop) => got = s);
        Assert.Same(item, got);
        Assert.True(item.hasLoadAudio);
        item.audioSource.Play();
        // After 10 frames Update does not yet free the item. After 10 more it returns the item to
        // the pool and deactivates its object.
        w.Frames(10);
        SoundManager.Instance.Update(Time.time, Time.smoothDeltaTime);
        Assert.False(item.freeInPool);
        w.Frames(10);
        SoundManager.Instance.Update(Time.time, Time.smoothDeltaTime);
        Assert.True(item.freeInPool);
        Assert.False(item.gameObject.activeSelf);
        got = null;
        // A free pooled item is handed out again, and the callback receives it.
        Assert.Same(item, pool.GetSound("click", (s, loop) => got = s));
        Assert.Same(item, got);

        // An unknown sound yields an item that is already destroyed, and its callback is never
        // invoked, which leaves got unchanged.
        SoundResItem missing = pool.GetSound("none", (s, loop) => got = null);
        Assert.True(missing.hasDestroy);
        Assert.True(w.Logged("Not Find Sound"));
        Assert.Same(item, got);

        item.audioSource.Play();
        // FreeSound stops a playing clip, and ClearSoundAndMusic destroys items even while they
        // sit free in the pool.
        pool.FreeSound(item);
        Assert.False(item.audioSource.isPlaying);
        SoundManager.Instance.ClearSoundAndMusic();
        Assert.True(item.hasDestroy);
    }

    [Fact]
    public void IconsFollowTheirUITextureAndAreReleased()
    {
        using World w = new World();
        string a = "file://" + Path.Combine(w.Package, "icon_loading.jpg");
        File.WriteAllBytes(Path.Combine(w.Package, "b.png"), new byte[0]);
        string b = "file://" + Path.Combine(w.Package, "b.png");
        IconModelPool pool = IconModelPool.Instance;
        ResourceManager rm = ResourceManager.Instance;
        UITexture tex = new GameObject("Icon").AddComponent<UITexture>();
        UITexture other = new GameObject("Other").AddComponent<UITexture>();

        // Null arguments only log.
        pool.GetIconTexture2D(null, null);
        Assert.True(w.Logged("uitexture is null:"));
        // Asking for b on the same UITexture before a has shown makes b win, so tex ends on b. a's
        // loader is left at 1, the hold taken by this test, meaning the pool gave back its hold on
        // a.
        pool.GetIconTexture2D(a, tex);
        AssetBundleLoader loaderA = rm.LoadLoader(new ABWwwLoader(a, true, false), null, true);
        pool.GetIconTexture2D(b, tex);
        Texture shown = null;
        Assert.True(w.Frames(() => null != tex.mainTexture && loaderA.isDone));
        Assert.Equal("b", tex.mainTexture.name);
        Assert.Equal(1, loaderA.intRefCount);
        rm.Unload(a, true, false);

        // b is already loaded, so the callback with the final true runs before the call returns
        // and gets the texture now shown.
        pool.GetIconTexture2D(b, tex, t => shown = t, true);
        Assert.Same(tex.mainTexture, shown);
        pool.GetIconTexture2D(a, other);
        Assert.True(w.Frames(() => null != other.mainTexture));
        // Destroying the holder releases its hold on a, so a fresh LoadLoader again reads only its
        // own 1.
        Object.Destroy(other.gameObject);
        Assert.Equal(1, rm.LoadLoader(new ABWwwLoader(a, true, false), null, true).intRefCount);

        ResourceManager.isDebug = true;
        Directory.CreateDirectory(Path.Combine(Application.dataPath, "Resources/Icon"));
        File.WriteAllBytes(Path.Combine(Application.dataPath, "Resources/Icon/c.png"), new byte[0]);
        // With isDebug on, GetIconTexture reads Icon/c from Resources and shows it before
        // returning; a null path clears the texture.
        pool.GetIconTexture("Icon/c", tex, t => shown = t);
        Assert.Equal("c", tex.mainTexture.name);
        Assert.Same(tex.mainTexture, shown);
        pool.GetIconTexture(null, tex);
        Assert.Null(tex.mainTexture);
    }

    [Fact]
    public void EffectsUnderAPanelAreClippedAndSortedOverIt()
    {
        using World w = new World();
        bool loaded = false;
        // Init calls back before it returns.
        ShaderManager.Instance.Init(() => loaded = true);
        Assert.True(loaded);
        GameObject root = new GameObject("Root");
        root.AddComponent<UIRoot>().manualHeight = 100;
        GameObject panelObj = new GameObject("Panel");
        panelObj.transform.parent = root.transform;
        UIPanel panel = panelObj.AddComponent<UIPanel>();
        // The root's manualHeight of 100 and this clip region, centre 0,0 and size 200 by 100, fix
        // the _Area expected below.
        panel.finalClipRegion = new Vector4(0, 0, 200, 100);
        UIDrawCall dc = new GameObject("DC").AddComponent<UIDrawCall>();
        dc.renderQueue = 3000;
        panel.drawCalls.Add(dc);
        GameObject fx = new GameObject("fx");
        fx.transform.parent = panelObj.transform;
        Renderer r = fx.AddComponent<Renderer>();
        Texture2D tex = new Texture2D();
        r.sharedMaterial = new Material(null) { renderQueue = 2500 };
        r.sharedMaterial.SetTexture("_MainTex", tex);
        Renderer outside = new GameObject("outside").AddComponent<Renderer>();
        outside.sharedMaterial = r.sharedMaterial;

        // Set gives fx's renderer its own material with the nx_clip shader and the same _MainTex.
        // The material still used by outside, which is not under the panel, is left unchanged.
        ParticleClip.Set(fx);
        w.Frames(2);
        Assert.Equal("nx_clip", r.sharedMaterial.shader.name);
        // _Area is the clip rectangle's edges divided by 50, half of manualHeight. x from -100 to
        // 100 and y from -50 to 50 give (-2,-1,2,1); moving the centre to 50 with width 100 gives
        // x from 0 to 100, so (0,-1,2,1) after one frame.
        Assert.Equal(new Vector4(-2, -1, 2, 1), r.sharedMaterial.GetVector("_Area"));
        Assert.Same(tex, r.sharedMaterial.GetTexture("_MainTex"));
        Assert.Null(outside.sharedMaterial.shader);
        panel.finalClipRegion = new Vector4(50, 0, 100, 100);
        w.Frames(1);
        Assert.Equal(new Vector4(0, -1, 2, 1), r.sharedMaterial.GetVector("_Area"));

        // SortBehavior places the effect one queue above the panel's draw call, 3000 to 3001. Once
        // it is given a widget, it follows that widget's draw call instead on the next frame, 3100
        // to 3101.
        SortBehavior sort = SortBehavior.Get(fx, fx);
        Assert.Equal(3001, r.sharedMaterial.renderQueue);
        UIWidget widget = panelObj.AddComponent<UIWidget>();
        widget.drawCall = new GameObject("DC2").AddComponent<UIDrawCall>();
        widget.drawCall.renderQueue = 3100;
        sort.widget = widget;
        w.Frames(1);
        Assert.Equal(3101, r.sharedMaterial.renderQueue);
    }
}
