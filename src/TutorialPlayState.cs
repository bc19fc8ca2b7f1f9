using System.Collections;
using UnityEngine;

/// <summary>
/// The tutorial stage: wrong colours are let pass, the text steps follow the blocks broken, and
/// breaking the last block marks the tutorial done. When the stage's finish opened no result
/// screen, the quest map follows.
/// </summary>
public class TutorialPlayState : InGamePlayState
{
    public override IEnumerator Excute()
    {
        InGameManager manager = SingletonGameObject<InGameManager>.Instance;
        InGameUI ui = SingletonGameObject<InGameUI>.Instance;
        ui.IsTutoMode = true;
        while (!manager.IsInitComplete())
            yield return null;
        ui.SetInGameMode();

        int total = BlockMgr.Instance.BlockList.Count;
        while (flowState == FLOW_STATE.Excute && BlockMgr.Instance.BlockList.Count > 0)
        {
            if (manager.m_popupTutoMgr != null)
                manager.m_popupTutoMgr.SetProgress(1f - (float)BlockMgr.Instance.BlockList.Count / total);
            yield return null;
        }
        ui.IsTutoMode = false;
        if (flowState != FLOW_STATE.Excute)
            yield break;

        SingletonTemplate<PlayerInfo>.Instance.SetTutoFinish(TUTORIAL_INDEX.NORMAL_TUTORIAL);
        yield return null;
        if (GameSceneChanger.CurUISceneState == CheckUISceneState.TUTO)
            MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.QUEST);
    }
}
