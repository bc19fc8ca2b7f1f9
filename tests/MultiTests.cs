using System.Collections.Generic;
using System.Linq;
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
        return (Dictionary<string, object>)MiniJSON.Json.Deserialize(text);
    }

    static InGameManager BeginMatch(MULTI_GAME_TYPE type)
    {
        var manager = Stage.Begin("mary_lamb", GAME_MODE.MULTI);
        Stage.View("ui_bundle", "UI_InstanceMsg");
        MonoSingleton<MultiGameMgr>.instance.GAMETYPE = type;
        MonoSingleton<MultiGameMgr>.instance.EnterRoom(Json("{\"musicId\":2,\"gameTime\":90,\"player1\":{\"sid\":\"me\",\"uid\":\"1\"},"
            + "\"player2\":{\"sid\":\"you\",\"uid\":\"2\",\"name\":\"Rival\"}}"), "me");
        return manager;
    }

    static void Update(int index, MULTI_SCORE score)
    {
        MonoSingleton<MultiGameMgr>.instance.JsonToPlayer(Json("{\"index\":" + index + ",\"allTouchScore\":" + (int)score + "}"), "me");
    }

    [Fact]
    public void BreaksScoreByAccuracyTheFirstOfTenFreeAMissCostsThirtyAndTheOthersBreakTakesTheLowestBlock()
    {
        var manager = BeginMatch(MULTI_GAME_TYPE.MULTI_MATCH);
        var checker = manager.score_checker;
        int blocks = BlockMgr.Instance.BlockList.Count;

        Update(1, MULTI_SCORE.GREAT);
        Assert.Equal(0, checker.Score);
        Update(1, MULTI_SCORE.PERFECT);
        Update(1, MULTI_SCORE.GOOD);
        Assert.Equal(30 + 10, checker.Score);
        Update(1, MULTI_SCORE.MISS);
        Assert.Equal(10, checker.Score);
        Update(1, MULTI_SCORE.MISS);
        Assert.Equal(0, checker.Score);
        Assert.Equal(blocks, BlockMgr.Instance.BlockList.Count);

        Update(2, MULTI_SCORE.GREAT);
        Assert.Equal(20, checker.FriendScore);
        Assert.Equal(blocks - 1, BlockMgr.Instance.BlockList.Count);
        Assert.Equal("20", manager.ingameUI.m_friend_score_label.text);
        Assert.Equal("Rival", manager.ingameUI.m_friend_label.text);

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
        MonoSingleton<AIMultiMgr>.instance.CurSocket.On("update", data => sent.Add(data));
        string miss = "\"allTouchScore\":0";

        UnityPlayer.RunSeconds(4.5f);
        Stage.PressLowest();
        UnityPlayer.RunSeconds(4.5f);
        Assert.DoesNotContain(sent, s => s.Contains(miss));
        Assert.Single(sent);

        // the other's block is lowest now: no time runs until it is broken
        UnityPlayer.RunSeconds(6f);
        Assert.DoesNotContain(sent, s => s.Contains(miss));
        Update(2, MULTI_SCORE.GOOD);
        UnityPlayer.RunSeconds(4.9f);
        Assert.DoesNotContain(sent, s => s.Contains(miss));
        UnityPlayer.RunSeconds(0.2f);
        Assert.Contains(sent, s => s.Contains(miss) && s.Contains("\"index\":1"));
        Assert.Equal("Too slow: miss!", Object.FindObjectOfType<UI_InstanceMsg>().GetComponentInChildren<Text>().text);
    }

    [Fact]
    public void TheResultIsAWinALossOrADrawByTheTwoScores()
    {
        UnityPlayer.Reset();
        var panel = Stage.View("ui_bundle", "MultiClearPanel").GetComponent<MultiClearPanel>();
        var result = panel.m_resultText;

        panel.SetResult(120, 80);
        Assert.Equal("You win!", result.text);
        panel.SetResult(80, 120);
        Assert.Equal("You lose", result.text);
        Assert.Equal("120", panel.m_friendScoreText.text);
        panel.SetResult(50, 50);
        Assert.Equal("Draw", result.text);
    }
}
