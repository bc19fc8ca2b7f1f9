/*
 * Shows the single-player clear result. Update hides the skip button once the normal tutorial is
 * done, shows the blur, and in NORMAL mode submits the stage score. After the add-score request
 * succeeds it fetches the scores, passes the reply to QuestManager, and only then creates the
 * ClearPanel with the score and star flags. A second add-score request is sent alongside with an
 * empty callback. Update returns after one frame without waiting for either request, and Exit
 * hides the panel, top bar, blur and in-game UI.
 */
using UnityEngine;
using System.Collections;

public class InGameUIClearSceneState : SceneState
{

    const float timeCheck = 0.3f;
    const float scoreCheck = 0.8f;

    public InGameUIClearSceneState ()
    {
        state = CheckUISceneState.INGAME_CLEAR;
    }

    public override void SetInterface(SceneChanger _interface)
    {
        sceneChanger = _interface;
    }
    
    public override IEnumerator Update()
    {
        // The skip button is hidden only when the normal tutorial is finished and a PopupSkip
        // exists in the scene.
        if (SingletonTemplate<PlayerInfo>.Instance.IsTutorialFinish(TUTORIAL_INDEX.NORMAL_TUTORIAL))
        {
            if(Object.FindObjectOfType<PopupSkip>() != null)
            {
                Object.FindObjectOfType<PopupSkip>().m_btnSkip.gameObject.SetActive(false);
            }
        }

        MonoSingleton<InGameBlur>.instance.Show();

        // Other game modes send no score and create no ClearPanel here.
        if (SingletonGameObject<InGameManager>.Instance.CurGameMode == GAME_MODE.NORMAL)
        {
            WebManager.Instance.GAME_REQ_ADDSCORE(
                SingletonTemplate<PlayerInfo>.Instance.GetUuid,
                SelectScoreUI.instance.GetCurScore().ID,
                SingletonGameObject<InGameManager>.Instance.curStageScore,
                SingletonGameObject<InGameManager>.Instance.MissionClearCnt,
                new WebPacketProtocolClient.CallBackSuccess(delegate (string result)
                {
                    WebManager.Instance.GAME_REQ_GETSCORE(SingletonTemplate<PlayerInfo>.Instance.GetUuid, 
                        new WebPacketProtocolClient.CallBackSuccess(delegate (string Result) 
                        {
                            QuestManager.GetInstance().ParseServerData(Result);
                            ClearPanel clear = ShowUI.InstantiateUI<ClearPanel>("ClearPanel");

                            clear.SetResult(SingletonGameObject<InGameManager>.Instance.curStageScore);
                            // MissionClearCnt is cast straight to MissionClearFlag to set the
                            // stars.
                            clear.SetStar((MissionClearFlag)SingletonGameObject<InGameManager>.Instance.MissionClearCnt);

                        }));



        }));

            WebManager.Instance.GAME_REQ_ADDSCOREREDIS(SingletonTemplate<PlayerInfo>.Instance.GetUuid,
                SelectScoreUI.instance.GetCurScore().ID,
                SingletonGameObject<InGameManager>.Instance.curStageScore,
                new WebPacketProtocolClient.CallBackSuccess(delegate (string result)
                {

                }));
        }
        
        yield return null;
    }
    
    public override IEnumerator Exit()
    {
        ClearPanel clearPanel = ShowUI.InstantiateUI<ClearPanel>("ClearPanel");
        clearPanel.Hide();

        TopPanelUI topBarUI = TopPanelUI.InstantiateUI (true);
        topBarUI.HideTopPanel();

        MonoSingleton<InGameBlur>.instance.Hide();
        SingletonGameObject<InGameUI>.Instance.HideAll();

        yield return null;
    }
}
