using UnityEngine.UI;

/// <summary>
/// Shown when the social sign-in was cancelled on entering the game: its button tries the login
/// again.
/// </summary>
public class LoginUI : ShowUI
{
    public Button m_btnLogin;

    public override void Init()
    {
        m_btnLogin.onClick.RemoveAllListeners();
        m_btnLogin.onClick.AddListener(delegate
        {
            Hide();
            LogIn.instance.Login();
        });
    }

    public override void Hide()
    {
        Destroy(gameObject);
    }
}
