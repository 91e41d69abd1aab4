using UnityEngine;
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
}
