/// <summary>
/// Achievements whose reward was taken, as bits of the player's "achieveComplete" mask.
/// </summary>
[System.Flags]
public enum ACHIEVE_INDEX
{
}
