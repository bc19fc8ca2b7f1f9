/// <summary>
/// A break's accuracy as sent between the players of a match; same order as SCORE_ACCURACY_TYPE.
/// </summary>
public enum MULTI_SCORE
{
    MISS,
    FIRST_BREAK,
    GOOD,
    GREAT,
    PERFECT,
    NONE,
}
