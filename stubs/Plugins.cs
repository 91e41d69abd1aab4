// Stand-ins for three plug-ins: Spine's runtime (delegate declarations only), UniWebView (a native
// web view: it keeps the URL or HTML it is given and whether it is shown) and Bugly (the
// crash-report service: it writes what it is given to the log).
using System;
using UnityEngine;

namespace Spine
{
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(object trackEntry);
        public delegate void TrackEntryEventDelegate(object trackEntry, object e);
    }
}

namespace Spine.Unity
{
    public delegate void UpdateBonesDelegate(object animated);
    public delegate void MeshGeneratorDelegate(object buffers);

    public class SkeletonRenderer
    {
        public delegate void SkeletonRendererDelegate(SkeletonRenderer skeletonRenderer);
        public delegate void InstructionDelegate(object instruction);
    }
}

public enum UniWebViewTransitionEdge { None, Top, Left, Bottom, Right }

public class UniWebView : MonoBehaviour
{
    public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
    public delegate void ReceivedMessageDelegate(UniWebView webView, object message);
    public delegate bool WebViewShouldCloseDelegate(UniWebView webView);
    public delegate void LoadBeginDelegate(UniWebView webView, string loadingUrl);
    public delegate void EvalJavaScriptFinishedDelegate(UniWebView webView, string result);
    public delegate void ReceivedKeyCodeDelegate(UniWebView webView, int keyCode);
    public delegate int InsetsForScreenOreitationDelegate(UniWebView webView, int orientation);

    public string url;
    public bool toolBarShow;
    public string loadedUrl;
    public string htmlString;
    public bool isShown;
    public int[] insets = new int[4];

    public void Load() { loadedUrl = url; }

    public void LoadHTMLString(string htmlString, string baseUrl) { this.htmlString = htmlString; }

    /// <summary>
    /// Marks the view shown and calls finishAction at once, ignoring fade, direction and duration;
    /// the real plug-in shows a native web view and calls it when the transition ends.
    /// </summary>
    public void Show(bool fade, UniWebViewTransitionEdge direction, float duration, Action finishAction)
    {
        isShown = true;
        if (finishAction != null) finishAction();
    }
}

public class UniWebViewHelper
{
    public static int screenHeight { get { return Screen.height; } }
    public static int screenWidth { get { return Screen.width; } }
    /// <summary>
    /// This is always 1 here, while the real helper reports the device's screen scale.
    /// </summary>
    public static int screenScale { get { return 1; } }

    public static string streamingAssetURLForPath(string path)
    {
        return "file://" + Application.streamingAssetsPath + "/" + path;
    }

    /// <summary>Adds a web view to go, for url, with its insets from the screen's edges.</summary>
    public static UniWebView CreateUniWebView(GameObject go, string url, int top, int left, int bottom, int right)
    {
        UniWebView view = go.AddComponent<UniWebView>();
        view.url = url;
        view.insets = new int[] { top, left, bottom, right };
        return view;
    }
}

public enum LogSeverity { Log, LogDebug, LogInfo, LogWarning, LogAssert, LogError, LogException }

public static class BuglyAgent
{
    public delegate void LogCallbackDelegate(string condition, string stackTrace, LogType type);

    public static void PrintLog(LogSeverity level, string format, params object[] args)
    {
        Debug.Log("[Bugly " + level + "] " + (args == null || args.Length == 0 ? format : string.Format(format, args)));
    }
}

public class BuglyInit : MonoBehaviour
{
    public static string appId;

    void Awake() { BuglyAgent.PrintLog(LogSeverity.LogInfo, "init with app id {0}", appId); }
}
