/*
 * Ready-phase state whose Enter at once hands control to a new InGamePlayState through
 * ChangeState.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InGameReadyState : InGameState
{
    public InGameReadyState()
    {
    }

    public override void SetInterface(InGameInterface _interface)
    {
        ingame = _interface;
    }

    public override IEnumerator Enter()
    {
        flowState = FLOW_STATE.Enter;
        InGamePlayState playState = new InGamePlayState();
        ingame.ChangeState(playState);
        yield return null;
    }

    public override IEnumerator Excute()
    {
        // This must be set here or the loop below would end at once, since Enter left flowState as
        // Enter.
        flowState = FLOW_STATE.Excute;
        while (flowState == FLOW_STATE.Excute)
        {
            yield return null;
        }
        yield return null;
    }

    public override IEnumerator Exit()
    {
        flowState = FLOW_STATE.Exit;
        yield return null;
    }
}
