/// <summary>
/// The punch of a label or button: the scale tween, started again on each score or combo.
/// </summary>
public class TweenScaleButton : LeanTweenScale
{
}
