/// <summary>
/// The loading lock ("LoadingLockUI") shown while a request or a store purchase is pending.
/// </summary>
public class LoadingLockUI : ShowUI
{
    public override void Show()
    {
        m_rootObj.SetActive(true);
    }

    public override void Hide()
    {
        m_rootObj.SetActive(false);
    }
}
