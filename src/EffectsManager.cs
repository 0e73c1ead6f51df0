/*
 * Keeps a pool of explosion objects built from the prefab list and lends one out whenever an
 * obstacle is hit. ShowExplosion hides the obstacle's sprite and collider, then moves a random
 * pooled effect onto the obstacle and parents it there. RemoveVisibleEffect undoes both steps and
 * puts the effect back in a hidden container. UpdateActiveEffects (called each frame with a scroll
 * speed) and Restart decide when effects are returned. Awake must run before ShowExplosion because
 * it builds the containers and the pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectsManager : MonoBehaviour
{
    private float ScreenLeftEdge;
    private float ScreenRightEdge;
    public GameObject[] obstacleHitPrefabs;


    private List<GameObject> obstacleEffectsPool; // pool of reusable explosions


    private List<GameObject> visibleEffects;
    /// <summary>
    /// Deactivated in Awake, so every pooled effect parented under it is hidden without being
    /// deactivated itself.
    /// </summary>
    private GameObject inactiveEffects;

    private GameObject activeEffects;


    void Awake()
    {
        // Half the visible width of the orthographic main camera; with aspect 1.6 and size 5 the
        // edges are at -8 and 8.
        ScreenRightEdge = Camera.main.aspect * Camera.main.orthographicSize;
        ScreenLeftEdge = -ScreenRightEdge;
        activeEffects = new GameObject("ActiveEffects");
        inactiveEffects = new GameObject("InactiveEffects");
        activeEffects.transform.parent = transform;
        inactiveEffects.transform.parent = transform;
        inactiveEffects.SetActive(false);
        InitEffectsPool();
    }



    // create 3 copies of all effects
    private void InitEffectsPool()
    {
        obstacleEffectsPool = new List<GameObject>();
        visibleEffects = new List<GameObject>();
        foreach (GameObject effect in obstacleHitPrefabs)
        {
            // Three copies per prefab, so 4 prefabs give a pool of 12; more simultaneous hits than
            // free copies lead to the warning in ShowExplosion.
            for (int i = 0; i < 3; i++)
            {
                GameObject obstEffect = Instantiate(effect);
                obstacleEffectsPool.Add(obstEffect);
                obstEffect.transform.parent = inactiveEffects.transform;
            }
        }
    }


    public void Restart()
    {
        // hide all effects
        List<GameObject> effectsToRemove = new List<GameObject>();
        // The effects are copied first because RemoveVisibleEffect removes from visibleEffects,
        // which would break a foreach running over that same list.
        foreach (GameObject effect in visibleEffects)
        {
            effectsToRemove.Add(effect);
        }
        foreach (GameObject effect in effectsToRemove)
        {
            RemoveVisibleEffect(effect);
        }
    }

    public void ShowExplosion(Transform holder)
    {
        SoundManager.PlaySfx("Hit");
        holder.GetComponent<SpriteRenderer>().enabled = false;
        holder.GetComponent<Collider2D>().enabled = false;


        // The obstacle is already hidden here, so with an empty pool it stays hidden and no
        // explosion appears.
        if (obstacleEffectsPool.Count == 0)
        {
            Debug.LogWarning("Not enough explosions");
            return;
        }

        int index = Random.Range(0, obstacleEffectsPool.Count);
        GameObject pickedExplosion = obstacleEffectsPool[index];
        pickedExplosion.transform.position = holder.transform.position;
        obstacleEffectsPool.Remove(pickedExplosion);
        visibleEffects.Add(pickedExplosion);
        // Parenting to the obstacle makes the explosion scroll with it, and RemoveVisibleEffect
        // uses this parent to re-enable the obstacle.
        pickedExplosion.transform.parent = holder.transform;
        pickedExplosion.transform.rotation = Quaternion.identity;
        pickedExplosion.GetComponent<Animator>().SetTrigger("Explode");
    }

    public void UpdateActiveEffects(float moveSpeed)
    {
        float deltaTime = Time.deltaTime;
        List<GameObject> effectsToRemove = new List<GameObject>();



        foreach (GameObject effect in visibleEffects)
        {
            // Compute the new position
            Vector3 currPos = effect.transform.position;
            currPos.x -= moveSpeed * deltaTime;
            transform.position = currPos;
            float rightEdge = currPos.x + 5;
            // An effect is returned once its x plus 5 lies left of the screen's left edge, or once
            // it has dropped below y -10; removal waits until after the loop.
            bool removeEffect = rightEdge < ScreenLeftEdge;
            if (effect.transform.position.y < -10)
            {
                removeEffect = true;
            }

            if (removeEffect)
            {
                effectsToRemove.Add(effect);
            }
        }

        foreach (GameObject effect in effectsToRemove)
        {
            RemoveVisibleEffect(effect);
        }
    }

    private void RemoveVisibleEffect(GameObject effect)
    {
        // The Reset trigger is set only while the effect is still active; after the reparenting
        // below, it sits under the hidden container.
        if (effect.activeInHierarchy)
        {
            effect.GetComponent<Animator>().SetTrigger("Reset");
        }

        effect.transform.parent.GetComponent<SpriteRenderer>().enabled = true;
        effect.transform.parent.GetComponent<Collider2D>().enabled = true;
        effect.transform.parent = inactiveEffects.transform;
        visibleEffects.Remove(effect);
        obstacleEffectsPool.Add(effect);
    }
}
