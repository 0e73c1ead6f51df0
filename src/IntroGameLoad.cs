/*
 * Preloads GameScene on Start but holds its activation until LoadMainMenu runs, and forwards the
 * lightning sound to IntroThunder.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class IntroGameLoad : MonoBehaviour {
	public IntroThunder thunderSound;
	AsyncOperation async;

	void Start () {
		async = SceneManager.LoadSceneAsync("GameScene");
		async.allowSceneActivation = false;
	}

	public void LoadMainMenu(){
		async.allowSceneActivation = true;
	}

	public void PlayLighningSound(){
		thunderSound.PlaySound ();
	}

}
