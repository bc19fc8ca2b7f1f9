/// <summary>
/// Where a world-object purchase stands, as TileMgr reports it to ShopState.
/// </summary>
public enum BUY_OBJECT_STATE
{
    BUY_OBJECT_SELECT,
    STATE_RESET,
    MOVE_CANCEL,
    MOVE_END,
}
