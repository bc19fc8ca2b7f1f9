using UnityEngine;
using System.Collections;

/// <summary>
/// The first play's tutorial screen: the opening, then the tutorial stage that TutorialPlayState
/// runs (it is entered before the in-game screen is made). Leaving it ends the stage and takes the
/// tutorial's texts away.
/// </summary>
public class TutoUISceneState : SceneState
{
    public TutoUISceneState()
    {
        state = CheckUISceneState.TUTO;
    }

    public override void SetInterface(SceneChanger _interface)
    {
        sceneChanger = _interface;
    }

    public override IEnumerator Update()
    {
        MonoSingleton<InGameBlur>.instance.Hide();
        yield return null;
    }

    public override IEnumerator Exit()
    {
        SingletonGameObject<InGameUI>.Instance.HideAll();
        SingletonGameObject<InGameManager>.Instance.ExitInGame();
        PopupTutoTextMgr tuto = Object.FindObjectOfType<PopupTutoTextMgr>();
        if (tuto != null)
            Object.Destroy(tuto.gameObject);
        yield return null;
    }
}
