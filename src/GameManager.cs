using UnityEngine;

/// <summary>
/// The game scene's hub: game state, score and money, and the start, death and continue of a run.
/// Every script reaches it through GameManager.Game.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager Game;

    public PlayerControl player;
    public LevelManager levelManager;
    public IngameHUD ingameHUD;
    public ContinueMenu continueMenu;
    public GameObject finishScreen;
    public Transform playerStartPoint;
    public Transform firstLightningStartPos;

    [HideInInspector] public bool offScreenDeath;
    [HideInInspector] public int lastOneUpSpawn;
    // Metres of score between two one-up offers.
    public int oneUpSpawnAtScore = 100;

    public bool IsPaused { get; set; }
    public bool IsGameOver { get; set; }
    public bool PlayerJumped { get; set; }
    public bool PlayerHitObstacle { get; set; }
    public bool FastRestart { get; set; }
    public int ContinueCounter { get; set; }
    public int LastScore { get; private set; }

    public int InProgressScore
    {
        get { return (int)levelManager.TotalDistance; }
    }

    public float MaxSpeed
    {
        get { return levelManager.maxWorldScrollSpeed; }
    }

    public float CurrentSpeed
    {
        get { return levelManager.CurrentSpeed; }
    }

    // Coins are kept in PlayerPrefs so they last between runs.
    public int Money
    {
        get { return PlayerPrefs.GetInt("Money", 0); }
        set { PlayerPrefs.SetInt("Money", value); }
    }

    void Awake()
    {
        Game = this;
        // The world stands until the intro's landing (PlayerControl.FixedUpdate) clears this.
        IsGameOver = true;
    }

    public void StartGame(bool playIntro)
    {
        finishScreen.SetActive(false);
        IsPaused = false;
        IsGameOver = playIntro;
        offScreenDeath = false;
        lastOneUpSpawn = 0;

        // The player comes first, so blocks that wake in LevelManager.Restart find it active.
        player.Restart(playerStartPoint.position, !playIntro, false);
        levelManager.Restart();

        if (playIntro)
        {
            player.StartPlayerIntro();
        }
        else
        {
            EnableOffScreenDeath();
        }
    }

    public void EnableOffScreenDeath()
    {
        offScreenDeath = true;
    }

    public void Jump()
    {
        if (player.Jump())
        {
            PlayerJumped = true;
            levelManager.IncreaseSpeed();
        }
    }

    public void Slide()
    {
        player.Slide();
    }

    public void PickedUp(GameObject pickup)
    {
        levelManager.PickedUp(pickup);
    }

    public void HitObstacle(Transform obstacle)
    {
        PlayerHitObstacle = true;
        levelManager.PlayerHitObstacle(obstacle);
    }

    public void MoonLevelPhase(bool intro)
    {
        levelManager.MoonLevel(intro);
    }

    public void OneUpSpawned()
    {
        lastOneUpSpawn = InProgressScore;
    }

    public bool Pay(int price)
    {
        if (Money < price)
            return false;

        Money -= price;
        continueMenu.UpdateMoney();
        return true;
    }

    public void OnPlayerDeath()
    {
        IsGameOver = true;
        offScreenDeath = false;
        LastScore = InProgressScore;
        continueMenu.Activate();
    }

    // Invoked by name from ContinueMenu.
    void ShowTapToContinue()
    {
        ingameHUD.ShowTapToContinue();
    }

    void ShowFinishScreen()
    {
        finishScreen.SetActive(true);
    }

    public void Continue()
    {
        IsGameOver = false;
        // Off-screen death comes back when the invincibility that Restart starts ends.
        offScreenDeath = false;
        player.Restart(levelManager.NextSafePoint.position, FastRestart, true);
        FastRestart = false;
    }
}
