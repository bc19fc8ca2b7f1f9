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
    static readonly HttpClient Http = new HttpClient();
    const string ShopTab = "ShopTab";

    static JsonElement Api(GameServer server, string request, string body)
    {
        var answer = Http.PostAsync(server.Url + "/" + request, new StringContent(body, Encoding.UTF8, "application/json")).Result;
        return JsonDocument.Parse(answer.Content.ReadAsStringAsync().Result).RootElement;
    }

    static JsonElement User(GameServer server, ulong uuid)
    {
        return Api(server, "GAME_REQ_GETUSER", "{\"uuid\":" + uuid + "}").GetProperty("result");
    }

    static string Prefs(Game game, string key)
    {
        var prefs = JsonDocument.Parse(File.ReadAllText(Path.Combine(game.DataDir, "PlayerPrefs.json"))).RootElement;
        return prefs.GetProperty(key).GetString();
    }

    /// <summary>A first start makes the guest; the server then gives it money and the finished tutorials.</summary>
    static ulong Player(GameServer server, Game game, long gold, long cash)
    {
        game.Play("wait 0.5", "click ConfirmButton", "wait 3");
        ulong uuid = JsonDocument.Parse(Prefs(game, "saveData")).RootElement.GetProperty("uuid").GetUInt64();
        Api(server, "GAME_REQ_UPDATEUSER", "{\"user\":{\"uuid\":" + uuid + ",\"gold\":" + gold + ",\"cash\":" + cash + ",\"tutoAllComplete\":7}}");
        return uuid;
    }

    /// <summary>The lines of the last screen under the active object of that name (itself included).</summary>
    static string Section(string output, string name, int screen = -1)
    {
        string[] screens = output.Split("== screen");
        string[] lines = screens[screen < 0 ? screens.Length + screen : screen + 1].Split('\n');
        int at = Array.FindIndex(lines, l => l.TrimStart().StartsWith(name + " ") || l.Trim() == name);
        if (at < 0) return "";
        int indent = lines[at].Length - lines[at].TrimStart().Length;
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

        string output = game.Play("wait 2", "click " + ShopTab, "wait 1.5", "click ShopItem702", "wait 0.2", "screen", "click YesButton", "wait 1", "screen");

        string confirm = Section(output, "ShopBuyConfirmWnd(Clone)", 0);
        Assert.Contains("\"Drum block\"", confirm);
        Assert.Contains("\"Builds the tower with this block\"", confirm);
        Assert.Contains("Price  \"500\"", confirm);
        Assert.Equal(300, User(server, uuid).GetProperty("gold").GetInt64());
        string saved = Api(server, "GAME_REQ_GET_BLOCKS", "{\"uuid\":" + uuid + "}").GetProperty("result")[0].GetProperty("block_info").GetString();
        Assert.Contains("{\"m_uniqueId\":702,\"m_zoneId\":702,\"m_equip\":true}", saved);
        Assert.Equal(saved, Prefs(game, "ObjectBlockInfo"));
        Assert.Contains("Equipped", Section(output, "ShopItem702"));
        Assert.DoesNotContain("Equipped", Section(output, "ShopItem701"));
    }

    [Fact]
    public void TooLittleGoldShowsTheErrorAndNoYes()
    {
        using var server = new GameServer().Start();
        using var game = new Game(server.Url);
        ulong uuid = Player(server, game, 100, 0);

        string output = game.Play("wait 2", "click " + ShopTab, "wait 1.5", "click ShopItem702", "wait 0.2", "screen");

        string confirm = Section(output, "ShopBuyConfirmWnd(Clone)");
        Assert.Contains("\"Not enough money\"", confirm);
        Assert.DoesNotContain("YesButton", confirm);
        Assert.Equal(100, User(server, uuid).GetProperty("gold").GetInt64());
    }
}
