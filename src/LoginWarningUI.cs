using UnityEngine.UI;

/// <summary>
/// Warns that the social account is already connected to another player's data (err_code 411):
/// load that data instead, or close and keep playing as now.
/// </summary>
public class LoginWarningUI : ShowUI
{
    public Button m_btnLoad;
    public Button m_btnClose;

    public override void Init()
    {
        m_btnLoad.onClick.RemoveAllListeners();
        m_btnLoad.onClick.AddListener(delegate
        {
            Hide();
            LogIn.instance.LoginSocialData();
        });
        m_btnClose.onClick.RemoveAllListeners();
        m_btnClose.onClick.AddListener(Hide);
    }

    public override void Hide()
    {
        Destroy(gameObject);
    }
}
