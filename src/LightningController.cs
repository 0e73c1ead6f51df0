/*
 * Spawns lightning bolts while rain is heavy and flickers the main camera's light while a bolt
 * runs. Start saves the light's base intensity and schedules ShowLightningRandomly. That method
 * reschedules itself and only sets endpoints and a flag. Update turns the flag into a bolt once
 * rain intensity exceeds 0.2, so a request made during light rain waits. A scripted first bolt,
 * requested through ShowFirstLightning, takes priority and flickers brighter. Each frame, live
 * bolts are advanced and drawn, and finished ones are destroyed with the light restored.
 */
using System.Collections.Generic;
using UnityEngine;
using DigitalRuby.RainMaker;

public class LightningController : MonoBehaviour
{
    public GameObject BoltPrefab;
    public BaseRainScript rain;
    private Vector2 pos1, pos2;
    private List<GameObject> movingBolt = new List<GameObject>();
    private Light mainLight;
    float initialLightIntensity = 1;
    float lastLightChange;
    private bool showLightning;
    private bool showFirstLightning;
    private bool firstBolt;

    // Use this for initialization
    void Start ()
    {
        mainLight = Camera.main.GetComponentInChildren<Light>();
        initialLightIntensity = mainLight.intensity;
        // Integer Random.Range excludes its maximum, so the first strike is scheduled 5 to 9
        // seconds in.
        Invoke("ShowLightningRandomly", Random.Range(5, 10));
	}

    public void ShowFirstLightning()
    {
        pos1 = new Vector2(GameManager.Game.firstLightningStartPos.position.x, GameManager.Game.firstLightningStartPos.position.y);
        // The first bolt ends 10 units right and 20 down from the configured start, e.g. (0,15) to
        // (10,-5).
        pos2 = new Vector2(pos1.x + 10, pos1.y - 20);
        showFirstLightning = true;
    }

    public void StartGame()
    {
        GameManager.Game.StartGame(true);
    }

    public void EnableOffScreenDeath()
    {
        SoundManager.PlayPlayerSfx("UmbrellaOpen", false);
        GameManager.Game.EnableOffScreenDeath();
    }

    void ShowLightningRandomly()
    {
        pos1 = new Vector2(Random.Range(-5, 10), Random.Range(5, 10));
        // End x shifts by -5 to 4 from the start, and the end always reaches y -20, below the
        // start height of 5 to 9.
        pos2 = new Vector2(pos1.x + Random.Range(-5, 5), -20);
        showLightning = true;
        float lightningInterval = Random.Range(5, 10);
        Invoke("ShowLightningRandomly", lightningInterval);
    }

    void Update()
    {
        if(showFirstLightning && rain.RainIntensity > 0.2f)
        {
            ActivateLightning(true);
            showFirstLightning = false;
            // firstBolt stays true until a random bolt fires, keeping the brighter 0.8 to 10
            // flicker range.
            firstBolt = true;
        }
        else if (showLightning && rain.RainIntensity > 0.2f)
        {
            firstBolt = false;
            ActivateLightning(false);
            showLightning = false;
        }

        // Iterates backwards so RemoveAt does not skip the next bolt.
        for (int i = movingBolt.Count - 1; i >= 0; --i)
        {
            LightningBolt boltComponent = movingBolt[i].GetComponent<LightningBolt>();

            if (boltComponent.IsComplete)
            {
                // Clearing the timer lets the next bolt flicker on its first frame.
                mainLight.intensity = initialLightIntensity;
                lastLightChange = 0;
                Destroy(movingBolt[i]);
                movingBolt.RemoveAt(i);
            }
            else
            {
                // Throttles flicker to one change per 0.1 seconds rather than every frame.
                if (Time.time > lastLightChange + 0.1f)
                {
                    if (firstBolt)
                    {
                        mainLight.intensity = Random.Range(0.8f, 10f);
                    }
                    else
                    {
                        mainLight.intensity = Random.Range(0.8f, 5f);
                    }
                    lastLightChange = Time.time;
                }
                
                boltComponent.UpdateBolt();
                boltComponent.Draw();
            }
        }
    }

    void ActivateLightning(bool firstLightning)
    {
        // Coincident endpoints are nudged apart by a random unit-circle offset, with 0.1 added to
        // x if that offset is zero.
        if (Vector2.Distance(pos1, pos2) <= 0.0f)
        {
            var circle = Random.insideUnitCircle;
            if (circle.magnitude <= 0.0f)
            {
                circle.x += 0.1f;
            }
            pos2 += circle;
        }
        // Only one bolt is kept: any still-running bolt is destroyed before the new one spawns.
        for (int i = movingBolt.Count - 1; i >= 0; --i)
        {
            Destroy(movingBolt[i]);
            movingBolt.RemoveAt(i);
        }

        GameObject boltObj = Instantiate(BoltPrefab);
        LightningBolt boltComponent = boltObj.GetComponent<LightningBolt>();

        // The integer range gives -1 to 2.
        int expansion = Random.Range(-1, 3);
        string layer = "Midground";
        // This returns -1 or 0, so each layer is picked about half the time.
        if (Random.Range(-1, 1) == 0)
        {
            layer = "Main";
        }

        // The first bolt always uses the main layer and a fixed expansion
        if (firstLightning)
        {
            expansion = 1;
            layer = "Main";
        }

        boltComponent.Initialize(5, firstLightning, layer, expansion);
        boltComponent.ActivateBolt(pos1, pos2, Color.white, 1.0f);
        movingBolt.Add(boltObj);

        SoundManager.PlayLightningSfx();
    }
}
