using UnityEngine;

/// <summary>
/// The menu screens' background music.
/// </summary>
public class BgmManager : MonoSingleton<BgmManager>
{
    AudioSource bgm;

    public override void Init()
    {
        bgm = GetComponent<AudioSource>();
        if (bgm == null)
        {
            bgm = gameObject.AddComponent<AudioSource>();
            bgm.loop = true;
        }
    }

    /// <summary>Starts the music unless it is playing already.</summary>
    public void Play()
    {
        if (!bgm.isPlaying)
        {
            bgm.Play();
        }
    }

    public void StopAll()
    {
        foreach (AudioSource source in GetComponents<AudioSource>())
        {
            source.Stop();
        }
    }
}
