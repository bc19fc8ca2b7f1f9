using UnityEngine;

/// <summary>
/// The places of the world's objects ("Data/MapPreset"), a row each, grouped by zone.
/// </summary>
public class MapPreset : ScriptableObject
{
    public MapPresetData[] dataArray;
}
