/// <summary>
/// A tile object: its zone, name, view in "tile_object_bundle" and size in tiles.
/// </summary>
[System.Serializable]
public class TileInfoData
{
    public int Id;
    public int Zone_id;
    public string Name;
    public string Res_name;
    public int Size_x;
    public int Size_y;
}
