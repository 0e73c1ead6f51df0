/*
 * Shows a continue-or-finish panel after a run ends, offering one ad continue and a paid continue
 * whose price doubles with each continue, alongside a countdown that finishes the run when it
 * expires. Activate fills the texts, enables or dims the two buttons, increments ContinueCounter
 * and starts CountDown once a second. OnContinue, OnWatchAd (when an ad starts) and OnFinish each
 * cancel that repeating call. OnFinish resets ContinueCounter to zero, so the next run starts at
 * the base price and regains the ad option.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ContinueMenu : MonoBehaviour {

	[Space]
	public GameObject screenFade;

	[Space]
	public Button watchAdToContinue;
	public Button payToContinue;
	public int continuePrice = 10;

	[Space]
	public Text timer;
	public Text currentScoreText;
	public Text priceText;
	public Text moneyText;

	[Space]
	public int timerLengthInSeconds = 10;


	bool watchAdEnabled = true;

	int timerValue = 10;
	bool watchAdClicked;


	public void Activate() {
		gameObject.SetActive (true);

		currentScoreText.text = GameManager.Game.LastScore.ToString () + "m";
		moneyText.text = GameManager.Game.Money.ToString ();

		MenuAnim.FadeTo (screenFade, Color.black, 0.3f);

		//check watch ad to continue
		if (GameManager.Game.ContinueCounter == 0)
			watchAdEnabled = true;

		// watchAdEnabled is cleared once an ad plays and is set again only when ContinueCounter is
		// zero here, so the ad button works once per run of continues.
		if (watchAdEnabled && AdsScript.instance.IsVideoAvailable ()) {
			watchAdToContinue.enabled = true;
			watchAdToContinue.GetComponent<CanvasGroup> ().alpha = 1f;
		} else {
			watchAdToContinue.enabled = false;
			watchAdToContinue.GetComponent<CanvasGroup> ().alpha = 0.2f;
		}

		//check pay money to continue
		GameManager.Game.ContinueCounter += 1;

		// With continuePrice 10, the first continue (counter 1) costs 10, the second 20 and the
		// third 40.
		int price = continuePrice * (int)Mathf.Pow (2, GameManager.Game.ContinueCounter - 1);

		priceText.text = price.ToString ();

		if (GameManager.Game.Money >= price) {
			payToContinue.enabled = true;
			payToContinue.GetComponent<CanvasGroup> ().alpha = 1f;

		} else {
			payToContinue.enabled = false;
			payToContinue.GetComponent<CanvasGroup> ().alpha = 0.2f;
		}

		//init counter
		timerValue = timerLengthInSeconds;
		timer.text = timerValue.ToString ();
		InvokeRepeating ("CountDown", 1, 1);

		watchAdClicked = false;
	}


	public void OnContinue() {
		// An ad continue skips payment; otherwise Pay gets the same doubled price Activate showed,
		// and a false result leaves the panel and countdown running.
		if (!watchAdClicked && !GameManager.Game.Pay(continuePrice * (int)Mathf.Pow (2, GameManager.Game.ContinueCounter - 1))) {
			return;
		}

		CancelInvoke ("CountDown");

		SoundManager.PlaySfx ("Button");
		gameObject.SetActive (false);

		GameManager.Game.FastRestart = true;
		GameManager.Game.Invoke("ShowTapToContinue", 0.2f);

		MenuAnim.FadeTo (screenFade, Color.clear, 0.3f, 0.7f);
	}

	public void OnWatchAd() {
		SoundManager.PlaySfx ("Button");

		watchAdClicked = AdsScript.instance.PlayVideoAds();

		// If no ad starts, the countdown keeps running and the ad button stays usable.
		if (watchAdClicked) {
			watchAdEnabled = false;
			CancelInvoke ("CountDown");
		}
	}

	public void OnFinish() {
		CancelInvoke ("CountDown");

		GameManager.Game.ContinueCounter = 0;

		SoundManager.PlaySfx ("Button");
		gameObject.SetActive (false);

		GameManager.Game.Invoke("ShowFinishScreen", 0.7f);
	}


	void CountDown() {
		timerValue -= 1;

		// Testing below zero keeps "0" on screen for a full second, so with 10 seconds OnFinish
		// runs about 11 seconds after Activate.
		if (timerValue < 0) {
			OnFinish ();
		} else {
			timer.text = timerValue.ToString ();
		}
	}

	public void UpdateMoney() {
		moneyText.text = GameManager.Game.Money.ToString ();
	}
}
