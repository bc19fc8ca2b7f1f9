/*
 * Tests the shop by playing the game against a GameServer and then checking the screen dumps
 * together with the server's and the device's stored state. Player makes the guest through a first
 * start and then sets its gold, cash and tutorial progress on the server, so the next Play starts
 * with that money. Api posts JSON straight to a server request and User reads the user record
 * back, so asserts compare gold, cash and hearts after the game acted; Prefs reads the device's
 * PlayerPrefs.json. Section cuts one object's subtree out of a chosen dump. One test builds an
 * InappItemUI in this process and reads the log lines its buy button writes.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using Xunit;

/// <summary>
/// The shop through the game against the server stand-in: the shop tab's panel, blocks and world
/// objects bought for gold, the in-app windows of the top bar and the rewarded ad.
/// </summary>
public class ShopTests
{
    /// <summary>
    /// One HttpClient is shared by every request of the class.
    /// </summary>
    static readonly HttpClient Http = new HttpClient();
    const string ShopTab = "ShopTab";

    static JsonElement Api(GameServer server, string request, string body)
    {
        // .Result blocks until the answer arrives; the body is parsed as JSON whatever the status
        // code, so an answer that is not JSON throws from Parse.
        var answer = Http.PostAsync(server.Url + "/" + request, new StringContent(body, Encoding.UTF8, "application/json")).Result;
        return JsonDocument.Parse(answer.Content.ReadAsStringAsync().Result).RootElement;
    }

    static JsonElement User(GameServer server, ulong uuid)
    {
        // The result property of GAME_REQ_GETUSER holds the user record, with gold, cash and heart
        // read by the tests.
        return Api(server, "GAME_REQ_GETUSER", "{\"uuid\":" + uuid + "}").GetProperty("result");
    }

    static string Prefs(Game game, string key)
    {
        // saveData and ObjectBlockInfo are stored as JSON text inside the prefs file, so callers
        // parse or compare the string they get back.
        var prefs = JsonDocument.Parse(File.ReadAllText(Path.Combine(game.DataDir, "PlayerPrefs.json"))).RootElement;
        return prefs.GetProperty(key).GetString();
    }

    /// <summary>A first start makes the guest; the server then gives it money and the finished tutorials.</summary>
    static ulong Player(GameServer server, Game game, long gold, long cash)
    {
        // The first start confirms the patch and waits long enough for the guest to be made and
        // saved on the device.
        game.Play("wait 0.5", "click ConfirmButton", "wait 3");
        ulong uuid = JsonDocument.Parse(Prefs(game, "saveData")).RootElement.GetProperty("uuid").GetUInt64();
        // Gold and cash are set on the server only, so the game sees the new amounts when it next
        // reads the user.
        Api(server, "GAME_REQ_UPDATEUSER", "{\"user\":{\"uuid\":" + uuid + ",\"gold\":" + gold + ",\"cash\":" + cash + ",\"tutoAllComplete\":7}}");
        return uuid;
    }

    /// <summary>The lines of the last screen under the active object of that name (itself included).</summary>
    static string Section(string output, string name, int screen = -1)
    {
        string[] screens = output.Split("== screen");
        // A negative screen counts from the end and a non-negative one is a zero-based dump
        // number, plus 1 because piece 0 comes before the first marker: three dumps split into
        // four pieces, so screen 0 is piece 1 and -1 is piece 3.
        string[] lines = screens[screen < 0 ? screens.Length + screen : screen + 1].Split('\n');
        int at = Array.FindIndex(lines, l => l.TrimStart().StartsWith(name + " ") || l.Trim() == name);
        // An absent object gives an empty string, on which DoesNotContain passes and Contains
        // fails.
        if (at < 0) return "";
        int indent = lines[at].Length - lines[at].TrimStart().Length;
        // Unlike SceneTests.Under, the object's own line is kept (i == 0), then the lines indented
        // deeper than it.
        var section = lines.Skip(at).TakeWhile((l, i) => i == 0 || l.Length - l.TrimStart().Length > indent);
        return string.Join("\n", section);
    }

    [Fact]
    public void TheShopTabShowsEachItemWithItsPriceAndTheOwnedAndEquippedMarks()
    {
        using var server = new GameServer().Start();
        using var game = new Game(server.Url);
        Player(server, game, 0, 0);

        string output = game.Play("wait 2", "click " + ShopTab, "wait 1.5", "screen");

        // A new player already owns block 701 and has it equipped, while 702 shows its price and
        // no owned mark.
        string owned = Section(output, "ShopItem701");
        Assert.Contains("\"Piano block\"", owned);
        Assert.Contains("Owned", owned);
        Assert.Contains("Equipped", owned);
        string other = Section(output, "ShopItem702");
        Assert.Contains("Price  \"500\"", other);
        Assert.DoesNotContain("Owned", other);
        Assert.Contains("Price  \"300\"", Section(output, "ShopItem101"));
    }

    [Fact]
    public void BuyingABlockShowsItsNameEffectAndPriceThenSpendsTheGoldSavesItAndEquipsIt()
    {
        using var server = new GameServer().Start();
        using var game = new Game(server.Url);
        ulong uuid = Player(server, game, 800, 0);

        // Two dumps: the confirm window after clicking 702, then the shop after Yes.
        string output = game.Play("wait 2", "click " + ShopTab, "wait 1.5", "click ShopItem702", "wait 0.2", "screen", "click ShopBuyConfirmWnd(Clone)/YesButton", "wait 1", "screen");

        string confirm = Section(output, "ShopBuyConfirmWnd(Clone)", 0);
        Assert.Contains("\"Drum block\"", confirm);
        Assert.Contains("\"Builds the tower with this block\"", confirm);
        Assert.Contains("Price  \"500\"", confirm);
        // 800 gold minus the 500 price leaves 300 on the server.
        Assert.Equal(300, User(server, uuid).GetProperty("gold").GetInt64());
        // The server's block list marks 702 equipped, and the device's ObjectBlockInfo holds the
        // same text.
        string saved = Api(server, "GAME_REQ_GET_BLOCKS", "{\"uuid\":" + uuid + "}").GetProperty("result")[0].GetProperty("block_info").GetString();
        Assert.Contains("{\"m_uniqueId\":702,\"m_zoneId\":702,\"m_equip\":true}", saved);
        Assert.Equal(saved, Prefs(game, "ObjectBlockInfo"));
        // The last dump moves the equipped mark from 701 to 702.
        Assert.Contains("Equipped", Section(output, "ShopItem702"));
        Assert.DoesNotContain("Equipped", Section(output, "ShopItem701"));
    }

    [Fact]
    public void BuyingAWorldObjectPlacesItOnItsZoneSpendsTheGoldAndSavesTheLayoutAndNoTakesBackTheNextOffer()
    {
        using var server = new GameServer().Start();
        using var game = new Game(server.Url);
        ulong uuid = Player(server, game, 1000, 0);

        // After Yes the confirm window opens again with the next offer for the same zone, and No
        // closes it.
        string output = game.Play("wait 2", "click " + ShopTab, "wait 1.5", "click ShopItem101", "wait 0.2", "screen", "click ShopBuyConfirmWnd(Clone)/YesButton", "wait 1", "screen",
            "click ShopBuyConfirmWnd(Clone)/NoButton", "wait 0.5", "screen");

        string confirm = Section(output, "ShopBuyConfirmWnd(Clone)", 0);
        Assert.Contains("\"Tree\"", confirm);
        Assert.Contains("\"Play time +1s\"", confirm);
        Assert.Contains("\"Built 0/3\"", confirm);
        Assert.Contains("Price  \"300\"", confirm);
        // 1000 gold minus the 300 price leaves 700.
        Assert.Equal(700, User(server, uuid).GetProperty("gold").GetInt64());
        // Splitting on the zone 101 key and skipping the first piece leaves one piece per entry,
        // so exactly one zone 101 object is saved on the device.
        Assert.Single(Prefs(game, "ObjectTileInfo").Split("\"m_zoneId\":101").Skip(1));
        Assert.Contains("\"Built 1/3\"", Section(output, "ShopBuyConfirmWnd(Clone)", 1));
        // While the next offer is shown there are two trees, the bought one and the offer's; after
        // No only the bought one remains.
        Assert.Equal(2, Section(output, "Objects", 1).Split("obj_tree(Clone)").Length - 1);
        Assert.Equal(1, Section(output, "Objects").Split("obj_tree(Clone)").Length - 1);
    }

    [Fact]
    public void AFullZoneUpgradesWithItsOwnTextsUntilItsMaxLevelThenShowsTheError()
    {
        using var server = new GameServer().Start();
        using var game = new Game(server.Url);
        ulong uuid = Player(server, game, 1500, 0);
        string[] buy = { "click ShopBuyConfirmWnd(Clone)/YesButton", "wait 1" };

        // Three buys fill the zone, the fourth click opens the first upgrade (dump 0), two
        // upgrades are bought, and the last click shows the max window.
        string output = game.Play(new object[] { "wait 2", "click " + ShopTab, "wait 1.5", "click ShopItem101", "wait 0.2" }
            .Concat(buy).Concat(buy).Concat(buy)
            .Concat(new object[] { "click ShopItem101", "wait 0.2", "screen" }).Concat(buy)
            .Concat(new object[] { "click ShopItem101", "wait 0.2" }).Concat(buy)
            .Concat(new object[] { "click ShopItem101", "wait 0.2", "screen" }).ToArray());

        string upgrade = Section(output, "ShopBuyConfirmWnd(Clone)", 0);
        Assert.Contains("\"Level 1\"", upgrade);
        Assert.Contains("\"Upgrade\"", upgrade);
        Assert.Contains("\"Play time +1s\"", upgrade);
        // Five purchases spend all 1500 gold.
        Assert.Equal(0, User(server, uuid).GetProperty("gold").GetInt64());
        // Three saved entries carry m_zoneLv 3, the count of pieces minus one.
        Assert.Equal(3, Prefs(game, "ObjectTileInfo").Split("\"m_zoneLv\":3").Length - 1);
        string max = Section(output, "ShopBuyConfirmWnd(Clone)");
        Assert.Contains("\"Fully upgraded\"", max);
        Assert.DoesNotContain("YesButton", max);
    }

    [Fact]
    public void TooLittleGoldShowsTheErrorAndNoYes()
    {
        using var server = new GameServer().Start();
        using var game = new Game(server.Url);
        ulong uuid = Player(server, game, 100, 0);

        string output = game.Play("wait 2", "click " + ShopTab, "wait 1.5", "click ShopItem702", "wait 0.2", "screen");

        // 100 gold is below the 500 price, so the window shows the error without a Yes button, and
        // the server gold stays at 100.
        string confirm = Section(output, "ShopBuyConfirmWnd(Clone)");
        Assert.Contains("\"Not enough money\"", confirm);
        Assert.DoesNotContain("YesButton", confirm);
        Assert.Equal(100, User(server, uuid).GetProperty("gold").GetInt64());
    }

    [Fact]
    public void AGoldItemBoughtWithCashGoesThroughTheServerAndUpdatesThePlayer()
    {
        using var server = new GameServer().Start();
        using var game = new Game(server.Url);
        ulong uuid = Player(server, game, 0, 30);

        // Dump 0 shows the gold shop, dump 1 follows the click on item 11's money button.
        string output = game.Play("wait 2", "click GoldButton", "wait 0.2", "screen", "click InappItem11/Buy/MoneyButton", "wait 1", "screen");

        string item = Section(output, "InappItem11", 0);
        Assert.Contains("\"Gold 1000\"", item);
        Assert.Contains("\"X 1,000\"", item);
        // Section on a single dump with no marker takes piece 0, the whole string, so the Buy
        // subtree is found inside the item.
        Assert.Contains("Value  \"10\"", Section(item, "Buy"));
        Assert.Contains("WebManager GAME_REQ_BUY_SHOP", output);
        Assert.Contains("\"Purchase complete\"", Section(output, "UI_InstanceMsg(Clone)"));
        var user = User(server, uuid);
        Assert.Equal(1000, user.GetProperty("gold").GetInt64());
        // 30 cash minus the 10 shown on the button leaves 20, and the 1000 gold also reaches the
        // device's saveData.
        Assert.Equal(20, user.GetProperty("cash").GetInt64());
        Assert.Equal(1000, JsonDocument.Parse(Prefs(game, "saveData")).RootElement.GetProperty("gold").GetInt64());
    }

    [Fact]
    public void ACashItemGoesToTheStoreWhichAnswersUnpaidSoTheFailureShowsAndNothingIsGranted()
    {
        using var server = new GameServer().Start();
        using var game = new Game(server.Url);
        ulong uuid = Player(server, game, 0, 0);

        string output = game.Play("wait 2", "click CashButton", "wait 0.2", "screen", "click InappItem1/Buy/MoneyButton", "wait 1", "screen");

        Assert.Contains("Value  \"$0.99\"", Section(output, "InappItem1", 0));
        Assert.Contains("\"Purchase failed\"", Section(output, "UI_InstanceMsg(Clone)"));
        // After the store answers, the loading lock no longer shows its text.
        Assert.DoesNotContain("\"Loading\"", Section(output, "LoadingLockUI(Clone)"));
        Assert.DoesNotContain("GAME_REQ_BUY_SHOP", output);
        // Only the text from the last click on item 1 onward is searched, so requests from the
        // start do not count.
        Assert.DoesNotContain("GAME_REQ_UPDATEUSER", output.Substring(output.LastIndexOf("> click InappItem1")));
        Assert.Equal(0, User(server, uuid).GetProperty("cash").GetInt64());
    }

    [Fact]
    public void AnItemPricedInCashIsRefusedWithoutEnoughCashWhateverTheGold()
    {
        using var server = new GameServer().Start();
        using var game = new Game(server.Url);
        // The heart item is priced in cash, and 4 cash is refused even with 100000 gold; the
        // server cash stays 4.
        ulong uuid = Player(server, game, 100000, 4);

        string output = game.Play("wait 2", "click EnergyButton", "wait 0.2", "click InappItem21/Buy/MoneyButton", "wait 1", "screen");

        Assert.Contains("\"Not enough money\"", Section(output, "UI_InstanceMsg(Clone)"));
        Assert.DoesNotContain("GAME_REQ_BUY_SHOP", output);
        Assert.Equal(4, User(server, uuid).GetProperty("cash").GetInt64());
    }

    [Fact]
    public void AnAdForHeartsIsRefusedAtFifteenOtherwiseItPlaysAndTheServerAddsTheHeart()
    {
        using var server = new GameServer().Start();
        using var game = new Game(server.Url);
        ulong uuid = Player(server, game, 0, 0);

        // A new player's hearts are at fifteen, so the ad is refused and no ad-complete request is
        // sent.
        string full = game.Play("wait 2", "click EnergyButton", "wait 0.2", "click InappItem22/Buy/MoneyButton", "wait 1", "screen");
        Assert.Contains("\"Your hearts are full\"", Section(full, "UI_InstanceMsg(Clone)"));
        Assert.DoesNotContain("GAME_REQ_ADS_COMPLETE", full);

        // Two game starts on the server take hearts below fifteen, so the next ad is allowed and
        // the server adds one.
        Api(server, "GAME_REQ_START_GAME", "{\"uuid\":" + uuid + ",\"song_id\":1}");
        Api(server, "GAME_REQ_START_GAME", "{\"uuid\":" + uuid + ",\"song_id\":1}");
        string played = game.Play("wait 2", "click EnergyButton", "wait 0.2", "click InappItem22/Buy/MoneyButton", "wait 1");
        Assert.Contains("WebManager GAME_REQ_ADS_COMPLETE", played);
        Assert.Equal(14, User(server, uuid).GetProperty("heart").GetInt32());
    }

    [Fact]
    public void AnOwnedBlockPickedInTheShopIsEquippedAndTheNextStageBuildsItsTowerWithIt()
    {
        using var server = new GameServer().Start();
        using var game = new Game(server.Url);
        ulong uuid = Player(server, game, 0, 0);
        // The block list is escaped so it can sit as a JSON string value inside the request body;
        // 702 is owned but not equipped.
        string owned = "{\\\"ObjList\\\":[{\\\"m_uniqueId\\\":701,\\\"m_zoneId\\\":701,\\\"m_equip\\\":true},{\\\"m_uniqueId\\\":702,\\\"m_zoneId\\\":702,\\\"m_equip\\\":false}]}";
        Api(server, "GAME_REQ_BLOCK_UPDATE", "{\"uuid\":" + uuid + ",\"block_info\":\"" + owned + "\"}");

        // Picking 702 equips it, then a stage is started from the music tab so its tower is built.
        string output = game.Play("wait 2", "click " + ShopTab, "wait 1.5", "click ShopItem702", "wait 1", "screen",
            "click MusicTab", "wait 1.5", "click little_star", "wait 1", "click StartButton", "wait 3", "screen");

        Assert.Contains("Equipped", Section(output, "ShopItem702", 0));
        string saved = Prefs(game, "ObjectBlockInfo");
        Assert.Contains("{\"m_uniqueId\":702,\"m_zoneId\":702,\"m_equip\":true}", saved);
        Assert.Equal(saved, Api(server, "GAME_REQ_GET_BLOCKS", "{\"uuid\":" + uuid + "}").GetProperty("result")[0].GetProperty("block_info").GetString());
        Assert.Contains("WebManager GAME_REQ_START_GAME", output);
        string tower = Section(output, "BlockRoot");
        // More than six pieces means at least six Model_702 copies under BlockRoot, and none of
        // the Model(Clone) built without an equipped block.
        Assert.True(tower.Split("Model_702(Clone)").Length > 6);
        Assert.DoesNotContain("Model(Clone)", tower);
    }

    [Fact]
    public void AGoldPricedInappItemBuysThroughTheServerShopAlsoOnARowReusedFromAStoreItem()
    {
        using var server = new GameServer().Start();
        LoginTests.Fresh(server);
        LoginTests.LoadViews(server);
        var user = LoginTests.NewUser(server);
        // With 500 gold the 100-gold row can be paid.
        user["gold"] = 500L;
        PlayerInfo.Instance.SetUserInfoJson(user);
        var item = ShowUI.InstantiateGameObject("InappItem").GetComponent<InappItemUI>();
        var logged = new System.Collections.Generic.List<string>();
        Action<UnityEngine.LogType, string> log = (type, line) => logged.Add(line);
        // curGameItemId is static, so it is reset before the click.
        IapMgr.curGameItemId = 0;

        // The row is first set up from a store row, then reused for a gold-priced heart row, and
        // the click must follow the second setup.
        item.SetUI(UnityEngine.Resources.Load<InappShop>("Data/InappShop").dataArray.First(r => r.Id == 1));
        item.SetUI(new InappShopData { Id = 31, Text_id = "inapp_heart_s", Rewardcount = 5, REWARDTYPE = RewardType.ENERGY, Gold = 100 });
        // The log handler is attached only around the click, and the finally detaches it from the
        // static event even when the click throws.
        UnityEngine.Debug.logged += log;
        try { item.m_BuyParrent.GetComponentInChildren<MoneyButton>().m_btnScript.onClick.Invoke(); }
        finally { UnityEngine.Debug.logged -= log; }

        Assert.Contains("WebManager GAME_REQ_BUY_SHOP", logged);
        // The purchase is logged as a server shop request, and curGameItemId stays at the 0 it was
        // reset to.
        Assert.Equal(0, IapMgr.curGameItemId);
    }

    [Fact]
    public void PickingTheEquippedBlockAgainKeepsItEquippedOnTheDeviceAndTheServer()
    {
        using var server = new GameServer().Start();
        using var game = new Game(server.Url);
        ulong uuid = Player(server, game, 0, 0);

        // Clicking the already equipped block 701 again must not turn its equip mark off.
        game.Play("wait 2", "click " + ShopTab, "wait 1.5", "click ShopItem701", "wait 1");

        string saved = Prefs(game, "ObjectBlockInfo");
        Assert.Contains("{\"m_uniqueId\":701,\"m_zoneId\":701,\"m_equip\":true}", saved);
        // The server keeps the same block text as the device after the repeated pick.
        Assert.Equal(saved, Api(server, "GAME_REQ_GET_BLOCKS", "{\"uuid\":" + uuid + "}").GetProperty("result")[0].GetProperty("block_info").GetString());
    }
}
