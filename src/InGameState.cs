/*
 * Base for in-game flow states, each holding the interface it reports to and its current flow
 * stage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class InGameState
{
    public InGameInterface ingame;
    public FLOW_STATE flowState;

    public abstract void SetInterface(InGameInterface _interface);
    public abstract IEnumerator Enter();
    public abstract IEnumerator Excute();
    public abstract IEnumerator Exit();
}
