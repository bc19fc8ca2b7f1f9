using UnityEngine.UI;

/// <summary>
/// A button of the game's screens.
/// </summary>
public class AnimatedButton : Button
{
}
