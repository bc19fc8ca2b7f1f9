/*
 * Creates the shop panel, shows it and prepares the character purchase page on Update; Exit hides
 * only that page through the panel stored by Update, so Update must run first.
 */
using System.Collections;

public class ShopBuyCharState : SceneState
{
    ShopPanelUI objPanel;
    TopPanelUI topBarUI;

    public ShopBuyCharState()
    {
    }

    public override void SetInterface(SceneChanger _interface)
    {
        sceneChanger = _interface;
    }

    public override IEnumerator Update()
    {
        // 패널
        objPanel = ShopPanelUI.Instantiate();

        // 원하는 패널 조정
        objPanel.ShowShopPanel();

        // 캐릭 구매 페이지 처리
        objPanel.InitCharBuy();

        yield return null;
    }

    public override IEnumerator Exit()
    {
        objPanel.HideCharBuy();
        yield return null;
    }
}
