/*
 * Drives screen flow as a state machine: ChangeState(CheckUISceneState) maps a requested enum
 * value to one of the state objects held in fields, and ChangeState(SceneState) starts a
 * coroutine. That coroutine awaits the current state's Exit, swaps in the new state and awaits its
 * Update. Moves between SHOP and QUEST first play a pixel-art camera transition. Init must run
 * before any transition so that every state gets this object as its SceneChanger, so each public
 * entry point calls it lazily. The static CurUISceneState is shared with the in-game states, whose
 * Update loops poll it to know when to stop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameSceneChanger : MonoSingleton<GameSceneChanger>, SceneChanger
{
	/// <summary>
	/// Set only at the end of Init, so a second call to Init is skipped by every entry point.
	/// </summary>
	bool init;
	/// <summary>
	/// The last requested state, written before the transition coroutine starts. It starts at TUTO,
	/// which the duplicate check in ChangeState(CheckUISceneState) never blocks, so the first
	/// request always goes through.
	/// </summary>
	public static CheckUISceneState CurUISceneState = CheckUISceneState.TUTO;
	/// <summary>
	/// Assigned only inside ChangeCoroutine, after the previous Exit has finished, so it can lag
	/// behind CurUISceneState for the length of that Exit.
	/// </summary>
	SceneState curScene = null;

	/// <summary>
	/// Read only by Init, which uses it to hand this changer to every state object.
	/// </summary>
	List<SceneState> UISceneStateArray = new List<SceneState>();
	/// <summary>
	/// Each state is created once with the changer and reused on every visit. These field
	/// initializers run the state constructors, so InGameTimeAttackState's constructor zeroes its
	/// static timers at this point.
	/// </summary>
	InGameUISceneState ingameScene = new InGameUISceneState();
	InGameTimeAttackState ingameTimeAttack = new InGameTimeAttackState();
	InGamePauseState ingamePausedScene = new InGamePauseState();
	InGameResetState ingameReset = new InGameResetState();
	InGameUIClearSceneState ingameClearScene = new InGameUIClearSceneState();
	TimeAttackClearSceneState timeAttackClearScene = new TimeAttackClearSceneState();
	InGameUIFailedSceneState ingameFailedScene = new InGameUIFailedSceneState();
	MusicSelectUISceneState musicSelectScene = new MusicSelectUISceneState();
	EditorUISceneState editorScene = new EditorUISceneState();
	TutoUISceneState tutoScene = new TutoUISceneState();
	ShopUISceneState shopScene = new ShopUISceneState();
	QuestSceneState questScene = new QuestSceneState();
	LoginSceneState loginScene = new LoginSceneState();
	QuickMatchingState quickMatchingScene = new QuickMatchingState();
	QuickFriendMatchingState quickFriendMatchingScene = new QuickFriendMatchingState();
	MultiClearState multiClearScene = new MultiClearState();
	MultiFailedState multifailedScene = new MultiFailedState();
	MultiFailedTimeOverState multiTimeOverScene = new MultiFailedTimeOverState();
	MultiFailedPlayerOutState multiPlayerOutScene = new MultiFailedPlayerOutState();
	AIMatchingState aiMatchingState = new AIMatchingState();
	/// 상태 체인지
	public void ChangeState(SceneState state)
	{
		// Lazy Init lets callers change state before Start has run without leaving any state
		// lacking its SceneChanger.
		if (init == false)
		{
			Init();
		}
		StartCoroutine(ChangeCoroutine(state));
	}
	IEnumerator ChangeCoroutine(SceneState state)
	{
		// Only a SHOP↔QUEST move with an existing scene uses the transition camera, at depth 99.
		// The 0.5 s wait matches the out half of the effect, so the old scene's Exit starts after
		// the screen has been covered.
		if ((state.state == CheckUISceneState.SHOP && curScene != null && curScene.state == CheckUISceneState.QUEST) ||
			(state.state == CheckUISceneState.QUEST && curScene != null && curScene.state == CheckUISceneState.SHOP))
		{
			TransitionCam.instance.SetActive(true);
			TransitionCam.instance.camera.depth = 99f;
			TransitionCam.instance.camera.TransitionOut(0.5f, ProTransitions.TransitionType.PIXELART_SQUARE, 0, () =>
			{
				TransitionCam.instance.camera.TransitionIn(0.5f, ProTransitions.TransitionType.PIXELART_SQUARE, 0, () =>
				{
				});
			});

			yield return new WaitForSeconds(0.5f);
		}

		// On the very first change curScene is null, so no Exit runs. Otherwise the old Exit
		// finishes before the new state is stored.
		if (curScene != null)
			yield return StartCoroutine(curScene.Exit());

		curScene = state;

		if ((state.state == CheckUISceneState.SHOP && curScene != null && curScene.state == CheckUISceneState.QUEST) ||
			(state.state == CheckUISceneState.QUEST && curScene != null && curScene.state == CheckUISceneState.SHOP))
		{
			TransitionCam.instance.SetActive(true);
			TransitionCam.instance.camera.depth = 99f;
			TransitionCam.instance.camera.TransitionOut(0.5f, ProTransitions.TransitionType.PIXELART_SQUARE, 0, () =>
			{
				TransitionCam.instance.camera.TransitionIn(0.5f, ProTransitions.TransitionType.PIXELART_SQUARE, 0, () =>
				{
				});
			});

			yield return new WaitForSeconds(0.5f);
		}

		// This awaits the new Update. For states whose Update loops while CurUISceneState matches,
		// this coroutine stays alive until a later ChangeState changes that static. Earlier
		// coroutines are not stopped, so they end only through their own loop checks.
		yield return StartCoroutine(curScene.Update());


		yield return null;
	}

	/// <summary>
	/// Returns curScene, which is null until the first transition reaches the assignment. Right
	/// after a ChangeState call it can still return the previous state.
	/// </summary>
	public SceneState GetUISceneState()
	{
		if (init == false)
		{
			Init();
		}

		return curScene;
	}

	/// <summary>
	/// Chooses the first screen: TUTO while the normal tutorial is unfinished, otherwise QUEST. It
	/// also stores that choice in the shared UnityScene.IsTutorial flag.
	/// </summary>
	IEnumerator Start()
	{
		if (init == false)
		{
			Init();
		}

		UnityScene.IsTutorial = !SingletonTemplate<PlayerInfo>.Instance.IsTutorialFinish(TUTORIAL_INDEX.NORMAL_TUTORIAL);
		if (UnityScene.IsTutorial)
		{
			ChangeState(CheckUISceneState.TUTO);
		}
		else
		{
			ChangeState(CheckUISceneState.QUEST);
		}
		yield return null;
	}

	/// <summary>
	/// Clear before adding means repeated calls never register a state twice.
	/// </summary>
	void Init()
	{
		UISceneStateArray.Clear();

		UISceneStateArray.Add(ingameScene);
		UISceneStateArray.Add(ingameTimeAttack);
		UISceneStateArray.Add(ingameClearScene);
		UISceneStateArray.Add(ingameReset);
		UISceneStateArray.Add(ingameFailedScene);
		UISceneStateArray.Add(ingamePausedScene);
		UISceneStateArray.Add(musicSelectScene);
		UISceneStateArray.Add(editorScene);
		UISceneStateArray.Add(tutoScene);
		UISceneStateArray.Add(shopScene);
		UISceneStateArray.Add(questScene);
		UISceneStateArray.Add(loginScene);
        UISceneStateArray.Add(quickMatchingScene);
        UISceneStateArray.Add(aiMatchingState);
		UISceneStateArray.Add(multiClearScene);
		UISceneStateArray.Add(multifailedScene);
		UISceneStateArray.Add(multiTimeOverScene);
		UISceneStateArray.Add(multiPlayerOutScene);
		UISceneStateArray.Add(timeAttackClearScene);
		UISceneStateArray.Add(quickFriendMatchingScene);

		// Every registered state gets this changer as its SceneChanger, via SetInterface.
		for (int i = 0; i < UISceneStateArray.Count; ++i)
			UISceneStateArray[i].SetInterface(this);

		init = true;
	}

	public void ChangeState(CheckUISceneState state)
	{
		if (init == false)
		{
			Init();
		}
		// A repeated request for the current state is dropped, except TUTO. For example, two
		// ChangeState(QUEST) calls in a row start only one transition, while TUTO can be
		// re-entered.
		if(CurUISceneState != CheckUISceneState.TUTO && CurUISceneState == state) return;

        // The static is updated before the switch. A value that reaches the default case therefore
        // changes CurUISceneState, ending loops that watch the old value, but starts no
        // transition.
        CurUISceneState = state;
		switch(state)
		{
		case CheckUISceneState.TUTO:
			ChangeState(tutoScene);
			break;
		case CheckUISceneState.INGAME:
			ChangeState(ingameScene);
			break;
		case CheckUISceneState.INGAME_TIME_ATTACK:
			ChangeState(ingameTimeAttack);
			break;
		case CheckUISceneState.INGAME_CLEAR:
			ChangeState(ingameClearScene);
			break;
		case CheckUISceneState.INGAME_RESET:
			ChangeState(ingameReset);
			break;
		case CheckUISceneState.INGAME_TIME_ATTACK_CLEAR:
			ChangeState(timeAttackClearScene);
			break;
		case CheckUISceneState.INGAME_FAILED:
			ChangeState(ingameFailedScene);
			break;
		case CheckUISceneState.EDITOR:
			ChangeState(editorScene);
			break;
		case CheckUISceneState.MUSIC_SELECT:
			ChangeState(musicSelectScene);
			break;
		case CheckUISceneState.SHOP:
			ChangeState(shopScene);
			break;
		
		case CheckUISceneState.QUEST:
			ChangeState(questScene);
			break;
		
		case CheckUISceneState.LOGIN:
			ChangeState(loginScene);
			break;
			
		case CheckUISceneState.QUICK_MATCHING:
			ChangeState(quickMatchingScene);
			break;
			case CheckUISceneState.MULTIGAME_CLEAR:
			ChangeState(multiClearScene);
			break;
		case CheckUISceneState.MULTIGAME_FAILED:
			ChangeState(multifailedScene);
			break;
		case CheckUISceneState.MULTIGAME_FAILED_PLAYEROUT:
			ChangeState(multiPlayerOutScene);
			break;
		case CheckUISceneState.MULTIGAME_FAILED_TIMEOVER:
			ChangeState(multiTimeOverScene);
			break;
        case CheckUISceneState.AI_QUICK_MATCHING:
            ChangeState(aiMatchingState);
            break;
        case CheckUISceneState.QUICK_FRIEND_MATCHING :
            ChangeState(quickFriendMatchingScene);
            break;
        default:
		break;
		}
	}
}
