/*
 * Moves the object back and forth along its local x axis. Each leg aims movementRange units from
 * where the last leg ended and alternates direction. The first leg goes left, because initialDir
 * flips from false to true in Start.
 */
using UnityEngine;

public class Platform : MonoBehaviour
{
    public float movementSpeed = 2;
    public float movementRange = 1;

    bool initialDir = false;
    Vector3 lastPos;
    Vector3 target;

	// Use this for initialization
	void Start () 
    {
        ChangeDirection();
	}
	
    void ChangeDirection()
    {
        lastPos = transform.localPosition;
        initialDir = !initialDir;
        
        if (initialDir)
            target = new Vector3(lastPos.x - movementRange, lastPos.y, lastPos.z);
        else
            target = new Vector3(lastPos.x + movementRange, lastPos.y, lastPos.z);
    }

	// Update is called once per frame
	void Update () 
    {
        transform.localPosition = Vector3.MoveTowards(
            transform.localPosition, target,
            movementSpeed * Time.deltaTime);

        // With range 1 and speed 2, each leg takes about half a second before the direction flips.
        if (Vector3.Distance(transform.localPosition, target) < .01f)
            ChangeDirection();
	}
}
