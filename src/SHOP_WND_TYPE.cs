/// <summary>
/// The page the shop confirm window shows.
/// </summary>
public enum SHOP_WND_TYPE
{
    BUY_CONFIRM,
    UPGRADE,
}
