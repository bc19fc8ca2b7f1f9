/// <summary>
/// A row of the level table: the total exp at which the level starts and the next one starts.
/// </summary>
[System.Serializable]
public class LevelExpData
{
    public long LVEXP;
    public long NEXTLVEXP;
}
