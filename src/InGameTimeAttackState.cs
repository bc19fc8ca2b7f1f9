/*
 * Runs a time-attack round. Update sets up the in-game view, waits for the game manager and
 * in-game UI to finish initialising, then locks input for a 3 second countdown. After that it
 * counts elapsed time up each frame and displays it until GameSceneChanger.CurUISceneState leaves
 * INGAME_TIME_ATTACK. Elapsed and finish times are static, so other code reads them through
 * CurTime and FinishTime, and SetFinishTime copies the elapsed time into the finish time. Exit
 * hides the time UI, calls ExitInGame and turns off the blur, glow camera and countdown particle.
 */
using UnityEngine;
using System.Collections;

public class InGameTimeAttackState : SceneState
{
    /// <summary>
    /// Static, so shared by every instance. Both the constructor and Update zero elapsedTime.
    /// </summary>
    static float elapsedTime = 0;
    static float finishTime = 0;

    public static float CurTime
    {
        get { return elapsedTime; }
    }
    public static float FinishTime
    {
        get { return finishTime; }
    }

    /// <summary>
    /// Copies elapsedTime into finishTime. The copy survives later rounds, because Update resets
    /// only elapsedTime.
    /// </summary>
    public static void SetFinishTime()
    {
        finishTime = elapsedTime;
    }
    
    public InGameTimeAttackState ()
    {
        elapsedTime = 0.0f;
        finishTime = 0.0f;
        state = CheckUISceneState.INGAME_TIME_ATTACK;
    }

    public override void SetInterface(SceneChanger _interface)
    {
        sceneChanger = _interface;
    }

    public override IEnumerator Update()
    {
        SingletonGameObject<InGameUI>.Instance.SetInGameMode();

        InGameTimeCount timeCounter = ShowUI.InstantiateUI<InGameTimeCount>("UIRoot_Ingame_Count");

        SingletonGameObject<TileMgr>.Instance.SetInGameMode();
        SingletonGameObject<TileMgr>.Instance.ShowOnlyTileObject();

        BottomMenuUI bottomMenu = ShowUI.InstantiateUI<BottomMenuUI>("UI_Root_BottomMenu");
        bottomMenu.Hide ();
        MonoSingleton<InGameBlur>.instance.Hide();
        MonoSingleton<InGameGlowCam>.instance.Show();
        TransformUtil.LocalPositionX(Camera.main.transform, 0f);
        TransformUtil.LocalPositionY(Camera.main.transform, 19f);

        timeCounter.timeTxt.text = "00:00:00";

        // The count restarts from zero on every entry, before the init wait and countdown, so
        // neither of those is counted.
        elapsedTime = 0;

        // Polls once per frame until both InGameManager and InGameUI report that initialisation is
        // done.
        while (!SingletonGameObject<InGameManager>.Instance.IsInitComplete() ||
            !SingletonGameObject<InGameUI>.Instance.IsInit)
        {
            yield return null;
        }

        // The slider UI is kept hidden because this mode shows the count-up text instead.
        ShowUI.InstantiateUI<InGameTimeSlider>("UIRoot_Ingame_Time").gameObject.SetActive(false);
        MonoSingleton<LockObject>.instance.LockGameObject();
        SingletonGameObject<ParticleMgr>.Instance.StartParticleCountDown(Vector3.zero);
        yield return new WaitForSeconds(3f);
        MonoSingleton<LockObject>.instance.UnlockGameObject();

        ShowUI.InstantiateUI<InGameTimeSlider>("UIRoot_Ingame_Time").gameObject.SetActive(false);

        // The loop ends only when another ChangeState changes the static, for example to a clear
        // or failed state.
        while (GameSceneChanger.CurUISceneState == CheckUISceneState.INGAME_TIME_ATTACK)
        {
            // Frames with bPauseGame set are not added, so pauses do not count toward the time.
            if (!SingletonGameObject<InGameManager>.Instance.bPauseGame)
            {
                elapsedTime += Time.deltaTime;
            }

            // Example: 75.37 s gives minutes (int)(1.256)%60 = 1 → "01", seconds (int)15.37 = 15 →
            // "15", tenths (int)753.7%10 = 3 → "03", shown as "01:15:03". The minutes wrap after
            // 59.
            string minutes = ((int)(elapsedTime / 60) % 60).ToString("00");
            string seconds = ((int)(elapsedTime % 60)).ToString("00");
            string tenths = ((int)(elapsedTime * 10) % 10).ToString("00");

            timeCounter.timeTxt.text = string.Format("{0}:{1}:{2}", minutes, seconds, tenths);
            
            // While no PauseUI exists, input stays locked for as long as the glitch effect plays
            // and is unlocked otherwise. While PauseUI is open, the lock is left as it is.
            if(ShowUI.GetInstanceUI<PauseUI>("PauseUI")==null)
            {
                if(SingletonGameObject<InGameUI>.Instance.m_glitchEffect.IsPlay)
                {
                    MonoSingleton<LockObject>.instance.LockGameObject();
                }
                else
                {
                    MonoSingleton<LockObject>.instance.UnlockGameObject();
                }
            }

            yield return null;
        }

        yield return null;
    }
    
    public override IEnumerator Exit()
    {
        SingletonGameObject<InGameUI>.Instance.HideAll();
        ShowUI.InstantiateUI<InGameTimeSlider>("UIRoot_Ingame_Time").gameObject.SetActive(false);
        InGameTimeCount timeCounter = ShowUI.InstantiateUI<InGameTimeCount>("UIRoot_Ingame_Count");
        timeCounter.gameObject.SetActive(false);
        SingletonGameObject<InGameManager>.Instance.ExitInGame();

        MonoSingleton<InGameBlur>.instance.Hide();
        MonoSingleton<InGameGlowCam>.instance.Hide();

        SingletonGameObject<ParticleMgr>.Instance.StopCountDownParticle();

        yield return null;
    }

    


}
