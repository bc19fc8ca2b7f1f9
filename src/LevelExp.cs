using UnityEngine;

/// <summary>
/// The level table ("Data/LevelExp"): a row a level, from level 1.
/// </summary>
public class LevelExp : ScriptableObject
{
    public LevelExpData[] dataArray;
}
