/// <summary>
/// The tabs of the bottom menu, in their order on the bar.
/// </summary>
public enum BOTTOM_MENU_INDEX
{
    MUSIC_SELECT,
    QUEST,
    SHOP,
    MATCHING,
}
