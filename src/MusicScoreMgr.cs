/*
 * Init reads the song table once, when the singleton is first reached, into dataArray; both
 * lookups return the first song matching the file name or id, or null when none matches.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The song table, read once from the data file "Data/MusicScoreTable" ({"dataArray": [...]}).
/// </summary>
public class MusicScoreMgr : MonoSingleton<MusicScoreMgr>
{
    public List<MusicScoreData> dataArray = new List<MusicScoreData>();

    public override void Init()
    {
        TextAsset table = Resources.Load<TextAsset>("Data/MusicScoreTable");
        // Fills this component's own dataArray from the text's "dataArray" array.
        JsonUtility.FromJsonOverwrite(table.text, this);
    }

    public MusicScoreData GetScore(string file)
    {
        return dataArray.Find(d => d.FILENAME == file);
    }

    public MusicScoreData GetScore(int musicId)
    {
        return dataArray.Find(d => d.ID == musicId);
    }
}
