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
        if (AssetBundleManager.GetLoadedAssetBundle("ui_bundle", out _) != null)
            return;
        string views = Path.Combine(Assets.Root, "AssetBundles", "ui_bundle");
        string file = Path.Combine(Directory.CreateTempSubdirectory("stage").FullName, "ui_bundle");
        File.WriteAllText(file, JsonSerializer.Serialize(Directory.GetFiles(views).ToDictionary(Path.GetFileName, File.ReadAllText)));
        AssetBundleManager.AddLoadedAssetBundle("ui_bundle", new WWW("file://" + file));
    }

    public static GameObject View(string bundle, string name)
    {
        string file = Path.Combine(Assets.Root, "AssetBundles", bundle, name + ".prefab.json");
        return Object.Instantiate(Assets.LoadPrefab(name, File.ReadAllText(file)));
    }

    public static InGameManager Begin(string song, GAME_MODE mode = GAME_MODE.SINGLE)
    {
        UnityPlayer.Reset();
        GameSceneChanger.CurUISceneState = CheckUISceneState.TUTO;
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        View("ui_bundle", "UI_Root");
        View("ui_bundle", "SelectScoreUI");
        new GameObject("Scene_Objects").AddComponent<SceneObj>();
        var shadow = Object.Instantiate(Resources.Load<GameObject>("Prefabs/World/Shadow Projector4")).GetComponent<ShadowObject>();
        var manager = new GameObject("InGameManager").AddComponent<InGameManager>();
        UnityPlayer.Step();
        manager.StopAllCoroutines();
        manager.shadowObj = shadow;
        SelectScoreUI.instance.SetCurScore(MonoSingleton<MusicScoreMgr>.instance.GetScore(song));
        manager.SetGameMode(mode);
        manager.StartGame(song);
        SingletonGameObject<InGameUI>.Instance.SetInGameMode();
        Assert.True(UnityPlayer.RunUntil(manager.IsInitComplete, 120));
        UnityPlayer.Step();
        return manager;
    }

    /// <summary>A finger on a colour button ("BlackButton", "WhiteButton"): down, and up unless held.</summary>
    public static void Press(string button, bool release = true)
    {
        var target = GameObject.Find(button).GetComponent<InGameBtnEvent>();
        Input.SetTouches(new Touch { phase = TouchPhase.Began });
        target.OnPointerDown(new PointerEventData());
        if (release)
            Release(button);
    }

    public static void Release(string button)
    {
        GameObject.Find(button).GetComponent<InGameBtnEvent>().OnPointerUp(new PointerEventData());
        Input.SetTouches();
    }

    /// <summary>Presses the colour of the lowest block.</summary>
    public static void PressLowest()
    {
        Press(BlockMgr.Instance.GetFirstBlockColor() == BLOCK_COLOR.BLOCK_BLACK ? "BlackButton" : "WhiteButton");
    }

    public static string Wrong()
    {
        return BlockMgr.Instance.GetFirstBlockColor() == BLOCK_COLOR.BLOCK_BLACK ? "WhiteButton" : "BlackButton";
    }
}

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
        Assert.Equal(new[] { 0f, 240f, 480f, 720f, 960f, 1200f, 1440f, 1920f }, blocks.Take(8).Select(b => b.Level));
        Assert.Equal(2f, blocks[6].Length);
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
        Assert.Equal(new[] { 0, 1 }, blocks[0].GetPitchDic().Keys.OrderBy(k => k));
        Assert.Equal("-2G", blocks[12].GetPitchDic()[1].Single());
        Assert.Equal(new[] { "0D", "0C", "0C" }, blocks.Skip(27).Select(b => b.GetPitchDic()[0].Single()));
        Assert.Equal(7 * 8 * 120f, blocks[27].Level);
    }

    [Fact]
    public void ANoteOfAWholeMeasureIsALongBlockThatShrinksWhileHeldAndKeepsWhatIsLeftOnRelease()
    {
        var manager = Stage.Begin("mary_lamb");
        while (BlockMgr.Instance.BlockList.Count > 1)
            Stage.PressLowest();
        Block last = BlockMgr.Instance.GetLowestBlock();
        Assert.Equal(BLOCK_TYPE.LONG_BLOCK, last.Type);

        Stage.Press("BlackButton", release: false);
        UnityPlayer.RunSeconds(0.5f);
        Stage.Release("BlackButton");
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
        Assert.Equal(2 * (10 + 20), checker.Score);
        Assert.Equal(0, checker.combo_checker.CurCombo);

        UnityPlayer.RunSeconds(0.4f);
        Stage.PressLowest();
        Assert.Equal(60 + 10 + 30, checker.Score);
        UnityPlayer.RunSeconds(0.57f);
        Stage.PressLowest();
        Assert.Equal(100 + 10 + 40, checker.Score);
        Assert.Equal(2, checker.combo_checker.CurCombo);

        UnityPlayer.RunSeconds(0.7f);
        Stage.PressLowest();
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

        Stage.Press(Stage.Wrong());

        Assert.Equal(0, manager.score_checker.combo_checker.CurCombo);
        Assert.Equal(40f - 2 * 10, manager.CurStageLastTime);
        Assert.Equal(blocks, BlockMgr.Instance.BlockList.Count);
        Assert.Equal(EMOTION_EYE_STYLE.ANGRY, BlockMgr.Instance.GetLowestBlock().GetComponentInChildren<BlockEye>().CurStyle);
        Assert.True(SingletonGameObject<InGameUI>.Instance.m_glitchEffect.IsPlay);
    }

    [Fact]
    public void InTheBackgroundThePauseScreenStopsTheStageUntilResumed()
    {
        var manager = Stage.Begin("little_star");
        GameSceneChanger.CurUISceneState = CheckUISceneState.INGAME;
        float outline = BlockMgr.Instance.GetLowestBlock().outLineObject.GetAnimationPercentage();

        UnityPlayer.ApplicationPause(true);
        UnityPlayer.RunSeconds(0.5f);
        Stage.PressLowest();

        Assert.True(manager.bPauseGame);
        Assert.Equal(14, BlockMgr.Instance.BlockList.Count);
        Assert.Equal(outline, BlockMgr.Instance.GetLowestBlock().outLineObject.GetAnimationPercentage());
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
        Assert.Equal(16f, manager.CurStageLastTime);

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

    internal static string[] Clicks(string[] colours)
    {
        return colours.Select(c => "click " + c + "Button").ToArray();
    }

    /// <summary>The screens printed, in order.</summary>
    internal static string[] Screens(string output)
    {
        return output.Split("== screen").Skip(1).Select(x => x.Substring(0, x.IndexOf("\n==") + 1)).ToArray();
    }

    static int Count(string text, string what) { return text.Split(what).Length - 1; }

    [Fact]
    public void AFirstPlayIsTheTutorialStageWhoseClearMarksItDoneSoTheNextStartOpensTheQuestMap()
    {
        using var server = new GameServer().Start();
        using var game = new Game(server.Url);

        var lines = new[] { "wait 0.5", "click ConfirmButton", "wait 4", "click SkipButton", "wait 2", "screen", "click BlackButton", "screen" }
            .Concat(Clicks(LittleStar)).Concat(new[] { "wait 3", "screen" });
        string[] screens = Screens(game.Play(lines.ToArray()));

        Assert.Contains("Text  \"Press the colour of the lowest block\"", screens[0]);
        Assert.Equal(14, Count(screens[0], "    WHITE") + Count(screens[0], "    BLACK"));
        // a wrong colour is let pass in the tutorial
        Assert.Equal(14, Count(screens[1], "    WHITE") + Count(screens[1], "    BLACK"));
        Assert.Contains("ClearPanel(Clone)", screens[2]);

        string next = game.Play("wait 4", "screen");
        Assert.DoesNotContain("UIRoot_Tuto", next);
        Assert.DoesNotContain("Opening", next);
    }
}
