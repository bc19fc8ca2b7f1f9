/*
 * Shows the stage-failed panel over a blurred background. Init adds listeners without clearing
 * earlier ones; SetExitBtnListener replaces the exit action and SetActiveRestartBtn shows or hides
 * restart. Restart resets the stage, exit returns to the quest state.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FailPanel : ShowUI
{
	[SerializeField]
	private AnimatedButton goExitBtn;

	[SerializeField]
	private AnimatedButton goRestartBtn;

	public Text titleText;

	public override void Init()
	{
		if (goExitBtn != null)
		{
			goExitBtn.onClick.AddListener(GoMenu);
		}

		if (goRestartBtn != null)
		{
			goRestartBtn.onClick.AddListener(Restart);
		}
		ShowBlurBg();
		BlurRenderOnce = true;
	}

	public void SetExitBtnListener(UnityEngine.Events.UnityAction func)
	{
		// Drops the GoMenu listener from Init so only func runs; unlike Init, this assumes
		// goExitBtn is assigned.
		goExitBtn.onClick.RemoveAllListeners();
		goExitBtn.onClick.AddListener(func);
	}

	public void SetActiveRestartBtn(bool active)
	{
		goRestartBtn.gameObject.SetActive(active);
	}

	void GoMenu()
	{
		MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.QUEST);
	}

	void Continue()
	{
		MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.QUEST);
	}

	void Restart()
	{
		var clearedMusicScoredata = SelectScoreUI.instance.GetCurScore();

		SingletonGameObject<InGameManager>.Instance.ResetStage();
	}

	/// <summary>
	/// The panel is destroyed, so showing it again needs a new instance.
	/// </summary>
	public override void Hide()
	{
		Destroy(gameObject);
	}
}
