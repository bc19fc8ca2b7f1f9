/*
 * Runs a multiplayer match against a computer opponent as an in-game state. Enter runs StartGame
 * (transition, match popup, a wait, then starting the chart, the multi UI and the AI player),
 * switches the flow to Excute, copies the room's gameTime into the stage timing, and calls
 * Refresh. Excute loops while flowState stays Excute. On each pass it polls every object in the
 * room for break, miss and emoji flags, passes them to InGameManager or the multi UI, and ticks
 * the AI player. Exit changes flowState, which ends that loop. The room is fetched again from
 * AIMultiMgr each time it is used, and a null room is tolerated throughout.
 */
using System.Collections;
using System.Collections.Generic;
using ProTransitions;

public class AIMultiGamePlayState : InGameState
{
    /// <summary>
    /// Counts block breaks forwarded by Excute in the current match; Enter resets it to zero.
    /// </summary>
    private int multiBreakCnt = 0;

    /// <summary>
    /// Started at the end of StartGame and updated once per Excute pass in AI matches.
    /// </summary>
    private MultiAIPlayer aiPlayer = new MultiAIPlayer();

    public override void SetInterface(InGameInterface _interface)
    {
        ingame = _interface;
    }

    public override IEnumerator Enter()
    {
        multiBreakCnt = 0;

        // Set before the start sequence runs; Exit replacing this value is what stops the Excute
        // loop.
        flowState = FLOW_STATE.Excute;

        yield return StartGame();

        ingame.ChangeFlow(this, FLOW_STATE.Excute);


        // StartGame can return early with no room; the stage time is then left to Refresh.
        var room = MonoSingleton<AIMultiMgr>.instance.GetRoom();
        var inGame = InGameManager.Instance;

        if (room != null)
        {
            var time = room.gameTime;
            SingletonGameObject<InGameManager>.Instance.CurStageLastTime = time;
            inGame.StageTime = time;
        }        

        // With a room, this writes gameTime into both timing fields again; with no room it returns
        // at once.
        yield return Refresh(true);
    }

    /// <summary>
    /// Re-reads the room on each call and returns at once if there is none. When bInit is true it
    /// copies room.gameTime into CurStageLastTime and StageTime; it then yields one frame.
    /// </summary>
    public IEnumerator Refresh(bool bInit)
    {
        var room = MonoSingleton<AIMultiMgr>.instance.GetRoom();
        if (room == null)
            yield break;
        

        if (bInit)
        {
            var time = room.gameTime;
            SingletonGameObject<InGameManager>.Instance.CurStageLastTime = time;            
            SingletonGameObject<InGameManager>.Instance.StageTime = time;
        }

        List<int> keys = new List<int>();
        keys.AddRange(room.objDic.Keys);

        foreach (var val in keys)
        {
        }

        yield return null;
    }


    public override IEnumerator Excute()
    {
        while (flowState == FLOW_STATE.Excute)
        {
            var room = MonoSingleton<AIMultiMgr>.instance.GetRoom();
            // With no room yet, wait a frame and poll again instead of spinning within one frame.
            if (room == null)
            {
                yield return null;
                continue;
            }

            // Iterating a copied key list keeps enumeration off the live key collection while
            // objDic entries are modified below.
            List<int> keys = new List<int>();
            keys.AddRange(room.objDic.Keys);
            foreach (var key in keys)
            {
                // A break is forwarded with allTouchScore cast to MULTI_SCORE and the object's
                // Index, AfterBreakReset is called on the object, and multiBreakCnt goes up by
                // one.
                if (room.objDic[key].blockbreak == true)
                {
                    SingletonGameObject<InGameManager>.Instance.ReceiveBreakBlock((MULTI_SCORE)room.objDic[key].allTouchScore, room.objDic[key].Index);
                    room.objDic[key].AfterBreakReset();
                    ++multiBreakCnt;
                }

                // A MISS score is forwarded the same way and also posts a "<profile name> missed
                // block!" line, with the name looked up by uid; it does not add to multiBreakCnt.
                if (room.objDic[key].allTouchScore == (int)MULTI_SCORE.MISS)
                {
                    SingletonGameObject<InGameManager>.Instance.ReceiveBreakBlock((MULTI_SCORE)room.objDic[key].allTouchScore, room.objDic[key].Index);
                    var textmsg = string.Format("{0} missed block!", QuestManager.GetInstance().GetProfileName(room.objDic[key].uid.ToString()));
                    var multi_ui = ShowUI.InstantiateUI<MultiGameUI>("UI_MultiGame");
                    multi_ui.AddTxtMsg(textmsg);
                    room.objDic[key].AfterBreakReset();
                }

                // An emoji is shown only if AIMultiMgr maps the string to a known EMOJI_IDX, but
                // it is cleared either way, so unknown strings are dropped rather than retried.
                if (string.IsNullOrEmpty(room.objDic[key].emoji) == false)
                {
                    var multi_ui = ShowUI.InstantiateUI<MultiGameUI>("UI_MultiGame");

                    if (MonoSingleton<AIMultiMgr>.instance.StringToEmoji(room.objDic[key].emoji) != EMOJI_IDX.EMOJI_UNKNOWN)
                    {
                        multi_ui.AddEmoji(MonoSingleton<AIMultiMgr>.instance.StringToEmoji(room.objDic[key].emoji));
                    }

                    room.objDic[key].emoji = string.Empty;
                }
            }


            // With false, Refresh leaves the timing alone and supplies the one-frame wait between
            // passes.
            yield return Refresh(false);

            // The computer opponent only advances in multi modes with the AI match type.
            if (InGameManager.Instance.CurGameMode == GAME_MODE.MULTI || InGameManager.Instance.CurGameMode == GAME_MODE.MULTI_EVENT)
            {
                if (MonoSingleton<MultiGameMgr>.instance.GAMETYPE == MULTI_GAME_TYPE.AI_MATCH)
                {
                    aiPlayer.Update();
                }
            }
        }
        yield return null;
    }

    /// <summary>
    /// Only changes flowState; the running Excute loop sees it at its next check and ends.
    /// </summary>
    public override IEnumerator Exit()
    {
        flowState = FLOW_STATE.Exit;
        yield return null;
    }

    /// <summary>
    /// Shows the match popup with the score's title and every room player whose uid is not the
    /// local player's. It waits 3 s for a fresh match or 0.5 s on reconnect, then hides the popup,
    /// starts the chart by its FILENAME, switches the scene to INGAME, shows the multi UI and
    /// starts the AI player.
    /// </summary>
    private IEnumerator StartGame()
    {
        MonoSingleton<TransitionCam>.instance.SetActive(true);
        MonoSingleton<TransitionCam>.instance.camera.TransitionOut(0.5f,TransitionType.PIXELART_SQUARE,0f,()=> 
        {

        });
                
        // The popup is created before the room check, so an early return leaves it open.
        var popup = ShowUI.InstantiateUI<MatchResultUI>("MatchResultUI");

        if (MonoSingleton<AIMultiMgr>.instance.GetRoom() == null)
        {
            yield break;			
        }            

        var musicScoreId = MonoSingleton<AIMultiMgr>.instance.GetRoom().musicId;
        var scoreData = MonoSingleton<MusicScoreMgr>.instance.GetScore(musicScoreId);

        popup.SetTitle(Localization.instance.Get(scoreData.TITLE));
        foreach (var player in MonoSingleton<AIMultiMgr>.instance.GetRoom().objDic.Values)
        {
            if (player.uid != PlayerInfo.Instance.GetUuid)
            {
                popup.SetUser(player.uid);
            }
        }

        if (MonoSingleton<AIMultiMgr>.instance.GetRoom().reconnect == false)
        {
            yield return new UnityEngine.WaitForSeconds(3.0f);
        }
        else
        {
            yield return new UnityEngine.WaitForSeconds(0.5f);
        }
                

        popup.Hide();

        int musicId = MonoSingleton<AIMultiMgr>.instance.GetRoom().musicId;
        var score = MonoSingleton<MusicScoreMgr>.instance.GetScore(musicId);

        SelectScoreUI.instance.SetCurScore(score);
        SingletonGameObject<InGameManager>.Instance.StartGame(score.FILENAME);
        MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.INGAME);

        var multi_ui = ShowUI.InstantiateUI<MultiGameUI>("UI_MultiGame");
        multi_ui.Show();

        aiPlayer.StartGame();
        
        yield return null;
    }
}
