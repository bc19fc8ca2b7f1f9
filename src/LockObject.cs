/// <summary>
/// Locks of the player's input: all of it, the world's objects, the screens, or dragging.
/// </summary>
public class LockObject : MonoSingleton<LockObject>
{
    /// <summary>
    /// Read by InGameBtnEvent.OnPointerDown, which ignores colour-button presses while this is set.
    /// </summary>
    public bool IsLockGameObject { get; private set; }
    public bool IsLockUIObject { get; private set; }
    public bool IsLockDragGameObject { get; private set; }

    public void LockAll()
    {
        IsLockGameObject = IsLockUIObject = IsLockDragGameObject = true;
    }

    public void UnlockAll()
    {
        IsLockGameObject = IsLockUIObject = IsLockDragGameObject = false;
    }

    /// <summary>
    /// Each lock is a plain flag, not a count: one unlock clears it however many locks came before,
    /// and LockAll and UnlockAll overwrite all three at once.
    /// </summary>
    public void LockGameObject() { IsLockGameObject = true; }
    public void UnlockGameObject() { IsLockGameObject = false; }
    public void LockUIObject() { IsLockUIObject = true; }
    public void UnlockUIObject() { IsLockUIObject = false; }
    public void LockDragGameObject() { IsLockDragGameObject = true; }
    public void UnlockDragGameObject() { IsLockDragGameObject = false; }
}
