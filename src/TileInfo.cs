using UnityEngine;

/// <summary>
/// The table of the tile world's objects ("Data/TileInfo").
/// </summary>
public class TileInfo : ScriptableObject
{
    public TileInfoData[] dataArray;
}
