/// <summary>
/// What an in-app item gives: cash, gold or hearts (energy).
/// </summary>
public enum RewardType
{
    CASH,
    GOLD,
    ENERGY,
}
