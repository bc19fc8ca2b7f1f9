/// <summary>
/// The in-app shop's manager; ready once it has been reached.
/// </summary>
public class InAppShopMgr : MonoSingleton<InAppShopMgr>
{
    public bool IsInit { get; private set; }

    public override void Init()
    {
        IsInit = true;
    }
}
