/// <summary>
/// A row of the in-app shop table: Rewardcount of REWARDTYPE for Cash, for Gold, or, when both are
/// 0, for real money (Dollar, store product Google); an ENERGY row with no price is watched as an ad.
/// </summary>
[System.Serializable]
public class InappShopData
{
    public int Id;
    public string Text_id;
    public int Rewardcount;
    public RewardType REWARDTYPE;
    public int Cash;
    public int Gold;
    public string Dollar;
    public string Google;
}
