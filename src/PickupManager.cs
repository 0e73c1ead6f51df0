/*
 * Keeps a fixed pool of 30 pickup objects made from the prefab in Awake, parked under a disabled
 * InactivePickups container. AddNewPickup moves a random pooled object onto a Pickup holder and
 * tracks it as visible. UpdateActivePickups returns to the pool each visible one that has passed
 * the left screen edge, and Restart returns all of them. PickUp plays a sound, animates, disables
 * collision and adds money, but the object stays visible until it scrolls off.
 */
using UnityEngine;
using System.Collections.Generic;

public class PickupManager : MonoBehaviour
{
    private float ScreenLeftEdge;
    private float ScreenRightEdge;
    private const int PoolCount = 30;
    public GameObject pickupPrefab;

    private List<GameObject> pickupPool;
    private List<GameObject> visiblePickups;
    private GameObject inactivePickups;
    private GameObject activePickups;

    private void Awake()
    {
        // Half the view width in world units is the orthographic half-height times the aspect
        // ratio, so size 5 at aspect 1.6 puts the edges at ±8.
        ScreenRightEdge = Camera.main.aspect * Camera.main.orthographicSize;
        ScreenLeftEdge = -ScreenRightEdge;

        activePickups = new GameObject("ActivePickups");
        inactivePickups = new GameObject("InactivePickups");
        activePickups.transform.parent = transform;
        inactivePickups.transform.parent = transform;
        // Disabling the container deactivates every pooled child through the hierarchy.
        inactivePickups.SetActive(false);

        InitPickupsPool();
    }

    private void InitPickupsPool()
    {
        pickupPool = new List<GameObject>();
        visiblePickups = new List<GameObject>();

        for (int i = 0; i < PoolCount; i++)
        {
            GameObject obj = Instantiate(pickupPrefab);
            pickupPool.Add(obj);
            obj.transform.parent = inactivePickups.transform;
        }
    }

    public void Restart()
    {
        // Takes a copy because RemoveVisiblePickup edits visiblePickups, and changing a list
        // during its own foreach throws.
        var all = new List<GameObject>();
        foreach (var pickup in visiblePickups)
        {
            all.Add(pickup);
        }
        foreach (var pickup in all)
        {
            RemoveVisiblePickup(pickup);
        }
    }

    public void PickUp(GameObject pickup)
    {
        SoundManager.PlaySfx("Pickup");
        pickup.GetComponent<Animator>().SetTrigger("PickedUp");
        pickup.GetComponent<Collider2D>().enabled = false;
        
        GameManager.Game.Money++;
    }

    public void UpdateActivePickups(float moveSpeed)
    {
        // Removals are collected first and applied after the loop for the same reason.
        var toRemove = new List<GameObject>();

        foreach (var pickup in visiblePickups)
        {
            var x = pickup.transform.position.x;

            var needsRemove = x < ScreenLeftEdge;

            if (needsRemove)
                toRemove.Add(pickup);
        }

        foreach(var pickup in toRemove)
        {
            RemoveVisiblePickup(pickup);
        }
    }

    public void AddNewPickup(Pickup holder)
    {
        if (pickupPool.Count == 0)
        {
            Debug.LogWarning("Not enough pickups");
            return;
        }

        // The int overload excludes the maximum, so the index stays inside the pool.
        var randomIndex = Random.Range(0, pickupPool.Count);
        var pickup = pickupPool[randomIndex];

        pickup.transform.position = holder.transform.position;

        pickupPool.Remove(pickup);
        visiblePickups.Add(pickup);

        // The pickup is reparented after being placed, so it keeps the holder's world position and
        // then follows the holder.
        pickup.transform.parent = holder.transform;
        pickup.transform.rotation = Quaternion.identity;
        // Turns back on the collider that PickUp switched off.
        pickup.GetComponent<Collider2D>().enabled = true;

        holder.ActivatePickup();
    }

    private void RemoveVisiblePickup(GameObject pickup)
    {
        // Holder the pickup was attached to; if it has no Pickup component, the reset step is
        // skipped.
        var spPoint = pickup.transform.parent.GetComponent<Pickup>();

        if (spPoint != null)
            spPoint.ResetPickup();

        pickup.transform.parent = inactivePickups.transform;
        visiblePickups.Remove(pickup);
        pickupPool.Add(pickup);
    }
}
