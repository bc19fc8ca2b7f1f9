/*
 * Drives the rhythm stage both in-process and through the whole game, checking tower building,
 * piano sounds, timing grades, misses, pausing, missions and the stage's screens. The Stage helper
 * packs the UI bundle once, builds a scene, starts a song and simulates finger presses on the
 * colour buttons. The tower and scoring tests call it and then advance the shared UnityPlayer
 * clock. Because every Begin resets that global player, those tests sit in one xUnit collection so
 * they never run in parallel. StageGameTests instead plays scripted command lines in a Game
 * connected to a fresh GameServer and reads the printed screens back through Screens, Label and
 * Count.
 */
using System.IO;
using System.Linq;
using System.Text.Json;
using AssetBundles;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// A stage run in this process: the in-game screen and the song list from their views, and
/// InGameManager, whose start-up is stopped once it has found the screen and the scene objects;
/// the song is started as the stage window starts it.
/// </summary>
static class Stage
{
    /// <summary>The views' bundle, loaded (unless it is) as the patch scene loads it: one file.</summary>
    static Stage()
    {
        // A bundle already registered under "ui_bundle" is kept as it is, so the packing below
        // happens at most once and never replaces an existing registration.
        if (AssetBundleManager.GetLoadedAssetBundle("ui_bundle", out _) != null)
            return;
        string views = Path.Combine(Assets.Root, "AssetBundles", "ui_bundle");
        // A fresh temp subdirectory keeps the packed file apart from any file written by an
        // earlier run.
        string file = Path.Combine(Directory.CreateTempSubdirectory("stage").FullName, "ui_bundle");
        // Packs every file of the views folder into one JSON object, keyed by file name with the
        // file's text as value, so the single registered file carries all the prefabs.
        File.WriteAllText(file, JsonSerializer.Serialize(Directory.GetFiles(views).ToDictionary(Path.GetFileName, File.ReadAllText)));
        // Registered under the same name the guard checks, through a file URL pointing at the
        // packed file.
        AssetBundleManager.AddLoadedAssetBundle("ui_bundle", new WWW("file://" + file));
    }

    /// <summary>
    /// Reads AssetBundles/bundle/name.prefab.json under Assets.Root, builds the prefab with
    /// Assets.LoadPrefab and returns an instantiated copy, so two calls give two separate objects.
    /// </summary>
    public static GameObject View(string bundle, string name)
    {
        string file = Path.Combine(Assets.Root, "AssetBundles", bundle, name + ".prefab.json");
        return Object.Instantiate(Assets.LoadPrefab(name, File.ReadAllText(file)));
    }

    public static InGameManager Begin(string song, GAME_MODE mode = GAME_MODE.SINGLE)
    {
        // Resetting first drops the objects and state left by any earlier Begin, which matters
        // because some tests call Begin twice.
        UnityPlayer.Reset();
        // Every Begin uses the same fixed temp folder for persistent data, so anything written
        // there can carry over from one test to the next.
        System.Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "stage-data"));
        GameSceneChanger.CurUISceneState = CheckUISceneState.TUTO;
        // The camera, both views, the scene objects and the shadow are all created before the
        // manager's first Step, so they already exist when its start-up runs.
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        View("ui_bundle", "UI_Root");
        View("ui_bundle", "SelectScoreUI");
        new GameObject("Scene_Objects").AddComponent<SceneObj>();
        // The shadow is kept in a local because it is handed to the manager by hand once its
        // start-up coroutines are stopped.
        var shadow = Object.Instantiate(Resources.Load<GameObject>("Prefabs/World/Shadow Projector4")).GetComponent<ShadowObject>();
        var manager = new GameObject("InGameManager").AddComponent<InGameManager>();
        // One frame lets the manager's start-up run. StopAllCoroutines then halts whatever it left
        // running, and shadowObj, which that start-up no longer gets to, is assigned directly.
        UnityPlayer.Step();
        manager.StopAllCoroutines();
        manager.shadowObj = shadow;
        SelectScoreUI.instance.SetCurScore(MonoSingleton<MusicScoreMgr>.instance.GetScore(song));
        manager.SetGameMode(mode);
        manager.StartGame(song);
        SingletonGameObject<InGameUI>.Instance.SetInGameMode();
        // RunUntil gets a limit of 120 and its result is asserted, so a stage that never finishes
        // initialising fails the test instead of hanging. The Step after it lets one more frame
        // run.
        Assert.True(UnityPlayer.RunUntil(manager.IsInitComplete, 120));
        UnityPlayer.Step();
        return manager;
    }

    /// <summary>A finger on a colour button ("BlackButton", "WhiteButton"): down, and up unless held.</summary>
    public static void Press(string button, bool release = true)
    {
        // GameObject.Find returns null for a missing or inactive object, so a wrong button name
        // fails here with a null reference.
        var target = GameObject.Find(button).GetComponent<InGameBtnEvent>();
        // One Began touch is set before OnPointerDown so the handler sees a single finger; the
        // tutorial test sets two touches itself to get the other case.
        Input.SetTouches(new Touch { phase = TouchPhase.Began });
        target.OnPointerDown(new PointerEventData());
        if (release)
            Release(button);
    }

    public static void Release(string button)
    {
        // Touches are cleared only after OnPointerUp, so the finger is still reported while the up
        // handler runs.
        GameObject.Find(button).GetComponent<InGameBtnEvent>().OnPointerUp(new PointerEventData());
        Input.SetTouches();
    }

    /// <summary>Presses the colour of the lowest block.</summary>
    public static void PressLowest()
    {
        // Any colour other than BLOCK_BLACK maps to the white button. Wrong uses the opposite
        // mapping, so for the same lowest block the two always name different buttons.
        Press(BlockMgr.Instance.GetFirstBlockColor() == BLOCK_COLOR.BLOCK_BLACK ? "BlackButton" : "WhiteButton");
    }

    public static string Wrong()
    {
        return BlockMgr.Instance.GetFirstBlockColor() == BLOCK_COLOR.BLOCK_BLACK ? "WhiteButton" : "BlackButton";
    }
}

/// <summary>
/// This collection runs its tests one at a time, since each Begin resets the same global
/// UnityPlayer.
/// </summary>
[Collection("UnityPlayer")]
public class StageTowerTests
{
    [Fact]
    public void TheTowerIsBuiltFromTheSongsNotesWithColoursByPitchAndLevelsByTime()
    {
        Stage.Begin("little_star");
        var blocks = BlockMgr.Instance.BlockList;

        Assert.Equal(14, blocks.Count);
        // C C G G A A G: equal pitch takes the other colour, higher white, lower black
        Assert.Equal(new[] { BLOCK_COLOR.BLOCK_WHITE, BLOCK_COLOR.BLOCK_BLACK, BLOCK_COLOR.BLOCK_WHITE, BLOCK_COLOR.BLOCK_BLACK,
            BLOCK_COLOR.BLOCK_WHITE, BLOCK_COLOR.BLOCK_BLACK, BLOCK_COLOR.BLOCK_BLACK }, blocks.Take(7).Select(b => b.Color));
        // Each level is 240 after the one before, except the eighth: block 6 has length 2, so it
        // starts at 1440 + 2 × 240 = 1920.
        Assert.Equal(new[] { 0f, 240f, 480f, 720f, 960f, 1200f, 1440f, 1920f }, blocks.Take(8).Select(b => b.Level));
        Assert.Equal(2f, blocks[6].Length);
        // GetPitchDic is keyed by part; part 0 of the third block holds exactly one pitch.
        Assert.Equal("0G", blocks[2].GetPitchDic()[0].Single());
        Assert.All(blocks, b => Assert.True(b.IsColorSetting() && b.Type == BLOCK_TYPE.BLOCK));
        Assert.NotNull(blocks[0].outLineObject);
    }

    [Fact]
    public void ThePianoPlaysThePitchesOfEachBrokenBlock()
    {
        Stage.Begin("ode_to_joy");
        var piano = Object.FindObjectOfType<Piano>();

        Stage.PressLowest();

        // Only AudioSources still playing after the press are counted, sorted by clip name so that
        // their order on the object does not matter.
        var sounding = piano.GetComponents<AudioSource>().Where(a => a.isPlaying).Select(a => a.clip.name).OrderBy(n => n);
        Assert.Equal(new[] { "-1C", "0E" }, sounding);
    }

    [Fact]
    public void RepeatsPlayTheirMeasuresAgainLessTheFirstEndingAndPartsSoundTogether()
    {
        Stage.Begin("ode_to_joy");
        var blocks = BlockMgr.Instance.BlockList;

        // measures 1 2 3 4 | 1 2 3 5: four blocks a measure but three in the endings
        Assert.Equal(4 * 6 + 3 * 2, blocks.Count);
        // Keys 0 and 1 on the first block show it carries pitches from two parts at once.
        Assert.Equal(new[] { 0, 1 }, blocks[0].GetPitchDic().Keys.OrderBy(k => k));
        Assert.Equal("-2G", blocks[12].GetPitchDic()[1].Single());
        // Skip(27) leaves blocks 27 to 29 of the 30, the three notes of the second ending.
        Assert.Equal(new[] { "0D", "0C", "0C" }, blocks.Skip(27).Select(b => b.GetPitchDic()[0].Single()));
        // 7 × 8 × 120 = 6720, seven stretches of 960, places block 27 after seven measures.
        Assert.Equal(7 * 8 * 120f, blocks[27].Level);
    }

    [Fact]
    public void ANoteOfAWholeMeasureIsALongBlockThatShrinksWhileHeldAndKeepsWhatIsLeftOnRelease()
    {
        var manager = Stage.Begin("mary_lamb");
        // Breaks blocks until only one is left; the loop relies on each PressLowest removing
        // exactly one block.
        while (BlockMgr.Instance.BlockList.Count > 1)
            Stage.PressLowest();
        Block last = BlockMgr.Instance.GetLowestBlock();
        Assert.Equal(BLOCK_TYPE.LONG_BLOCK, last.Type);

        Stage.Press("BlackButton", release: false);
        UnityPlayer.RunSeconds(0.5f);
        Stage.Release("BlackButton");
        // At 110 BPM a quarter lasts 60 / 110 ≈ 0.545 s, so half a second uses about 0.92 of four
        // quarters and leaves about 3.08. The length is read at release and again half a second
        // later to show the remainder stays fixed.
        float left = last.CurLength;
        UnityPlayer.RunSeconds(0.5f);

        // four quarters at 110 BPM: about 0.9 of them went in half a second, and a release keeps the rest
        Assert.InRange(left, 2.9f, 3.3f);
        Assert.Equal(left, last.CurLength);
        Assert.Single(BlockMgr.Instance.BlockList);
    }
}

[Collection("UnityPlayer")]
public class StageScoringTests
{
    [Fact]
    public void TheStageTimeComesFromTheMeasuresUnlessTheSongSetsItsOwn()
    {
        // Begin runs twice in one test, and the second reset drops the first stage before
        // ode_to_joy starts.
        Assert.Equal(4 * 4f, Stage.Begin("little_star").StageTime);
        Assert.Equal(40f, Stage.Begin("ode_to_joy").StageTime);
    }

    [Fact]
    public void APressEarlyInTheOutlineIsGoodLaterGreatNearItsEndPerfectAndAfterItAFirstBreak()
    {
        var manager = Stage.Begin("little_star");
        var checker = manager.score_checker;
        // each break scores 10 and the accuracy's bonus; a quarter at 100 BPM is 0.6 s of outline
        Stage.PressLowest();
        UnityPlayer.RunSeconds(0.1f);
        Stage.PressLowest();
        // Both early presses score 10 + 20, giving 2 × 30 = 60, and neither starts a combo.
        Assert.Equal(2 * (10 + 20), checker.Score);
        Assert.Equal(0, checker.combo_checker.CurCombo);

        UnityPlayer.RunSeconds(0.4f);
        Stage.PressLowest();
        // 0.4 s into the next outline adds 10 + 30, bringing the total to 100.
        Assert.Equal(60 + 10 + 30, checker.Score);
        UnityPlayer.RunSeconds(0.57f);
        Stage.PressLowest();
        // 0.57 s of the 0.6 s outline adds 10 + 40 for 150 and raises the combo to 2.
        Assert.Equal(100 + 10 + 40, checker.Score);
        Assert.Equal(2, checker.combo_checker.CurCombo);

        UnityPlayer.RunSeconds(0.7f);
        Stage.PressLowest();
        // 0.7 s is past the 0.6 s outline, so only 10 + 10 is added for 170. The combo drops to 0
        // while BestCombo keeps 2.
        Assert.Equal(150 + 10 + 10, checker.Score);
        Assert.Equal(0, checker.combo_checker.CurCombo);
        Assert.Equal(2, checker.combo_checker.BestCombo);
    }

    [Fact]
    public void AWrongColourIsAMissThatCostsTimeByDifficultyAndTheCombo()
    {
        var manager = Stage.Begin("ode_to_joy");
        Stage.PressLowest();
        // a quarter and the song's beat length at 120 BPM: 0.5 s of 0.75 is GREAT
        UnityPlayer.RunSeconds(0.5f);
        Stage.PressLowest();
        Assert.Equal(1, manager.score_checker.combo_checker.CurCombo);
        int blocks = BlockMgr.Instance.BlockList.Count;

        // The wrong button is worked out from the current lowest block, so this press is always a
        // miss.
        Stage.Press(Stage.Wrong());

        Assert.Equal(0, manager.score_checker.combo_checker.CurCombo);
        // The expected 20 s left is the song's 40 less 2 × 10.
        Assert.Equal(40f - 2 * 10, manager.CurStageLastTime);
        // A miss breaks no block, so the count read before the press is unchanged.
        Assert.Equal(blocks, BlockMgr.Instance.BlockList.Count);
        Assert.Equal(EMOTION_EYE_STYLE.ANGRY, BlockMgr.Instance.GetLowestBlock().GetComponentInChildren<BlockEye>().CurStyle);
        Assert.True(SingletonGameObject<InGameUI>.Instance.m_glitchEffect.IsPlay);
    }

    /// <summary>Plays little_star through, each block pressed once its outline has run the share given.</summary>
    static InGameManager Clear(long record, float outline)
    {
        var manager = Stage.Begin("little_star");
        // The act's stored score is set after Begin and before any press, as the record the clear
        // is measured against.
        QuestManager.GetInstance().GetActData(1).score = record;
        while (BlockMgr.Instance.BlockList.Count > 0)
        {
            // RunUntil's result is not checked, so after its limit of 200 the block is pressed
            // anyway; with a share of 0 the condition holds at once.
            UnityPlayer.RunUntil(() => BlockMgr.Instance.GetLowestBlock().outLineObject.GetAnimationPercentage() >= outline, 200);
            Stage.PressLowest();
        }
        return manager;
    }

    [Fact]
    public void AClearCompletesTheFirstMissionTheSecondOverARecordAndTheThirdWithCombosOverAQuarter()
    {
        // A record of 5000 with immediate presses expects the mask 0x2 alone, while a record of
        // 100 with presses at 0.93 of the outline expects 0x2, 0x4 and 0x8 all set.
        var first = Clear(5000, 0f);
        Assert.Equal(0x2, first.MissionClearCnt);
        Assert.Equal(5000, first.score_checker.Score);

        var perfect = Clear(100, 0.93f);
        Assert.Equal(0x2 | 0x4 | 0x8, perfect.MissionClearCnt);
    }

    [Fact]
    public void InTheBackgroundThePauseScreenStopsTheStageUntilResumed()
    {
        var manager = Stage.Begin("little_star");
        // Begin left the state at TUTO; it is switched to INGAME before the application is paused.
        GameSceneChanger.CurUISceneState = CheckUISceneState.INGAME;
        // The outline progress is read before pausing, so the check below can show it did not move
        // during the paused half second.
        float outline = BlockMgr.Instance.GetLowestBlock().outLineObject.GetAnimationPercentage();

        UnityPlayer.ApplicationPause(true);
        UnityPlayer.RunSeconds(0.5f);
        Stage.PressLowest();

        Assert.True(manager.bPauseGame);
        Assert.Equal(14, BlockMgr.Instance.BlockList.Count);
        Assert.Equal(outline, BlockMgr.Instance.GetLowestBlock().outLineObject.GetAnimationPercentage());
        // The resume button's onClick is invoked directly; the next press then breaks one block,
        // taking the count from 14 to 13.
        GameObject.Find("ResumeButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Stage.PressLowest();
        Assert.False(manager.bPauseGame);
        Assert.Equal(13, BlockMgr.Instance.BlockList.Count);
    }

    [Fact]
    public void InTheTutorialAWrongColourIsLetPassAndTwoFingersBreakNothing()
    {
        var manager = Stage.Begin("little_star");
        SingletonGameObject<InGameUI>.Instance.IsTutoMode = true;
        Stage.Press(Stage.Wrong());
        // 16 is little_star's full stage time, so the wrong press in tutorial mode cost nothing.
        Assert.Equal(16f, manager.CurStageLastTime);

        // The two touches are set directly rather than through Press, which would replace them
        // with one.
        Input.SetTouches(new Touch(), new Touch());
        GameObject.Find("WhiteButton").GetComponent<InGameBtnEvent>().OnPointerDown(new PointerEventData());
        Assert.Equal(14, BlockMgr.Instance.BlockList.Count);
    }
}

/// <summary>The stage jobs through the game as it starts, against the server stand-in.</summary>
public class StageGameTests
{
    /// <summary>The colours of little_star's blocks, lowest first.</summary>
    internal static readonly string[] LittleStar = { "White", "Black", "White", "Black", "White", "Black", "Black",
        "Black", "White", "Black", "White", "Black", "White", "Black" };

    /// <summary>
    /// Turns each colour into a click command; for example "Black" becomes "click BlackButton".
    /// </summary>
    internal static string[] Clicks(string[] colours)
    {
        return colours.Select(c => "click " + c + "Button").ToArray();
    }

    /// <summary>The screens printed, in order.</summary>
    internal static string[] Screens(string output)
    {
        // Everything before the first "== screen" is skipped, and each chunk is cut after the
        // newline that precedes the next "\n==". A chunk without a later "\n==" gets IndexOf -1,
        // and so becomes an empty string.
        return output.Split("== screen").Skip(1).Select(x => x.Substring(0, x.IndexOf("\n==") + 1)).ToArray();
    }

    /// <summary>
    /// Counts non-overlapping occurrences: a text without any gives one piece, so the result is 0.
    /// </summary>
    static int Count(string text, string what) { return text.Split(what).Length - 1; }

    static string Label(string screen, string name)
    {
        // For a line such as `  Time  "16"` this returns 16; a name that is absent returns null,
        // which the TimeLap check relies on.
        int at = screen.IndexOf("  " + name + "  \"");
        return at < 0 ? null : screen.Substring(at).Split('"')[1];
    }

    /// <summary>A player past both tutorials: logged in once, the tutorials then marked done on the server; with a picture in the image store if given.</summary>
    static Game Player(GameServer server, byte[] picture = null)
    {
        var game = new Game(server.Url);
        // One first start and confirm creates the player, whose data is then read back from the
        // game's PlayerPrefs.json.
        game.Play("wait 0.5", "click ConfirmButton", "wait 3");
        var prefs = JsonDocument.Parse(File.ReadAllText(Path.Combine(game.DataDir, "PlayerPrefs.json"))).RootElement;
        // saveData is itself a JSON string, so it is parsed a second time. GetRawText keeps the
        // uuid exactly as written, so it pastes straight into the request body.
        string uuid = JsonDocument.Parse(prefs.GetProperty("saveData").GetString()).RootElement.GetProperty("uuid").GetRawText();
        LoginTests.Api(server, "GAME_REQ_UPDATEUSER", "{\"user\":{\"uuid\":" + uuid + ",\"tutoAllComplete\":3}}");
        if (picture != null) LoginTests.AddPicture(server, uuid, picture);
        return game;
    }

    /// <summary>From the quest map: the first act's stage window and its start button.</summary>
    static readonly string[] StartLittleStar = { "wait 4", "click quest_obj_1(Clone)", "wait 0.5", "click StartButton" };

    [Fact]
    public void AStageCountsDownThenBreaksTheRightColourAndMissesTheWrongOneWhileItsTimeRunsUnlessPaused()
    {
        using var server = new GameServer().Start();
        using var game = Player(server);

        // The first screen is taken 1.5 s after start, following one white click.
        var lines = StartLittleStar.Concat(new[] { "wait 1.5", "click WhiteButton", "screen", "wait 2.5", "click WhiteButton", "click WhiteButton",
            "screen", "pause", "screen", "wait 1", "screen", "click ResumeButton", "wait 1", "screen" });
        string[] screens = Screens(game.Play(lines.ToArray()));

        // Blocks are counted by their indented WHITE and BLACK lines. The full 14 and a Time of 16
        // on the first screen show the early click broke nothing and the clock had not moved.
        Assert.Equal(14, Count(screens[0], "    WHITE") + Count(screens[0], "    BLACK"));
        Assert.Equal("16", Label(screens[0], "Time"));
        // Of the two white clicks, the first breaks the white lowest block and the second meets
        // the black one listed next in LittleStar. That gives 13 blocks and a miss.
        Assert.Equal(13, Count(screens[1], "    WHITE") + Count(screens[1], "    BLACK"));
        Assert.Equal("MISS", Label(screens[1], "Miss"));
        Assert.InRange(int.Parse(Label(screens[1], "Time")), 5, 6);
        Assert.InRange(int.Parse(Label(screens[1], "Score")), 20, 60);
        Assert.Contains("PauseUI(Clone)", screens[2]);
        // Two screens a second apart while paused show the same time; after resuming, one second
        // lowers it by exactly one.
        Assert.Equal(Label(screens[2], "Time"), Label(screens[3], "Time"));
        Assert.Equal(int.Parse(Label(screens[3], "Time")) - 1, int.Parse(Label(screens[4], "Time")));
    }

    [Fact]
    public void BreakingTheLastBlockClearsTheStageWithItsScoreStarsAndRankingAndOpensTheNextAct()
    {
        using var server = new GameServer().Start();
        using var game = Player(server, new byte[] { 0xFF, 0xD8, 7, 7 });

        // The clicks follow LittleStar's colours in order, so every press is right and the last
        // one breaks the final block.
        var lines = StartLittleStar.Concat(new[] { "wait 4" }).Concat(Clicks(LittleStar))
            .Concat(new[] { "wait 2", "screen", "click RankingButton", "wait 0.5", "screen", "click CloseWndButton", "click NextButton", "wait 2", "screen" });
        string output = game.Play(lines.ToArray());
        string[] screens = Screens(output);

        Assert.Contains("ClearPanel(Clone)", screens[0]);
        string score = Label(screens[0], "Score");
        // 14 blocks scored between 20 and 50 each gives the range 280 to 700.
        Assert.InRange(int.Parse(score), 14 * 20, 14 * 50);
        Assert.Contains("Star1", screens[0]);
        // The score shown in the ranking's SimpleScoreWnd must match the clear panel's score.
        Assert.Equal(score, Label(screens[1].Substring(screens[1].IndexOf("SimpleScoreWnd")), "Score"));
        // The player's own picture loads into the first rank row.
        Assert.Contains("Picture", screens[1].Substring(screens[1].IndexOf("Rank1")));
        Assert.DoesNotContain("EXCEPTION", output);
        // The exact indented lines tie each child to its quest object: Star1 under the first,
        // Particle under the second.
        Assert.Contains("quest_obj_1(Clone)\n      Body\n      Star1", screens[2]);
        Assert.Contains("quest_obj_2(Clone)\n      Body\n      Particle", screens[2]);
    }

    [Fact]
    public void WhenTheTimeRunsOutTheFailScreenRestartsTheStageOrGoesBackToTheQuestMap()
    {
        using var server = new GameServer().Start();
        using var game = Player(server);

        // Both black clicks meet a white lowest block, so each one is a miss; the fail panel title
        // then reads "Time over".
        var lines = StartLittleStar.Concat(new[] { "wait 4", "click BlackButton", "click BlackButton", "wait 1", "screen",
            "click RestartButton", "wait 1.5", "screen", "wait 3", "click BlackButton", "click BlackButton", "wait 1", "click ExitButton", "wait 1", "screen" });
        string[] screens = Screens(game.Play(lines.ToArray()));

        Assert.Equal("Time over", Label(screens[0].Substring(screens[0].IndexOf("FailPanel")), "Title"));
        Assert.Equal(14, Count(screens[1], "    WHITE") + Count(screens[1], "    BLACK"));
        Assert.DoesNotContain("FailPanel", screens[1]);
        Assert.Contains("quest_obj_1(Clone)", screens[2]);
        Assert.DoesNotContain("FailPanel", screens[2]);
    }

    [Fact]
    public void ATimeAttackCountsUpComparesItsLapsWithTheBestAndShowsTheRecordAndWorldRank()
    {
        using var server = new GameServer().Start();
        using var game = Player(server);

        // Each run waits 4 s, plays ten blocks, prints a screen mid-run, then plays the last four,
        // so both runs yield one mid-run screen.
        var run = new[] { "wait 4" }.Concat(Clicks(LittleStar.Take(10).ToArray())).Concat(new[] { "screen" }).Concat(Clicks(LittleStar.Skip(10).ToArray()));
        var lines = new[] { "wait 4", "click quest_obj_1(Clone)", "wait 0.5", "click TimeAttackButton" }.Concat(run)
            .Concat(new[] { "wait 2", "screen", "click RestartButton", "wait 1" }).Concat(run).Concat(new[] { "wait 2", "screen" });
        string[] screens = Screens(game.Play(lines.ToArray()));

        Assert.Matches(@"^\d\d:\d\d:\d\d$", Label(screens[0], "Time"));
        // On the first run there is no best time to compare against, so no TimeLap label is
        // printed.
        Assert.Null(Label(screens[0], "TimeLap"));
        Assert.Contains("TimeAttackClearPanel(Clone)", screens[1]);
        Assert.Contains("NEW RECORD", screens[1]);
        Assert.Equal("1", Label(screens[1], "Rank"));
        Assert.Matches(@"^[+-]\d\d:\d\d:\d\d$", Label(screens[2], "TimeLap"));
        Assert.Contains("TimeAttackClearPanel(Clone)", screens[3]);
    }

    [Fact]
    public void MusicSelectListsTheSongsPlaysOneWithoutBlocksShowsItsRanksAndStartsIt()
    {
        using var server = new GameServer().Start();
        using var game = Player(server);
        // Adds a ranking entry with score 990, which is later read back from the WorldRank
        // section.
        LoginTests.Api(server, "GAME_REQ_ADDSCOREREDIS", "{\"uuid\":7,\"song_id\":3,\"score\":990}");

        string[] screens = Screens(game.Play("wait 4", "click MusicTab", "wait 1", "screen", "click ode_to_joy", "wait 0.5", "click ListenButton",
            "wait 1", "screen", "click CloseWndButton", "wait 2", "screen", "click little_star", "click StartButton", "wait 2", "screen"));

        Assert.Contains("Title  \"Mary Had a Little Lamb\"", screens[0]);
        Assert.Equal(3, Count(screens[0], "Credit  \""));
        Assert.Equal("Ode to Joy", Label(screens[1].Substring(screens[1].IndexOf("SimpleScoreWnd")), "Title"));
        Assert.Equal("990", Label(screens[1].Substring(screens[1].IndexOf("WorldRank")), "Score"));
        Assert.Contains("Piano  (sound", screens[1]);
        // While the song plays through ListenButton, the piano sounds but no WHITE block lines
        // appear.
        Assert.DoesNotContain("  WHITE", screens[1]);
        Assert.DoesNotContain("Piano  (sound", screens[2]);
        Assert.Equal(14, Count(screens[3], "    WHITE") + Count(screens[3], "    BLACK"));
    }

    [Fact]
    public void AFirstPlayIsTheTutorialStageWhoseClearMarksItDoneSoTheNextStartOpensTheQuestMap()
    {
        using var server = new GameServer().Start();
        // A Game made without Player starts from a fresh player, so the first start runs the
        // tutorial.
        using var game = new Game(server.Url);

        // The BlackButton click meets the white first block, a wrong colour.
        var lines = new[] { "wait 0.5", "click ConfirmButton", "wait 4", "click SkipButton", "wait 2", "screen", "click BlackButton", "screen" }
            .Concat(Clicks(LittleStar)).Concat(new[] { "wait 3", "screen" });
        string[] screens = Screens(game.Play(lines.ToArray()));

        Assert.Contains("Text  \"Press the colour of the lowest block\"", screens[0]);
        Assert.Equal(14, Count(screens[0], "    WHITE") + Count(screens[0], "    BLACK"));
        // a wrong colour is let pass in the tutorial
        Assert.Equal(14, Count(screens[1], "    WHITE") + Count(screens[1], "    BLACK"));
        Assert.Contains("ClearPanel(Clone)", screens[2]);

        // Playing further on the same game after the clear checks what the next start shows.
        string next = game.Play("wait 4", "screen");
        Assert.DoesNotContain("UIRoot_Tuto", next);
        Assert.DoesNotContain("Opening", next);
    }
}
