/// <summary>
/// A list item that reacts to its button being pressed and released.
/// </summary>
public interface UIButtonInterface
{
    void OnPress(bool isPress);
}
