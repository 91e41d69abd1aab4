using UnityEngine;

public class LocalHTMLSceneManager : MonoBehaviour {
	public string fileName;
	public string htmlText;

	public void LoadFromFile () {
		UniWebView webView = CreateWebView ();

		// fileName is resolved relative to StreamingAssets.
		webView.url = UniWebViewHelper.streamingAssetURLForPath(fileName);
		webView.Load ();
		webView.Show (false, UniWebViewTransitionEdge.None, 0.4f,null);
	}

	public void LoadFromText () {
		UniWebView webView = CreateWebView ();

		webView.LoadHTMLString (htmlText, null);
		webView.Show (false, UniWebViewTransitionEdge.None, 0.4f,null);
	}

	/// <summary>
	/// Reuses an existing "WebView" object and its UniWebView component, so each load goes to
	/// the one view.
	/// </summary>
	UniWebView CreateWebView() {
		var webViewObject = GameObject.Find ("WebView");
		if (webViewObject == null) {
			webViewObject = new GameObject ("WebView");
		}
		var webView = UnityUtils.CheckComponent<UniWebView> (webViewObject);
		webView.toolBarShow = true;

		return webView;
	}
}
