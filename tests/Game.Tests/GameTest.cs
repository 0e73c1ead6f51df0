using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts a fresh program through the host's own scene code, with a fixed seed.
/// </summary>
public abstract class GameTest
{
    protected static GameManager Game { get { return GameManager.Game; } }
    protected static PlayerControl Player { get { return Game.player; } }
    protected static LevelManager Level { get { return Game.levelManager; } }

    protected GameTest()
    {
        PlayerPrefs.DeleteAll();
        Scenes.Setup(1);
    }

    // The game scene with a run started at once, as the finish screen's restart does.
    protected static void StartRun()
    {
        FrameLoop.LoadScene("GameScene");
        Scenes.Run(0.1f);
        Game.StartGame(false);
        Scenes.Run(1f);
    }

    protected static void RunUntil(Func<bool> done, float seconds = 60f)
    {
        for (int i = 0; i < seconds / FrameLoop.Step && !done(); i++)
            Scenes.Run(FrameLoop.Step);
        Assert.True(done(), "did not happen in time");
    }

    protected static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    protected static IEnumerable<Transform> Tagged(string tag)
    {
        return Level.GetComponentsInChildren<Transform>().Where(t => t.CompareTag(tag));
    }

    // Runs, unharmed, until an object with the tag or name is within the distance ahead of the runner.
    protected static Transform Ahead(string tag, float distance)
    {
        Transform found = null;
        Player.isInvincible = true;
        RunUntil(() => (found = Level.GetComponentsInChildren<Transform>().Where(t => t.CompareTag(tag) || t.name == tag).FirstOrDefault(t => t.position.x > Player.transform.position.x && t.position.x < Player.transform.position.x + distance)) != null, 120f);
        Player.isInvincible = false;
        return found;
    }

    protected static bool Trigger(Component c, string name)
    {
        return c.GetComponent<Animator>().GetBool(name);
    }

    protected static float Score()
    {
        return float.Parse(Game.ingameHUD.score.text.Replace(" m", ""));
    }
}
