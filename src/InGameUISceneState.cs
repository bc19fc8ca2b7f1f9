/*
 * Runs a normal timed round. Update sets up the in-game view and stops all BGM, then either shows
 * the perfect tutorial UI or locks input for a 3 second countdown. It waits for InGameManager and
 * InGameUI to finish initialising, then counts CurStageLastTime down each frame while
 * CurUISceneState stays INGAME. Exit hides the in-game UI and slider, calls ExitInGame and turns
 * off the blur, glow camera and countdown particle.
 */
using UnityEngine;
using System.Collections;

public class InGameUISceneState : SceneState
{
    float deltaTime = 0.0f;

    public InGameUISceneState ()
    {
        deltaTime = 0.0f;
        state = CheckUISceneState.INGAME;
    }

    public override void SetInterface(SceneChanger _interface)
    {
        sceneChanger = _interface;
    }

    public override IEnumerator Update()
    {
        SingletonGameObject<InGameUI>.Instance.SetInGameMode();



        InGameTimeSlider timeCounter = ShowUI.InstantiateUI<InGameTimeSlider>("UIRoot_Ingame_Time");
        timeCounter.gameObject.SetActive(true);
        SingletonGameObject<TileMgr>.Instance.SetInGameMode();
        SingletonGameObject<TileMgr>.Instance.ShowOnlyTileObject();

        BottomMenuUI bottomMenu = ShowUI.InstantiateUI<BottomMenuUI>("UI_Root_BottomMenu");
        bottomMenu.Hide ();
        MonoSingleton<InGameBlur>.instance.Hide();
        MonoSingleton<InGameGlowCam>.instance.Show();
        TransformUtil.LocalPositionX(Camera.main.transform, 0f);
        TransformUtil.LocalPositionY(Camera.main.transform, 19f);

		MonoSingleton<BgmManager>.instance.StopAll();

        // While the perfect tutorial is unfinished, its UI is shown instead of the countdown, so
        // input is not locked here.
        if (!SingletonTemplate<PlayerInfo>.Instance.IsTutorialFinish(TUTORIAL_INDEX.PERFECT_TUTORIAL))
        {
            ShowUI.InstantiateGameObject("UIRoot_Tuto2");
            if(MonoSingleton<PopupTuto2TextMgr>.instance != null)
            {
                MonoSingleton<PopupTuto2TextMgr>.instance.Show();
            }
        }
        else
        {
            MonoSingleton<LockObject>.instance.LockGameObject();
            SingletonGameObject<ParticleMgr>.Instance.StartParticleCountDown(Vector3.zero);
            yield return new WaitForSeconds(3f);
            MonoSingleton<LockObject>.instance.UnlockGameObject();
        }
        
        // The init wait comes after the countdown here, the reverse of the time-attack order.
        while (!SingletonGameObject<InGameManager>.Instance.IsInitComplete() ||
        !SingletonGameObject<InGameUI>.Instance.IsInit)
        {
            yield return null;
        }

        // The loop ends when another ChangeState moves CurUISceneState off INGAME, or when the
        // timer check below exits it.
        while (GameSceneChanger.CurUISceneState == CheckUISceneState.INGAME)
        {
            deltaTime += Time.deltaTime;
            // Paused frames do not reduce the remaining time.
            if (!SingletonGameObject<InGameManager>.Instance.bPauseGame
                && GameSceneChanger.CurUISceneState != CheckUISceneState.INGAME_CLEAR
                && GameSceneChanger.CurUISceneState != CheckUISceneState.INGAME_FAILED)
            {
                SingletonGameObject<InGameManager>.Instance.CurStageLastTime -= Time.deltaTime;
            }
            // Example: 0.01 s left minus a 0.016 s frame gives -0.006, which is at or below zero,
            // so time is up this frame.
            if(SingletonGameObject<InGameManager>.Instance.CurStageLastTime <= 0)
            {
                // Only NORMAL mode switches to INGAME_FAILED here. In MULTI or MULTI_EVENT, only
                // the AI game type calls TimeOver, and any other type just leaves the loop.
                if(SingletonGameObject<InGameManager>.Instance.CurGameMode == GAME_MODE.NORMAL)
                {
                    MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.INGAME_FAILED);
                }
                if (SingletonGameObject<InGameManager>.Instance.CurGameMode == GAME_MODE.MULTI
                    || SingletonGameObject<InGameManager>.Instance.CurGameMode == GAME_MODE.MULTI_EVENT)
                {
                    if ((int)MonoSingleton<MultiGameMgr>.instance.GAMETYPE == (int)MULTI_GAME_MODE.AI)
                    {
                        AIMultiMgr.instance.TimeOver();
                    }
                }
                // The coroutine ends whenever time runs out, whatever the mode, so the countdown
                // cannot fire twice.
                yield break;
            }
            yield return null;
        }

        yield return null;
    }
    
    public override IEnumerator Exit()
    {
        SingletonGameObject<InGameUI>.Instance.HideAll();
        InGameTimeSlider timeCounter = ShowUI.InstantiateUI<InGameTimeSlider>("UIRoot_Ingame_Time");
        timeCounter.gameObject.SetActive(false);
        SingletonGameObject<InGameManager>.Instance.ExitInGame();

        MonoSingleton<InGameBlur>.instance.Hide();
        MonoSingleton<InGameGlowCam>.instance.Hide();

        SingletonGameObject<ParticleMgr>.Instance.StopCountDownParticle();

        yield return null;
    }

    


}
