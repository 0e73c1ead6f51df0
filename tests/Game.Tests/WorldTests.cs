/*
 * Checks how the level is laid out and moves during a run. It covers which scenery layers appear
 * and in what order, how reused blocks and coins are reset and pooled, and how obstacles, enemies,
 * the moon sequence and leaderboard markers behave. Layers queries the level's SceneryLayer
 * children afresh, and LaidLayers counts a layer as laid when it holds any SceneryBlock. Tests
 * advance time with Scenes.Run or RunUntil, usually with the runner invincible so the run lasts
 * until the wanted block appears.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldTests : GameTest
{
    static SceneryLayer[] Layers { get { return Level.GetComponentsInChildren<SceneryLayer>(); } }

    static string[] LaidLayers()
    {
        return Layers.Where(l => l.GetComponentsInChildren<SceneryBlock>().Length > 0).Select(l => l.name).ToArray();
    }

    [Fact]
    public void RunStartsOnStartLayerThenOtherFiniteLayersThenTheMoon()
    {
        StartRun();
        // Right after the start, only StartLayer and the layers named Background and Fog hold
        // blocks.
        Assert.Equal(new[] { "StartLayer", "Background", "Fog" }, LaidLayers());

        // The layer of each block as it is laid, a run of blocks from one layer counted once.
        var order = new List<string>();
        var laid = new HashSet<SceneryBlock>();
        Player.isInvincible = true;
        RunUntil(() =>
        {
            // Only finite layers are tracked. Each step, the layer names of newly seen blocks are
            // appended unless equal to the last entry. For example, blocks seen from StartLayer,
            // StartLayer, then CityLayer give [StartLayer, CityLayer].
            SceneryBlock[] now = Level.GetComponentsInChildren<SceneryBlock>().Where(b => !b.transform.parent.GetComponent<SceneryLayer>().isInfinite).ToArray();
            foreach (string name in now.Where(b => !laid.Contains(b)).Select(b => b.transform.parent.name).Where(n => order.LastOrDefault() != n))
                order.Add(name);
            // The set is replaced each step, so a block that is removed and later laid again
            // counts as new.
            laid = new HashSet<SceneryBlock>(now);
            return order.Contains("MoonLayer");
        }, 120f);
        Assert.Equal("StartLayer", order[0]);
        // Between the start and the moon, 3 to 5 city or park entries are expected.
        Assert.InRange(order.Count(n => n == "CityLayer" || n == "ParkLayer"), 3, 5);
    }

    [Fact]
    public void NextLayerIsNeverTheSameStartOrMoonUntilTheMoonsTurn()
    {
        StartRun();
        SceneryLayer city = Layers.First(l => l.name == "CityLayer");
        var picks = new List<SceneryLayer>();
        // Chains twelve picks, each made from the previous pick and starting at CityLayer; no
        // frames are stepped between calls.
        for (SceneryLayer current = city; picks.Count < 12; current = picks.Last())
            picks.Add(Level.GetNextSceneryLayer(current));

        // The first moon pick must come at index 3 to 5. No earlier pick may be infinite or
        // StartLayer, and no two neighbouring picks may be the same layer.
        int moon = picks.FindIndex(l => l.isMoonLevel);
        Assert.InRange(moon, 3, 5);
        Assert.All(picks.Take(moon), l => Assert.False(l.isInfinite || l.name == "StartLayer"));
        for (int i = 1; i < picks.Count; i++)
            Assert.NotEqual(picks[i - 1], picks[i]);

        // With random choice off, no next layer follows CityLayer and null is returned.
        Level.randomNextLevel = false;
        Assert.Null(Level.GetNextSceneryLayer(city));
    }

    [Fact]
    public void ReusedBlocksGetTheirCoinsAndEnemiesBack()
    {
        StartRun();
        Player.isInvincible = true;
        SceneryBlock block = null;
        // The block named Enemies is followed as it is removed and laid again. On removal, the
        // bomb has exploded and every pickup has lost its coin child. On return, the bomb is reset
        // with its idle clip and each pickup has one coin again.
        RunUntil(() => (block = Level.GetComponentsInChildren<SceneryBlock>().FirstOrDefault(b => b.name == "Enemies")) != null, 60f);
        Enemy bomb = block.enemies.First(e => e.enemyType == Enemy.EnemyType.Bomb);
        RunUntil(() => !block.gameObject.activeSelf, 20f);
        Assert.True(Trigger(bomb, "Explode"));
        Assert.All(block.pickups, p => Assert.Equal(0, p.transform.childCount));

        RunUntil(() => block.gameObject.activeSelf, 120f);
        Assert.True(Trigger(bomb, "Reset"));
        Assert.False(Trigger(bomb, "Explode"));
        Assert.Equal(bomb.idle, bomb.GetComponent<AudioSource>().clip);
        Assert.All(block.pickups, p => Assert.Equal(1, p.transform.childCount));
    }

    [Fact]
    public void CoinsAddToMoneyAndReturnToThePoolPastTheLeftEdge()
    {
        StartRun();
        int money = Game.Money;
        // Waits for exactly one coin to be collected; the HUD shows the new money one step later.
        RunUntil(() => Game.Money == money + 1, 5f);
        Scenes.Run(FrameLoop.Step);
        Assert.Equal(Game.Money.ToString(), Game.ingameHUD.money.text);
        Assert.Contains("Pickup", AudioSource.played);

        // Child 1 of the PickupManager is the pool. Its count plus the coins in the level must be
        // 30, so no coin is lost, and no coin in the level may lie at x -9 or less.
        Transform pool = Find<PickupManager>().transform.GetChild(1);
        int pooled = pool.childCount;
        Scenes.Run(3f);
        Assert.True(pool.childCount > pooled - 3);
        Assert.Equal(30, pool.childCount + Tagged("Pickup").Count());
        Assert.All(Tagged("Pickup"), c => Assert.True(c.position.x > -9));
    }

    [Fact]
    public void ObstacleSlowsTheWorldShowsAnExplosionAndComesBack()
    {
        StartRun();
        Transform obstacle = Ahead("Obstacle", 1.5f);
        RunUntil(() => Game.PlayerHitObstacle, 1f);
        float distance = Level.TotalDistance;
        Scenes.Run(FrameLoop.Step);
        // The distance covered in one step, divided by the step, gives the world speed, which
        // should round to 4 just after the hit.
        Assert.Equal(4f, (Level.TotalDistance - distance) / FrameLoop.Step, 0);
        Assert.False(obstacle.GetComponent<SpriteRenderer>().enabled);
        // The explosion is the obstacle's first child. The obstacle should have no children once
        // its sprite shows again.
        Transform explosion = obstacle.GetChild(0);
        Assert.True(Trigger(explosion, "Explode"));
        Assert.Contains("Hit", AudioSource.played);

        RunUntil(() => !Game.PlayerHitObstacle, 1f);
        Assert.False(obstacle.GetComponent<SpriteRenderer>().enabled);
        RunUntil(() => obstacle.GetComponent<SpriteRenderer>().enabled, 5f);
        Assert.Equal(0, obstacle.childCount);
    }

    [Fact]
    public void RestartPutsShowingExplosionsAway()
    {
        StartRun();
        Transform obstacle = Ahead("Obstacle", 1.5f);
        RunUntil(() => Game.PlayerHitObstacle, 1f);
        // Restarting during the hit should remove the explosion child at once and leave the
        // obstacle's collider enabled.
        Game.StartGame(false);
        Assert.Equal(0, obstacle.childCount);
        Assert.True(obstacle.GetComponent<Collider2D>().enabled);
    }

    [Fact]
    public void BombBobsAndExplodesAsItPassesAndTheAxeSwingsAndHits()
    {
        StartRun();
        // The first Enemy-tagged object ahead is taken as the bomb. Its local y changing over 0.2
        // s shows it bobs, and one step after the runner passes it, it explodes with its hit clip.
        Transform bomb = Ahead("Enemy", 4f);
        Enemy enemy = bomb.GetComponent<Enemy>();
        float y = bomb.localPosition.y;
        Scenes.Run(0.2f);
        Assert.NotEqual(y, bomb.localPosition.y);
        RunUntil(() => bomb.position.x < Player.transform.position.x, 2f);
        Scenes.Run(FrameLoop.Step);
        Assert.True(Trigger(enemy, "Explode"));
        Assert.Equal(enemy.hit, bomb.GetComponent<AudioSource>().clip);

        // The axe is the Hit-type enemy under the bomb's parent. Its idle sound plays first, then
        // its Stop flag is set and AxeHit is recorded.
        Enemy axe = enemy.transform.parent.GetComponentsInChildren<Enemy>().First(e => e.enemyType == Enemy.EnemyType.Hit);
        RunUntil(() => AudioSource.played.Contains("AxeIdle"), 2f);
        RunUntil(() => Trigger(axe, "Stop"), 3f);
        Assert.Contains("AxeHit", AudioSource.played);
    }

    [Fact]
    public void MoonIntroDipsTheCameraAndBringsItBackAndTheOutroEndsIt()
    {
        StartRun();
        Ahead("MoonIntro", 1f);
        Player.isInvincible = true;
        Transform cam = Camera.main.transform;
        // The camera dips to about y -1 with its animator disabled and returns to about y 0. 0.1 s
        // later its animator is enabled again, and MoonOutro follows with MoonIntro cleared.
        RunUntil(() => Trigger(Level, "MoonIntro"), 1f);
        RunUntil(() => cam.position.y < -0.99f, 2f);
        Assert.False(cam.GetComponent<Animator>().enabled);
        RunUntil(() => cam.position.y > -0.01f, 3f);
        Scenes.Run(0.1f);
        Assert.True(cam.GetComponent<Animator>().enabled);

        RunUntil(() => Trigger(Level, "MoonOutro"), 5f);
        Assert.False(Trigger(Level, "MoonIntro"));
    }

    [Fact]
    public void LeaderboardMarkersStartAtTheirScoresAndScroll()
    {
        StartRun();
        Scenes.Run(2f);
        // Restarting after 2 s of running checks that the markers are placed for the new run
        // rather than left where the earlier run moved them.
        Game.StartGame(false);
        Transform markers = Find<FBLeaderboardPosManager>().transform;
        // The runner's x is taken as the camera's x minus 3. Marker 0 should be 50 ahead of it and
        // marker 2 200 ahead, and marker 0 then moves back by the level's TotalDistance.
        float runner = Camera.main.transform.position.x - 3;
        Assert.Equal(runner + 50, markers.GetChild(0).position.x);
        Assert.Equal(runner + 200, markers.GetChild(2).position.x);
        Scenes.Run(2f);
        Assert.Equal(runner + 50 - Level.TotalDistance, markers.GetChild(0).position.x, 3);
    }
}
