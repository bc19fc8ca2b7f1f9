/// <summary>
/// Eye looks BlockEye shows by child name; it returns to NORMAL.
/// </summary>
public enum EMOTION_EYE_STYLE
{
    NORMAL,
    ANGRY,
    HAPPY,
}
