/// <summary>
/// The look of a MoneyButton: plain, or glowing for a buy button.
/// </summary>
public enum MONEYICON_UI_STATE
{
    UI_UNLOCK,
    UI_UNLOCK_GLOW,
}
