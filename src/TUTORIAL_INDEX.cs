/// <summary>
/// Bits of the finished-tutorial mask.
/// </summary>
public enum TUTORIAL_INDEX
{
    NORMAL_TUTORIAL = 1 << 0,
    PERFECT_TUTORIAL = 1 << 1,
    SHOP_TUTORIAL = 1 << 2,
}
