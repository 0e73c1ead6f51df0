/*
 * Drives an obstacle that either bobs up and down (Bomb) or stays in place (Hit), and switches it
 * to its end state once it passes left of the player. A Bomb plays its explosion with the hit
 * sound, and a Hit plays its Stop animation with the hit sound. ResetEnemy restores the idle state
 * so the object can be reused.
 */
using UnityEngine;

public class Enemy : MonoBehaviour {

	public enum EnemyType
	{
		Bomb,
		Hit
	}

	public EnemyType enemyType;
	public float bombMovementSpeed = 2.0f;
	public float bombMovementRange = 1.0f;

	public AudioClip idle;
	public AudioClip hit;

	bool initialDir;
	Vector3 lastPos;
	Vector3 target;

	Animator anim;
	bool enemyDone;

	AudioSource audioS;
	// Use this for initialization
	void Start () {
		anim = GetComponent<Animator> ();
		if (enemyType == EnemyType.Bomb) {
			ChangeDirection ();
		}
		audioS = GetComponent<AudioSource> ();
	}

	public void EnemyDone()
	{
		enemyDone = true;
		if (enemyType == EnemyType.Bomb) {
			// Clearing Reset first stops a leftover Reset trigger from firing right after the end
			// animation.
			anim.ResetTrigger("Reset");
			anim.SetTrigger("Explode");
			audioS.loop = false;
			audioS.clip = hit;
			audioS.Play();
		} else if (enemyType == EnemyType.Hit) {
			anim.ResetTrigger("Reset");
			anim.SetTrigger("Stop");
			AxeHit();
		}
	}


	public void ResetEnemy()
	{
		if (enemyDone) {
			if (enemyType == EnemyType.Bomb) {
				anim.ResetTrigger ("Explode");
				audioS.loop = true;
				audioS.clip = idle;
				audioS.Play ();
			} else {
				anim.ResetTrigger ("Stop");
			}
			anim.SetTrigger ("Reset");
			enemyDone = false;
		}
	}

	void FixedUpdate()
	{
		audioS.volume = SoundManager.GetSoundVolume ();

		// enemyDone makes the player-pass check call EnemyDone only once, until ResetEnemy clears
		// it.
		if (!enemyDone) {
			if (enemyType == EnemyType.Bomb) {
				transform.localPosition = Vector3.MoveTowards (transform.localPosition, target, bombMovementSpeed * Time.deltaTime);
				if (Vector3.Distance (transform.localPosition, target) < 0.01f) {
					ChangeDirection ();
				}
			}

			if (transform.position.x < GameManager.Game.player.transform.position.x)
			{
				// Trigger the explosion
				EnemyDone();
			}
		}
	}

	/// <summary>
	/// Flips direction each time a target is reached; with range 1 and a start y of 0, the first
	/// target is y 1 and the next is y 0, so the bomb moves between its start height and start plus
	/// range.
	/// </summary>
	void ChangeDirection()
	{
		lastPos = transform.localPosition;
		initialDir = !initialDir;
		if (initialDir) {
			target = new Vector3 (lastPos.x, lastPos.y + bombMovementRange, lastPos.z);		
		} else {
			target = new Vector3 (lastPos.x, lastPos.y - bombMovementRange, lastPos.z);
		}
	}

	public void AxeHit()
	{
		if (GameManager.Game.IsPaused || GameManager.Game.IsGameOver)
		{
			return;
		}

		audioS.clip = hit;
		audioS.Play ();
	}

	public void SwingAxe()
	{
		if (GameManager.Game.IsPaused || GameManager.Game.IsGameOver)
		{
			return;
		}

		audioS.clip = idle;
		audioS.Play ();
	}
}
