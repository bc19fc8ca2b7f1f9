using UnityEngine;

/// <summary>
/// The outline that closes in on the lowest block over the time until it should be broken. Its
/// percentage is 1 at that moment and goes on growing after it; it stands still while the game is
/// paused.
/// </summary>
public class BlockOutline : MonoBehaviour
{
    private float duration;
    private float timer;

    public bool IsPlay { get; private set; }

    public void Play(float time)
    {
        duration = time;
        timer = 0f;
        IsPlay = true;
    }

    public float GetAnimationPercentage()
    {
        return duration <= 0f ? 1f : timer / duration;
    }

    void Update()
    {
        if (IsPlay && !SingletonGameObject<InGameManager>.Instance.bPauseGame)
        {
            timer += Time.deltaTime;
        }
    }
}
