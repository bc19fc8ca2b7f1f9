using UnityEngine;

/// <summary>
/// A glitch banner of the in-game screen (miss, match messages, perfect): played, it shows its
/// target at a place for a time, then hides it. The power is the look of the effect only.
/// </summary>
public class GlitchEffect : MonoBehaviour
{
    public GameObject target;
    private float timer = 0f;

    public bool IsPlay
    {
        get { return timer > 0f; }
    }

    public void PlayGlitch(float time)
    {
        timer = time;
        if (target != null)
            target.SetActive(true);
    }

    public void PlayGlitch(float time, Vector3 position, float power)
    {
        transform.localPosition = position;
        PlayGlitch(time);
    }

    void Update()
    {
        if (timer <= 0f)
            return;
        timer -= Time.deltaTime;
        if (timer <= 0f && target != null)
            target.SetActive(false);
    }
}
