/*
 * Tests the game scene in two ways: the first four tests run the whole game through Game and check
 * the text of its "screen" dumps, and the rest build the tile world in this process with World and
 * call TileMgr, QuestManager and the touch input directly. Screens cuts the output into one string
 * per dump, and Under narrows a dump to the indented subtree of one object, so an assert sees only
 * that object's children. Player drives a first start and then updates the user on the server, so
 * later Play calls on the same Game start past the tutorial. Being in the "UnityPlayer" collection
 * keeps these tests from running at the same time as other tests of that collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using AssetBundles;
using UnityEngine;
using Xunit;

/// <summary>
/// The game scene: the screens the bottom menu switches, the quest map on the tile world, the top
/// bar's settings, and the tile world's placing.
/// </summary>
[Collection("UnityPlayer")]
public class SceneTests
{
    // ---- the game as started from the README ----------------------------------------------------

    static JsonElement Saved(Game game)
    {
        // PlayerPrefs.json keeps saveData as a JSON string, so it is parsed twice: once for the
        // file and once for that string's own text.
        var prefs = JsonDocument.Parse(File.ReadAllText(Path.Combine(game.DataDir, "PlayerPrefs.json"))).RootElement;
        return JsonDocument.Parse(prefs.GetProperty("saveData").GetString()).RootElement;
    }

    /// <summary>A first start (patch, login, the tutorial's opening), after which the server records the tutorials done.</summary>
    static string Player(GameServer server, Game game, params int[] clearedSongs)
    {
        // The single dump is taken two seconds after confirming the patch, while the tutorial's
        // opening is still on screen.
        string first = game.Play("wait 0.5", "click ConfirmButton", "wait 2", "screen");
        // ToString on a numeric JsonElement gives its raw text, so the uuid can be spliced into
        // request bodies as a bare number.
        string uuid = Saved(game).GetProperty("uuid").ToString();
        LoginTests.Api(server, "GAME_REQ_UPDATEUSER", "{\"user\":{\"uuid\":" + uuid + ",\"tutoAllComplete\":7}}");
        foreach (int song in clearedSongs)
            LoginTests.Api(server, "GAME_REQ_ADDSCORE", "{\"uuid\":" + uuid + ",\"song_id\":" + song + ",\"score\":900,\"mission_clear\":" + (song == 1 ? 10 : 2) + "}");
        return first;
    }

    /// <summary>The text of each "screen" typed, in order.</summary>
    static string[] Screens(string output)
    {
        // Skip(1) drops the text before the first marker, and each piece is cut at the next line
        // that starts with "==", which ends the dump; a piece without one makes Substring throw.
        return output.Split("== screen").Skip(1).Select(s => s.Substring(0, s.IndexOf("\n==", StringComparison.Ordinal))).ToArray();
    }

    /// <summary>The lines under an object of a screen, down to the next object at its depth.</summary>
    static string Under(string screen, string obj)
    {
        var lines = screen.Split('\n');
        // The object line matches either the bare name or the name followed by a space and its
        // properties, so "QuestTab" does not match a longer name that only starts with it.
        int at = Array.FindIndex(lines, l => l.TrimStart() == obj || l.TrimStart().StartsWith(obj + " "));
        if (at < 0) return null;
        // Depth is the count of leading whitespace; the object's own line is left out, and the
        // following lines are taken while they are indented deeper, e.g. an object at 4 spaces
        // keeps children at 6 and stops at the next line at 4.
        int depth = lines[at].Length - lines[at].TrimStart().Length;
        var under = lines.Skip(at + 1).TakeWhile(l => l.Length - l.TrimStart().Length > depth);
        return string.Join("\n", under);
    }

    [Fact]
    public void AFirstPlayOpensTheTutorialAndLaterStartsOpenTheQuestScreenWithBothBars()
    {
        using var server = new GameServer().Start();
        using var game = new Game(server.Url);
        // On the first start only the tutorial's opening shows, and the bottom menu is not built
        // yet.
        string first = Screens(Player(server, game))[0];
        Assert.Contains("Opening(Clone)", first);
        Assert.DoesNotContain("UI_Root_BottomMenu", first);

        // The next Play on the same Game starts after the server update, so the quest screen opens
        // on chapter 1 with the quest tab on.
        string quest = Screens(game.Play("wait 4", "screen"))[0];
        Assert.DoesNotContain("Opening(Clone)", quest);
        Assert.Contains("Text  \"Chapter 1\"", quest);
        Assert.Contains("SettingButton", Under(quest, "UI_Root_Top(Clone)"));
        Assert.Contains("On", Under(quest, "QuestTab"));
        Assert.Contains("quest_obj_3(Clone)", quest);
    }

    [Fact]
    public void TheBottomMenuSwitchesScreensAndEachLeavesItsOwnPartsBehind()
    {
        using var server = new GameServer().Start();
        using var game = new Game(server.Url);
        Player(server, game);

        // NoButton first closes the prompt that shows after the wait, as the store and social test
        // below sees in its first dump.
        var s = Screens(game.Play("wait 4", "click NoButton", "click MusicTab", "wait 1", "screen", "click QuestTab", "wait 1", "screen"));

        Assert.Contains("SelectScoreUI(Clone)", s[0]);
        Assert.DoesNotContain("quest_obj_1(Clone)", s[0]);
        // The top bar shows the chapter only on the quest screen, so it drops out while the music
        // tab is on.
        Assert.DoesNotContain("Chapter", Under(s[0], "UI_Root_Top(Clone)"));
        Assert.Contains("On", Under(s[0], "MusicTab"));
        Assert.DoesNotContain("SelectScoreUI(Clone)", s[1]);
        Assert.Contains("quest_obj_1(Clone)", s[1]);
        Assert.Contains("On", Under(s[1], "QuestTab"));
    }

    [Fact]
    public void ActsFollowTheServerScoresAndSwipesChangeChapterAlsoAfterComingBack()
    {
        using var server = new GameServer().Start();
        using var game = new Game(server.Url);
        // Only song 1 is cleared, so act 1 is done, act 2 is the next open act and act 3 stays
        // locked.
        Player(server, game, 1);

        // Five dumps result: after closing the prompt, after clicking locked act 3, after clicking
        // act 2, after one swipe from x 600 to 100, and after two swipes back the other way.
        var s = Screens(game.Play("wait 4", "click NoButton", "screen", "click quest_obj_3(Clone)", "wait 0.5", "screen",
            "click quest_obj_2(Clone)", "wait 0.5", "screen", "click MusicTab", "wait 0.5", "click QuestTab", "wait 1",
            "drag 600 100 100 100", "wait 2", "screen", "drag 100 100 600 100", "wait 2", "drag 100 100 600 100", "wait 2", "screen"));

        // act 1 cleared with the missions 0x2 and 0x8, act 2 open next, act 3 locked
        string act1 = Under(s[0], "quest_obj_1(Clone)");
        Assert.DoesNotContain("Lock", act1);
        Assert.Contains("Star1", act1);
        Assert.DoesNotContain("Star2", act1);
        Assert.Contains("Star3", act1);
        Assert.Contains("Particle", Under(s[0], "quest_obj_2(Clone)"));
        Assert.Contains("Lock", Under(s[0], "quest_obj_3(Clone)"));
        // a locked act does nothing; an open one opens its stage window
        Assert.DoesNotContain("SimpleScoreWnd", s[1]);
        Assert.Contains("SimpleScoreWnd", s[2]);

        // back on the quest screen, a swipe left goes to chapter 2, right back to 1, and no further
        Assert.Contains("\"Chapter 2\"", s[3]);
        Assert.DoesNotContain("quest_obj_1(Clone)", s[3]);
        // Two swipes back from chapter 2 still land on chapter 1, which shows the chapter stops at
        // its first.
        Assert.Contains("\"Chapter 1\"", s[4]);
        Assert.Contains("quest_obj_1(Clone)", s[4]);
    }

    [Fact]
    public void TheStoreAndSocialPromptsOpenOnceAndTheColourHelperIsKept()
    {
        using var server = new GameServer().Start();
        using var game = new Game(server.Url);
        Player(server, game);

        // The first dump shows the social prompt; the colour helper is then turned on from the
        // settings, and the second dump is taken before closing.
        var s = Screens(game.Play("wait 4", "screen", "click NoButton", "click SettingButton", "click ColorHelper", "screen", "click CloseButton"));
        Assert.Contains("Connect a social account", s[0]);
        Assert.Contains("Colour helper: ON", s[1]);

        // A second start on the same Game no longer shows the prompt and still has the colour
        // helper on, so both were kept across starts.
        var again = Screens(game.Play("wait 4", "screen", "click SettingButton", "screen"));
        Assert.DoesNotContain("PopupConfirm(Clone)", again[0]);
        Assert.Contains("Colour helper: ON", again[1]);
    }

    // ---- the tile world in this process ---------------------------------------------------------

    /// <summary>
    /// A player signed in on the server stand-in, the tile objects' bundle loaded as the patch scene
    /// leaves it, the main camera over the world, and SimWorld made as InGameManager.LoadWorld makes it.
    /// </summary>
    static TileMgr World(GameServer server, string savedLayout = null)
    {
        // Signs a user in on the server and hands its JSON to PlayerInfo before any world object
        // is made.
        LoginTests.Fresh(server);
        PlayerInfo.Instance.SetUserInfoJson(LoginTests.NewUser(server));
        // Each bundle is added only when it is not already loaded, so a second World call in the
        // same process does not add it twice.
        foreach (string bundle in new[] { "tile_object_bundle", "ui_bundle" })
            if (AssetBundleManager.GetLoadedAssetBundle(bundle, out _) == null)
                AssetBundleManager.AddLoadedAssetBundle(bundle, new WWW(server.Url + "/patch/1/" + bundle));
        // An orthographic camera 15 units above the origin, turned 90 degrees about x, looks
        // straight down, which is the view the cell-to-pixel mapping in Drag relies on.
        var cam = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        cam.orthographic = true;
        cam.transform.position = new Vector3(0, 15, 0);
        cam.transform.eulerAngles = new Vector3(90, 0, 0);
        // StopAllCoroutines right after AddComponent ends any coroutine the manager began while
        // being added, so only what the test calls runs.
        new GameObject("InGameManager").AddComponent<InGameManager>().StopAllCoroutines();
        if (savedLayout != null)
            SaveTileScene.Instance.SaveLocal(savedLayout);
        UnityEngine.Object.Instantiate(Resources.Load("Prefabs/World/SimWorld") as GameObject);
        TileMgr.Instance.Init(null);
        UnityPlayer.Step();
        return TileMgr.Instance;
    }

    static string Layout(params (int uid, int id, int zone, int x, int y)[] objects)
    {
        // Each tuple becomes one ObjTileInfo in the ObjList JSON; the constructor takes the item
        // id before the unique id, e.g. (11, 100101, 101, 2, 2) gives uid 11, item 100101, zone
        // 101 at cell (2,2).
        return "{\"ObjList\":[" + string.Join(",", objects.Select(o => new ObjTileInfo(o.id, o.uid, o.zone, 1, new Vector2(o.x, o.y))).Select(JsonUtility.ToJson)) + "]}";
    }

    /// <summary>A finger that goes down on a cell, moves to another and lifts, as the host's drag line.</summary>
    static void Drag(Vector2 from, Vector2 to)
    {
        // Cell (0,0) maps to pixel (360,640), and each cell is 128/3, about 42.67 pixels, so cell
        // (-3,1) lands at (232, 682.67).
        Vector2 Pixel(Vector2 cell) => new Vector2(360 + cell.x * 128f / 3f, 640 + cell.y * 128f / 3f);
        Input.SetTouches(new Touch { phase = TouchPhase.Began, position = Pixel(from) });
        UnityPlayer.Step();
        // Five Moved touches at a fifth of the way each, with a frame after every one, so the drag
        // moves through the cells in between.
        for (int i = 1; i <= 5; i++)
        {
            Input.SetTouches(new Touch { phase = TouchPhase.Moved, position = Vector2.Lerp(Pixel(from), Pixel(to), i / 5f) });
            UnityPlayer.Step();
        }
        Input.SetTouches(new Touch { phase = TouchPhase.Ended, position = Pixel(to) });
        UnityPlayer.Step();
        // Clearing the touches and stepping once more leaves no touch behind for the next drag.
        Input.SetTouches();
        UnityPlayer.Step();
    }

    [Fact]
    public void TheSavedLayoutIsPlacedAndEditModeMakesDragsUndoesAndSaves()
    {
        using var server = new GameServer().Start();
        TileMgr world = World(server, Layout((11, 100101, 101, 2, 2)));
        // The saved object 11 is linked to its tile at (2,2), and the five first presets are
        // known.
        Assert.Equal(world.DicObjects[11], world.GetTile(new Vector2(2, 2)).GetConnectObj);
        Assert.Equal(5, world.DicFirstPresetObjects.Count);

        MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.EDITOR);
        UnityPlayer.Step();
        Assert.True(world.GetTile(new Vector2(0, 0)).gameObject.activeSelf);

        ObjectOnTile made = world.MakeObjectToPos(100101, new Vector2(0, 0)).GetComponent<ObjectOnTile>();
        UnityPlayer.Step();
        Drag(new Vector2(0, 0), new Vector2(-3, 1));
        Assert.Equal(new Vector2(-3, 1), made.GetOnTileWorldIndex);
        Assert.Equal(made, world.GetTile(new Vector2(-3, 1)).GetConnectObj);
        Assert.Null(world.GetTile(new Vector2(0, 0)).GetConnectObj);

        // BuyCancel removes the object that was made but not bought; Unity's destroyed-object
        // check makes made test false, while the saved object 11 stays.
        world.BuyCancel();
        UnityPlayer.Step();
        Assert.False(made);
        Assert.Null(world.GetTile(new Vector2(-3, 1)).GetConnectObj);
        Assert.True(world.DicObjects.ContainsKey(11));

        Drag(new Vector2(2, 2), new Vector2(4, 3));
        SaveTileScene.Instance.SaveTileAll(world.DicObjects, true);
        string uuid = PlayerInfo.Instance.GetUuid.ToString();
        // The save reaches the server over later frames, so the test runs frames until the server
        // lists one tile record, with a limit of 30.
        Assert.True(UnityPlayer.RunUntil(() => LoginTests.Api(server, "GAME_REQ_GETTILE", "{\"uuid\":" + uuid + "}").GetProperty("result").GetArrayLength() == 1, 30));
        var saved = SaveTileScene.Instance.LoadTileInfo().Single(o => o.UniqueId == 11);
        Assert.Equal(new Vector2(4, 3), saved.PositionVec2);
        // The server keeps the same tile text that the device holds under PlayerTilePrefsKey.
        Assert.Equal(PlayerPrefs.GetString(SaveTileScene.PlayerTilePrefsKey),
            LoginTests.Api(server, "GAME_REQ_GETTILE", "{\"uuid\":" + uuid + "}").GetProperty("result")[0].GetProperty("tile_info").GetString());
    }

    [Fact]
    public void AnObjectLetGoOnAnotherOrOffTheWorldGoesBackToWhereItStood()
    {
        using var server = new GameServer().Start();
        TileMgr world = World(server, Layout((11, 100101, 101, 2, 2), (21, 100201, 102, -4, 4)));
        world.SetEditMode();
        ObjectOnTile tree = world.DicObjects[11];

        // the house covers (-4,4) to (-3,3): the tree may not stand on any of its cells
        Assert.False(world.CanMove(11, new Vector2(-3, 3), Vector2.one));
        Assert.True(world.CanMove(11, new Vector2(-2, 3), Vector2.one));
        // (8,0) lies off the world, and a 2 by 2 house may move one cell left, partly onto cells
        // it already covers.
        Assert.False(world.CanMove(11, new Vector2(8, 0), Vector2.one));
        Assert.True(world.CanMove(21, new Vector2(-5, 4), new Vector2(2, 2)));

        // Dropping the tree on the house leaves the tree at (2,2) and the house still on (-3,3).
        Drag(new Vector2(2, 2), new Vector2(-3, 3));
        Assert.Equal(new Vector2(2, 2), tree.GetOnTileWorldIndex);
        Assert.Equal(tree, world.GetTile(new Vector2(2, 2)).GetConnectObj);
        Assert.Equal(world.DicObjects[21], world.GetTile(new Vector2(-3, 3)).GetConnectObj);

        // a new object of another zone made on an occupied cell takes it: the old one is removed
        world.AddObject(31, 100201, new Vector2(2, 3), null, 1, 102);
        UnityPlayer.Step();
        Assert.False(tree);
        Assert.False(world.DicObjects.ContainsKey(11));
    }

    [Fact]
    public void TheShopMakesAZonesFirstFreePresetAndANewMiddleObjectTakesThePreviousOnesPlace()
    {
        using var server = new GameServer().Start();
        // of zone 101's presets 11, 12 and 13, only the second is placed
        TileMgr world = World(server, Layout((12, 100101, 101, -4, 6)));
        // Preset 12 is already placed, so the first free one is 11, made at (-6,6).
        world.MakeObjectByZoneId(101);
        Assert.Equal(11, world.CurSelectUID);
        Assert.Equal(new Vector2(-6, 6), world.curMakingObj.GetOnTileWorldIndex);
        world.BuyCancel();
        UnityPlayer.Step();

        // a wide object made in the middle, then another before the first is bought
        ObjectOnTile first = world.MakeObjectToMiddle(100201).GetComponent<ObjectOnTile>();
        ObjectOnTile second = world.MakeObjectToMiddle(100201).GetComponent<ObjectOnTile>();
        UnityPlayer.Step();
        // Making a second middle object before the first is bought destroys the first and removes
        // it from DicObjects; the second takes cell (0,0).
        Assert.False(first);
        Assert.False(world.DicObjects.ContainsKey(first.GetItemUId));
        Assert.Equal(second, world.DicObjects[second.GetItemUId]);
        Assert.Equal(second, world.GetTile(new Vector2(0, 0)).GetConnectObj);
    }

    [Fact]
    public void ClearedActsComeFromTheDeviceSaveAndTheServerWhoseMergeKeepsTheBest()
    {
        using var server = new GameServer().Start();
        LoginTests.Fresh(server);
        QuestManager quest = QuestManager.GetInstance();
        Assert.False(quest.IsOpenAct(1));

        // The device records act 1 with mission bit 0x2 before the server data is merged.
        quest.SetClearAct(1, 0x2);
        quest.ParseServerData("{\"result\":[{\"score_id\":1,\"score\":500,\"time_record\":0,\"mission_clear\":8},{\"score_id\":3,\"score\":700,\"time_record\":0,\"mission_clear\":2},{\"score_id\":99,\"score\":1,\"time_record\":0,\"mission_clear\":2}]}");
        // Act 1 ends with 0x8, the server's value, not the union 0xA; act 3 is cleared from the
        // server, act 2 is not, and the score_id 99 row leaves the current act at 3.
        Assert.Equal(0x8, quest.GetActData(1).actMissionClear);
        Assert.True(quest.IsClear(3));
        Assert.False(quest.IsClear(2));
        Assert.Equal(3, quest.CurQuestAct);

        // a new quest manager reads the device's save, written by the clear of act 1 alone
        UnityEngine.Object.DestroyImmediate(quest.gameObject);
        quest = QuestManager.GetInstance();
        Assert.True(quest.IsClear(1));
        Assert.Equal(0x2, quest.GetActData(1).actMissionClear);
        Assert.False(quest.IsClear(3));
    }
}
