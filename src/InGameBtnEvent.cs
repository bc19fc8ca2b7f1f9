using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A colour button of the in-game screen. A press hands (0, true) to its delegate; while a long
/// block is the lowest, holding hands on the time held each frame, and the release hands
/// (time held, false). Presses are ignored while the game's objects are locked (the countdown).
/// </summary>
public class InGameBtnEvent : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public int ButtonIndex;
    public string AudioClipName = string.Empty;

    private Action<float, bool> eventDelegate;
    private bool pressed = false;
    private float pressedTime = 0f;

    public void SetButtonIndex(int idx)
    {
        ButtonIndex = idx;
    }

    public void SetEventDelegate(Action<float, bool> func)
    {
        eventDelegate = func;
    }

    public void SetAudioClipName(string clipName)
    {
        AudioClipName = clipName;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (MonoSingleton<LockObject>.instance.IsLockGameObject || eventDelegate == null)
            return;
        pressed = true;
        pressedTime = 0f;
        eventDelegate(0f, true);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!pressed)
            return;
        pressed = false;
        if (BlockMgr.Instance != null && BlockMgr.Instance.GetLowestBlockType() != BLOCK_TYPE.BLOCK)
            eventDelegate(pressedTime, false);
    }

    void Update()
    {
        if (!pressed || BlockMgr.Instance == null || BlockMgr.Instance.GetLowestBlockType() == BLOCK_TYPE.BLOCK)
            return;
        if (!SingletonGameObject<InGameManager>.Instance.bPauseGame)
            pressedTime += Time.deltaTime;
        eventDelegate(pressedTime, true);
    }
}
