using System.Collections;

/// <summary>
/// The shop screen (bottom menu's shop tab): the top and bottom bars, the tile world with its
/// objects, the equipped block, and the shop panel.
/// </summary>
public class ShopUISceneState : SceneState
{
    public ShopUISceneState()
    {
        state = CheckUISceneState.SHOP;
    }

    public override void SetInterface(SceneChanger _interface)
    {
        sceneChanger = _interface;
    }

    public override IEnumerator Update()
    {
        TopPanelUI.InstantiateUI(true);
        ShowUI.InstantiateUI<BottomMenuUI>("UI_Root_BottomMenu").Show();

        SingletonGameObject<InGameManager>.Instance.LoadWorld();
        SingletonGameObject<InGameUI>.Instance.HideAll();

        TileMgr tileMgr = SingletonGameObject<TileMgr>.Instance;
        tileMgr.ShowTile();
        tileMgr.ShowOnlyTileObject();
        tileMgr.LoadBuySavedBlock();

        ShopPanelUI.Instantiate().ShowShopPanel();
        yield return null;
    }

    public override IEnumerator Exit()
    {
        ShopPanelUI.Hide();
        ShopState.Instance.CancelPending();
        SingletonGameObject<TileMgr>.Instance.HideBuySavedBlock();
        SingletonGameObject<TileMgr>.Instance.SetInGameMode();
        yield return null;
    }
}
