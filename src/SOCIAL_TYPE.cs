/// <summary>
/// The social account a player is connected to; its name is what the server keeps.
/// </summary>
public enum SOCIAL_TYPE
{
    NONE,
    FACEBOOK,
    GAMECENTER,
}
