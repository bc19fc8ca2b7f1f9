using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A quest act's object on the map: shows the act as open, locked or cleared (with its mission
/// marks), and a tap on an open act opens its stage window.
/// </summary>
public class QuestDragObject : MonoBehaviour, IPointerClickHandler
{
    public int actIdx;
    public int scoreId;
    public GameObject particle_active;
    public GameObject lock_obj;
    public GameObject[] mission_objs;

    QUEST_OBJ_STATE state = QUEST_OBJ_STATE.OBJ_LOCK;
    MissionClearFlag missionFlag;

    static readonly MissionClearFlag[] missions = { MissionClearFlag.HP_REMAIN, MissionClearFlag.FEVER_COMPLETE, MissionClearFlag.COMBO_COMPLETE };

    public void Refresh(QUEST_OBJ_STATE objState, MissionClearFlag flag)
    {
        state = objState;
        missionFlag = flag;
        particle_active.SetActive(objState == QUEST_OBJ_STATE.OPEN_SELECT);
        lock_obj.SetActive(objState == QUEST_OBJ_STATE.OBJ_LOCK);
        for (int i = 0; i < mission_objs.Length; i++)
        {
            mission_objs[i].SetActive((flag & missions[i]) > 0);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (state == QUEST_OBJ_STATE.OBJ_LOCK || !QuestManager.bActive || MonoSingleton<LockObject>.instance.IsLockGameObject)
        {
            return;
        }
        ShowUI.InstantiateUI<SimpleScoreWnd>("SimpleScoreWnd").SetUI(scoreId, missionFlag, true);
    }
}
