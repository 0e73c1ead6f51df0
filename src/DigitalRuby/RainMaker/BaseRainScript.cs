/*
 * Drives rain particles, three rain loops and a wind loop from one intensity value. Start wraps
 * each clip in a LoopingAudioSource tied to the scene's SoundManager. Each Update switches the
 * particle system on or off around zero and picks the one rain loop for the intensity band. It
 * plays that loop with the intensity, stops the other two, and plays or stops the wind. Finally it
 * updates all four loops.
 */
using UnityEngine;

namespace DigitalRuby.RainMaker
{
    /// <summary>
    /// The rain: particles while the intensity is above 0, and rain and wind loops whose volume
    /// follows the intensity.
    /// </summary>
    public class BaseRainScript : MonoBehaviour
    {
        public float RainIntensity;
        public bool EnableWind = true;

        public ParticleSystem RainFallParticleSystem;
        public AudioClip RainSoundLight;
        public AudioClip RainSoundMedium;
        public AudioClip RainSoundHeavy;
        public AudioClip WindSound;

        private LoopingAudioSource audioSourceRainLight;
        private LoopingAudioSource audioSourceRainMedium;
        private LoopingAudioSource audioSourceRainHeavy;
        private LoopingAudioSource audioSourceWind;

        private void Start()
        {
            SoundManager sm = FindObjectOfType<SoundManager>();
            audioSourceRainLight = new LoopingAudioSource(this, RainSoundLight, sm);
            audioSourceRainMedium = new LoopingAudioSource(this, RainSoundMedium, sm);
            audioSourceRainHeavy = new LoopingAudioSource(this, RainSoundHeavy, sm);
            audioSourceWind = new LoopingAudioSource(this, WindSound, sm);
        }

        private void Update()
        {
            // Play and Stop are called only when the state must change, so the particles are not
            // restarted every frame.
            if (RainIntensity > 0.0f && !RainFallParticleSystem.isPlaying)
            {
                RainFallParticleSystem.Play();
            }
            else if (RainIntensity <= 0.0f && RainFallParticleSystem.isPlaying)
            {
                RainFallParticleSystem.Stop();
            }

            // One loop for the current intensity plays; the others fade out.
            LoopingAudioSource current = null;
            // The bands are: above 0.67 heavy, above 0.33 medium, above 0 light. For example, 0.5
            // picks medium, and 0 picks none, so all three rain loops stop.
            if (RainIntensity > 0.67f)
            {
                current = audioSourceRainHeavy;
            }
            else if (RainIntensity > 0.33f)
            {
                current = audioSourceRainMedium;
            }
            else if (RainIntensity > 0.0f)
            {
                current = audioSourceRainLight;
            }
            foreach (LoopingAudioSource source in new[] { audioSourceRainLight, audioSourceRainMedium, audioSourceRainHeavy })
            {
                if (source == current)
                {
                    source.Play(RainIntensity);
                }
                else
                {
                    source.Stop();
                }
            }

            // Wind needs both the switch and some rain, and it uses the same intensity as the rain
            // loop.
            if (EnableWind && RainIntensity > 0.0f)
            {
                audioSourceWind.Play(RainIntensity);
            }
            else
            {
                audioSourceWind.Stop();
            }

            // Stopped loops are updated too, so a fade begun by Stop keeps going.
            audioSourceRainLight.Update();
            audioSourceRainMedium.Update();
            audioSourceRainHeavy.Update();
            audioSourceWind.Update();
        }
    }
}
