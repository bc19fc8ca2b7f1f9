/// <summary>
/// Marks a class that draws to the screen; nothing is called through it.
/// </summary>
public interface IScreen
{
}
