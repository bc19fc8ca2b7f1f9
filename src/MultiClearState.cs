/*
 * Multiplayer clear screen. Update creates the top panel, shows the blur, opens MultiClearPanel
 * and sets the friend's profile. Exit hides the panel and top bar, refreshes friend mail, and
 * hides the blur and in-game UI.
 */
using UnityEngine;
using System.Collections;

public class MultiClearState : SceneState
{

    const float timeCheck = 0.3f;
    const float scoreCheck = 0.8f;

    public MultiClearState()
    {
        state = CheckUISceneState.MULTIGAME_CLEAR;
    }

    public override void SetInterface(SceneChanger _interface)
    {
        sceneChanger = _interface;
    }

    public override IEnumerator Update()
    {
        TopPanelUI topBarUI = TopPanelUI.InstantiateUI(true);

        MonoSingleton<InGameBlur>.instance.Show();

        MultiClearPanel clearPanel = ShowUI.InstantiateUI<MultiClearPanel>("MultiClearPanel");

        clearPanel.SetFriendProfile(MonoSingleton<MultiGameMgr>.instance.GetFriendUID);

        // Scores are filled in only for MULTI; MULTI_EVENT shows the panel without calling
        // SetResult.
        if (SingletonGameObject<InGameManager>.Instance.CurGameMode == GAME_MODE.MULTI)
        {
            clearPanel.SetResult(SingletonGameObject<InGameManager>.Instance.score_checker.Score, SingletonGameObject<InGameManager>.Instance.score_checker.FriendScore);
        }

        yield return null;
    }

    public override IEnumerator Exit()
    {
        MultiClearPanel clearPanel = ShowUI.InstantiateUI<MultiClearPanel>("MultiClearPanel");
        clearPanel.Hide();

        TopPanelUI topBarUI = TopPanelUI.InstantiateUI(true);
        topBarUI.HideTopPanel();
        topBarUI.RefreshFriendMail();
        MonoSingleton<InGameBlur>.instance.Hide();
        SingletonGameObject<InGameUI>.Instance.HideAll();

        yield return null;
    }

}
