/// <summary>
/// Whether a tile of the world is free or holds an object.
/// </summary>
public enum TILE_STATE
{
    TILE_NONE,
    TILE_ON_OBJECT,
}
