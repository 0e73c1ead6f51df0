/*
 * On Awake, collects child pickups, enemies and safe point transforms. Each frame it tells the
 * LevelManager which safe point lies just ahead of the player. It also outlines its width in the
 * editor.
 */
using UnityEngine;
using System.Collections.Generic;

public class SceneryBlock : MonoBehaviour {

    [HideInInspector] public Pickup[] pickups;
    [HideInInspector] public Enemy[] enemies;
    [HideInInspector] public List<Transform> safePoints;
    public GameObject pickupsHolder;
    public Transform safePointsHolder;

    private LevelManager lm;
    private PlayerControl player;

    public float width = 16;

    void Awake()
    {
        // Pass all children pickups to our pickup array.
        if (pickupsHolder != null)
        {
            pickups = pickupsHolder.GetComponentsInChildren<Pickup>(true);
        }

        enemies = GetComponentsInChildren<Enemy>(true);

        safePoints = new List<Transform>();
        // Without a holder the list stays empty, so Update never reads lm or player, which stay
        // unassigned.
        if(safePointsHolder == null)
        {
            return;
        }
        // Only direct children are added, in hierarchy order.
        foreach (Transform point in safePointsHolder)
        {
            safePoints.Add(point.transform);
        }
        lm = transform.root.GetComponentInChildren<LevelManager>();
        player = transform.root.GetComponentInChildren<PlayerControl>();
    }

    void Update()
    {
        // Takes the first point in list order that is ahead and less than 30 units away. Example:
        // player at x 10 with points at 5, 25 and 45 picks 25. If no point qualifies,
        // NextSafePoint is left unchanged.
        foreach(Transform point in safePoints)
        {
            if(point.transform.position.x > player.transform.position.x)
            {
                if(Mathf.Abs(point.transform.position.x - player.transform.position.x) < 30)
                {
                    lm.NextSafePoint = point.transform;
                    break;
                }
            }
        }
    }

    void OnDrawGizmos()
    {
        Vector3 boxSize;
        boxSize.x = width;
        // The height matches the full view height of the orthographic camera.
        boxSize.y = 2 * Camera.main.orthographicSize;
        boxSize.z = 1;

        Gizmos.color = Color.black;
        Gizmos.DrawWireCube(transform.position, boxSize);
    }
}
