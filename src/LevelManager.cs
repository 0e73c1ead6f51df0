/*
 * Scrolls the level: each frame it turns the current speed into distance and passes the speed to
 * every scenery layer. The same speed, scaled by the start layer's parallax speed, goes to the
 * pickup, effect and leaderboard managers. An obstacle hit drops the speed and GetCurrentSpeed
 * ramps it back, while IncreaseSpeed raises it in steps and MoonLevel plays intro or outro
 * animations with a short camera dip. GetNextSceneryLayer picks the layer that follows another,
 * inserting the moon level every few layers, and Restart resets speed, distance, layers, managers
 * and moon state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelManager : MonoBehaviour {

    [HideInInspector]
    public PickupManager pickupManager;
    [HideInInspector]
    public EffectsManager effectsManager;
    [HideInInspector]
    public FBLeaderboardPosManager fbLeaderboardPosManager;

    public float initialWorldScrollSpeed = 5;
    public float maxWorldScrollSpeed = 8;
    public float jumpSpeedIncrement = 0.2f;

    private float totalDistance;
    private SceneryLayer[] scenery;
    private float currentWorldSpeed;
    private float slowDownSpeed;
    private bool backToNormalSpeed;

    /// <summary>
    /// Stays 1 unless a child layer named StartLayer exists, in which case Awake replaces it with
    /// that layer's parallaxSpeed.
    /// </summary>
    private float mainParalaxSpeed = 1.0f;

    private Transform nextSafePointLoc;

    private Animator anim;

    private bool inMoonLevel;

    private Vector3 initialCameraPos;

    public bool randomNextLevel = true;
    private int layersSinceMoonLevel = 0;
    private int nextMoonLevelAt = 5;


    public float TotalDistance
    {
        get
        {
            return totalDistance;
        }
    }

    public float CurrentSpeed
    {
        get
        {
            return currentWorldSpeed;
        }
    }

    public Transform NextSafePoint
    {
        get
        {
            return nextSafePointLoc;
        }
        set
        {
            nextSafePointLoc = value;
        }
    }

    void Awake()
    {
        scenery = GetComponentsInChildren<SceneryLayer>();
        currentWorldSpeed = initialWorldScrollSpeed;

        foreach (SceneryLayer l in scenery)
        {
            if (l.name.Equals("StartLayer"))
            {
                mainParalaxSpeed = l.parallaxSpeed;
            }
        }

        pickupManager = GetComponentInChildren<PickupManager>();
        effectsManager = GetComponentInChildren<EffectsManager>();
        fbLeaderboardPosManager = GetComponentInChildren<FBLeaderboardPosManager>();

        anim = GetComponent<Animator>();

        initialCameraPos = Camera.main.transform.position;
    }

    public void Restart()
    {
        backToNormalSpeed = false;
        GameManager.Game.PlayerHitObstacle = false;
        totalDistance = 0;
        currentWorldSpeed = initialWorldScrollSpeed;

        pickupManager.Restart();
        effectsManager.Restart();

        // Each layer's coroutines stop before its Restart, so none left from the last run keeps
        // acting on the reset layer.
        foreach (SceneryLayer l in scenery)
        {
            l.StopAllCoroutines();
            l.Restart(pickupManager);
        }

        foreach (SceneryLayer l in scenery)
        {
            if (l.name.Equals("StartLayer"))
            {
                continue;
            }
            if (!l.isInfinite)
            {
                l.DisableBlockCreation();
            }
        }

        // CameraAnim disables the camera Animator and moves the camera, so a restart during the
        // dip must stop it, put the camera back and re-enable the Animator.
        if (inMoonLevel)
        {
            StopCoroutine("CameraAnim");
            anim.ResetTrigger("MoonIntro");
            anim.ResetTrigger("MoonOutro");
            anim.SetTrigger("Reset");
            inMoonLevel = false;
            Camera.main.transform.position = initialCameraPos;

			Animator camAnim = Camera.main.GetComponent<Animator> ();
			camAnim.enabled = true;
        }

        layersSinceMoonLevel = 0;
        // Integer Random.Range excludes its upper bound, so the first moon level comes after 3, 4
        // or 5 regular layers.
        nextMoonLevelAt = Random.Range(3, 6);

        fbLeaderboardPosManager.SetStartPositions();
    }

    void Update()
    {
        // update distance
        float distance = GetCurrentSpeed();
        // GetCurrentSpeed returns a speed, so it is multiplied by deltaTime; at 5 units/s and a
        // 0.02 s frame this adds 0.1.
        totalDistance += distance * Time.deltaTime;

        // update scenery
        foreach (SceneryLayer l in scenery)
        {
            // if world speed is 0 keep fog layers moving at a fixed value
            if (distance == 0 && l.name.Contains("Fog"))
            {
                l.UpdateBlocks(1.0f);
            }
            else
            {
                l.UpdateBlocks(distance);
            }
        }

        pickupManager.UpdateActivePickups(distance * mainParalaxSpeed);
        effectsManager.UpdateActiveEffects(distance * mainParalaxSpeed);
        fbLeaderboardPosManager.UpdateLeaderboardPositions(distance * mainParalaxSpeed);
    }

    public void PickedUp(GameObject pickup)
    {
        pickupManager.PickUp(pickup);
    }

    public float GetCurrentSpeed()
    {
        // return 0 speed if game is paused or over
        float speed = (GameManager.Game.IsPaused || GameManager.Game.IsGameOver) ? 0 : currentWorldSpeed;

        // After a hit the returned speed is slowDownSpeed, and each call moves it 2 * deltaTime
        // toward currentWorldSpeed, for example from 4 to 6 over one second at one call per frame;
        // once close, both hit flags clear.
        if (GameManager.Game.PlayerHitObstacle)
        {
            if (backToNormalSpeed)
            {
                slowDownSpeed = Mathf.MoveTowards(slowDownSpeed, currentWorldSpeed, 2 * Time.deltaTime);
                if (Mathf.Abs(slowDownSpeed - currentWorldSpeed) < 0.01f)
                {
                    GameManager.Game.PlayerHitObstacle = false;
                    backToNormalSpeed = false;
                }
            }


            speed = slowDownSpeed;
        }

        return speed;
    }

    public void IncreaseSpeed()
    {
        // With increment 0.2, a speed of 5 becomes 5.2; results stay between the initial and
        // maximum speeds.
        currentWorldSpeed = Mathf.Clamp(currentWorldSpeed + jumpSpeedIncrement, initialWorldScrollSpeed, maxWorldScrollSpeed);
    }

    public void PlayerHitObstacle(Transform obstacle)
    {
        // The slowdown starts one unit below the initial speed (4 when the initial speed is 5),
        // whatever speed the world had reached.
        slowDownSpeed = initialWorldScrollSpeed - 1;

        effectsManager.ShowExplosion(obstacle);
        BackToNormalSpeed();
    }

    private void BackToNormalSpeed()
    {
        backToNormalSpeed = true;
    }

    public void MoonLevel(bool intro)
    {
        if (intro)
        {
            // Clearing the opposite trigger keeps a queued intro and outro from both firing.
            anim.ResetTrigger("MoonOutro");
            anim.SetTrigger("MoonIntro");
            inMoonLevel = true;
            // Started by name so that StopCoroutine with the same name in Restart can stop it.
            StartCoroutine("CameraAnim");
        }
        else
        {
            anim.ResetTrigger("MoonIntro");
            anim.SetTrigger("MoonOutro");
            inMoonLevel = false;
        }
    }

    IEnumerator CameraAnim()
    {
        Vector3 pos = initialCameraPos;
        pos.y -= 1;

        Animator cameraAnim = Camera.main.GetComponent<Animator>();
        // The camera Animator stays off during the dip so it does not overwrite the position set
        // here.
        cameraAnim.enabled = false;

        // Moves the camera down 1 unit at 1 unit per second, holds 0.5 s, then returns it to its
        // start height.
        while (Mathf.Abs(Camera.main.transform.position.y - pos.y) > 0.01f)
        {
            Camera.main.transform.position = Vector3.MoveTowards(Camera.main.transform.position, pos, 1 * Time.deltaTime);
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);

        pos = initialCameraPos;

        while (Mathf.Abs(Camera.main.transform.position.y - pos.y) > 0.01f)
        {
            Camera.main.transform.position = Vector3.MoveTowards(Camera.main.transform.position, pos, 1 * Time.deltaTime);
            yield return null;
        }

        cameraAnim.enabled = true;
    }

    public SceneryLayer GetNextSceneryLayer(SceneryLayer current)
    {
        SceneryLayer next = null;

        // With random selection off, the method returns null.
        if (randomNextLevel)
        {
            // time for moon level
            if (layersSinceMoonLevel >= nextMoonLevelAt)
            {
                layersSinceMoonLevel = 0;
                // This gives 4 or 5 regular layers before the next moon level; if several layers
                // are moon levels the last in the array is chosen, and if there is none the result
                // is null.
                nextMoonLevelAt = Random.Range(4, 6);
                foreach(SceneryLayer sl in scenery)
                {
                    if (sl.isMoonLevel)
                    {
                        next = sl;
                    }
                }
                return next;
            }


            // Draws until it finds a layer that is finite, not StartLayer, not the current layer
            // and not a moon level; each pick counts toward the next moon level.
            while (next == null)
            {
                int index = Random.Range(0, scenery.Length);

                SceneryLayer layer = scenery[index];
                if (layer.isInfinite || layer.name.Equals("StartLayer") || layer == current || layer.isMoonLevel)
                {
                    continue;
                }

                next = layer;
                layersSinceMoonLevel++;
            }
        }

        return next;
    }
}
