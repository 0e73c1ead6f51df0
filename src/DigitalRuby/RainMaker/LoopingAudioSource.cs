/*
 * Wraps an AudioSource that loops one clip and fades its volume toward a target. Play and Stop
 * only set that target, while the owner's per-frame calls to Update do the fading and stop the
 * source once it reaches silence.
 */
using UnityEngine.UI;
using UnityEngine;

namespace DigitalRuby.RainMaker
{
    public class LoopingAudioSource
    {
        private SoundManager sm;

        public LoopingAudioSource(MonoBehaviour script, AudioClip clip, SoundManager sm)
        {
            AudioSource = script.gameObject.AddComponent<AudioSource>();
            AudioSource.loop = true;
            AudioSource.clip = clip;
            AudioSource.playOnAwake = false;
            AudioSource.volume = 0.0f;
            AudioSource.Stop();

            TargetVolume = 1.0f;

            this.sm = sm;
        }

        public AudioSource AudioSource { get; private set; }
        public float TargetVolume { get; private set; }

        public void Play(float targetVolume)
        {
            TargetVolume = targetVolume;
            if (!AudioSource.isPlaying)
            {
                // Starting from silence lets Update fade the clip in.
                AudioSource.volume = 0.0f;
                AudioSource.Play();
            }
        }

        public void Stop()
        {
            TargetVolume = 0.0f;
        }

        public void Update()
        {
            if (AudioSource.isPlaying)
            {   
                if(sm.sfxAudio.volume == 0.0f)
                {
                    AudioSource.volume = 0.0f;
                }

                // Each call closes a deltaTime fraction of the remaining gap, about 1/60 per frame
                // at 60 fps, so the fade slows as it nears the target.
                float newVolume = Mathf.Lerp(AudioSource.volume, TargetVolume, Time.deltaTime);

                AudioSource.volume = newVolume;

                if (newVolume == 0.0f)
                {
                    AudioSource.Stop();
                }
            }
        }
    }
}
