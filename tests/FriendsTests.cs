/*
 * Tests the friend features inside this process, each against its own Node game server. Players
 * are made through the server's HTTP API, and one of them is loaded into PlayerInfo. The tests
 * then open the top bar, find, friend-list, mail and profile windows and fire their buttons and
 * input events. They check the shown text and what the server now holds. Start has to run before
 * any window is opened, because it resets the in-process game, loads the UI bundle and only then
 * sets the current player. Shown and Row run a few frames before searching, so objects made in
 * response to a click exist by then.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static LoginTests;

/// <summary>
/// Friends, hearts, mail and rank profiles: two players on one server stand-in, the one playing
/// being PlayerInfo's, driven through the top bar and the friend windows in this process.
/// </summary>
[Collection("UnityPlayer")]
public class FriendsTests
{
    /// <summary>
    /// Creates a guest through NewUser and sets its social name on the server. It then writes the
    /// same name into the returned dictionary, so handing it to SetUserInfoJson gives PlayerInfo
    /// the name the server holds.
    /// </summary>
    static Dictionary<string, object> Player(GameServer server, string name)
    {
        var user = NewUser(server);
        Api(server, "GAME_REQ_ADDSOCIALNAME", "{\"uuid\":" + user["uuid"] + ",\"social_name\":\"" + name + "\"}");
        user["social_name"] = name;
        return user;
    }

    /// <summary>
    /// Sends a friend request in each direction. The heart and mail tests treat the two players as
    /// friends after this call.
    /// </summary>
    static void Befriend(GameServer server, object a, object b)
    {
        Api(server, "GAME_REQ_SEND_FRIEND_REQUEST", "{\"from_uuid\":" + a + ",\"to_uuid\":" + b + ",\"from_name\":\"-\"}");
        Api(server, "GAME_REQ_SEND_FRIEND_REQUEST", "{\"from_uuid\":" + b + ",\"to_uuid\":" + a + ",\"from_name\":\"-\"}");
    }

    /// <summary>
    /// Returns the first live object of type T after three frames, or null when there is none.
    /// Search reads that null as "no popup was shown".
    /// </summary>
    static T Shown<T>() where T : Object { UnityPlayer.RunFrames(3); return Object.FindObjectOfType<T>(); }

    /// <summary>
    /// Runs three frames, then picks the first friend row whose title contains the name. First
    /// throws when no row matches, which fails the test. Contains matches substrings, so a name
    /// that is part of another would pick either row.
    /// </summary>
    static UIFriendItem Row(string name)
    {
        UnityPlayer.RunFrames(3);
        return Object.FindObjectsOfType<UIFriendItem>().First(r => r.m_txt_titleLabel.text.Contains(name));
    }

    /// <summary>
    /// Opens a new FindFriendUI, puts the name in the input and fires onEndEdit as if typing ended.
    /// It returns the popup's text when the search answers with a message, such as a refused or
    /// unknown name. It returns null when no popup appears, which is how a found player shows.
    /// </summary>
    static string Search(string name)
    {
        var find = ShowUI.InstantiateUI<FriendsFind>("FindFriendUI");
        find.nameInput.text = name;
        find.nameInput.onEndEdit.Invoke(name);
        var popup = Shown<PopupConfirm>();
        return popup == null ? null : popup.m_txtContents.text;
    }

    /// <summary>
    /// Fresh clears local save data and objects, so the player is set last. Otherwise the reset
    /// would wipe it.
    /// </summary>
    static void Start(GameServer server, Dictionary<string, object> me)
    {
        Fresh(server);
        LoadViews(server);
        PlayerInfo.Instance.SetUserInfoJson(me);
    }

    [Fact]
    public void AFoundPlayerShowsAndGetsAFriendRequest()
    {
        using var server = new GameServer().Start();
        // A name as the Facebook connection gives it ("first last") is found without its space.
        var bob = Player(server, "Bob Stone");
        // Alice is the player signed in here. Bob exists only on the server.
        Start(server, Player(server, "Alice1"));

        // Null means no message popup appeared, so the search found Bob.
        Assert.Null(Search("BobStone"));
        var find = Object.FindObjectOfType<FriendsFind>();
        Assert.True(find.m_resultFriend.activeSelf);
        // Pressing add on the shown result sends the request. The confirmation below uses the
        // stored name with its space.
        find.m_addFriendBtn.onClick.Invoke();

        Assert.Equal(string.Format(Localization.instance.Get("send_friend_request"), "Bob Stone"), Shown<PopupConfirm>().m_txtContents.text);
        // Bob's pending requests, read straight from the server, must include one from the
        // signed-in player's uuid.
        var requests = Api(server, "GAME_REQ_GET_REQUEST_LIST", "{\"uuid\":" + bob["uuid"] + "}").GetProperty("result");
        Assert.Equal(PlayerInfo.Instance.GetUuid.ToString(), requests[0].GetProperty("from_uuid").ToString());
    }

    /// <summary>
    /// The first four names fail the format check: one has an underscore, one a trailing space, one
    /// has 4 letters and one has 11. They get setting_name_error before any lookup. The six Hangul
    /// characters and "Nobody9" pass the check and reach the lookup, which finds no one and answers
    /// not_exisit_user.
    /// </summary>
    [Theory]
    [InlineData("Bob_12", "setting_name_error")]
    [InlineData("Bob12 ", "setting_name_error")]
    [InlineData("abcd", "setting_name_error")]
    [InlineData("abcdefghijk", "setting_name_error")]
    [InlineData("가나다라마바", "not_exisit_user")]
    [InlineData("Nobody9", "not_exisit_user")]
    public void ANameWithOtherCharactersOrOutsideFiveToTenIsRefusedAndAnUnknownOneIsNotFound(string name, string message)
    {
        using var server = new GameServer().Start();
        Start(server, Player(server, "Alice1"));

        Assert.Equal(Localization.instance.Get(message), Search(name));
    }

    [Fact]
    public void AnAcceptedRequestMakesBothFriendsWithLevelAndLastLogin()
    {
        using var server = new GameServer().Start();
        var alice = Player(server, "Alice1");
        var bob = Player(server, "Bobby1");
        // Alice's request is sent straight to the server, so only Bob's side goes through the UI.
        Api(server, "GAME_REQ_SEND_FRIEND_REQUEST", "{\"from_uuid\":" + alice["uuid"] + ",\"to_uuid\":" + bob["uuid"] + ",\"from_name\":\"Alice1\"}");
        Start(server, bob);

        TopPanelUI.InstantiateUI(false).OnClickFriends();
        // Bob accepts from his own friend list. The result window asserted next is what the accept
        // opens.
        Row("Alice1").m_requestAcceptBtn.onClick.Invoke();

        Assert.NotNull(Shown<FriendResultUI>());
        // The loop restarts the client as each player in turn. Start's reset clears FriendList, so
        // each row comes from the server's stored friendship and not from the list left over after
        // the accept.
        foreach (var (me, friend) in new[] { (bob, "Alice1"), (alice, "Bobby1") })
        {
            Start(server, me);
            TopPanelUI.InstantiateUI(false).OnClickFriends();
            var row = Row(friend);
            Assert.Equal("Lv.1", row.m_txt_level.text);
            // The contents line is expected to hold the friend's last login, so it must not be
            // empty.
            Assert.NotEqual("", row.m_txt_contents.text);
        }
    }

    [Fact]
    public void AHeartGoesToTheFriendsMailOnceUntilTheTimeAllowsAgain()
    {
        using var server = new GameServer().Start();
        var alice = Player(server, "Alice1");
        var bob = Player(server, "Bobby1");
        Befriend(server, alice["uuid"], bob["uuid"]);
        Start(server, alice);
        TopPanelUI.InstantiateUI(false).OnClickFriends();

        var row = Row("Bobby1");
        Assert.False(row.m_sendDisable.activeSelf);
        // The row is clicked twice with frames in between. The single mail counted below shows
        // that the second click sent nothing.
        row.m_selectBtn.onClick.Invoke();
        UnityPlayer.RunFrames(2);
        row.m_selectBtn.onClick.Invoke();
        UnityPlayer.RunFrames(2);

        var mails = Api(server, "GAME_REQ_GETMAIL", "{\"uuid\":" + bob["uuid"] + "}").GetProperty("result");
        Assert.Equal(1, mails.GetArrayLength());
        Assert.Equal("heart", mails[0].GetProperty("mail_type").GetString());
        // Sending again straight through the API is refused with error code 415, so the limit is
        // kept on the server as well as by the disabled button.
        Assert.Equal(415, Api(server, "GAME_REQ_SENDHEART", "{\"from_uuid\":" + alice["uuid"] + ",\"to_uuid\":" + bob["uuid"] + "}").GetProperty("error").GetProperty("code").GetInt32());
        Assert.True(row.m_sendDisable.activeSelf);
    }

    [Fact]
    public void TheMailListShowsTheNewestFirstAndReadingReceivesItWithAReply()
    {
        using var server = new GameServer().Start();
        var alice = Player(server, "Alice1");
        var bob = Player(server, "Bobby1");
        Befriend(server, alice["uuid"], bob["uuid"]);
        // The heart is sent first, then after a 20 ms pause the mail, so the two send times
        // differ. Newest-first order is then expected to be mail, then heart.
        Api(server, "GAME_REQ_SENDHEART", "{\"from_uuid\":" + alice["uuid"] + ",\"to_uuid\":" + bob["uuid"] + ",\"profile_image\":\"\",\"profile_name\":\"Alice1\"}");
        System.Threading.Thread.Sleep(20);
        Api(server, "GAME_REQ_SENDMAIL", "{\"from_uuid\":" + alice["uuid"] + ",\"to_uuid\":" + bob["uuid"] + ",\"mail_contents\":\"hello\"}");
        Start(server, bob);
        var top = TopPanelUI.InstantiateUI(false);
        UnityPlayer.RunFrames(2);
        // The new-mail marker lights up on load. The heart count is read before reading any mail
        // so that the +1 can be checked.
        Assert.True(top.m_newMailAlram.activeSelf);
        int hearts = PlayerInfo.Instance.GetPlayerHeart();

        top.OnClickMail();
        var list = Shown<PostListUI>();
        var rows = list.m_scrollItemParent.GetComponentsInChildren<UnityEngine.UI.Button>().Where(b => b.gameObject.activeSelf).ToList();
        // Each row's text has the localized mail type after " - ". Row 0 must be the later mail
        // and row 1 the earlier heart.
        Assert.Equal(new[] { "mail_mail", "mail_heart" }.Select(Localization.instance.Get), rows.Select(r => r.GetComponentInChildren<UnityEngine.UI.Text>().text.Split(" - ")[1]));
        rows[1].onClick.Invoke();
        // Reading the heart mail and pressing its send button opens the reply window. Receiving it
        // adds one heart to the player.
        Shown<PopupReadMail>().sendBtn.onClick.Invoke();
        Assert.NotNull(Shown<PopupSendMail>());
        Assert.Equal(hearts + 1, PlayerInfo.Instance.GetPlayerHeart());
        // Reading the remaining mail leaves none unread, so the new-mail marker must go out.
        rows[0].onClick.Invoke();
        UnityPlayer.RunFrames(2);
        Assert.False(top.m_newMailAlram.activeSelf);
    }

    [Fact]
    public void ARankProfileShowsTheNameScoreAndPictureFetchedByUuid()
    {
        using var server = new GameServer().Start();
        var bob = Player(server, "Bobby1");
        var picture = new byte[] { 0xFF, 0xD8, 9, 9 };
        LoginTests.AddPicture(server, bob["uuid"], picture);
        Start(server, Player(server, "Alice1"));
        var profile = ShowUI.InstantiateUI<FriendResultUI>("FriendResultUI").rankProfileFriendObj;

        // The name is passed as "-". The shown name "Bobby1" therefore has to be fetched by uuid.
        // The score 1234 is expected shown with grouping as "1,234".
        profile.SetIcon("-", 2, 1234, ulong.Parse(bob["uuid"].ToString()));
        // Ten frames leave time for the name and picture requests to come back.
        UnityPlayer.RunFrames(10);

        Assert.Equal("Bobby1", profile.nameTxt.text);
        Assert.Equal("1,234", profile.scoreTxt.text);
        // The sprite's texture, encoded back to JPG, must equal the uploaded bytes exactly.
        Assert.Equal(picture, profile.ProfileImg.sprite.texture.EncodeToJPG());
    }

    [Fact]
    public void TheInviteButtonOpensTheInvitableListWithTheFacebookFriends()
    {
        using var server = new GameServer().Start();
        Start(server, Player(server, "Alice1"));

        // The Facebook account given here has one friend. The invitable list should show that
        // friend's first and last name joined by a space.
        WithFacebook("{\"id\":\"77\",\"first_name\":\"Al\",\"last_name\":\"Ice\",\"friends\":[{\"id\":\"88\",\"first_name\":\"Bo\",\"last_name\":\"Kim\"}]}", () =>
        {
            Facebook.Unity.FB.Init(() => { });
            Facebook.Unity.FB.LogInWithReadPermissions(new List<string>(), r => { });
            var friends = ShowUI.InstantiateUI<FriendsListUI>("FriendsListUI");
            // The friend list starts empty, so the only name that can appear comes from Facebook.
            friends.Init(new List<FriendData>());
            friends.InviteFBFriends();
            return "";
        });

        var invite = Shown<InvitableFriendsListUI>();
        Assert.Equal(new[] { "Bo Kim" }, invite.m_scrollItemParent.GetComponentsInChildren<UnityEngine.UI.Text>().Select(t => t.text));
    }

    [Fact]
    public void TheTopBarShowsTheProfilePictureThatFacebookUtilAlreadyHolds()
    {
        using var server = new GameServer().Start();
        var me = Player(server, "Alice1");
        me["profile_image"] = "alice.png";
        Start(server, me);
        var held = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
        // The sprite is put in FacebookUtil's profile image before the top bar exists.
        FacebookUtil.instance.GetProfilePic().sprite = held;

        var top = TopPanelUI.InstantiateUI(true);
        UnityPlayer.RunFrames(2);

        // Same checks identity: the top bar reuses the sprite FacebookUtil holds rather than
        // loading the profile_image name set on the player.
        Assert.Same(held, top.m_profilePic.sprite);
    }

    [Fact]
    public void AMessageSetByItsKeyIsSizedFromTheShownText()
    {
        using var server = new GameServer().Start();
        Start(server, Player(server, "Alice1"));
        var msg = ShowUI.InstantiateUI<UI_InstanceMsg>("UI_InstanceMsg");

        // The key is looked up in Localization. The popup's size is then expected to follow that
        // text, giving 600 by 60 for this message.
        msg.SetTextKey("shop_money_not_enough");

        Assert.Equal("Not enough money", msg.m_Text.text);
        Assert.Equal(new Vector2(600, 60), msg.m_Popup.GetComponent<RectTransform>().sizeDelta);
    }
}
