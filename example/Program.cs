/*
 * Drives the game from text: sets up a seeded run, plays the intro, then reads commands from
 * standard input until it ends. Each known command moves the simulated scene through Scenes (the
 * menu play, axis presses, key presses, timed waits or button clicks) and is echoed with a
 * one-line status snapshot. An unknown word prints the command list instead.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The start: plays the intro, then reads one command a line and prints what the game shows.
/// </summary>
public static class Program
{
    const string Commands = "play, up, down, space, jump, slide, pause, resume, tap, pay, ad, finish, restart, wait SECONDS";

    public static void Main()
    {
        Scenes.Setup(1);
        Scenes.PlayIntro();
        Console.WriteLine(Status());

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            float seconds;
            if (words[0] == "play")
                Scenes.Play();
            else if (words[0] == "up" || words[0] == "down")
                Scenes.Press(words[0] == "up" ? 1f : -1f);
            else if (words[0] == "space")
            {
                // Space is queued as a pressed key, and one frame runs so that scripts polling key
                // presses during that frame see it.
                Input.keysDown.Add(KeyCode.Space);
                Scenes.Run(FrameLoop.Step);
            }
            else if (words[0] == "wait" && words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                Scenes.Run(seconds);
            else if (!Scenes.Click(words[0]))
            {
                // Reached only when Click finds no button under the word. A known button that is
                // hidden or disabled still counts as handled, and the status is printed.
                Console.WriteLine("commands: " + Commands);
                continue;
            }
            Console.WriteLine(line.Trim() + ": " + Status());
        }
    }

    static string Status()
    {
        GameManager game = GameManager.Game;
        ContinueMenu menu = game.continueMenu;
        string menus = string.Join(",", Scenes.menus.Where(m => m.activeInHierarchy).Select(m => m.name));
        // Keeps at most the last six sounds played since the previous status. With fewer than six,
        // Skip gets a negative count and keeps them all. Clearing afterwards makes each status
        // report only new sounds.
        string sounds = string.Join(",", AudioSource.played.Skip(AudioSource.played.Count - 6));
        AudioSource.played.Clear();
        return string.Format(CultureInfo.InvariantCulture,
            "t={0:0.00} score={1} money={2} speed={3:0.0} paused={4} over={5} dead={6} menus=[{7}] timer={8} price={9} rain={10:0.00} sounds=[{11}]",
            Time.time, game.ingameHUD.score.text, game.ingameHUD.money.text, game.levelManager.CurrentSpeed, game.IsPaused, game.IsGameOver,
            game.player.isDead, menus, menu.timer.text, menu.priceText.text, UnityEngine.Object.FindObjectOfType<DigitalRuby.RainMaker.BaseRainScript>().RainIntensity, sounds);
    }
}
