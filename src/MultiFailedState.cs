/*
 * Failure screen titled "disconnect_me" for a multiplayer game. Update creates the top panel,
 * shows the blur, clears both input locks and hides the restart button. Exit hides the fail panel,
 * top bar, blur, in-game UI and multiplayer UI.
 */
using UnityEngine;
using System.Collections;

public class MultiFailedState : SceneState
{

    public MultiFailedState()
    {
        state = CheckUISceneState.MULTIGAME_FAILED;    
    }

    public override void SetInterface(SceneChanger _interface)
    {
        sceneChanger = _interface;
    }

    public override IEnumerator Update()
    {
        TopPanelUI topBarUI = TopPanelUI.InstantiateUI(true);

        MonoSingleton<InGameBlur>.instance.Show();

        MonoSingleton<LockObject>.instance.UnlockGameObject();
        MonoSingleton<LockObject>.instance.UnlockAll();

        FailPanel failedPanel = ShowUI.InstantiateUI<FailPanel>("FailPanel");
        failedPanel.titleText.text = Localization.instance.Get("disconnect_me");
        failedPanel.SetActiveRestartBtn(false);
        // Exit is the only way out: the socket is disconnected first, then the flow changes to
        // QUEST, which runs this state's Exit.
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
