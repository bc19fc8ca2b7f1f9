/// <summary>
/// A place of the world: the object (TileInfo Id) of a zone that goes there; Pre_make places it from the start.
/// </summary>
[System.Serializable]
public class MapPresetData
{
    public int Uid;
    public int Id;
    public int Zone_id;
    public int Position_x;
    public int Position_y;
    public bool Pre_make;
}
