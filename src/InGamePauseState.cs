/*
 * Pause screen: Update locks game objects through the LockObject singleton and Exit unlocks them,
 * each yielding one frame. The constructor sets no state value.
 */
using UnityEngine;
using System.Collections;

public class InGamePauseState : SceneState
{
    public InGamePauseState ()
    { 
    }

    public override void SetInterface(SceneChanger _interface)
    {
        sceneChanger = _interface;
    }

    public override IEnumerator Update()
    {      
        MonoSingleton<LockObject>.instance.LockGameObject();

        yield return null;
    }

    public override IEnumerator Exit()
    {
        MonoSingleton<LockObject>.instance.UnlockGameObject();
        yield return null;
    }

}
