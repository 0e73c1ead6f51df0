/*
 * Toggles rain with the space bar through the assigned rain script; wind starts off and flips with
 * each toggle.
 */
using UnityEngine;

namespace DigitalRuby.RainMaker
{
    public class DemoScriptStartRainOnSpaceBar : MonoBehaviour
    {
        public BaseRainScript RainScript;

        private void Start()
        {
            if (RainScript == null)
            {
                return;
            }

            RainScript.EnableWind = false;
        }

        private void Update()
        {
            if (RainScript == null)
            {
                return;
            }

            if (Input.GetKeyDown(KeyCode.Space))
            {
                // Any nonzero intensity, such as 0.5, counts as on and drops to 0; only exactly 0
                // goes to full 1.
                RainScript.RainIntensity = (RainScript.RainIntensity == 0.0f ? 1.0f : 0.0f);
                RainScript.EnableWind = !RainScript.EnableWind;
            }
        }
    }
}
