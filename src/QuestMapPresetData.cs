/// <summary>
/// A row of the quest map table: an object (TileInfo Id) at a tile of a chapter (Zone_id); with
/// Unlock_lv above 0 it is that act, playing the song Score.
/// </summary>
[System.Serializable]
public class QuestMapPresetData
{
    public int Uid;
    public int Id;
    public int Zone_id;
    public int Unlock_lv;
    public int Score;
    public int Position_x;
    public int Position_y;
}
