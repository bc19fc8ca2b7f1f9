/// <summary>
/// What a shop item does; its name is the localization key of the effect text.
/// </summary>
public enum shop_effect_type
{
    ADD_TIME,
    ADD_RANGE,
    CHANGE_BLOCK,
}
