/*
 * Checks the startup patch step by giving Game.Play script commands such as "wait", "screen" and
 * "click" against a GameServer, then reading the echoed output and the bundle cache on disk. Most
 * tests split the output at the "> click ConfirmButton" echo to separate what showed before the
 * confirm click from what came after it. Failures come from an unstarted server or from deleted or
 * replaced patch files, and Action entries placed among the commands start the server or restore
 * the files before the retry click. The last test drives the downloader and its popup in this
 * process instead.
 */
using System.IO;
using System.Linq;
using Xunit;

/// <summary>The patch scene: the first thing the game runs.</summary>
public class PatchTests
{
    /// <summary>
    /// Counts every file under the game's UnityCache folder, subfolders included, and returns 0
    /// when the folder does not exist, so a run that downloaded nothing reads as zero instead of
    /// throwing DirectoryNotFoundException.
    /// </summary>
    static int CachedBundles(Game game)
    {
        string cache = Path.Combine(game.DataDir, "UnityCache");
        return Directory.Exists(cache) ? Directory.GetFiles(cache, "*", SearchOption.AllDirectories).Length : 0;
    }

    [Fact]
    public void FirstStartAsksToConfirmTheSizeThenDownloadsEachBundleAndLoadsLoginScene()
    {
        using var server = new GameServer().Start();
        using var game = new Game(server.Url);
        // The expected count comes from the server's own patch info: splitting on "<Item " gives
        // one more piece than there are Item elements, so three items give four pieces and a count
        // of 3.
        string bundles = File.ReadAllText(Path.Combine(server.PatchDir, "ResourcePatchInfo.xml"));
        int count = bundles.Split("<Item ").Length - 1;

        string output = game.Play("wait 0.5", "screen", "click ConfirmButton", "wait 0.5", "screen");

        // If the click never echoed, IndexOf gives -1 and Substring throws, which fails the test
        // before any assert runs.
        string before = output.Substring(0, output.IndexOf("> click ConfirmButton"));
        Assert.Contains("scene PatchScene", before);
        Assert.Contains("byte file download", before);
        Assert.Contains("(host) loaded scene LoginScene", output.Substring(output.IndexOf("> click ConfirmButton")));
        Assert.Equal(count, CachedBundles(game));
    }

    [Fact]
    public void SecondStartHasNothingToDownloadAndGoesStraightToLoginScene()
    {
        using var server = new GameServer().Start();
        using var game = new Game(server.Url);
        // This Play finishes a whole patch and fills the cache, so the next Play on the same Game
        // starts over a full cache.
        game.Play("wait 0.5", "click ConfirmButton", "wait 0.5");

        string output = game.Play("wait 0.5", "screen");

        Assert.DoesNotContain("byte file download", output);
        Assert.Contains("(host) loaded scene LoginScene", output);
    }

    [Fact]
    public void WithoutTheServerTheErrorPopupShowsAndItsRetryStartsAgain()
    {
        // The server is built but not started, so the first attempt cannot connect; the Action in
        // the script starts it before the retry click.
        using var server = new GameServer();
        using var game = new Game(server.Url);

        string output = game.Play("wait 0.5", "screen", (System.Action)(() => server.Start()), "click ConfirmButton", "wait 0.5", "screen");

        string before = output.Substring(0, output.IndexOf("> click ConfirmButton"));
        Assert.Contains("Message  \"Cannot connect to destination host\"", before);
        Assert.Contains("byte file download", output.Substring(output.IndexOf("> click ConfirmButton")));
    }

    [Fact]
    public void ABundleMissingOnTheServerShowsTheErrorAndItsRetryDownloadsAgain()
    {
        using var server = new GameServer().Start();
        using var game = new Game(server.Url);
        string xml = File.ReadAllText(Path.Combine(server.PatchDir, "ResourcePatchInfo.xml"));
        // The text between the first FileName=" and the next quote names the bundle to remove; its
        // contents are kept so the retry can find it again.
        string bundle = xml.Split("FileName=\"")[1].Split('"')[0];
        string missing = Path.Combine(server.PatchDir, bundle);
        string saved = File.ReadAllText(missing);
        File.Delete(missing);

        string failed = game.Play("wait 0.5", "click ConfirmButton", "wait 0.5", "screen");
        Assert.Contains("Failed downloading bundle " + bundle, failed);
        Assert.DoesNotContain("(host) loaded scene LoginScene", failed);

        File.WriteAllText(missing, saved);
        string retried = game.Play("wait 0.5", "click ConfirmButton", "wait 0.5", "screen");
        Assert.Contains("(host) loaded scene LoginScene", retried);
    }

    [Fact]
    public void APatchInfoThatFailsToDownloadOrToReadShowsTheErrorAndNothingDownloadsUntilItsRetry()
    {
        using var server = new GameServer().Start();
        using var game = new Game(server.Url);
        string info = Path.Combine(server.PatchDir, "ResourcePatchInfo.xml");
        string saved = File.ReadAllText(info);
        // Three attempts follow: no info gives 404, an HTML body in its place downloads but cannot
        // be read, and the saved XML restores it, so only the third reaches the size prompt.
        File.Delete(info);

        string output = game.Play("wait 0.5", "screen", (System.Action)(() => File.WriteAllText(info, "<html><body>Bad Gateway<br></body>")),
            "click ConfirmButton", "wait 0.5", "screen", (System.Action)(() => File.WriteAllText(info, saved)), "click ConfirmButton", "wait 0.5", "screen");

        string[] parts = output.Split("> click ConfirmButton");
        Assert.Contains("Message  \"404 Not Found\"", parts[0]);
        Assert.Contains("Message  \"resource patch read err\"", parts[1]);
        Assert.Contains("byte file download", parts[2]);
        Assert.DoesNotContain("loaded scene LoginScene", output);
        // No third confirm is clicked, so the size prompt is never accepted and the cache stays
        // empty.
        Assert.Equal(0, CachedBundles(game));
    }

    [Fact]
    public void WithoutNetworkABundleShowsTheErrorAndItsRetryDownloadsOnceTheNetworkIsBack()
    {
        using var server = new GameServer().Start();
        LoginTests.Fresh(server);
        new UnityEngine.GameObject("AssetBundleDownloader").AddComponent<AssetBundleDownloader>();
        // Waits, with a limit of 60, until a PopupUI shows the size prompt; the ?. keeps the check
        // false instead of throwing while no popup exists yet.
        Assert.True(UnityEngine.UnityPlayer.RunUntil(() => UnityEngine.Object.FindObjectOfType<PopupUI>()?.msgLabel.text.Contains("byte file download") == true, 60));
        var popup = UnityEngine.Object.FindObjectOfType<PopupUI>();

        // Reachability is static, so the finally puts it back even when an assert fails, and later
        // tests do not run without network.
        UnityEngine.Application.internetReachability = UnityEngine.NetworkReachability.NotReachable;
        try
        {
            popup.confirmBtn.onClick.Invoke();
            UnityEngine.UnityPlayer.RunFrames(3);
            Assert.True(popup.gameObject.activeSelf);
            Assert.Contains("No network", popup.msgLabel.text);
        }
        finally { UnityEngine.Application.internetReachability = UnityEngine.NetworkReachability.ReachableViaLocalAreaNetwork; }

        // The retry goes through the same popup that showed the no-network message.
        popup.confirmBtn.onClick.Invoke();
        Assert.True(UnityEngine.UnityPlayer.RunUntil(() => UnityEngine.UnityPlayer.ActiveScene == "LoginScene", 60));
    }
}
