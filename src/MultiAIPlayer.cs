using UnityEngine;

/// <summary>
/// The AI opponent: while the stage runs and the lowest block is one of its two colours, it breaks
/// that block after the room's delay (or misses it, by the room's chance), and sends the room's
/// emoji one by one, one every EMOJI_BREAKS breaks.
/// </summary>
public class MultiAIPlayer
{
    const int EMOJI_BREAKS = 10;

    float waitTime;
    int breakCnt;

    public void StartGame()
    {
        waitTime = 0f;
        breakCnt = 0;
    }

    public void Update()
    {
        MultiRoom room = MonoSingleton<AIMultiMgr>.instance.GetRoom();
        if (room == null || GameSceneChanger.CurUISceneState != CheckUISceneState.INGAME
            || !SingletonGameObject<InGameManager>.Instance.IsInitComplete() || BlockMgr.Instance.BlockList.Count == 0)
            return;

        int aiIdx = 3 - MonoSingleton<MultiGameMgr>.instance.GetMyPlayerIDX;
        int colorIdx = (aiIdx - 1) * 2;
        BLOCK_COLOR color = BlockMgr.Instance.GetFirstBlockColor();
        if (color != (BLOCK_COLOR)colorIdx && color != (BLOCK_COLOR)(colorIdx + 1))
        {
            waitTime = 0f;
            return;
        }

        waitTime += Time.deltaTime;
        if (waitTime < room.aiDelay)
            return;
        waitTime = 0f;

        if (Random.value < room.aiMiss)
        {
            MonoSingleton<MultiGameMgr>.instance.BreakBlockByAIPlayer(MULTI_SCORE.MISS);
            return;
        }

        SingletonGameObject<InGameManager>.Instance.BreakBlock_Multi_Ai();
        breakCnt++;
        if (breakCnt % EMOJI_BREAKS == 0 && breakCnt / EMOJI_BREAKS <= room.aiEmoji.Count)
            MonoSingleton<AIMultiMgr>.instance.Emit("emoji", aiIdx, room.aiEmoji[breakCnt / EMOJI_BREAKS - 1]);
    }
}
