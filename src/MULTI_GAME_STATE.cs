/// <summary>
/// Where the online match's connection stands.
/// </summary>
public enum MULTI_GAME_STATE
{
    DISCONNECT,
    TRY_CONNECT,
    CONNECT,
    RECONNECT,
    START_GAME,
}
