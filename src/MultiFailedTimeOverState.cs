/*
 * Multiplayer time-over screen. Update shows the blur, clears all input locks and opens FailPanel
 * titled "time_over" with no restart button. Its exit button disconnects the socket and then
 * changes to QUEST. Exit hides the fail panel, top bar, blur, in-game UI and multiplayer UI.
 */
using UnityEngine;
using System.Collections;

public class MultiFailedTimeOverState : SceneState
{

    public MultiFailedTimeOverState()
    {
        state = CheckUISceneState.MULTIGAME_FAILED_TIMEOVER;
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
        failedPanel.titleText.text = Localization.instance.Get("time_over");
        failedPanel.SetActiveRestartBtn(false);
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

        TopPanelUI topBarUI = TopPanelUI.InstantiateUI(true);
        topBarUI.HideTopPanel();

        MonoSingleton<InGameBlur>.instance.Hide();

        SingletonGameObject<InGameUI>.Instance.HideAll();

        MultiGameUI multi_ui = ShowUI.InstantiateUI<MultiGameUI>("UI_MultiGame");
        multi_ui.Hide();

        yield return null;
    }
}
