/*
 * Checks the game scene's weather, sound and scenery behaviour by stepping the frame loop and
 * reading scene objects. The constructor loads GameScene and runs one step, so each test starts
 * with the scene's objects available to Find. The Rain and Loop helpers query the rain script and
 * its child audio sources again on each use instead of caching them. Most checks wait with
 * RunUntil, which steps one frame at a time up to a time limit and then asserts the condition, so
 * a timeout fails the test rather than hanging it.
 */
using System.Linq;
using DigitalRuby.RainMaker;
using UnityEngine;
using Xunit;

public class AmbientTests : GameTest
{
    static BaseRainScript Rain { get { return Find<BaseRainScript>(); } }

    /// <summary>
    /// Picks the first child AudioSource whose clip has the given name; First throws if nothing
    /// matches, so a renamed or missing clip fails the test at this call.
    /// </summary>
    static AudioSource Loop(string clip)
    {
        return Rain.GetComponentsInChildren<AudioSource>().First(s => s.clip != null && s.clip.name == clip);
    }

    public AmbientTests()
    {
        FrameLoop.LoadScene("GameScene");
        // Runs a single step so the loaded scene has been updated once before the test body reads
        // it.
        Scenes.Run(FrameLoop.Step);
    }

    [Fact]
    public void PalettesBlendToTheirColoursAndRainAndIlluminationSwings()
    {
        AmbientManager ambient = Find<AmbientManager>();
        Palette dry = ambient.palettes[1];
        // Waits for the illumination light to reach full intensity and then drop to about half,
        // allowing 6 seconds for each, which shows it swings between those bounds.
        RunUntil(() => ambient.illuminationLight.intensity > 0.99f, 6f);
        RunUntil(() => ambient.illuminationLight.intensity < 0.51f, 6f);
        // While rain is below 0.4 but not yet zero, the scene light must not equal the dry
        // palette. Once rain reaches exactly 0, every colour must equal the dry palette, so the
        // blend is tied to the rain level.
        RunUntil(() => Rain.RainIntensity < 0.4f, 60f);
        Assert.NotEqual(dry.lightColor, ambient.sceneLight.color);
        RunUntil(() => Rain.RainIntensity == 0f, 6f);
        Assert.Equal(dry.lightColor, ambient.sceneLight.color);
        Assert.Equal(dry.overlay1Color, ambient.screenOverlay1.color);
        Assert.Equal(dry.overlay2Color, ambient.screenOverlay2.color);

        // Previewing palette 0 sets the light to white and leaves rain at zero at once, with no
        // frames stepped.
        ambient.PreviewPalette(ambient.palettes[0]);
        Assert.Equal(Color.white, ambient.sceneLight.color);
        Assert.Equal(0f, Rain.RainIntensity);
    }

    [Fact]
    public void RainSoundFollowsTheIntensityAndSpaceFlipsRainAndWind()
    {
        // With default settings, after 3 seconds the medium rain loop is expected near half volume
        // while the heavy and wind loops stay silent.
        Scenes.Run(3f);
        Assert.True(Rain.RainFallParticleSystem.isPlaying);
        Assert.InRange(Loop("RainMedium").volume, 0.4f, 0.5f);
        Assert.False(Loop("RainHeavy").isPlaying);
        Assert.False(Loop("Wind").isPlaying);

        // Each Space added to Input.keysDown flips the weather. The first press gives no rain with
        // wind on and the rain sound faded below 0.05. The second gives full rain with wind off.
        // The wind loop stays stopped while rain is zero and is heard here only after rain is full
        // and EnableWind is set.
        Input.keysDown.Add(KeyCode.Space);
        Scenes.Run(3f);
        Assert.Equal(0f, Rain.RainIntensity);
        Assert.True(Rain.EnableWind);
        Assert.False(Rain.RainFallParticleSystem.isPlaying);
        Assert.True(Loop("RainMedium").volume < 0.05f);
        Assert.False(Loop("Wind").isPlaying);

        Input.keysDown.Add(KeyCode.Space);
        Scenes.Run(3f);
        Assert.Equal(1f, Rain.RainIntensity);
        Assert.False(Rain.EnableWind);
        Assert.InRange(Loop("RainHeavy").volume, 0.8f, 1f);
        Rain.EnableWind = true;
        Scenes.Run(FrameLoop.Step);
        Assert.True(Loop("Wind").isPlaying);

        // Setting the Sound preference to 0 mid-run should pull the heavy loop down to 0.02 or
        // less within 0.1 seconds, without reloading the scene.
        PlayerPrefs.SetInt("Sound", 0);
        Scenes.Run(0.1f);
        Assert.True(Loop("RainHeavy").volume <= 0.02f);
    }

    [Fact]
    public void BoltsStrikeOnlyInRainFlickeringTheLightUntilTheyComplete()
    {
        // The bolt flickers the camera's child light, which is expected back at exactly 1 once no
        // bolt remains.
        Light light = Camera.main.GetComponentInChildren<Light>();
        LightningController lightning = Find<LightningController>();
        lightning.ShowFirstLightning();
        Scenes.Run(FrameLoop.Step);
        LightningBolt bolt = Find<LightningBolt>();
        // ShowFirstLightning should produce a 33-point line starting at firstLightningStartPos,
        // with a Thunder clip recorded in AudioSource.played.
        Assert.Equal(33, bolt.GetComponent<LineRenderer>().positionCount);
        Assert.Equal(Game.firstLightningStartPos.position, bolt.GetComponent<LineRenderer>().GetPosition(0));
        Assert.Contains(AudioSource.played, n => n.StartsWith("Thunder"));
        Scenes.Run(0.1f);
        Assert.NotEqual(1f, light.intensity);

        RunUntil(() => Find<LightningBolt>() == null, 2f);
        Assert.Equal(1f, light.intensity);

        // With rain at zero, the requested strike does not appear for 10 seconds, yet it appears
        // within one step once rain returns. This shows the request is held rather than dropped.
        Rain.RainIntensity = 0f;
        lightning.ShowFirstLightning();
        Scenes.Run(10f);
        Assert.Null(Find<LightningBolt>());
        Rain.RainIntensity = 0.5f;
        Scenes.Run(FrameLoop.Step);
        Assert.NotNull(Find<LightningBolt>());
    }

    [Fact]
    public void MovingSceneryPlaysAsTheRunnerPasses()
    {
        // Starts a run without the intro and makes the runner invincible, so the run lasts until
        // the searched scenery blocks arrive.
        Game.StartGame(false);
        Player.isInvincible = true;
        Rotator rotator = null;
        RunUntil(() => (rotator = Level.GetComponentInChildren<Rotator>()) != null, 60f);
        Transform block = rotator.transform.parent;
        Vector3 start = rotator.transform.localPosition;
        Scenes.Run(0.5f);
        // After 0.5 s the rotator should sit one unit higher, and its z rotation should equal
        // Time.time times 360, to the given decimal places.
        Assert.Equal(start.y + 1, rotator.transform.localPosition.y, 2);
        Assert.Equal(Time.time * 360, rotator.transform.localRotation.eulerAngles.z, 1);

        DecorationAnim decoration = block.GetComponentInChildren<DecorationAnim>();
        Transform sparks = block.GetComponentInChildren<ParticlesActivator>().transform.GetChild(0);
        Assert.False(sparks.gameObject.activeSelf);
        // The decoration's Show flag, the sparks' particle system and the Swing sound are awaited
        // in that order, each with its own time limit.
        RunUntil(() => Trigger(decoration, "Show"), 3f);
        RunUntil(() => sparks.GetComponent<ParticleSystem>().isPlaying, 2f);
        RunUntil(() => AudioSource.played.Contains("Swing"), 2f);
        AudioSource swing = block.GetComponentInChildren<Pendulum>().GetComponent<AudioSource>();
        // Muting through PlayerPrefs should reach the pendulum's swing volume within one step.
        PlayerPrefs.SetInt("Sound", 0);
        Scenes.Run(FrameLoop.Step);
        Assert.Equal(0f, swing.volume);
        RunUntil(() => Trigger(decoration, "Reset"), 5f);

        Platform platform = null;
        RunUntil(() => (platform = Level.GetComponentInChildren<Platform>()) != null, 60f);
        // Both bounds start at 6. Over 75 sampled steps, min can only reach 5 if the platform
        // moves there, and max staying at 6 shows it travels between 5 and 6 on local x.
        float min = 6, max = 6;
        for (int i = 0; i < 75; i++)
        {
            Scenes.Run(FrameLoop.Step);
            min = System.Math.Min(min, platform.transform.localPosition.x);
            max = System.Math.Max(max, platform.transform.localPosition.x);
        }
        Assert.Equal(5f, min, 2);
        Assert.Equal(6f, max, 2);

        GlassAnim glass = null;
        RunUntil(() => (glass = Level.GetComponentInChildren<GlassAnim>()) != null, 60f);
        // Once found, the glass should break and record its Glass sound within 8 seconds.
        RunUntil(() => Trigger(glass, "Break"), 8f);
        Assert.Contains("Glass", AudioSource.played);
    }
}
