/*
 * Single-player failure screen. Update creates the top panel, shows the blur and opens FailPanel
 * with the localized "time_over" title. Exit hides that panel, the top panel, the blur and the
 * in-game UI, checking the fail panel for null before hiding it.
 */
using UnityEngine;
using System.Collections;

public class InGameUIFailedSceneState : SceneState
{
    public InGameUIFailedSceneState()
    {
        state = CheckUISceneState.INGAME_FAILED;
    }

    public override void SetInterface(SceneChanger _interface)
    {
        sceneChanger = _interface;
    }
    
    public override IEnumerator Update()
    {
        TopPanelUI.InstantiateUI (true);

        MonoSingleton<InGameBlur>.instance.Show();

        FailPanel failedPanel = ShowUI.InstantiateUI<FailPanel>("FailPanel");
        failedPanel.titleText.text = Localization.instance.Get("time_over");
        
        yield return null;
    }
    
    public override IEnumerator Exit()
    {
        ShowUI failedPanel = ShowUI.InstantiateUI<FailPanel>("FailPanel");
        if (failedPanel != null)
            failedPanel.Hide();

        TopPanelUI topBarUI = TopPanelUI.InstantiateUI (true);
        topBarUI.HideTopPanel();
        
        MonoSingleton<InGameBlur>.instance.Hide();

        SingletonGameObject<InGameUI>.Instance.HideAll();

        yield return null;
    }
}
