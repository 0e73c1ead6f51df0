using UnityEngine;

/// <summary>
/// All game sound: one-shot effects, the player's own sounds and thunder, at the volume of the
/// "Sound" setting.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public AudioSource sfxAudio;
    public AudioSource playerAudio;
    // Found by name: Button, Hit, Pickup, OneUp, Glass, and the player's Jump, Slide, Die, Fall,
    // Running and UmbrellaOpen.
    public AudioClip[] clips;
    public AudioClip[] thunderClips;

    private static SoundManager sm;

    void Awake()
    {
        sm = this;
    }

    void Update()
    {
        sfxAudio.volume = GetSoundVolume();
        playerAudio.volume = GetSoundVolume();
    }

    private AudioClip GetClip(string name)
    {
        return System.Array.Find(clips, c => c.name == name);
    }

    public static void PlaySfx(string name)
    {
        sm.sfxAudio.PlayOneShot(sm.GetClip(name));
    }

    public static void PlayPlayerSfx(string name, bool loop)
    {
        AudioClip clip = sm.GetClip(name);
        // A looping clip already playing goes on, since Running is asked for every physics step.
        if (loop && sm.playerAudio.isPlaying && sm.playerAudio.clip == clip)
            return;

        sm.playerAudio.clip = clip;
        sm.playerAudio.loop = loop;
        sm.playerAudio.Play();
    }

    public static void PlayLightningSfx()
    {
        sm.sfxAudio.PlayOneShot(sm.thunderClips[Random.Range(0, sm.thunderClips.Length)]);
    }

    // 1 with the "Sound" setting on, 0 off.
    public static float GetSoundVolume()
    {
        return PlayerPrefs.GetInt("Sound", 1) == 1 ? 1f : 0f;
    }
}
