/*
 * Tests the two-player match in two ways. The rule tests, in process, begin a MULTI stage, enter a
 * room as player 1 and feed score updates through MultiGameMgr.JsonToPlayer, then read the score
 * checker, the block list and the UI labels. The online tests start a GameServer and drive one or
 * two Game processes with scripted lines, asserting on the screens each prints. Player makes each
 * online guest ready for the match tab through the server API, and Both runs two scripts at once
 * and waits for both outputs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The match rules, in this process: a MULTI stage (Stage.Begin) in a room where this player is
/// player 1, its updates applied as MultiGameMgr applies the server's.
/// </summary>
[Collection("UnityPlayer")]
public class MultiRuleTests
{
    static Dictionary<string, object> Json(string text)
    {
        // MiniJSON returns the top-level object as a dictionary, so the text passed here must be a
        // JSON object.
        return (Dictionary<string, object>)MiniJSON.Json.Deserialize(text);
    }

    static InGameManager BeginMatch(MULTI_GAME_TYPE type)
    {
        var manager = Stage.Begin("mary_lamb", GAME_MODE.MULTI);
        Stage.View("ui_bundle", "UI_InstanceMsg");
        MonoSingleton<MultiGameMgr>.instance.GAMETYPE = type;
        // "me" is player 1's sid, so this process plays as player 1; player 2's name "Rival" is
        // what the friend label assertions expect.
        MonoSingleton<MultiGameMgr>.instance.EnterRoom(Json("{\"musicId\":2,\"gameTime\":90,\"player1\":{\"sid\":\"me\",\"uid\":\"1\"},"
            + "\"player2\":{\"sid\":\"you\",\"uid\":\"2\",\"name\":\"Rival\"}}"), "me");
        return manager;
    }

    static void Update(int index, MULTI_SCORE score)
    {
        // Index 1 is this player and index 2 the other, as the tests use them; allTouchScore
        // carries the enum's integer value.
        MonoSingleton<MultiGameMgr>.instance.JsonToPlayer(Json("{\"index\":" + index + ",\"allTouchScore\":" + (int)score + "}"), "me");
    }

    [Fact]
    public void BreaksScoreByAccuracyTheFirstOfTenFreeAMissCostsThirtyAndTheOthersBreakTakesTheLowestBlock()
    {
        var manager = BeginMatch(MULTI_GAME_TYPE.MULTI_MATCH);
        var checker = manager.score_checker;
        int blocks = BlockMgr.Instance.BlockList.Count;

        // Own first break scores nothing; then PERFECT gives 30 and GOOD 10, so 40; a MISS takes
        // 30 (40 → 10) and a second MISS stops at 0 instead of going to -20.
        Update(1, MULTI_SCORE.GREAT);
        Assert.Equal(0, checker.Score);
        Update(1, MULTI_SCORE.PERFECT);
        Update(1, MULTI_SCORE.GOOD);
        Assert.Equal(30 + 10, checker.Score);
        Update(1, MULTI_SCORE.MISS);
        Assert.Equal(10, checker.Score);
        Update(1, MULTI_SCORE.MISS);
        Assert.Equal(0, checker.Score);
        // Own updates applied through JsonToPlayer leave the block list at its starting count.
        Assert.Equal(blocks, BlockMgr.Instance.BlockList.Count);

        // The other's GREAT adds 20 to FriendScore and removes one block, and the labels show the
        // new score and the name from the room.
        Update(2, MULTI_SCORE.GREAT);
        Assert.Equal(20, checker.FriendScore);
        Assert.Equal(blocks - 1, BlockMgr.Instance.BlockList.Count);
        Assert.Equal("20", manager.ingameUI.m_friend_score_label.text);
        Assert.Equal("Rival", manager.ingameUI.m_friend_label.text);

        // The other's MISS drops FriendScore from 20 to 0 but removes no block; only the miss
        // label changes.
        Update(2, MULTI_SCORE.MISS);
        Assert.Equal(0, checker.FriendScore);
        Assert.Equal(blocks - 1, BlockMgr.Instance.BlockList.Count);
        Assert.Equal("Rival missed block!", manager.ingameUI.m_multi_miss_label.text);
    }

    [Fact]
    public void AMissIsSentAfterFiveSecondsOnOnesOwnLowestBlockOnlyAndAHitStartsTheTimeAgain()
    {
        BeginMatch(MULTI_GAME_TYPE.AI_MATCH);
        var sent = new List<string>();
        // Outgoing updates are captured from the AI manager's socket, so "sent" holds every update
        // this player sends.
        MonoSingleton<AIMultiMgr>.instance.CurSocket.On("update", data => sent.Add(data));
        string miss = "\"allTouchScore\":0";

        // A hit at 4.5 s restarts the five-second count, so 9 s pass with no miss and the single
        // message sent is the hit itself.
        UnityPlayer.RunSeconds(4.5f);
        Stage.PressLowest();
        UnityPlayer.RunSeconds(4.5f);
        Assert.DoesNotContain(sent, s => s.Contains(miss));
        Assert.Single(sent);

        // the other's block is lowest now: no time runs until it is broken
        UnityPlayer.RunSeconds(6f);
        Assert.DoesNotContain(sent, s => s.Contains(miss));
        // The other's break makes this player's block the lowest again and starts the count: no
        // miss at 4.9 s, then one for index 1 by 5.1 s.
        Update(2, MULTI_SCORE.GOOD);
        UnityPlayer.RunSeconds(4.9f);
        Assert.DoesNotContain(sent, s => s.Contains(miss));
        UnityPlayer.RunSeconds(0.2f);
        Assert.Contains(sent, s => s.Contains(miss) && s.Contains("\"index\":1"));
        Assert.Equal("Too slow: miss!", UnityEngine.Object.FindObjectOfType<UI_InstanceMsg>().GetComponentInChildren<Text>().text);
    }

    [Fact]
    public void TheOthersBreaksAreNotCountedAsOnesOwnSoOnesFirstBreakIsStillTheFreeOne()
    {
        var checker = BeginMatch(MULTI_GAME_TYPE.MULTI_MATCH).score_checker;

        // Bob-side break first: if it counted as this player's, the GREAT at index 1 would score
        // 20 instead of 0.
        Update(2, MULTI_SCORE.GREAT);
        Update(1, MULTI_SCORE.GREAT);

        Assert.Equal(1, checker.BreakCnt);
        Assert.Equal(0, checker.Score);
    }

    [Fact]
    public void TheAIPlayStateEnteredWithoutARoomEntersWithoutFailing()
    {
        var manager = Stage.Begin("mary_lamb", GAME_MODE.MULTI);
        // The TransitionCam is replaced by a fresh instance built from the scene's prefab file,
        // and one frame is run before the room is left.
        UnityEngine.Object.Destroy(MonoSingleton<TransitionCam>.instance.gameObject);
        string view = Path.Combine(GameServer.Root, "Assets", "Scenes", "InGame", "TransitionCam.prefab.json");
        UnityEngine.Object.Instantiate(Assets.LoadPrefab("TransitionCam", File.ReadAllText(view)));
        UnityPlayer.Step();
        MonoSingleton<AIMultiMgr>.instance.LeaveRoom();
        var errors = new List<string>();
        // Only exceptions are collected; the finally unhooks the handler so it never outlives this
        // test.
        Action<LogType, string> log = (type, text) => { if (type == LogType.Exception) errors.Add(text); };
        Debug.logged += log;
        try
        {
            manager.ChangeFlow(new AIMultiGamePlayState { ingame = manager }, FLOW_STATE.Enter);
            UnityPlayer.RunFrames(5);
        }
        finally { Debug.logged -= log; }

        Assert.Empty(errors);
    }

    [Fact]
    public void TheResultIsAWinALossOrADrawByTheTwoScores()
    {
        UnityPlayer.Reset();
        var panel = Stage.View("ui_bundle", "MultiClearPanel").GetComponent<MultiClearPanel>();
        var result = panel.m_resultText;

        // The second argument is the other player's score, which the friend score text shows.
        panel.SetResult(120, 80);
        Assert.Equal("You win!", result.text);
        panel.SetResult(80, 120);
        Assert.Equal("You lose", result.text);
        Assert.Equal("120", panel.m_friendScoreText.text);
        panel.SetResult(50, 50);
        Assert.Equal("Draw", result.text);
    }
}

/// <summary>
/// The matches through the game as the README starts it: players who have finished the tutorials
/// go to the match tab; the online ones are two games against one server stand-in.
/// </summary>
public class MultiTests
{
    /// <summary>A first start makes the guest; the server then names it and marks its tutorials.</summary>
    static Game Player(GameServer server, string name, out long uuid)
    {
        // The guest's uuid is read from the saved prefs, where saveData is a JSON string nested
        // inside the prefs JSON.
        var game = new Game(server.Url);
        game.Play("wait 0.5", "click ConfirmButton", "wait 3");
        var prefs = JsonDocument.Parse(File.ReadAllText(Path.Combine(game.DataDir, "PlayerPrefs.json"))).RootElement;
        uuid = JsonDocument.Parse(prefs.GetProperty("saveData").GetString()).RootElement.GetProperty("uuid").GetInt64();
        LoginTests.Api(server, "GAME_REQ_UPDATEUSER", "{\"user\":{\"uuid\":" + uuid + ",\"tutoAllComplete\":7}}");
        LoginTests.Api(server, "GAME_REQ_ADDSOCIALNAME", "{\"uuid\":" + uuid + ",\"social_name\":\"" + name + "\"}");
        return game;
    }

    static Game Player(GameServer server, string name)
    {
        return Player(server, name, out _);
    }

    /// <summary>Presses the two colour buttons in turn, each held 0.2 seconds (so that long blocks shrink too), for that long, with a screen every 5 seconds.</summary>
    static IEnumerable<string> Tap(float seconds)
    {
        // Each step waits 0.2 s, so seconds × 5 steps fill the time; a screen follows every 25th
        // step. Tap(6) gives 30 steps and one screen, after step 24.
        for (int i = 0; i < seconds * 5; i++)
        {
            string button = i % 2 == 0 ? "BlackButton" : "WhiteButton";
            yield return "press " + button;
            yield return "wait 0.2";
            yield return "release " + button;
            if (i % 25 == 24)
                yield return "screen";
        }
    }

    static string[] Lines(params object[] parts)
    {
        // A string is not an IEnumerable<string>, so it takes the second branch and is wrapped;
        // sequences from Tap are spliced in, and any other part type fails the cast.
        return parts.SelectMany(p => p as IEnumerable<string> ?? new[] { (string)p }).ToArray();
    }

    /// <summary>Both games run at once, each with its lines.</summary>
    static (string, string) Both(Game a, string[] linesA, Game b, string[] linesB)
    {
        // Both scripts run on pool threads; reading Result blocks until each game finishes.
        var first = Task.Run(() => a.Play(linesA));
        var second = Task.Run(() => b.Play(linesB));
        return (first.Result, second.Result);
    }

    static string LastScreen(string output)
    {
        // LastScreen keeps the text from the last "== screen" marker to the end, and throws if
        // there is no marker.
        return output.Substring(output.LastIndexOf("== screen"));
    }

    /// <summary>
    /// Every online script starts with this: three seconds for the title, then the match tab.
    /// </summary>
    static readonly string[] ToMatch = { "wait 3", "click MatchTab" };

    static GameServer Server(int matchTime = 90)
    {
        // MATCH_TIME is set only while Start runs and is cleared in the finally even if Start
        // throws.
        Environment.SetEnvironmentVariable("MATCH_TIME", matchTime.ToString());
        try { return new GameServer().Start(); }
        finally { Environment.SetEnvironmentVariable("MATCH_TIME", null); }
    }

    [Fact]
    public void TwoPlayersArePairedSeeEachOthersPlayAndClearingTheTowerShowsBothTheResult()
    {
        using var server = Server();
        using var ann = Player(server, "Ann");
        using var bob = Player(server, "Bob");
        string[] play = Lines(ToMatch, "wait 7", "screen", Tap(60), "wait 2", "screen");

        // Bob also leaves the result panel, so his result is on his second-to-last screen and his
        // last shows the match tab.
        var (outA, outB) = Both(ann, play, bob, Lines(play, "click ExitButton", "wait 1", "screen"));

        Assert.Contains("Friend  \"Bob\"", outA);
        Assert.Contains("Friend  \"Ann\"", outB);
        // At least one of the two games must have shown a friend score starting with a nonzero
        // digit.
        Assert.Matches("FriendScore  \"[1-9]", outA + outB);
        Assert.Contains("FriendNameText  \"Bob\"", LastScreen(outA));
        string result = outB.Substring(0, outB.LastIndexOf("== screen"));
        Assert.Contains("FriendNameText  \"Ann\"", LastScreen(result));
        Assert.Matches("ResultText  \"(You win!|You lose|Draw)\"", LastScreen(outA));
        Assert.Matches("ResultText  \"(You win!|You lose|Draw)\"", LastScreen(result));
        Assert.DoesNotContain("MultiClearPanel", LastScreen(outB));
        Assert.Contains("MatchTab", LastScreen(outB));
    }

    [Fact]
    public void WhenTheMatchTimeRunsOutWithFewBreaksBothSeeTheTimeOverScreen()
    {
        // A 4-second match with no taps, screened 14 s after entering the tab.
        using var server = Server(4);
        using var ann = Player(server, "Ann");
        using var bob = Player(server, "Bob");
        string[] play = Lines(ToMatch, "wait 14", "screen");

        var (outA, outB) = Both(ann, play, bob, play);

        Assert.Contains("\"Time over\"", LastScreen(outA));
        Assert.Contains("\"Time over\"", LastScreen(outB));
    }

    [Fact]
    public void AnEmojiShowsOnTheOthersScreenAndAPlayerWhoLeavesEndsTheOthersMatch()
    {
        using var server = Server();
        using var ann = Player(server, "Ann");
        using var bob = Player(server, "Bob");

        // Ann sends an emoji at 8 s and her lines end a second later; Bob screens at 9 s, after
        // the emoji, and at 14 s, after Ann is gone.
        var (outA, outB) = Both(ann, Lines(ToMatch, "wait 8", "click EMOJI_GOOD", "wait 1", "screen"),
            bob, Lines(ToMatch, "wait 9", "screen", "wait 5", "screen"));

        Assert.DoesNotContain("EmojiText  \"EMOJI_GOOD\"", outA);
        string seen = outB.Substring(0, outB.LastIndexOf("== screen"));
        Assert.Contains("EmojiText  \"EMOJI_GOOD\"", seen);
        Assert.Contains("\"The other player left the match\"", LastScreen(outB));
    }

    [Fact]
    public void AFriendInvitedFromTheFriendListMeetsThePlayerInOneRoom()
    {
        using var server = Server();
        using var ann = Player(server, "Ann", out long a);
        using var bob = Player(server, "Bob", out long b);
        // Each player sends the other a friend request before the friend list is opened.
        LoginTests.Api(server, "GAME_REQ_SEND_FRIEND_REQUEST", "{\"from_uuid\":" + a + ",\"to_uuid\":" + b + ",\"from_name\":\"Ann\"}");
        LoginTests.Api(server, "GAME_REQ_SEND_FRIEND_REQUEST", "{\"from_uuid\":" + b + ",\"to_uuid\":" + a + ",\"from_name\":\"Bob\"}");
        string[] play = Lines("wait 3", "click FriendsButton", "wait 1", "click Play", "wait 8", Tap(6), "screen");

        var (outA, outB) = Both(ann, play, bob, play);

        Assert.Contains("GAME_REQ_ENTER_FRIEND_LOBBY", outA);
        Assert.Contains("GAME_REQ_ENTER_FRIEND_LOBBY", outB);
        // One room: a break or miss of one player reaches the other, whose screen names them
        // (which one plays first depends on the tower both share).
        Assert.True(LastScreen(outA).Contains("Friend  \"Bob\"") || LastScreen(outB).Contains("Friend  \"Ann\""));
    }

    [Fact]
    public void WithNoOpponentInSevenSecondsAnAIMatchStartsItsOpponentPlaysSendsEmojiAndTheMatchEndsInAResult()
    {
        using var server = Server();
        using var ann = Player(server, "Ann");

        // Twelve seconds after the tab the first screen should already be the AI match; then 30 s
        // of taps with a screen every 5 s, and a last screen 16 s later.
        string output = ann.Play(Lines(ToMatch, "wait 12", "screen", "wait 4", Tap(30), "wait 16", "screen"));

        // This is the first screen's text up to the first "==" followed by a newline.
        string found = output.Substring(output.IndexOf("== screen"));
        Assert.Contains("MatchResultUI", found.Substring(0, found.IndexOf("==\n")));
        // The AI sends an emoji every ten blocks it breaks (its score label shows only its last break).
        Assert.Matches("EmojiText  \"EMOJI_[A-Z]+\"", output);
        Assert.Matches("ResultText  \"(You win!|You lose|Draw)\"|\"Time over\"", LastScreen(output));
    }

    [Fact]
    public void AWaitClosedEarlyLeavesNoTimeToTheNextWhoseAIMatchStillComesAfterSevenSeconds()
    {
        using var server = Server();
        using var ann = Player(server, "Ann");

        // The wait is closed at 5 s and the match tab entered again; 6.5 s later there is no AI
        // match, but 11 s after re-entering there is, so the new wait starts from zero.
        string output = ann.Play(Lines(ToMatch, "wait 5", "click CloseButton", "wait 1", "click QuestTab", "wait 1", "click MatchTab",
            "wait 6.5", "screen", "wait 4.5", "screen"));

        string[] screens = StageGameTests.Screens(output);
        Assert.DoesNotContain("MatchResultUI", screens[0]);
        Assert.Contains("MatchResultUI", screens[1]);
    }

    [Fact]
    public void ClosingTheMatchingPopupEndsTheWaitWithoutAnAIMatch()
    {
        using var server = Server();
        using var ann = Player(server, "Ann");

        // The popup is closed one second in and the game is screened 9 s later, past the
        // seven-second wait.
        string output = ann.Play(Lines(ToMatch, "wait 1", "screen", "click CloseButton", "wait 9", "screen"));

        Assert.Contains("Looking for an opponent", output);
        Assert.DoesNotContain("Looking for an opponent", LastScreen(output));
        Assert.DoesNotContain("MatchResultUI", output);
        Assert.DoesNotContain("AIMultiMgr", output);
    }
}
