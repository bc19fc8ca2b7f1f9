using UnityEngine;

/// <summary>
/// The shop table, a data asset at "Data/ShopInfo": one row a block or world-object zone.
/// </summary>
public class ShopInfo : ScriptableObject
{
    public ShopInfoData[] dataArray;
}
