using UnityEngine;

public class PauseMenu : MonoBehaviour {

	// IngameHUD.OnPause has already paused the game.
	public void Activate() {
		gameObject.SetActive (true);
	}

	public void OnResume() {
		SoundManager.PlaySfx ("Button");
		gameObject.SetActive (false);

		GameManager.Game.IsPaused = false;
	}
}
