/*
 * Covers the runner's own rules: jumping and the speed it adds, sliding, trailing ghosts, each way
 * a run ends, invincibility, and the one-up companion. Each test starts a run with StartRun. It
 * then moves the runner by pressing input through Scenes, by setting its position directly, or by
 * Ahead. Ahead runs invincible until a tagged object is near and then turns invincibility off.
 * Body reads the runner's Rigidbody2D afresh on each use.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerTests : GameTest
{
    static Rigidbody2D Body { get { return Player.GetComponent<Rigidbody2D>(); } }

    [Fact]
    public void JumpOnlyWhenGroundedOnceIn02SecondsRaisingSpeedToTheMaximum()
    {
        // The asserts give the rule. One grounded jump takes CurrentSpeed to 5.2 and a later one
        // to 5.4, so each counted jump adds 0.2. The 16 timed jumps below would reach 5.4 + 16 ×
        // 0.2 = 8.6 without a cap, and the speed is expected to stop at exactly 8.
        StartRun();
        Scenes.Press(1f);
        Assert.True(Body.velocity.y > 0);
        Assert.Equal(5.2f, Game.CurrentSpeed, 3);
        Assert.Contains("Jump", AudioSource.played);

        // Airborne: no second jump.
        Scenes.Run(0.1f);
        // This click comes 0.1 s after the jump while the runner is airborne, so the speed stays
        // at 5.2.
        Scenes.Click("jump");
        Assert.Equal(5.2f, Game.CurrentSpeed, 3);

        // Still on the ground in the same step: the 0.2 s gap refuses the second press.
        Scenes.Run(1f);
        Scenes.Click("jump");
        Scenes.Click("jump");
        Assert.Equal(5.4f, Game.CurrentSpeed, 3);

        Player.isInvincible = true;
        // Each 0.8 s wait lets the runner land before the next click, and invincibility keeps
        // hazards from ending the run during the 12.8 s.
        for (int i = 0; i < 16; i++)
        {
            Scenes.Run(0.8f);
            Scenes.Click("jump");
        }
        Assert.Equal(8f, Game.CurrentSpeed);
    }

    [Fact]
    public void SlideLastsSlideDistanceMetresAndTheCompanionCopiesIt()
    {
        StartRun();
        // The companion is switched on by hand, so its slide can be checked without first
        // collecting a one-up.
        Player.friendActivated = true;
        Player.friend.gameObject.SetActive(true);
        Scenes.Press(-1f);
        float start = Game.InProgressScore;
        Assert.True(Trigger(Player, "Slide"));
        Assert.False(Trigger(Player.friend, "Slide"));
        // The companion's Slide flag is off at the press and on 0.12 s later, so it copies the
        // slide after a delay.
        Scenes.Run(0.12f);
        Assert.True(Trigger(Player.friend, "Slide"));

        RunUntil(() => !Trigger(Player, "Slide"), 3f);
        // The slide ends after exactly slideDistance of in-progress score, counted from the score
        // when the slide began.
        Assert.Equal(start + Player.slideDistance, Game.InProgressScore);
    }

    [Fact]
    public void AirborneRunnerDropsGhostsThatFadeAndGo()
    {
        StartRun();
        // No ghost exists at the start. 0.1 s into a jump one exists and is already partly
        // transparent, and all ghosts are gone within 2 s.
        Assert.Null(Find<FaderScriptLevels>());
        Scenes.Press(1f);
        Scenes.Run(0.1f);
        FaderScriptLevels ghost = Find<FaderScriptLevels>();
        Assert.True(ghost.GetComponent<SpriteRenderer>().color.a < 1f);
        RunUntil(() => Find<FaderScriptLevels>() == null, 2f);
    }

    [Fact]
    public void DeathZoneEnemyFallAndLeavingTheViewEndTheRun()
    {
        StartRun();
        // Four endings are checked, each on a fresh run: reaching a Death-tagged object, jumping
        // into a Blade, dropping to y -31, and being placed at x -20 out of view.
        Ahead("Death", 1.5f);
        RunUntil(() => Player.isDead, 1f);
        Assert.True(Game.continueMenu.gameObject.activeSelf);
        Assert.Equal(Game.LastScore + "m", Game.continueMenu.currentScoreText.text);
        Assert.Contains("Die", AudioSource.played);

        StartRun();
        Transform blade = Ahead("Blade", 1.2f);
        Scenes.Press(1f);
        RunUntil(() => Player.isDead, 1f);
        // The blade's grandparent animator gets Stop once the blade has killed the runner.
        Assert.True(Trigger(blade.parent.parent, "Stop"));

        StartRun();
        Player.transform.position = new Vector3(-3, -31, 0);
        Scenes.Run(FrameLoop.Step);
        Assert.True(Player.isDead);

        StartRun();
        // Unlike the drop above, this keeps the runner at normal height but far behind, and the
        // Fall sound is expected.
        Player.transform.position = new Vector3(-20, -1, 0);
        Scenes.Run(FrameLoop.Step);
        Assert.True(Player.isDead);
        Assert.Contains("Fall", AudioSource.played);
    }

    [Fact]
    public void NothingHurtsWhileInvincibleOrOffScreenDeathIsOff()
    {
        StartRun();
        Transform spikes = Ahead("Death", 1.5f);
        // Ahead turns invincibility off when it returns, so it is set again before passing each
        // hazard.
        Player.isInvincible = true;
        RunUntil(() => spikes.position.x < Player.transform.position.x - 1, 1f);
        Assert.False(Player.isDead);
        Transform obstacle = Ahead("Obstacle", 1.5f);
        Player.isInvincible = true;
        RunUntil(() => obstacle.position.x < Player.transform.position.x - 1, 1f);
        Assert.False(Game.PlayerHitObstacle);

        // With offScreenDeath off, the same x -20 position that ended a run above does no harm.
        Game.offScreenDeath = false;
        Player.transform.position = new Vector3(-20, -1, 0);
        Scenes.Run(FrameLoop.Step);
        Assert.False(Player.isDead);

        // Against a wall in the air, the invincible runner still falls and catches up.
        Player.isInvincible = true;
        Player.transform.position = new Vector3(Camera.main.transform.position.x - 5, 3, 0);
        // The wall sits on the ground layer just ahead of wallHitPos and is moved there every
        // step, so the runner presses against it for 5 steps. The runner should still move down
        // from y 3 and forward from x camera - 5.
        GameObject wall = new GameObject("Wall") { layer = Scenes.GroundLayer };
        wall.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 20);
        for (int i = 0; i < 5; i++)
        {
            wall.transform.position = Player.wallHitPos.position + new Vector3(0.05f, 0, 0);
            Scenes.Run(FrameLoop.Step);
        }
        Assert.True(Player.transform.position.y < 3);
        Assert.True(Player.transform.position.x > Camera.main.transform.position.x - 5);
    }

    [Fact]
    public void OneUpBringsACompanionThatFollowsJumpsAndTakesOverADeath()
    {
        StartRun();
        Ahead("OneUp", 3f);
        // Reaching a one-up should leave lastOneUpSpawn above oneUpSpawnAtScore, then make the
        // companion active within 2 s with the OneUp sound.
        Assert.True(Game.lastOneUpSpawn > Game.oneUpSpawnAtScore);
        RunUntil(() => Player.friend.gameObject.activeSelf, 2f);
        Assert.Contains("OneUp", AudioSource.played);

        Scenes.Run(1f);
        // The companion trails one unit behind the runner on x, to one decimal place, and jumps on
        // its own within 2 s.
        Assert.Equal(Player.transform.position.x - 1, Player.friend.transform.position.x, 1);
        RunUntil(() => Player.friend.GetComponent<Rigidbody2D>().velocity.y > 1, 2f);

        // A companion that fell away follows again once a new run brings it back.
        Player.friend.transform.position = new Vector3(-4, -31, 0);
        Scenes.Run(FrameLoop.Step);
        Assert.False(Player.friendActivated);
        Game.StartGame(false);
        Player.isInvincible = true;
        RunUntil(() => Player.friend.gameObject.activeSelf, 60f);
        Scenes.Run(1f);
        Assert.Equal(Player.transform.position.x - 1, Player.friend.transform.position.x, 1);

        // With the companion active, it takes the death. The companion deactivates while the
        // runner lives on, invincible, with useFriend set.
        Player.OnPlayerDeath();
        RunUntil(() => !Player.friend.gameObject.activeSelf, 2f);
        Assert.False(Player.isDead);
        Assert.False(Game.IsGameOver);
        Assert.True(Player.isInvincible);
        Assert.True(Player.useFriend);
    }
}
