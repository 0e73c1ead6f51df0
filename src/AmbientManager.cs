/*
 * Drives the scene's ambience. Awake applies the first palette, then ChangeAmbient keeps
 * rescheduling itself at random intervals to start a coroutine that blends the scene light, both
 * overlays and the rain intensity toward a different palette picked at random. Separately, Update
 * swings a second light's intensity back and forth between 0.5 and 1.0. PreviewPalette sets the
 * colors directly, and the next blend starts from whatever colors are current.
 */
using UnityEngine;
using System;
using System.Collections;
using DigitalRuby.RainMaker;
using System.Collections.Generic;
using UnityEngine.UI;

public class AmbientManager : MonoBehaviour
{
	public Light sceneLight;
	public Light illuminationLight;
	public SpriteRenderer screenOverlay1;
	public SpriteRenderer screenOverlay2;
	public BaseRainScript rain;
	public List<Palette> palettes;

	private int paletteIndex;
	/// <summary>
	/// The integer overload of Random.Range excludes the maximum, so palette changes come every 20
	/// to 59 seconds.
	/// </summary>
	private int paletteChangeMin = 20;
	private int paletteChangeMax = 60;
	private float illuminationMin = 0.5f;
	private float illuminationMax = 1.0f;
	/// <summary>
	/// Measured per second, so one swing between 0.5 and 1.0 takes about five seconds.
	/// </summary>
	private float illuminationChangeSpeed = 0.1f;
	private bool illuminationUp = true;

	private void Awake ()
	{
		sceneLight.color = palettes[0].lightColor;
		screenOverlay1.color = palettes[0].overlay1Color;
		screenOverlay2.color = palettes[0].overlay2Color;
		rain.RainIntensity = 0.5f;

		Invoke("ChangeAmbient", UnityEngine.Random.Range (paletteChangeMin, paletteChangeMax));
	}

	private void ChangeAmbient ()
	{
		StartCoroutine(NextLayerColorFilterChange());
		// Each run schedules the next one with a fresh random delay.
		Invoke("ChangeAmbient", UnityEngine.Random.Range (paletteChangeMin, paletteChangeMax));
	}

	private void Update ()
	{
		if(illuminationUp)
		{
			illuminationLight.intensity = Mathf.MoveTowards(illuminationLight.intensity, illuminationMax, illuminationChangeSpeed * Time.deltaTime);
            if (Mathf.Abs(illuminationLight.intensity - illuminationMax) < 0.01f)
            {
				illuminationUp = false;
			}
		}
		else
		{
			illuminationLight.intensity = Mathf.MoveTowards(illuminationLight.intensity, illuminationMin, illuminationChangeSpeed * Time.deltaTime);
			if (Mathf.Abs(illuminationLight.intensity - illuminationMin) < 0.01f)
			{
				illuminationUp = true;
			}
		}
	}

	private IEnumerator NextLayerColorFilterChange ()
	{
		int currentIndex = paletteIndex;
		// With several palettes this rerolls until the index changes; with only one, the loop is
		// skipped and the same palette is blended to again.
		while(palettes.Count > 1 && paletteIndex == currentIndex)
        {
			paletteIndex = UnityEngine.Random.Range (0, palettes.Count);
        }

		float progress = 0.0f;
		float smoothness = 0.02f;
		// Steps of 0.004, each waiting 0.02 s, give about 250 steps, so a blend lasts roughly five
		// seconds.
		float increment = smoothness / 5.0f;

		// These are captured once, so every step lerps from a fixed starting point.
		Color lightColorCurrent = sceneLight.color;
		Color overlay1ColorCurrent = screenOverlay1.color;
		Color overlay2ColorCurrent = screenOverlay2.color;
		float rainIntensity = rain.RainIntensity;

		while (progress < 1.0f)
		{
			sceneLight.color = Color.Lerp (lightColorCurrent, palettes[paletteIndex].lightColor, progress);
			screenOverlay1.color = Color.Lerp (overlay1ColorCurrent, palettes[paletteIndex].overlay1Color, progress);
			screenOverlay2.color = Color.Lerp (overlay2ColorCurrent, palettes[paletteIndex].overlay2Color, progress);

			if (palettes[paletteIndex].rain)
			{
				rain.RainIntensity = Mathf.Lerp (rainIntensity, 0.5f, progress);
			}
			else
			{
				rain.RainIntensity = Mathf.Lerp (rainIntensity, 0.0f, progress);
			}

			progress += increment;
			yield return new WaitForSeconds (smoothness);
		}

		// The last loop step used a progress value below 1, so the target values are set exactly
		// here.
		sceneLight.color = palettes[paletteIndex].lightColor;
		screenOverlay1.color = palettes[paletteIndex].overlay1Color;
		screenOverlay2.color = palettes[paletteIndex].overlay2Color;
		if(palettes[paletteIndex].rain)
        {
			rain.RainIntensity = 0.5f;
        }
		else
        {
			rain.RainIntensity = 0.0f;
        }
	}

	/// <summary>
	/// Leaves the rain and paletteIndex untouched.
	/// </summary>
	public void PreviewPalette(Palette palette)
    {
		sceneLight.color = palette.lightColor;
		screenOverlay1.color = palette.overlay1Color;
		screenOverlay2.color = palette.overlay2Color;
	}
}

[Serializable]
public class Palette
{
	public Color lightColor = Color.white;
	public Color overlay1Color = Color.magenta;
	public Color overlay2Color = Color.red;
	public bool rain = true;
	public bool shown = true;
}
