/*
 * Play-phase state: Enter marks the flow as Excute and reports it to the interface through
 * ChangeFlow, then Excute yields once per step until Exit changes flowState, so Exit is what ends
 * the wait.
 */
using System.Collections;
using UnityEngine;

public class InGamePlayState : InGameState
{
    public InGamePlayState() 
    {
    }

    public override void SetInterface(InGameInterface _interface)
    {
        ingame = _interface;
    }

    public override IEnumerator Enter()
    {
        flowState = FLOW_STATE.Excute;
        ingame.ChangeFlow(this, flowState);

        yield return null;
    }

    public override IEnumerator Excute()
    {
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
