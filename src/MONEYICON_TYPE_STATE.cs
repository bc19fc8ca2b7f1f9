/// <summary>
/// The icon of a MoneyButton: the currency of a price or reward, real money, or an ad.
/// </summary>
public enum MONEYICON_TYPE_STATE
{
    GOLD,
    CASH,
    ENERGY,
    DOLLAR,
    UNITY_ADS,
}
