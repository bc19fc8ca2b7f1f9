/// <summary>
/// The timing of a break. ScoreChecker computes points from the order of the first five (0 to 4).
/// </summary>
public enum SCORE_ACCURACY_TYPE
{
    MISS,
    FIRST_BREAK,
    GOOD,
    GREAT,
    PERFECT,
    NONE,
}
