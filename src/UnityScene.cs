/// <summary>
/// Static flags shared across the game; both start as false.
/// </summary>
public static class UnityScene
{
    public static bool IsTutorial;
    public static bool IsInGame;
}
