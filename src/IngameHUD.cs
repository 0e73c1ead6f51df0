/*
 * Drives the in-game HUD by forwarding pause, jump and slide buttons to GameManager.Game. Each
 * frame it hides the panel while paused or game over and refreshes score and money.
 * ShowTapToContinue swaps the HUD for a tap prompt, and OnContinue swaps back and resumes.
 */
using UnityEngine;
using UnityEngine.UI;

public class IngameHUD : MonoBehaviour {

	public GameObject inGameHUDPanel;
	public GameObject tapToContinue;
	public PauseMenu pauseMenu;


	public Text score;
	public Text money;


	public void OnPause() {
		SoundManager.PlaySfx ("Button");

		GameManager.Game.IsPaused = true;
		pauseMenu.Activate ();
	}

	public void OnJump() {
		GameManager.Game.Jump ();
	}

	public void OnSlide() {
		GameManager.Game.Slide ();
	}

	void Update() {
		bool showHUD = !GameManager.Game.IsPaused && !GameManager.Game.IsGameOver;

		// SetActive is called only when the state actually changes.
		if (showHUD != inGameHUDPanel.activeSelf) {
			inGameHUDPanel.SetActive (showHUD);
		}

		// set score
		score.text = GameManager.Game.InProgressScore.ToString () + " m";
		money.text = GameManager.Game.Money.ToString ();
	}


	public void ShowTapToContinue() {
		tapToContinue.SetActive (true);
		inGameHUDPanel.SetActive (false);
	}

	public void OnContinue(){
		tapToContinue.SetActive (false);
		inGameHUDPanel.SetActive (true);

		GameManager.Game.Continue ();
	}
}
