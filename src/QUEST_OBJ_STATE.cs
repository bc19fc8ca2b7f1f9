/// <summary>
/// How a quest object on the map shows its act: open and selectable, locked, or cleared (open, not the next one).
/// </summary>
public enum QUEST_OBJ_STATE
{
    OPEN_SELECT,
    OBJ_LOCK,
    OPEN_NO_SELECT,
}
