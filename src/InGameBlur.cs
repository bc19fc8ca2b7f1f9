/// <summary>
/// The camera that blurs the world behind the menu screens; shown while its object is active.
/// </summary>
public class InGameBlur : MonoSingleton<InGameBlur>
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
