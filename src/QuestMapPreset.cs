using UnityEngine;

/// <summary>
/// The quest map table ("Data/QuestMapPreset"): the objects of each chapter, acts among them.
/// </summary>
public class QuestMapPreset : ScriptableObject
{
    public QuestMapPresetData[] dataArray;
}
