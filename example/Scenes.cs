/*
 * Builds the intro and game scenes in code and drives them frame by frame for the console program.
 * Setup must come first: it resets the frame loop, seeds the random generator and registers
 * BuildIntro and BuildGame as the loaders that FrameLoop.LoadScene calls by scene name. The build
 * methods assemble objects through Make and the small helpers, and record each clickable button in
 * the buttons table under its command word. Run advances frames and fires the periodic animation
 * events, while Click and Press turn commands into input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DigitalRuby.RainMaker;

/// <summary>
/// The host's part: builds the intro and game scenes as the scene files would hold them (art left
/// blank), runs frames, and plays the animation events and button clicks that the scripts answer.
/// </summary>
public static class Scenes
{
    // Button clicks by command: a click reaches its handler only while the button shows and is enabled.
    public static readonly Dictionary<string, (Button button, Action click)> buttons = new Dictionary<string, (Button, Action)>();
    // The HUD panel, tap to continue, pause menu, continue menu and finish screen.
    public static GameObject[] menus;
    /// <summary>
    /// The layer given to block floors and the platform, which are the only colliders the player's
    /// ground mask accepts.
    /// </summary>
    public const int GroundLayer = 8;
    /// <summary>
    /// Parent of every template in the game scene. BuildGame sets it before Block and the other
    /// helpers create children under it.
    /// </summary>
    static Transform prefabs;

    // A fresh program: the same seed plays the same run.
    public static void Setup(int seed)
    {
        FrameLoop.Reset();
        UnityEngine.Random.InitState(seed);
        // Buttons from an earlier build are dropped, so commands reach only the buttons of scenes
        // built after this call.
        buttons.Clear();
        FrameLoop.scenes["IntroScene"] = BuildIntro;
        FrameLoop.scenes["GameScene"] = BuildGame;
    }

    // The intro animation's events: the thunder, then the game scene, loading behind, takes over.
    public static void PlayIntro()
    {
        FrameLoop.LoadScene("IntroScene");
        IntroGameLoad intro = UnityEngine.Object.FindObjectOfType<IntroGameLoad>();
        // The waits stand in for the intro clip's timeline: half a second before the thunder
        // event, then a further second before the game scene loads.
        Run(0.5f);
        intro.PlayLighningSound();
        Run(1f);
        intro.LoadMainMenu();
        // One more frame lets the loaded game scene take over before control returns.
        Run(FrameLoop.Step);
    }

    // The main menu's play animation: the first bolt, the start, and the umbrella opening.
    public static void Play()
    {
        LightningController lightning = UnityEngine.Object.FindObjectOfType<LightningController>();
        lightning.ShowFirstLightning();
        // Half a second of frames passes between the first bolt and the start. Then two seconds
        // pass before EnableOffScreenDeath is called, so that rule is off during the opening.
        Run(0.5f);
        lightning.StartGame();
        Run(2f);
        lightning.EnableOffScreenDeath();
    }

    // Frames, with the clips' events on a beat of one second: the axes swing, the pendulums sound
    // and the particles play.
    public static void Run(float seconds)
    {
        // The frame count is seconds divided by FrameLoop.Step, rounded to the nearest whole
        // number, so zero or negative seconds run no frame.
        for (int i = 0; i < Mathf.RoundToInt(seconds / FrameLoop.Step); i++)
        {
            FrameLoop.Frame();
            // Uses the global Time.frameCount rather than the loop index, so the beat stays steady
            // across separate Run calls instead of restarting with each command.
            if (Time.frameCount % 50 != 0)
                continue;
            LevelManager level = UnityEngine.Object.FindObjectOfType<LevelManager>();
            // The intro scene has no LevelManager, so no events fire there.
            if (level == null)
                continue;
            // Only Hit-type enemies swing, so the bomb enemy never gets this event.
            foreach (Enemy axe in level.GetComponentsInChildren<Enemy>().Where(e => e.enemyType == Enemy.EnemyType.Hit))
                axe.SwingAxe();
            foreach (Pendulum pendulum in level.GetComponentsInChildren<Pendulum>())
                pendulum.PlaySwing();
            foreach (ParticlesActivator particles in level.GetComponentsInChildren<ParticlesActivator>())
                particles.ShowParticles();
        }
    }

    // Holds the Vertical axis for one frame: 1 up, -1 down.
    public static void Press(float vertical)
    {
        Input.axes["Vertical"] = vertical;
        Run(FrameLoop.Step);
    }

    public static bool Click(string command)
    {
        // Returns false only for a word with no registered button, which Program treats as
        // unknown.
        if (!buttons.TryGetValue(command, out var button))
            return false;
        // As in a real UI, a button inside a hidden menu, or a disabled one, does nothing.
        if (button.button.gameObject.activeInHierarchy && button.button.enabled)
            button.click();
        return true;
    }

    static void BuildIntro()
    {
        MainCamera();
        GameObject thunderObj = Make("Thunder");
        // The thunder AudioSource waits to be played explicitly. The IntroThunder on the same
        // object is handed to IntroGameLoad as its thunderSound.
        AudioSource thunderAudio = thunderObj.AddComponent<AudioSource>();
        thunderAudio.clip = Clip("IntroThunder", 3f);
        thunderAudio.playOnAwake = false;
        Make("IntroGameLoad").AddComponent<IntroGameLoad>().thunderSound = thunderObj.AddComponent<IntroThunder>();
    }

    static void BuildGame()
    {
        GameObject prefabHolder = Make("Prefabs");
        // The template holder is inactive, so blocks, coins and effects under it stay out of play,
        // and only copies made from them run.
        prefabHolder.SetActive(false);
        prefabs = prefabHolder.transform;

        Make("Light", MainCamera().transform).AddComponent<Light>();

        GameObject managers = Make("GameManager");
        GameManager game = managers.AddComponent<GameManager>();
        SoundManager sound = managers.AddComponent<SoundManager>();
        sound.sfxAudio = managers.AddComponent<AudioSource>();
        sound.playerAudio = managers.AddComponent<AudioSource>();
        // Eleven effect clips in a fixed order, each half a second long.
        sound.clips = "Button Hit Pickup OneUp Glass Jump Slide Die Fall Running UmbrellaOpen".Split(' ').Select(n => Clip(n, 0.5f)).ToArray();
        sound.thunderClips = new[] { Clip("Thunder1", 2f), Clip("Thunder2", 2f) };
        // Lowers the spacing between one-up offers from the default of 100 to 40 metres of score,
        // so a short run meets one.
        game.oneUpSpawnAtScore = 40;
        managers.AddComponent<AdsScript>();

        // SceneryBlock looks LevelManager and the player up from their common root.
        Transform world = Make("World").transform;
        GameObject levelObj = Make("LevelManager", world);
        game.levelManager = levelObj.AddComponent<LevelManager>();
        // The level's animator carries MoonIntro and MoonOutro triggers, the same names as the
        // trigger tags in the moon block.
        Anim(levelObj, "", "", "MoonIntro MoonOutro Reset");
        // The start, city and park layers get a block count of 2 and the moon layer 1, all at
        // parallax 1. Background and Fog pass 0 and so become endless, with parallax 0.5 and 1.5.
        Layer(levelObj, "StartLayer", 1f, 2, false, Block("Start", true));
        Layer(levelObj, "CityLayer", 1f, 2, false, ObstacleBlock(), EnemyBlock());
        Layer(levelObj, "ParkLayer", 1f, 2, false, OneUpBlock(), ParkBlock());
        Layer(levelObj, "MoonLayer", 1f, 1, true, MoonBlock());
        Layer(levelObj, "Background", 0.5f, 0, false, Block("Hills", false));
        Layer(levelObj, "Fog", 1.5f, 0, false, Block("Mist", false));

        // The coin template is tagged Pickup and has a half-unit trigger box. PickupManager
        // receives it as the template it copies.
        GameObject coin = Make("Coin", prefabs, 0, 0, "Pickup");
        Box(coin, 0.5f, 0.5f, true);
        Anim(coin, "", "", "PickedUp Anim Reset");
        coin.AddComponent<SpriteRenderer>();
        Make("PickupManager", levelObj.transform).AddComponent<PickupManager>().pickupPrefab = coin;
        GameObject explosion = Make("Explosion", prefabs);
        Anim(explosion, "", "", "Explode Reset");
        explosion.AddComponent<SpriteRenderer>();
        Make("EffectsManager", levelObj.transform).AddComponent<EffectsManager>().obstacleHitPrefabs = new[] { explosion };
        FBLeaderboardPosManager leaderboard = Make("Leaderboard", levelObj.transform).AddComponent<FBLeaderboardPosManager>();
        // The marker template is raised 3 units, and the leaderboard uses three scores: 50, 100
        // and 200.
        leaderboard.markerPrefab = Make("Marker", prefabs, 0, 3);
        leaderboard.markerPrefab.AddComponent<SpriteRenderer>();
        leaderboard.scores = new List<int> { 50, 100, 200 };

        GameObject ghost = Make("Ghost", prefabs);
        ghost.AddComponent<SpriteRenderer>();
        ghost.AddComponent<FaderScriptLevels>();
        // The player starts at x = -8 with gravity scale 0, and the companion at x = -9 with scale
        // 1. Both use the same ghost template as their fader.
        PlayerControl player = game.player = Runner("Player", world, -8, 0f).AddComponent<PlayerControl>();
        // The ground probe is the runner's first child, because Runner creates it first.
        player.groundPos = player.transform.GetChild(0);
        player.fader = ghost;
        // 1 << 8 is 256, so ground checks see only layer 8 and ignore the runners on layer 9.
        player.groundMask = 1 << GroundLayer;
        // The wall-hit point is half a unit ahead of the player's centre.
        player.wallHitPos = Make("WallHitPos", player.transform, 0.5f, 0).transform;
        player.deathParticles = Make("DeathParticles", prefabs).AddComponent<ParticleSystem>().transform;
        player.friend = Runner("Friend", world, -9, 1f).AddComponent<Friend>();
        player.friend.groundPos = player.friend.transform.GetChild(0);
        player.friend.fader = ghost;
        // The start point is at x = -8, where the player is built.
        game.playerStartPoint = Make("PlayerStart", world, -8, 0).transform;
        game.firstLightningStartPos = Make("FirstLightningStart", world, -5, 8).transform;

        GameObject ambientObj = Make("Ambient");
        AmbientManager ambient = ambientObj.AddComponent<AmbientManager>();
        ambient.sceneLight = Make("SceneLight", ambientObj.transform).AddComponent<Light>();
        ambient.illuminationLight = Make("Illumination", ambientObj.transform).AddComponent<Light>();
        ambient.illuminationLight.intensity = 0.5f;
        ambient.screenOverlay1 = Make("Overlay1", ambientObj.transform).AddComponent<SpriteRenderer>();
        ambient.screenOverlay2 = Make("Overlay2", ambientObj.transform).AddComponent<SpriteRenderer>();
        // There are two palettes: a default one and a bluish one with black and green overlays
        // that turns rain off.
        ambient.palettes = new List<Palette> { new Palette(), new Palette { lightColor = new Color(0.4f, 0.4f, 0.7f), overlay1Color = Color.black, overlay2Color = Color.green, rain = false } };
        GameObject rainObj = Make("Rain");
        BaseRainScript rain = ambient.rain = rainObj.AddComponent<BaseRainScript>();
        rain.RainFallParticleSystem = Make("RainParticles", rainObj.transform).AddComponent<ParticleSystem>();
        rain.RainSoundLight = Clip("RainLight", 5f);
        rain.RainSoundMedium = Clip("RainMedium", 5f);
        rain.RainSoundHeavy = Clip("RainHeavy", 5f);
        rain.WindSound = Clip("Wind", 5f);
        // The spacebar demo script is pointed at the same rain whose intensity Status reports.
        rainObj.AddComponent<DemoScriptStartRainOnSpaceBar>().RainScript = rain;
        LightningController lightning = Make("Lightning").AddComponent<LightningController>();
        lightning.rain = rain;
        // The bolt template carries the LineRenderer that LightningBolt.Initialize fetches.
        lightning.BoltPrefab = Make("Bolt", prefabs);
        lightning.BoltPrefab.AddComponent<LineRenderer>();
        lightning.BoltPrefab.AddComponent<LightningBolt>();

        Transform canvas = Make("Canvas").transform;
        game.ingameHUD = Make("HUD", canvas).AddComponent<IngameHUD>();
        IngameHUD hud = game.ingameHUD;
        hud.inGameHUDPanel = Make("HUD Panel", hud.transform);
        hud.score = Make("Score", hud.inGameHUDPanel.transform).AddComponent<Text>();
        hud.money = Make("Money", hud.inGameHUDPanel.transform).AddComponent<Text>();
        // Each AddButton registers a command word. Jump, slide and pause live in the HUD panel, so
        // they work only while it shows.
        AddButton(hud.inGameHUDPanel, "jump", hud.OnJump);
        AddButton(hud.inGameHUDPanel, "slide", hud.OnSlide);
        AddButton(hud.inGameHUDPanel, "pause", hud.OnPause);
        // The tap-to-continue, pause, continue and finish menus start hidden, so their buttons
        // ignore clicks until a script shows them.
        hud.tapToContinue = Hidden("TapToContinue", hud.transform);
        AddButton(hud.tapToContinue, "tap", hud.OnContinue);
        hud.pauseMenu = Hidden("PauseMenu", canvas).AddComponent<PauseMenu>();
        AddButton(hud.pauseMenu.gameObject, "resume", hud.pauseMenu.OnResume);

        GameObject screenFade = Make("ScreenFade", canvas);
        // The fade overlay starts fully transparent.
        screenFade.AddComponent<Image>().color = Color.clear;
        ContinueMenu continueMenu = game.continueMenu = Hidden("ContinueMenu", canvas).AddComponent<ContinueMenu>();
        continueMenu.screenFade = screenFade;
        // The ad and pay buttons are also handed to ContinueMenu as fields, while finish is
        // registered only as a command.
        continueMenu.watchAdToContinue = AddButton(continueMenu.gameObject, "ad", continueMenu.OnWatchAd);
        continueMenu.payToContinue = AddButton(continueMenu.gameObject, "pay", continueMenu.OnContinue);
        AddButton(continueMenu.gameObject, "finish", continueMenu.OnFinish);
        continueMenu.timer = Make("Timer", continueMenu.transform).AddComponent<Text>();
        continueMenu.currentScoreText = Make("CurrentScore", continueMenu.transform).AddComponent<Text>();
        continueMenu.priceText = Make("Price", continueMenu.transform).AddComponent<Text>();
        continueMenu.moneyText = Make("Money", continueMenu.transform).AddComponent<Text>();
        game.finishScreen = Hidden("FinishScreen", canvas);
        // Restart starts a run with no intro, so StartGame switches off-screen death on at once.
        AddButton(game.finishScreen, "restart", () => GameManager.Game.StartGame(false));
        // This order and these names are what Status prints in menus=[...], with only the active
        // menus listed.
        menus = new[] { hud.inGameHUDPanel, hud.tapToContinue, hud.pauseMenu.gameObject, continueMenu.gameObject, game.finishScreen };
    }

    static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, string tag = "Untagged")
    {
        // The tag is set at construction. With a null parent the object sits at the root, where
        // its local position is its world position.
        var go = new GameObject(name) { tag = tag };
        go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    static GameObject Hidden(string name, Transform parent)
    {
        GameObject go = Make(name, parent);
        // The object is hidden right after creation, so any components added to it later sit on an
        // inactive object until it is shown.
        go.SetActive(false);
        return go;
    }

    static GameObject MainCamera()
    {
        // Tagged MainCamera so Camera.main finds it, and placed at z = -10, in front of the
        // objects built at z = 0.
        GameObject cam = Make("Main Camera", null, 0, 0, "MainCamera");
        cam.transform.position = new Vector3(0, 0, -10);
        cam.AddComponent<Camera>();
        Anim(cam, "", "", "");
        return cam;
    }

    static BoxCollider2D Box(GameObject go, float width, float height, bool trigger)
    {
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return box;
    }

    static AudioClip Clip(string name, float length)
    {
        return new AudioClip { name = name, length = length };
    }

    // An Animator whose controller holds the named float, bool and trigger parameters.
    static Animator Anim(GameObject go, string floats, string bools, string triggers)
    {
        var parameters = new List<AnimatorControllerParameter>();
        // Each space-separated name becomes one parameter of the paired type, and an empty string
        // adds none. For example, the coin's "PickedUp Anim Reset" gives three Trigger parameters.
        foreach (var (names, type) in new[] { (floats, AnimatorControllerParameterType.Float), (bools, AnimatorControllerParameterType.Bool), (triggers, AnimatorControllerParameterType.Trigger) })
            parameters.AddRange(names.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(n => new AnimatorControllerParameter { name = n, type = type }));
        Animator anim = go.AddComponent<Animator>();
        anim.runtimeAnimatorController = new RuntimeAnimatorController { parameters = parameters.ToArray() };
        return anim;
    }

    static Button AddButton(GameObject parent, string command, Action click)
    {
        GameObject go = Make(command, parent.transform);
        go.AddComponent<CanvasGroup>();
        Button button = go.AddComponent<Button>();
        // The indexer overwrites, so a later button with the same command word would take the
        // command over.
        buttons[command] = (button, click);
        return button;
    }

    // The runner and its companion: a body, a collider, a ground probe (the first child) and one
    // set of animator parameters, since the runner takes the companion's controller on a takeover.
    static GameObject Runner(string name, Transform world, float x, float gravityScale)
    {
        GameObject go = Make(name, world, x, 0);
        go.layer = 9;
        // The probe sits at y = -0.8, the bottom edge of the 1.6-high box added below.
        Make("GroundPos", go.transform, 0, -0.8f);
        Anim(go, "ySpeed RunSpeed", "Intro Slide IsGrounded Blink", "Reset PlayIntro Die");
        go.AddComponent<Rigidbody2D>().gravityScale = gravityScale;
        Box(go, 0.8f, 1.6f, false);
        go.AddComponent<SpriteRenderer>().sprite = new Sprite();
        return go;
    }

    static void Layer(GameObject level, string name, float parallax, int blockCount, bool moon, params SceneryBlock[] blocks)
    {
        SceneryLayer layer = Make(name, level.transform).AddComponent<SceneryLayer>();
        layer.parallaxSpeed = parallax;
        // A block count of 0 marks the layer as endless.
        layer.isInfinite = blockCount == 0;
        layer.blockCount = blockCount;
        layer.isMoonLevel = moon;
        layer.blockPrefabs = blocks.ToList();
    }

    // A block prefab 16 wide; one with ground also has three coins and a safe point.
    static SceneryBlock Block(string name, bool ground)
    {
        GameObject go = Make(name, prefabs);
        SceneryBlock block = go.AddComponent<SceneryBlock>();
        go.AddComponent<SpriteRenderer>();
        if (!ground)
            return block;
        // The floor box is 1 high and centred at y = -2.5, so its top is at y = -2. The hazards
        // placed at y = -1.5 and -1.75 stand on it.
        GameObject floor = Make("Ground", go.transform, 0, -2.5f);
        floor.layer = GroundLayer;
        Box(floor, 16, 1, false);
        block.pickupsHolder = Make("Pickups", go.transform);
        // Coins at x = -6, -5 and -4, at y = -1.
        for (int i = 0; i < 3; i++)
            Make("Coin" + i, block.pickupsHolder.transform, -6 + i, -1).AddComponent<Pickup>();
        block.safePointsHolder = Make("SafePoints", go.transform).transform;
        // One safe point at the block's origin. GameManager.Continue restarts the player at the
        // level's next safe point.
        Make("SafePoint", block.safePointsHolder, 0, 0).AddComponent<SafePoint>();
        return block;
    }

    static GameObject Trigger(string name, Transform parent, float x, float y, string tag, float width = 1, float height = 1)
    {
        GameObject go = Make(name, parent, x, y, tag);
        Box(go, width, height, true);
        return go;
    }

    static SceneryBlock ObstacleBlock()
    {
        SceneryBlock block = Block("Obstacles", true);
        // The Obstacle and Glass tags tell the two hazards apart. The glass also gets the Break
        // trigger that GlassAnim fires.
        Trigger("Obstacle", block.transform, 0, -1.5f, "Obstacle").AddComponent<SpriteRenderer>();
        GameObject glass = Trigger("Glass", block.transform, 5, -1.5f, "Glass");
        Anim(glass, "", "", "Break");
        glass.AddComponent<GlassAnim>();
        return block;
    }

    static SceneryBlock EnemyBlock()
    {
        SceneryBlock block = Block("Enemies", true);
        Enemy bomb = Trigger("Bomb", block.transform, -2, 2.5f, "Enemy", 0.8f, 0.8f).AddComponent<Enemy>();
        // The axe itself has no collider. Its blade, 2.5 units below the handle, is the
        // Enemy-tagged trigger.
        Enemy axe = Make("Axe", block.transform, 3, 3).AddComponent<Enemy>();
        axe.enemyType = Enemy.EnemyType.Hit;
        Trigger("Blade", Make("Handle", axe.transform).transform, 0, -2.5f, "Enemy", 1, 0.5f);
        foreach (Enemy enemy in new[] { bomb, axe })
        {
            Anim(enemy.gameObject, "", "", "Explode Stop Reset");
            enemy.idle = Clip(enemy.name + "Idle", 1f);
            enemy.hit = Clip(enemy.name + "Hit", 0.5f);
            AudioSource audio = enemy.gameObject.AddComponent<AudioSource>();
            audio.clip = enemy.idle;
            // The bomb's idle sound loops from the start. The axe's idle clip is set but does not
            // play on awake.
            audio.loop = enemy == bomb;
            audio.playOnAwake = enemy == bomb;
        }
        // The spikes span y = -2 to -1.5, standing on the floor top.
        Trigger("Spikes", block.transform, 6, -1.75f, "Death", 1, 0.5f);
        return block;
    }

    static SceneryBlock OneUpBlock()
    {
        SceneryBlock block = Block("OneUp", true);
        GameObject oneUp = Make("OneUp", block.transform, 0, -1);
        Anim(Trigger("OneUpTrigger", oneUp.transform, 0, 0, "OneUp"), "", "", "Anim PickedUp");
        oneUp.AddComponent<OneUp>();
        // The companion's slide and jump triggers stand 4 units on either side of the one-up.
        Trigger("FriendSlide", block.transform, -4, -1.5f, "FriendSlide");
        Trigger("FriendJump", block.transform, 4, -1.5f, "FriendJump");
        // The platform is on GroundLayer, so the runner can stand on it 2 units up.
        GameObject platform = Make("Platform", block.transform, 6, 2);
        platform.layer = GroundLayer;
        Box(platform, 2, 0.3f, false);
        platform.AddComponent<Platform>();
        return block;
    }

    static SceneryBlock ParkBlock()
    {
        SceneryBlock block = Block("Park", true);
        GameObject rotator = Make("Rotator", block.transform, -4, 2);
        rotator.AddComponent<AudioSource>().clip = Clip("Whirr", 2f);
        rotator.AddComponent<Rotator>().movement = Rotator.Movement.UpDown;
        GameObject pendulum = Make("Pendulum", block.transform, 0, 3);
        AudioSource swing = pendulum.AddComponent<AudioSource>();
        swing.clip = Clip("Swing", 0.5f);
        // The swing sound waits for Pendulum.PlaySwing, which Run calls on each beat.
        swing.playOnAwake = false;
        pendulum.AddComponent<Pendulum>();
        GameObject decoration = Make("Decoration", block.transform, 4, 0);
        decoration.AddComponent<SpriteRenderer>();
        Anim(decoration, "", "", "Show Reset");
        decoration.AddComponent<DecorationAnim>();
        GameObject particles = Make("Particles", block.transform, 6, 2);
        Make("Sparks", particles.transform).AddComponent<ParticleSystem>();
        // ParticlesActivator sits on the parent of the ParticleSystem, and Run calls ShowParticles
        // on each beat.
        particles.AddComponent<ParticlesActivator>();
        return block;
    }

    static SceneryBlock MoonBlock()
    {
        SceneryBlock block = Block("Moon", true);
        // Two 4-high triggers near the block edges, at x = -7 and 7, tagged for the start and end
        // of the moon phase.
        Trigger("MoonIntro", block.transform, -7, 0, "MoonIntro", 1, 4);
        Trigger("MoonOutro", block.transform, 7, 0, "MoonOutro", 1, 4);
        return block;
    }
}
