/// <summary>
/// The camera that draws the glow of the blocks in a stage; shown while its object is active.
/// </summary>
public class InGameGlowCam : MonoSingleton<InGameGlowCam>
{
    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
