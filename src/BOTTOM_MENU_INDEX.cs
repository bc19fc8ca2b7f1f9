/// <summary>
/// The tabs of the bottom menu (BottomMenuUI), by their place on the bar.
/// </summary>
public enum BOTTOM_MENU_INDEX
{
    QUEST = 0,
}
