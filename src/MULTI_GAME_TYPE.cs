/// <summary>
/// The kind of match the matching states start.
/// </summary>
public enum MULTI_GAME_TYPE
{
    AI_MATCH,
    MULTI_MATCH,
}
