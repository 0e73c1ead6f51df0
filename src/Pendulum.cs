/*
 * Plays its AudioSource on each swing call and matches its volume to the shared sound setting
 * every frame.
 */
using UnityEngine;

public class Pendulum : MonoBehaviour {

	private AudioSource audioS;

	// Use this for initialization
	void Start () {
		audioS = GetComponent<AudioSource>();
	}

	public void PlaySwing()
	{
		audioS.Play();
	}

	void Update()
	{
		audioS.volume = SoundManager.GetSoundVolume();
	}
}
