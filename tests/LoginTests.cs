/*
 * Tests login and the player's account in two ways. The first group runs the whole game as a
 * separate process through Game and inspects its printed log, its saved PlayerPrefs.json and the
 * server's user records. The second group drives LogIn and PlayerInfo inside this process: Fresh
 * resets state, and UnityPlayer advances frames and polls until a condition holds. Api, NewUser,
 * Fresh, LoadViews and WithFacebook are shared with FriendsTests. Api calls the server directly,
 * so setup and checks bypass the game.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using AssetBundles;
using UnityEngine;
using Xunit;

/// <summary>
/// LoginScene's LogIn and the player's account, against the server stand-in: the jobs through the
/// game as it starts, then PlayerInfo's rules and LogIn's error paths in this process.
/// </summary>
[Collection("UnityPlayer")]
public class LoginTests
{
    /// <summary>
    /// A single client is shared by every direct call to the server in both test classes.
    /// </summary>
    internal static readonly HttpClient Http = new HttpClient();
    /// <summary>
    /// Facebook id 77 is the one the tests connect to the "Ann Lee" account on the server.
    /// </summary>
    const string FacebookAnn = "{\"id\":\"77\",\"first_name\":\"Ann\",\"last_name\":\"Lee\"}";

    /// <summary>
    /// Posts the JSON body to the path named by the request and blocks until the reply arrives. It
    /// parses the reply and returns its root without checking the HTTP status. Callers pick
    /// "result" or "error" themselves, which is how the heart test reads an error code.
    /// </summary>
    internal static JsonElement Api(GameServer server, string request, string body)
    {
        var answer = Http.PostAsync(server.Url + "/" + request, new StringContent(body, Encoding.UTF8, "application/json")).Result;
        return JsonDocument.Parse(answer.Content.ReadAsStringAsync().Result).RootElement;
    }

    /// <summary>The player's picture in the server stand-in's image store, named in its user data.</summary>
    internal static void AddPicture(GameServer server, object uuid, byte[] picture)
    {
        // The bytes are uploaded under "<uuid>.png" first. Only then is that name recorded as the
        // user's profile image.
        Http.PutAsync(server.Url + "/user_pic/" + uuid + ".png", new ByteArrayContent(picture)).Wait();
        Api(server, "GAME_REQ_ADDPHOTO", "{\"uuid\":" + uuid + ",\"profile_image\":\"" + uuid + ".png\"}");
    }

    /// <summary>
    /// PlayerPrefs.json stores saveData as a JSON string inside JSON, so it is parsed twice.
    /// </summary>
    static JsonElement Saved(Game game)
    {
        var prefs = JsonDocument.Parse(File.ReadAllText(Path.Combine(game.DataDir, "PlayerPrefs.json"))).RootElement;
        return JsonDocument.Parse(prefs.GetProperty("saveData").GetString()).RootElement;
    }

    /// <summary>
    /// Same counting as in Game: the number of pieces minus one.
    /// </summary>
    static int Count(string output, string what) { return output.Split(what).Length - 1; }

    /// <summary>Patch, then LoginScene's login.</summary>
    static string FirstStart(Game game) { return game.Play("wait 0.5", "click ConfirmButton", "wait 3", "screen"); }

    /// <summary>A first start, then the server connects the guest to the social account.</summary>
    static string Connected(GameServer server, Game game, string socialType, string socialId)
    {
        // The uuid comes from the save the first start wrote. The social connection is then made
        // on the server only, so the next Play starts from local data written before the
        // connection.
        FirstStart(game);
        string uuid = Saved(game).GetProperty("uuid").ToString();
        Api(server, "GAME_REQ_CONNECTSOCIAL", "{\"uuid\":" + uuid + ",\"social_type\":\"" + socialType + "\",\"social_id\":\"" + socialId + "\",\"social_name\":\"Old\",\"connect_force\":false}");
        return uuid;
    }

    internal static string WithFacebook(string user, Func<string> play)
    {
        // The variable is set in this process, so a game started inside play inherits it. Clearing
        // it in finally, even when play throws, means later tests see no Facebook account.
        Environment.SetEnvironmentVariable("FACEBOOK_USER", user);
        try { return play(); }
        finally { Environment.SetEnvironmentVariable("FACEBOOK_USER", null); }
    }

    [Fact]
    public void FirstLoginCreatesAGuestKeepsItLocallyThenLoadsTheSavedDataAndInGame()
    {
        using var server = new GameServer().Start();
        using var game = new Game(server.Url);

        // On a device west of UTC, where a local date compared with UtcNow would fail the time check.
        Environment.SetEnvironmentVariable("TZ", "America/New_York");
        // The game process inherits TZ when it starts, and TZ is reset even if the run fails.
        string output;
        try { output = FirstStart(game); }
        finally { Environment.SetEnvironmentVariable("TZ", null); }

        Assert.Contains("WebManager GAME_REQ_CREATEUSER", output);
        // These requests after login show the saved score, blocks, friends and tiles being loaded
        // before InGame.
        foreach (var request in new[] { "GETSCORE", "GET_BLOCKS", "GET_FRIEND_BY_UID", "GETTILE" }) Assert.Contains("WebManager GAME_REQ_" + request, output);
        Assert.Contains("scene InGame", output);
        ulong uuid = Saved(game).GetProperty("uuid").GetUInt64();
        // The server must hold the new account as a guest.
        Assert.True(Api(server, "GAME_REQ_GETUSER", "{\"uuid\":" + uuid + "}").GetProperty("result").GetProperty("is_guest").GetBoolean());
    }

    [Fact]
    public void ReturningGuestLogsInWithTheSavedUuid()
    {
        using var server = new GameServer().Start();
        using var game = new Game(server.Url);
        FirstStart(game);
        ulong uuid = Saved(game).GetProperty("uuid").GetUInt64();

        // The second run uses the same data folder, so it finds the saved uuid and logs in rather
        // than creating a user.
        string output = game.Play("wait 2", "screen");

        Assert.Contains("WebManager GAME_REQ_LOGINUSER", output);
        Assert.DoesNotContain("GAME_REQ_CREATEUSER", output);
        Assert.Contains("scene InGame", output);
        Assert.Equal(uuid, Saved(game).GetProperty("uuid").GetUInt64());
    }

    [Fact]
    public void TheFirebaseTokenIsRegisteredForThePlayer()
    {
        using var server = new GameServer().Start();
        using var game = new Game(server.Url);

        FirstStart(game);

        string uuid = Saved(game).GetProperty("uuid").ToString();
        // The stored token must be 32 lowercase hex characters.
        Assert.Matches("^[0-9a-f]{32}$", Api(server, "GAME_REQ_GETUSER", "{\"uuid\":" + uuid + "}").GetProperty("result").GetProperty("firebase_token").GetString());
    }

    [Fact]
    public void AReturningFacebookPlayerSignedInAsAnotherAccountLogsInBySocialId()
    {
        using var server = new GameServer().Start();
        using var game = new Game(server.Url);
        Connected(server, game, "FACEBOOK", "66");
        // A second account is connected to Facebook id 77, while the game's saved player is
        // connected to 66.
        string ann = Api(server, "GAME_REQ_CREATEUSER", "{\"guid\":1}").GetProperty("result").GetProperty("uuid").ToString();
        Api(server, "GAME_REQ_CONNECTSOCIAL", "{\"uuid\":" + ann + ",\"social_type\":\"FACEBOOK\",\"social_id\":\"77\",\"social_name\":\"Ann Lee\",\"connect_force\":false}");

        // Facebook now reports id 77. The game must switch to Ann's account and save both her uuid
        // and the social id.
        string output = WithFacebook(FacebookAnn, () => game.Play("wait 2", "screen"));

        Assert.Contains("WebManager GAME_REQ_LOGINSOCIAL", output);
        Assert.Contains("scene InGame", output);
        Assert.Equal(ann, Saved(game).GetProperty("uuid").ToString());
        Assert.Equal("77", Saved(game).GetProperty("social_id").GetString());
    }

    [Fact]
    public void AFacebookAccountNoPlayerHoldsLogsOutAndStartsANewPlayerConnectedToIt()
    {
        using var server = new GameServer().Start();
        using var game = new Game(server.Url);
        string mine = Connected(server, game, "FACEBOOK", "66");

        // No account holds id 77; only 66 was connected. The game creates a new player connected
        // to 77 instead of keeping the saved one.
        string output = WithFacebook(FacebookAnn, () => game.Play("wait 2", "screen"));

        Assert.Contains("WebManager GAME_REQ_CREATEUSER", output);
        Assert.Contains("scene InGame", output);
        Assert.NotEqual(mine, Saved(game).GetProperty("uuid").ToString());
        Assert.Equal("77", Saved(game).GetProperty("social_id").GetString());
    }

    [Fact]
    public void ACancelledFacebookSignInShowsTheLoginWindowWhoseButtonLogsInAgain()
    {
        using var server = new GameServer().Start();
        using var game = new Game(server.Url);
        Connected(server, game, "FACEBOOK", "66");

        // No Facebook user is set, so the sign-in gives no account and the login window appears.
        // Its button causes a second LOGINUSER.
        string output = game.Play("wait 1", "screen", "click LoginButton", "wait 1", "screen");

        // Only the output before the echoed click command is searched, so the window must have
        // appeared before the button was pressed.
        Assert.Contains("LoginUI(Clone)", output.Substring(0, output.IndexOf("> click LoginButton")));
        Assert.Equal(2, Count(output, "WebManager GAME_REQ_LOGINUSER"));
        Assert.Contains("scene LoginScene", output);
    }

    [Fact]
    public void AGameCenterPlayerIsNeverAuthenticatedSoTheLoginIsRetried()
    {
        using var server = new GameServer().Start();
        using var game = new Game(server.Url);
        Connected(server, game, "GAMECENTER", "G:1");

        // Six seconds gives enough time for the first login and one retry, which makes two
        // LOGINUSER requests.
        string output = game.Play("wait 6", "screen");

        Assert.Equal(2, Count(output, "WebManager GAME_REQ_LOGINUSER"));
        Assert.Contains("scene LoginScene", output);
    }

    // ---- in this process: LogIn and PlayerInfo driven frame by frame ------------------------------

    /// <summary>A fresh player: no objects, saved data in an emptied folder, the game server at server.</summary>
    internal static void Fresh(GameServer server)
    {
        // Order matters. Objects are reset, the game is pointed at this server, and a folder named
        // after this process id is emptied and set as the persistent path. PlayerPrefs is reloaded
        // from that empty folder, and then the in-memory player, friend list and QuestManager's
        // profile name and image caches are cleared.
        UnityPlayer.Reset();
        Environment.SetEnvironmentVariable("EXAMPLE_HOSTS_URL", server.Url);
        string data = Path.Combine(Path.GetTempPath(), "login-tests-" + Environment.ProcessId);
        if (Directory.Exists(data)) Directory.Delete(data, true);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", data);
        PlayerPrefs.Reload();
        PlayerInfo.Instance.ClearLocalSave();
        PlayerInfo.Instance.FriendList.Clear();
        QuestManager.GetInstance().dicProfileName.Clear();
        QuestManager.GetInstance().dicProfileImg.Clear();
    }

    /// <summary>The views, as the patch scene leaves them loaded.</summary>
    internal static void LoadViews(GameServer server)
    {
        // The UI bundle is fetched from the server's patch path only when this process has not
        // loaded it yet. Later tests reuse it.
        if (AssetBundleManager.GetLoadedAssetBundle("ui_bundle", out _) == null)
            AssetBundleManager.AddLoadedAssetBundle("ui_bundle", new WWW(server.Url + "/patch/1/ui_bundle"));
    }

    internal static System.Collections.Generic.Dictionary<string, object> NewUser(GameServer server)
    {
        // The server's raw result is parsed with MiniJSON, so the dictionary has the shape
        // SetUserInfoJson takes.
        var created = Api(server, "GAME_REQ_CREATEUSER", "{\"guid\":1}").GetProperty("result").GetRawText();
        return (System.Collections.Generic.Dictionary<string, object>)MiniJSON.Json.Deserialize(created);
    }

    [Fact]
    public void PlayerDataGainsLevelsUpToTheLastOneSavesLocallyAndUpdatesTheServer()
    {
        using var server = new GameServer().Start();
        Fresh(server);
        PlayerInfo.Instance.SetUserInfoJson(NewUser(server));
        string uuid = PlayerInfo.Instance.GetUuid.ToString();

        // 350 experience takes a new player to level 3. A very large amount then stops at level
        // 30.
        PlayerLevelMgr.Instance.AddExp(350);
        Assert.Equal(3, PlayerInfo.Instance.GetPlayerLevel());
        PlayerLevelMgr.Instance.AddExp(1000000000);
        Assert.Equal(30, PlayerInfo.Instance.GetPlayerLevel());
        PlayerInfo.Instance.SetTutoFinish(TUTORIAL_INDEX.NORMAL_TUTORIAL);
        // Finishing the tutorial is followed by a server update. RunUntil keeps running frames
        // until the server reports level 30, or the limit of 10 runs out.
        Assert.True(UnityPlayer.RunUntil(() => Api(server, "GAME_REQ_GETUSER", "{\"uuid\":" + uuid + "}").GetProperty("result").GetProperty("user_level").GetInt32() == 30, 10));
        PlayerInfo.Instance.AddReward(RewardType.ENERGY, 5);
        Assert.True(UnityPlayer.RunUntil(() => Api(server, "GAME_REQ_GETUSER", "{\"uuid\":" + uuid + "}").GetProperty("result").GetProperty("heart").GetInt32() == 20, 10));
        UnityPlayer.RunFrames(2);
        Assert.Equal(20, PlayerInfo.Instance.GetPlayerHeart());

        // After the in-memory server data is cleared, LoadLocal has to restore the uuid, level and
        // tutorial state from the local save alone.
        PlayerInfo.Instance.ClearLocalServerData();
        PlayerInfo.Instance.LoadLocal();
        Assert.Equal(uuid, PlayerInfo.Instance.GetUuid.ToString());
        Assert.Equal(30, PlayerInfo.Instance.GetPlayerLevel());
        Assert.True(PlayerInfo.Instance.IsTutorialFinish(TUTORIAL_INDEX.NORMAL_TUTORIAL));
    }

    [Fact]
    public void ADeviceTimeFarFromTheServersShowsTheMessageAndTheLoginIsRetried()
    {
        using var server = new GameServer().Start();
        Fresh(server);
        LoadViews(server);
        var user = NewUser(server);
        // Dating the last update 10 minutes back makes the device-time check fail when
        // GoToNextScene runs.
        user["updated_at"] = DateTime.UtcNow.AddMinutes(-10).ToString("o");
        PlayerInfo.Instance.SetUserInfoJson(user);
        var login = new GameObject("LogIn").AddComponent<LogIn>();
        login.loginType = LOGIN_UI.LOGIN_BY_POPUP;

        login.GoToNextScene();

        Assert.Equal("device time changed", UnityEngine.Object.FindObjectOfType<UI_InstanceMsg>().m_Text.text);
        Assert.True(UnityPlayer.RunUntil(() => UnityPlayer.ActiveScene == "InGame", 600));
        // The message must be shown right away. Reaching InGame only after Time.time passes 5
        // shows that the retry waited before logging in again.
        Assert.True(Time.time >= 5f);
        Assert.True(PlayerInfo.Instance.CheckDeviceTimeValid());
    }

    [Fact]
    public void AFailedRequestIsRetriedUntilTheServerAnswers()
    {
        // The server gets a port but is not started, so nothing listens and the first requests
        // fail. After two frames no uuid has been set.
        using var server = new GameServer();
        Fresh(server);
        var login = new GameObject("LogIn").AddComponent<LogIn>();
        login.Login();
        UnityPlayer.RunFrames(2);
        Assert.Equal(0UL, PlayerInfo.Instance.GetUuid);

        server.Start();

        // Once the server is started, the same LogIn keeps retrying until it gets a uuid and
        // writes local data.
        Assert.True(UnityPlayer.RunUntil(() => PlayerInfo.Instance.GetUuid != 0, 600));
        Assert.True(PlayerInfo.Instance.HasLocalData());
    }

    [Fact]
    public void TheFacebookButtonConnectsTheGuestAndUploadsThePicture()
    {
        using var server = new GameServer().Start();
        Fresh(server);
        LoadViews(server);
        PlayerInfo.Instance.SetUserInfoJson(NewUser(server));
        string uuid = PlayerInfo.Instance.GetUuid.ToString();
        string picture = Path.Combine(Application.persistentDataPath, "facebook.jpg");
        // The picture file lives in the persistent data path. The Facebook user below points at
        // it, so the upload can be compared with these bytes.
        File.WriteAllBytes(picture, new byte[] { 0xFF, 0xD8, 1, 2, 3 });
        var login = new GameObject("LogIn").AddComponent<LogIn>();

        WithFacebook("{\"id\":\"88\",\"first_name\":\"Bo\",\"last_name\":\"Kim\",\"picture\":" + JsonSerializer.Serialize(picture) + "}", () =>
        {
            login.LoginByFbBtn();
            // The result is not asserted here. The server checks below show whether the connection
            // and upload happened.
            UnityPlayer.RunUntil(() => PlayerInfo.Instance.GetProfileImg != "", 30);
            return "";
        });

        var user = Api(server, "GAME_REQ_GETUSER", "{\"uuid\":" + uuid + "}").GetProperty("result");
        Assert.Equal("88", user.GetProperty("social_id").GetString());
        Assert.Equal("Bo Kim", user.GetProperty("social_name").GetString());
        Assert.Equal(uuid + ".png", user.GetProperty("profile_image").GetString());
        Assert.Equal(File.ReadAllBytes(picture), Http.GetByteArrayAsync(server.Url + "/user_pic/" + uuid + ".png").Result);
    }

    [Fact]
    public void AFacebookAccountOfAnotherPlayerWarnsAndLoadingItGoesBackToLoginScene()
    {
        using var server = new GameServer().Start();
        Fresh(server);
        LoadViews(server);
        // Ann's account holds Facebook id 77. The signed-in player is a different new guest, so
        // pressing the Facebook button with Ann finds an account that belongs to someone else.
        string ann = NewUser(server)["uuid"].ToString();
        Api(server, "GAME_REQ_CONNECTSOCIAL", "{\"uuid\":" + ann + ",\"social_type\":\"FACEBOOK\",\"social_id\":\"77\",\"social_name\":\"Ann Lee\",\"connect_force\":false}");
        PlayerInfo.Instance.SetUserInfoJson(NewUser(server));
        var login = new GameObject("LogIn").AddComponent<LogIn>();

        WithFacebook(FacebookAnn, () => { login.LoginByFbBtn(); return ""; });
        Assert.True(UnityPlayer.RunUntil(() => UnityEngine.Object.FindObjectOfType<LoginWarningUI>() != null, 10));
        // Choosing to load from the warning switches to Ann's uuid and goes back to LoginScene.
        UnityEngine.Object.FindObjectOfType<LoginWarningUI>().m_btnLoad.onClick.Invoke();

        Assert.True(UnityPlayer.RunUntil(() => UnityPlayer.ActiveScene == "LoginScene", 10));
        Assert.Equal(ann, PlayerInfo.Instance.GetUuid.ToString());
    }

    [Fact]
    public void ThePrivacyPopupOpensWithItsTextAndCloses()
    {
        using var server = new GameServer().Start();
        Fresh(server);
        LoadViews(server);

        var popup = ShowUI.InstantiateUI<PopupPrivacy>("PopupPrivacy");
        Assert.Equal(Localization.instance.Get("setting_agreement"), popup.GetComponentInChildren<UnityEngine.UI.Text>().text);
        // The close button is expected to destroy the popup. One frame passes before checking, so
        // the destruction has taken effect.
        popup.transform.Find("CloseButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        UnityPlayer.RunFrames(1);

        Assert.Null(UnityEngine.Object.FindObjectOfType<PopupPrivacy>());
    }
}
