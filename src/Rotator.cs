/*
 * Spins the object about its z axis from the absolute time. Unless Static, it also moves back and
 * forth along x or y, taking each new target relative to where the last leg ended, and keeps its
 * audio volume in line with the shared setting.
 */
using UnityEngine;

public class Rotator : MonoBehaviour {

	public Movement movement;
	public float rotationSpeed = 1f;
	public float movementSpeed = 2f;
	public float movementRange = 1f;
	/// <summary>
	/// Toggled on each ChangeDirection; the first call sets it true, so LeftRight first goes left
	/// and UpDown first goes up.
	/// </summary>
	private bool initialDir;
	private Vector3 lastPos;
	private Vector3 target;

	private AudioSource audioS;

	// Use this for initialization
	void Start () {
		ChangeDirection();
		audioS = GetComponent<AudioSource>();
	}

	/// <summary>
	/// Example: LeftRight with range 1 starting at x 0 targets -1, then 0, so it swings between 0
	/// and -1.
	/// </summary>
	void ChangeDirection()
	{
		lastPos = transform.localPosition;
		initialDir = !initialDir;

		switch(movement)
		{
			case Movement.LeftRight:
			if(initialDir)
			{
				target = new Vector3(lastPos.x - movementRange, lastPos.y, lastPos.z);
			}
			else
			{
				target = new Vector3(lastPos.x + movementRange, lastPos.y, lastPos.z);
			}
			break;

			case Movement.UpDown:
			if(initialDir)
			{
				target = new Vector3(lastPos.x, lastPos.y + movementRange, lastPos.z);
			}
			else
			{
				target = new Vector3(lastPos.x, lastPos.y - movementRange, lastPos.z);
			}
			break;
        }
    }

	// Update is called once per frame
	void Update () {
		// Example: rotationSpeed 1 at t = 0.5 gives 180 degrees, which is one turn per second.
		float currentRot = Time.time * rotationSpeed * 360;
		transform.localRotation = Quaternion.Euler(Vector3.forward * currentRot);

		if(movement != Movement.Static)
		{
			transform.localPosition = Vector3.MoveTowards(transform.localPosition, target, movementSpeed * Time.deltaTime);
			// Within 0.01 of the target counts as arrived.
			if(Vector3.Distance(transform.localPosition, target) < 0.01f)
			{
				ChangeDirection();
			}
		}

		audioS.volume = SoundManager.GetSoundVolume();
	}

	public enum Movement
	{
		Static,
		LeftRight,
		UpDown
	}
}
