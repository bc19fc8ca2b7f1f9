using UnityEngine.UI;

/// <summary>
/// The list of social friends who may be invited to the game.
/// </summary>
public class InvitableFriendsListUI : ShowUI
{
    public Button m_btnClose;

    public override void Init()
    {
        m_btnClose.onClick.RemoveAllListeners();
        m_btnClose.onClick.AddListener(Hide);
    }

    public override void Hide()
    {
        Destroy(gameObject);
    }
}
