/*
 * Reset screen tagged INGAME_RESET. Its Update and Exit only yield one frame, so switching here
 * just runs the previous scene's Exit.
 */
using UnityEngine;
using System.Collections;

public class InGameResetState : SceneState
{
    public InGameResetState()
    {
        state = CheckUISceneState.INGAME_RESET;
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
