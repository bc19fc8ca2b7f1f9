/*
 * Failure screen used when the other player leaves a multiplayer game. Update shows the blur,
 * clears all input locks and opens FailPanel titled "disconnect_room_out" with no restart button.
 * Exit hides the fail panel, top bar, blur, in-game UI and multiplayer UI.
 */
using UnityEngine;
using System.Collections;

public class MultiFailedPlayerOutState : SceneState
{

    public MultiFailedPlayerOutState()
    {
        state = CheckUISceneState.MULTIGAME_FAILED_PLAYEROUT;
    }

    public override void SetInterface(SceneChanger _interface)
    {
        sceneChanger = _interface;
    }

    public override IEnumerator Update()
    {
        MonoSingleton<InGameBlur>.instance.Show();

        MonoSingleton<LockObject>.instance.UnlockGameObject();
        MonoSingleton<LockObject>.instance.UnlockAll();

        FailPanel failedPanel = ShowUI.InstantiateUI<FailPanel>("FailPanel");
        failedPanel.titleText.text = Localization.instance.Get("disconnect_room_out");
        failedPanel.SetActiveRestartBtn(false);
        // The socket is closed before switching to QUEST, so this state's Exit runs after the
        // disconnect.
        failedPanel.SetExitBtnListener(() => {
            MonoSingleton<MultiGameMgr>.instance.DisconnectSocket();
            MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.QUEST);
        });


        yield return null;
    }

    public override IEnumerator Exit()
    {
        ShowUI failedPanel = ShowUI.InstantiateUI<FailPanel>("FailPanel");
        if (failedPanel != null)
            failedPanel.Hide();

        // Update never creates the top panel, but Exit still gets it through InstantiateUI(true)
        // in order to hide it.
        TopPanelUI topBarUI = TopPanelUI.InstantiateUI(true);
        topBarUI.HideTopPanel();

        MonoSingleton<InGameBlur>.instance.Hide();

        SingletonGameObject<InGameUI>.Instance.HideAll();

        MultiGameUI multi_ui = ShowUI.InstantiateUI<MultiGameUI>("UI_MultiGame");
        multi_ui.Hide();

        yield return null;
    }
}
