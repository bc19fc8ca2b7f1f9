/// <summary>
/// Compared as int with MultiGameMgr.GAMETYPE, so each value equals its MULTI_GAME_TYPE.
/// </summary>
public enum MULTI_GAME_MODE
{
    AI = (int)MULTI_GAME_TYPE.AI_MATCH,
}
