/*
 * Walks the game's flow from the intro scene through starting a run, pausing, paid and ad
 * continues, the countdown and restarting. It clicks named UI controls through Scenes and reads
 * GameManager state. Each test gets fresh PlayerPrefs and a seeded setup from the base
 * constructor. Most begin with StartRun, which loads GameScene and starts a run straight away.
 * Fall drops the runner low enough to open the continue menu, which the continue tests then drive.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class FlowTests : GameTest
{
    /// <summary>
    /// Runs once with sound on and once with it off. The intro thunder's sound and its IntroThunder
    /// object should exist only when Sound is 1, and the object is expected gone 3 seconds later.
    /// </summary>
    [Theory]
    [InlineData(1)]
    [InlineData(0)]
    public void IntroHandsOverToTheGameAndThunderPlaysOnlyWithSound(int sound)
    {
        PlayerPrefs.SetInt("Sound", sound);
        FrameLoop.LoadScene("IntroScene");
        IntroGameLoad intro = Find<IntroGameLoad>();
        Scenes.Run(1f);
        // One second into the intro the game scene is not loaded yet. After LoadMainMenu and one
        // step, GameManager exists and the intro object is gone.
        Assert.Null(Find<GameManager>());

        intro.PlayLighningSound();
        intro.LoadMainMenu();
        Scenes.Run(FrameLoop.Step);

        Assert.NotNull(Find<GameManager>());
        Assert.Null(Find<IntroGameLoad>());
        Assert.Equal(sound == 1, AudioSource.played.Contains("IntroThunder"));
        Assert.Equal(sound == 1, Find<IntroThunder>() != null);
        Scenes.Run(3f);
        Assert.Null(Find<IntroThunder>());
    }

    [Fact]
    public void PlayGlidesTheRunnerInAndStartsTheRun()
    {
        Scenes.PlayIntro();
        Scenes.Play();
        // During the intro glide the game counts as over, off-screen death is on and the player's
        // Intro flag is set. The flag clears once the run starts, with the runner lower than where
        // it began.
        Assert.True(Game.IsGameOver);
        Assert.True(Game.offScreenDeath);
        Assert.True(Trigger(Player, "Intro"));
        float startY = Player.transform.position.y;

        RunUntil(() => !Game.IsGameOver, 5f);
        Assert.True(Player.transform.position.y < startY);
        Assert.False(Trigger(Player, "Intro"));
        Scenes.Run(2f);
        // Two seconds of running should add at least 9 to the HUD score, which Score parses after
        // stripping the metre suffix.
        Assert.True(Score() >= 9);
    }

    [Fact]
    public void PauseStopsTheWorldAndResumeGoesOn()
    {
        StartRun();
        Scenes.Click("pause");
        Scenes.Run(1f);
        // The score is read after a second of pause, and an equal value a second later shows the
        // world is stopped.
        float score = Score();
        Scenes.Run(1f);
        Assert.Equal(score, Score());
        Assert.False(Game.ingameHUD.inGameHUDPanel.activeSelf);
        Assert.True(Game.ingameHUD.pauseMenu.gameObject.activeSelf);

        Scenes.Click("resume");
        Scenes.Run(1f);
        Assert.True(Score() > score);
        Assert.True(Game.ingameHUD.inGameHUDPanel.activeSelf);
    }

    static void Fall()
    {
        Vector3 p = Player.transform.position;
        // A y of -31 ends the run, and the continue menu is expected open within the 0.1 s that
        // follows.
        p.y = -31;
        Player.transform.position = p;
        Scenes.Run(0.1f);
    }

    [Fact]
    public void ContinuePricesDoubleAndPayOnlyWithEnoughMoney()
    {
        StartRun();
        // 70 pays for three continues at 10, 20 and 40 and leaves 0. On the fourth fall the pay
        // button is disabled, and OnContinue leaves the menu open.
        Game.Money = 70;
        foreach (int price in new[] { 10, 20, 40 })
        {
            Fall();
            Assert.Equal(price.ToString(), Game.continueMenu.priceText.text);
            Assert.Equal(Game.InProgressScore + "m", Game.continueMenu.currentScoreText.text);
            int money = Game.Money;
            Scenes.Click("pay");
            Assert.Equal(money - price, Game.Money);
            // The 0.3 s wait lets the tap-to-continue prompt appear before tap is clicked; 0.1 s
            // later the run is going again.
            Scenes.Run(0.3f);
            Scenes.Click("tap");
            Scenes.Run(0.1f);
            Assert.False(Game.IsGameOver);
        }

        Fall();
        Assert.False(Game.continueMenu.payToContinue.enabled);
        Game.continueMenu.OnContinue();
        Assert.True(Game.continueMenu.gameObject.activeSelf);
        Assert.Equal(0, Game.Money);
    }

    [Fact]
    public void ContinueRespawnsAtTheNextSafePointInvincibleForTwoSeconds()
    {
        StartRun();
        Scenes.Run(2f);
        Fall();
        // The safe point is read after the fall but before continuing, because the runner must
        // land exactly on it.
        Transform safePoint = Level.NextSafePoint;
        Scenes.Click("ad");
        Scenes.Run(0.4f);
        Assert.True(Game.ingameHUD.tapToContinue.activeSelf);
        Scenes.Click("tap");

        Assert.Equal(safePoint.position, Player.transform.position);
        Assert.True(Player.isInvincible);
        Assert.False(Game.offScreenDeath);
        // Invincibility and the disabled off-screen death should last two seconds. At 2.1 s both
        // are back and the fade image is clear.
        Scenes.Run(2.1f);
        Assert.False(Player.isInvincible);
        Assert.True(Game.offScreenDeath);
        Assert.Equal(Color.clear, Game.continueMenu.screenFade.GetComponent<UnityEngine.UI.Image>().color);

        // An ad continues once a run.
        Fall();
        Assert.False(Game.continueMenu.watchAdToContinue.enabled);
    }

    [Fact]
    public void CountdownEndsInTheFinishScreenAndRestartBeginsANewRun()
    {
        StartRun();
        Scenes.Run(3f);
        Fall();
        // After the fall, about 10.5 s takes the countdown to 0 with the screen faded to black.
        // The finish screen appears within a further 1.3 s, replacing the continue menu.
        Scenes.Run(10.5f);
        Assert.Equal(Color.black, Game.continueMenu.screenFade.GetComponent<UnityEngine.UI.Image>().color);
        Assert.Equal("0", Game.continueMenu.timer.text);
        Assert.False(Game.finishScreen.activeSelf);
        Scenes.Run(1.3f);
        Assert.True(Game.finishScreen.activeSelf);
        Assert.False(Game.continueMenu.gameObject.activeSelf);

        // Restart acts in the same frame: the score is zero, the runner is at the start point's x
        // and no pickup is left inactive with a coin under it.
        Scenes.Click("restart");
        Assert.False(Game.finishScreen.activeSelf);
        Assert.False(Game.IsGameOver);
        Assert.Equal(0, Game.InProgressScore);
        Assert.Equal(Game.playerStartPoint.position.x, Player.transform.position.x);
        // No coin is left on a block that was taken back.
        Assert.DoesNotContain(Level.GetComponentsInChildren<Pickup>(true), p => !p.gameObject.activeInHierarchy && p.transform.childCount > 0);
        Scenes.Run(1f);
        Assert.True(Score() > 0);
    }
}
