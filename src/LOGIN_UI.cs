/// <summary>
/// How LogIn was started: by entering LoginScene (log in, then go to the game), or from a popup
/// inside the game (connect a social account to the player who is playing).
/// </summary>
public enum LOGIN_UI
{
    LOGIN_BY_ENTER_SCENE,
    LOGIN_BY_POPUP,
}
