/*
 * Breaks a glass hazard: fires its Break trigger and plays the glass sound.
 */
using UnityEngine;

public class GlassAnim : MonoBehaviour {

	public void BreakGlass()
	{
		GetComponent<Animator> ().SetTrigger ("Break");
		SoundManager.PlaySfx ("Glass");
	}
}
