/*
 * Login screen tagged LOGIN. Update and Exit only yield one frame, and the panel fields are not
 * read by the code shown.
 */
using UnityEngine;
using System.Collections;

public class LoginSceneState : SceneState
{
    private ShopPanelUI objPanel;
    private TopPanelUI topBarUI;

    public LoginSceneState()
    {
        state = CheckUISceneState.LOGIN;
    }
    
    public override void SetInterface(SceneChanger _interface)
    {
        sceneChanger = _interface;
    }
    
    public override IEnumerator Update()
    {
        yield return null;
    }
    
    public override IEnumerator Exit()
    {

        yield return null;
    }
}
