/// <summary>
/// A row of the shop table. Gold is the price of one buy or upgrade; an Upgrade row can be
/// upgraded up to level Max_lv once its zone is full.
/// </summary>
[System.Serializable]
public class ShopInfoData
{
    public int Zone_id;
    public string Text_id;
    public shop_effect_type SHOP_EFFECT_TYPE;
    public float Effect_weight;
    public float Effect_value;
    public int Gold;
    public bool Upgrade;
    public int Max_lv;
}
