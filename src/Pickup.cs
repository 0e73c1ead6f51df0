/*
 * Spawn point for a pickup: when the manager places or recycles a pickup here, it fires a trigger
 * on the first Animator found among its children, using animatePickup to pick which one.
 */
using UnityEngine;

public class Pickup : MonoBehaviour
{
    // Should be not animated for special occasions
    public bool animatePickup = true;

    public void ActivatePickup()
    {
        if(animatePickup)
            GetComponentInChildren<Animator>().SetTrigger("Anim");
    }

    public void ResetPickup()
    {
        if (!gameObject.activeInHierarchy)
            return;

        // When the pickup is recycled, an animated point replays "Anim" and a non-animated one
        // fires "Reset".
        if (animatePickup)
            GetComponentInChildren<Animator>().SetTrigger("Anim");
        else
            GetComponentInChildren<Animator>().SetTrigger("Reset");
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, @"Pickup gizmo.png");
    }
}
