/// <summary>
/// What a screen state knows of the changer that runs it.
/// </summary>
public interface SceneChanger
{
}
