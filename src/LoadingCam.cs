/// <summary>
/// The camera that shows the loading screen while the game scene starts up.
/// </summary>
public class LoadingCam : MonoSingleton<LoadingCam>
{
}
