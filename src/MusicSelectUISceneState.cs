/*
 * Song selection screen. Update loads the world, hides the blur, shows the bottom menu with the
 * QUEST toggle off, and shows SelectScoreUI. Exit hides the selection UI, puts the tiles into
 * in-game mode and returns the lookup camera to normal.
 */
using UnityEngine;
using System.Collections;

public class MusicSelectUISceneState : SceneState
{
    private TopPanelUI topBarUI;

    public MusicSelectUISceneState()
    {
        state = CheckUISceneState.MUSIC_SELECT;
    }

    public override void SetInterface(SceneChanger _interface)
    {
        sceneChanger = _interface;
    }
    
    public override IEnumerator Update()
    {
        TopPanelUI topBarUI = TopPanelUI.InstantiateUI (true);
        topBarUI.SetActiveMiscButtons(false);

        SingletonGameObject<InGameManager>.Instance.LoadWorld();
        MonoSingleton<InGameBlur>.instance.Hide();
        
        SingletonGameObject<InGameUI>.Instance.HideAll();

        BottomMenuUI bottomUi = ShowUI.InstantiateUI<BottomMenuUI>("UI_Root_BottomMenu");
        bottomUi.SetToggleOn((int)BOTTOM_MENU_INDEX.QUEST, false);
        bottomUi.Show ();
        SelectScoreUI.instance.Show();
            // InGameUI is hidden again on every frame while the state stays MUSIC_SELECT, so
            // anything that reopens it during selection is cleared by the next frame.
            while (GameSceneChanger.CurUISceneState == CheckUISceneState.MUSIC_SELECT)
        {
            SingletonGameObject<InGameUI>.Instance.HideAll();
            yield return null;
        }     

        yield return null;
    }

    public override IEnumerator Exit()
    {
        SelectScoreUI.instance.Hide();
        SingletonGameObject<TileMgr>.Instance.SetInGameMode();
        SingletonGameObject<InGameManager>.Instance.LookupCamera.SetCameraNormal();
        yield return null;
    }


    /// <summary>
    /// Highlights the score item found by that file name, waits 0.1 s, opens the tutorial mask,
    /// shows two localized texts one second apart, then calls OnCapture(0).
    /// </summary>
    IEnumerator StartTutoPerfect()
    {
        SelectScoreUI.instance.GetScoreUIItemByFileName("whiteChristmas").ShowClickThis();
        yield return new WaitForSeconds(0.1f);

        CaptureUI captureUi = MonoSingletonUI<CaptureUI>.Instantiate("UI_Root_TutoMask");
        captureUi.OnText(Localization.instance.Get("tuto_desc09"));
        yield return new WaitForSeconds(1f);
        captureUi.OnText(Localization.instance.Get("score_tuto"));
        captureUi.OnCapture(0);
        

    }
}
