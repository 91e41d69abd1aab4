/*
 * Checks how a boot reaches the list server: the request it sends, the CDN, whitelist and info
 * addresses it keeps, and how it waits out a missing network, retries a dead server and logs an
 * answer that is not a list.
 */
using Soldevio.Core;
using Soldevio.Resource;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void BootSendsTheEncryptedRequestStoresTheListAndShowsConnecting()
    {
        using World w = new World();
        w.Boot(isUpdate: false);
        Assert.True(w.Frames(() => ResourcePath.strCdnListUrl != string.Empty));
        Assert.True(w.Server.listRequests.TryDequeue(out string request));
        // The body is compared as the test server received it, and each address asserted next
        // points at that server.
        Assert.Equal("[\"android\",\"1.0.0\\n1.0.0\\n\",\"4\",\"4\",\"4\"]", request);
        Assert.Equal(w.Server.root + "/cdnlist?platform=android&channel=4", ResourcePath.strCdnHttp);
        Assert.Equal(w.Server.root + "/whitelist", ResourcePath.strWhiteListHttp);
        Assert.Equal(w.Server.root + "/list.php", PlayerPrefs.GetString("strRequestInfoUrl"));
        Assert.True(w.Logged("[UILabel BarLabel] " + AppDefConfig.Instance.strTipsLink));
        Assert.Equal(RuntimePlatform.Android, Application.platform);
        Assert.NotNull(GameObject.Find("Main Camera").GetComponent<ActionMono>());
    }

    [Fact]
    public void ListServerDownIsRetriedEverySecondUntilItAnswers()
    {
        using World w = new World();
        Application.internetReachability = NetworkReachability.NotReachable;
        AppDefConfig config = w.Boot(listUrl: "http://127.0.0.1:1/list.php");
        Assert.True(w.Frames(() => w.Logged("---network is disconnect---")));
        w.Frames(60);
        // While the network reads as unreachable, no request is made, so nothing fails. Once it is
        // reachable, the request to port 1 fails, and the switch to strRequestHttpLan is picked up
        // by a later retry.
        Assert.False(w.Logged("RequestHttpInfo fail"));
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Assert.True(w.Frames(() => w.Logged("RequestHttpInfo fail")));
        Assert.Equal(string.Empty, ResourcePath.strCdnListUrl);
        config.strRequestHttpLan = w.Server.root + "/list.php";
        Assert.True(w.Frames(() => ResourcePath.strCdnListUrl != string.Empty));
    }

    [Fact]
    public void AnAnswerThatIsNotTheListIsLogged()
    {
        using World w = new World();
        // version.txt is served in place of the list, and its content shows up in the logged
        // error.
        w.Boot(listUrl: w.Server.root + "/cdn/Android/version.txt");
        Assert.True(w.Frames(() => w.Logged("back RequestHttpInfo parms error:1.0.0\n1.0.1")));
    }
}
