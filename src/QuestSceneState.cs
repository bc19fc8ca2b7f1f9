/*
 * Sets up the quest map screen once the in-game manager reports InitEnter. It hides the shop and
 * score panels, shows the top bar, music and the bottom menu on the quest tab, and moves the main
 * camera. It then loads the world and switches the tile manager and quest manager into map view.
 * It may then show one-time prompts, each guarded by a PlayerPrefs key that is written as soon as
 * the prompt is built. Exit undoes most of this and re-locks dragging, and the top bar kept in a
 * field is reused on the next entry.
 */
using UnityEngine;
using System.Collections;

public class QuestSceneState : SceneState
{
    /// <summary>
    /// Created on the first Update and kept across entries, so later entries only call
    /// ShowTopPanel; Exit and ConnectSocial both read it.
    /// </summary>
    TopPanelUI topBarUI;

    public QuestSceneState()
    {
        state = CheckUISceneState.QUEST;
    }

    public override void SetInterface(SceneChanger _interface)
    {
        sceneChanger = _interface;
    }

    public override IEnumerator Update()
    {
        // Polls once per frame until InitEnter is true, then yields one more frame before touching
        // any UI.
        while (!SingletonGameObject<InGameManager>.Instance.InitEnter)
            yield return null;

        yield return null;

        // 패널 숨김
        ShopPanelUI.Hide();
        SelectScoreUI.instance.Hide();

        // top ui
        if (topBarUI == null)
            topBarUI = TopPanelUI.InstantiateUI(true);
        else
            topBarUI.ShowTopPanel();

        MonoSingleton<BgmManager>.instance.Play();

        // 하단 바
        ShowUI.InstantiateUI<BottomMenuUI>("UI_Root_BottomMenu").Show(BOTTOM_MENU_INDEX.QUEST);
        ShowUI.InstantiateUI<BottomMenuUI>("UI_Root_BottomMenu").SetToggleOn(3, false);

        // 퀘스트 맵 셋팅
        TransformUtil.LocalPositionX(Camera.main.transform, 0f);
        // The camera's local position becomes x 0, y 15, and its z is left as it was.
        TransformUtil.LocalPositionY(Camera.main.transform, 15f);
        SingletonGameObject<SceneObj>.Instance.SetActiveInGameObj(false);

        // Both the drag lock and the object lock are lifted for the map; Exit locks only dragging
        // again.
        MonoSingleton<LockObject>.instance.UnlockDragGameObject();
        MonoSingleton<LockObject>.instance.UnlockGameObject();

        // ingame object 생성 시킴.
        if (SingletonGameObject<InGameManager>.Instance != null)
            SingletonGameObject<InGameManager>.Instance.LoadWorld();

        // The blur is on and the glow camera off while the map is shown; Exit turns the blur off
        // again but leaves the glow camera as it is.
        MonoSingleton<InGameBlur>.instance.Show();
        MonoSingleton<InGameGlowCam>.instance.Hide();

        SingletonGameObject<InGameUI>.Instance.HideAll();
        // 인게임 매니져 처리
        SingletonGameObject<TileMgr>.Instance.SetInGameMode();
        SingletonGameObject<TileMgr>.Instance.HideOnlyTileObject();
        SingletonGameObject<TileMgr>.Instance.SetActivePlayerObjects(1, false);

        // 퀘스트 매니져 처리
        QuestManager.GetInstance().Show();
        QuestManager.GetInstance().ShowMap(SingletonTemplate<PlayerInfo>.Instance.GetPlayerChapter(), null);
        QuestManager.GetInstance().RefreshAct();
        // The skip button of an existing PopupSkip is hidden only after the normal tutorial is
        // done; if no PopupSkip exists, nothing happens.
        if (SingletonTemplate<PlayerInfo>.Instance.IsTutorialFinish(TUTORIAL_INDEX.NORMAL_TUTORIAL) && GameObject.FindObjectOfType<PopupSkip>() != null)
        {
            GameObject.FindObjectOfType<PopupSkip>().m_btnSkip.gameObject.SetActive(false);
        }

        // Shown at most once per device, because the key is written right after the popup is
        // built, whatever the player then picks.
        if (SingletonTemplate<PlayerInfo>.Instance.IsTutorialFinish(TUTORIAL_INDEX.PERFECT_TUTORIAL) && !PlayerPrefs.HasKey("to_store"))
        {
            PopupConfirm popup = ShowUI.InstantiateUI<PopupConfirm>("PopupConfirm");
            popup.m_txtContents.text = Localization.instance.Get("to_store");
            // Listeners are cleared first so the Yes button carries only this handler.
            popup.m_btnYes.onClick.RemoveAllListeners();
            popup.m_btnYes.onClick.AddListener(() => {
                Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.pianoblock");
                popup.Hide();
            });
            PlayerPrefs.SetInt("to_store", 1);
        }

        if (SingletonTemplate<PlayerInfo>.Instance.IsTutorialFinish(TUTORIAL_INDEX.SHOP_TUTORIAL) && SingletonTemplate<PlayerInfo>.Instance.bGuest)
        {
            // The key includes the player uuid, so each account on the device is asked once, and
            // only while it is a guest that has finished the shop tutorial.
            string askKey = SingletonTemplate<PlayerInfo>.Instance.GetUuid.ToString() + "_social_connect_ask";
            if (!PlayerPrefs.HasKey(askKey))
            {
                PopupConfirm confirm = ShowUI.InstantiateUI<PopupConfirm>("PopupConfirm");
                confirm.m_txtContents.text = Localization.instance.Get("connect_social_ask");
                confirm.Init(ConnectSocial, () => { });
                PlayerPrefs.SetInt(askKey, 1);
            }
        }

        yield return null;
    }

    /// <summary>
    /// Yes handler of the social prompt; it does nothing if the top bar was never created.
    /// </summary>
    void ConnectSocial()
    {
        if (topBarUI != null)
            topBarUI.OnClickFB();
    }

    /// <summary>
    /// Shows in-game objects and player objects again, hides the blur and quest map, and puts back
    /// only the drag lock.
    /// </summary>
    public override IEnumerator Exit()
    {
        // top ui
        topBarUI.HideTopPanel();

        SingletonGameObject<SceneObj>.Instance.SetActiveInGameObj(true);
        ShopPanelUI.Hide();
        MonoSingleton<InGameBlur>.instance.Hide();
        QuestManager.GetInstance().Hide();

        SingletonGameObject<TileMgr>.Instance.SetInGameMode();
        SingletonGameObject<TileMgr>.Instance.SetActivePlayerObjects(1, true);

        MonoSingleton<LockObject>.instance.LockDragGameObject();

        yield return null;
    }

    /// <summary>
    /// Waits 0.1 s and opens the tutorial mask with the first text, then 1 s later switches to the
    /// second text and starts the capture.
    /// </summary>
    IEnumerator StartShopTuto()
    {
        yield return new WaitForSeconds(0.1f);
        CaptureUI captureUI = MonoSingletonUI<CaptureUI>.Instantiate("UI_Root_TutoMask");
        captureUI.OnText(Localization.instance.Get("shop_tuto1"));
        yield return new WaitForSeconds(1f);
        captureUI.OnText(Localization.instance.Get("shop_tuto2"));
        captureUI.OnCapture(1, 0f);
    }

    IEnumerator StartAchieveTuto()
    {
        yield return new WaitForSeconds(0.1f);
        CaptureUI captureUI = MonoSingletonUI<CaptureUI>.Instantiate("UI_Root_TutoMask");
        captureUI.OnText(Localization.instance.Get("shop_tuto1"));
        yield return new WaitForSeconds(1f);
        captureUI.OnText(Localization.instance.Get("shop_tuto2"));
        captureUI.OnCapture(1, 0f);
    }
}
