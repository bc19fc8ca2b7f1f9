using UnityEngine;

/// <summary>
/// The in-app shop table, a data asset at "Data/InappShop".
/// </summary>
public class InappShop : ScriptableObject
{
    public InappShopData[] dataArray;
}
