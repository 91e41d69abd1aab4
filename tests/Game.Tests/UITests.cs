/*
 * Covers the UI helpers. These are a countdown scene that reveals a web view and the view that
 * sets network, update, SDK and test choices before the list request. They also cover the
 * ObjComTools lookup, component, click and number helpers, the active-state listener, the stats
 * overlay, objects kept across a scene load, and pages loaded into a web view.
 */
using System.Collections.Generic;
using Soldevio.Core;
using Soldevio.Resource;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class UITests
{
    [Fact]
    public void TopSceneCountsDownAndShowsTheWebViewAfterTenSeconds()
    {
        using World w = new World();
        GameObject view = new GameObject("WebView");
        view.SetActive(false);
        TopSceneManager top = new GameObject("Top").AddComponent<TopSceneManager>();
        top.webview = view;
        top.countDownText = top.gameObject.AddComponent<Text>();
        w.Frames(30 * 5 + 3);
        Assert.Equal("Show web view in 5s", top.countDownText.text);
        Assert.False(view.activeSelf);
        w.Frames(30 * 6);
        Assert.Equal("Show web view in 0s", top.countDownText.text);
        Assert.True(view.activeSelf);
    }

    [Fact]
    public void TheChoiceViewShowsSavedChoicesTogglesThemAndGoesOnToTheWanServer()
    {
        using World w = new World();
        // A saved appInfo_sdk of 1 shows as the sdk flag being on when the view opens, beside the
        // update flag, which is on with no saved value.
        PlayerPrefs.SetInt("appInfo_sdk", 1);
        ApplicationStart.isDebugApp = true;
        // The LAN list address points at port 1, so the one list request that reaches the test
        // server at the end comes through strRequestHttpWan, set next.
        AppDefConfig config = w.Boot(listUrl: "http://127.0.0.1:1/list.php");
        config.strRequestHttpWan = w.Server.root + "/list.php";
        Assert.True(w.Frames(() => null != GameObject.Find("UIChoiceAppInfo")));
        GameObject view = GameObject.Find("UIChoiceAppInfo");
        Assert.Same(LayerManager.Instance.UIRoot2D.transform, view.transform.parent);
        Assert.True(GameObject.Find("sdk/flag") != null && GameObject.Find("update/flag") != null);
        Assert.Null(GameObject.Find("wan/flag"));
        Assert.Null(GameObject.Find("test"));
        view.SetActive(false);
        // Init shows the view again and takes the step to run after btn, which here sends
        // OnStartUpdate to the main camera.
        ChoiceAppInfoView.Init(() => GameObject.Find("Main Camera").SendMessage("OnStartUpdate"), view.GetComponent<ChoiceAppInfoView>());
        Assert.True(view.activeSelf);

        // Each click toggles one flag, so wan and test turn on and update turns off. btn then
        // destroys the view, sets UpdateParmsData from the flags and saves the choices to
        // playerprefs.txt.
        World.Click(GameObject.Find("wan"));
        World.Click(GameObject.Find("update"));
        World.Click(GameObject.Find("test"));
        Assert.NotNull(GameObject.Find("wan/flag"));
        Assert.NotNull(GameObject.Find("test/flag"));
        Assert.Null(GameObject.Find("update/flag"));
        World.Click(GameObject.Find("btn"));
        Assert.False(view);
        Assert.Equal(NetworkType.WAN, UpdateParmsData.networkType);
        Assert.False(UpdateParmsData.isUpdate);
        Assert.True(UpdateParmsData.isUseSDK);
        Assert.Equal("release_ftp", UpdateParmsData.versionType);
        Assert.Contains("appInfo_wan\t1", System.IO.File.ReadAllText(System.IO.Path.Combine(Application.persistentDataPath, "playerprefs.txt")));
        Assert.True(w.Frames(() => w.Server.listRequests.Count == 1));
    }

    [Fact]
    public void ObjectAndComponentToolsDoTheirWork()
    {
        using World w = new World();
        GameObject root = new GameObject("Root");
        root.layer = 5;
        GameObject child = new GameObject("Child");
        GameObject leaf = new GameObject("Leaf");
        leaf.transform.parent = child.transform;
        leaf.AddComponent<UILabel>();
        child.transform.localPosition = new Vector3(1, 2, 3);
        ObjComTools.SetGameObjectParent(child, root);
        Assert.Same(root.transform, child.transform.parent);
        Assert.Equal(5, leaf.layer);
        Assert.Equal(Vector3.zero, child.transform.localPosition);
        Assert.Same(leaf, ObjComTools.GetChild(root, "Child/Leaf"));
        Assert.Same(leaf, ObjComTools.GetChild(root.transform, "Child/Leaf"));
        Assert.Null(ObjComTools.GetChild(root, "Child/None"));
        Assert.NotNull(ObjComTools.GetChildComponent(root, "Child/Leaf", "UILabel"));
        Assert.Null(ObjComTools.GetChildComponent(root, "None", typeof(UILabel)));
        Assert.Null(ObjComTools.GetComponent(root, "UIButton"));
        Component button = ObjComTools.TryGetComponent(root, "UIButton");
        Assert.Same(button, ObjComTools.TryGetComponent(root, typeof(UIButton)));
        Assert.Same(button, ObjComTools.GetComponent(root, typeof(UIButton)));
        Assert.IsType<UISprite>(ObjComTools.AddComponent(child, "UISprite"));
        Assert.IsType<UITexture>(ObjComTools.AddComponent(child, typeof(UITexture)));
        Assert.Equal(typeof(AutoTexture), ObjComTools.GetType("AutoTexture"));
        Assert.Null(ObjComTools.GetType("Unknown"));

        int clicks = 0;
        // The expected 21 is 1 + 10 + 10. Only root is clicked, so the child's 100 never counts;
        // the handler added with true runs on the first click only, and the one added to the
        // UIButton runs on both.
        ObjComTools.AddButtonClick(child, () => clicks += 100);
        ObjComTools.AddButtonClick(root, () => clicks++, true);
        ObjComTools.AddButtonClick((UIButton)button, () => clicks += 10);
        World.Click(root);
        World.Click(root);
        Assert.Equal(21, clicks);
        List<EventDelegate> list = ((UIButton)button).onClick;
        // Calling SetEventDelegate with null leaves the list empty, whatever the earlier call put
        // there.
        ObjComTools.SetEventDelegate(list, () => clicks = 0);
        ObjComTools.SetEventDelegate(list, null);
        Assert.Empty(list);

        UIScrollView scroll = root.AddComponent<UIScrollView>();
        scroll.contentPivot = UIWidget.Pivot.TopLeft;
        ObjComTools.RevertPosition(scroll);
        Assert.Equal(new Vector2(0, 1), scroll.dragAmount);

        ObjComTools.PrintType("T", 1, "b");
        Assert.True(w.Logged("===T") && w.Logged("1:b"));
        // LongDivFloor floors, so -7 / 2 = -3.5 gives -4, while LongMul of -0.5 and 7, also -3.5,
        // gives -3.
        Assert.Equal(-4f, ObjComTools.LongDivFloor(-7, 2));
        Assert.Equal(-3L, ObjComTools.LongMul(-0.5, 7));
    }

    [Fact]
    public void ActiveEventsAndTheOverlayReportTheirValues()
    {
        using World w = new World();
        GameObject go = new GameObject("Listened");
        ActiveEventListener listener = ActiveEventListener.Get(go);
        List<string> events = new List<string>();
        // Each event also records whether ActiveEventListener.current is this listener during the
        // callback.
        listener.onActiveSelf = b => events.Add(b + ":" + (ActiveEventListener.current == listener));
        listener.onDestroy = () => events.Add("destroy");
        go.SetActive(false);
        go.SetActive(true);
        // The deactivation made while bQuitApp is true is not reported, so only two active events
        // come before destroy.
        UnityUtils.bQuitApp = true;
        go.SetActive(false);
        UnityUtils.bQuitApp = false;
        Object.Destroy(go);
        Assert.Equal(new[] { "False:True", "True:True", "destroy" }, events);

        GameObject kept = new GameObject("Kept");
        // Loading the scene Next destroys the objects that lack LiveAndDontDestroy.
        kept.AddComponent<LiveAndDontDestroy>();
        GameObject gone = new GameObject("Gone");
        SceneManager.LoadScene("Next");
        Assert.True(kept);
        Assert.False(gone);

        kept.AddComponent<StaticInfoShow>();
        // The shown ping of 0.300 is what the samples 0.1 to 0.5 give by themselves, so the first
        // sample of 9 no longer counts.
        foreach (float ping in new[] { 9f, 0.1f, 0.2f, 0.3f, 0.4f, 0.5f }) ObjComTools.UpdatePingValue(ping);
        UpdateParmsData.version = "1.0.1";
        w.Frames(40);
        Assert.Equal(new[] { "rps:30", "lps:30", "ping:0.300", "resV:1.0.1", "down:0/0" }, GUI.labels);
    }

    [Fact]
    public void LocalPagesAndTextLoadIntoAShownWebView()
    {
        using World w = new World();
        LocalHTMLSceneManager page = new GameObject("Page").AddComponent<LocalHTMLSceneManager>();
        page.fileName = "index.html";
        page.htmlText = "<p>hi</p>";
        // LoadFromFile opens fileName from streamingAssets in a web view shown with its toolbar.
        // LoadFromText then reuses that same view, leaving one UniWebView, and loads htmlText into
        // it.
        page.LoadFromFile();
        UniWebView view = GameObject.Find("WebView").GetComponent<UniWebView>();
        Assert.Equal("file://" + Application.streamingAssetsPath + "/index.html", view.loadedUrl);
        Assert.True(view.isShown && view.toolBarShow);
        page.LoadFromText();
        Assert.Same(view, Assert.Single(GameObject.Find("WebView").GetComponentsInChildren<UniWebView>()));
        Assert.Equal("<p>hi</p>", view.htmlString);
    }
}
