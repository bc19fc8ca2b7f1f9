using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The pause screen: while it shows, the stage's time stands still and the game's objects are
/// locked. Resume goes back to the stage; exit leaves for the quest map.
/// </summary>
public class PauseUI : ShowUI
{
    [SerializeField]
    private Button resumeBtn;

    [SerializeField]
    private Button exitBtn;

    public override void Init()
    {
        resumeBtn.onClick.RemoveAllListeners();
        resumeBtn.onClick.AddListener(Hide);
        exitBtn.onClick.RemoveAllListeners();
        exitBtn.onClick.AddListener(Exit);
    }

    public override void Show()
    {
        SingletonGameObject<InGameManager>.Instance.bPauseGame = true;
        MonoSingleton<LockObject>.instance.LockGameObject();
    }

    public override void Hide()
    {
        SingletonGameObject<InGameManager>.Instance.bPauseGame = false;
        MonoSingleton<LockObject>.instance.UnlockGameObject();
        gameObject.SetActive(false);
    }

    void Exit()
    {
        Hide();
        MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.QUEST);
    }
}
