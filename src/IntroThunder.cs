/*
 * Plays a thunder clip on an object that survives scene loads, honouring the "Sound" preference
 * (default 1, meaning on). It destroys itself once playback stops after PlaySound.
 */
using UnityEngine;

public class IntroThunder : MonoBehaviour {

	AudioSource lighningAudioSource;
	bool destroyOnStop = false;

	void Awake () {
		lighningAudioSource = GetComponent<AudioSource> ();

		DontDestroyOnLoad (gameObject);

	}

	public void PlaySound(){
		if (PlayerPrefs.GetInt ("Sound", 1) == 1)
			lighningAudioSource.Play ();


		destroyOnStop = true;
	}

	void Update () {
		if (destroyOnStop && !lighningAudioSource.isPlaying) {
			Destroy (gameObject);
		}
	}
}
