using UnityEngine;

/// <summary>
/// Plays a particle object for a time, then stops it and puts it away.
/// </summary>
public class AutoStop : MonoBehaviour
{
    private float timer = 0f;

    public void StartAni(float time)
    {
        timer = time;
        gameObject.SetActive(true);
        ParticleSystem particle = GetComponent<ParticleSystem>();
        if (particle != null)
            particle.Play();
    }

    void Update()
    {
        if (timer <= 0f)
            return;
        timer -= Time.deltaTime;
        if (timer <= 0f)
        {
            ParticleSystem particle = GetComponent<ParticleSystem>();
            if (particle != null)
                particle.Stop();
            gameObject.SetActive(false);
        }
    }
}
