/*
 * Draws a green half-unit cube in the editor to mark where this point sits.
 */
using UnityEngine;

public class SafePoint : MonoBehaviour {

    private void OnDrawGizmos()
    {
        Vector3 boxSize;
        boxSize.x = .5f;
        boxSize.y = .5f;
        boxSize.z = .5f;

        Gizmos.color = Color.green;
        Gizmos.DrawCube(transform.position, boxSize);
    }
}
