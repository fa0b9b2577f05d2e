using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the game through the player as a person would: scenes loaded by name, frames run,
/// buttons clicked, the pointer pressed, moved and let go. Settings and saved games go to a new
/// folder for each test.
/// </summary>
static class Play
{
    public static void Start(bool helpSeen = true)
    {
        string folder = Path.Combine(Path.GetTempPath(), "wordcube-" + Guid.NewGuid());
        Environment.SetEnvironmentVariable("PLAYER_DATA_PATH", folder);
        if (helpSeen)
        {
            PlayerPrefs.SetInt("firsthelpdone", 1);
        }
        Time.timeScale = 1;
        GameManager.isGamePaused = GameManager.isShowingHelp = false;
        GameManager.wordCube = null;
        Player.log.Clear();
        Player.buildScene = Scenes.Build;
        Player.Load("MainMenu");
        Player.Frame();
    }

    public static void Wait(float seconds) { Player.Run(seconds); }

    public static void Until(Func<bool> done, float seconds = 120)
    {
        for (float t = 0; !done(); t += Player.step)
        {
            Assert.True(t < seconds, "timed out");
            Player.Frame();
        }
    }

    public static void Click(string name)
    {
        Assert.True(Player.Click(name), "no button " + name);
        Player.Frame();
    }

    public static string Text(string name) { return GameObject.Find(name).GetComponent<Text>().text; }

    public static bool Logged(string line) { return Player.log.Any(l => l.Contains(line)); }

    /// <summary>
    /// From the main menu to a built cube of that level, ready to play.
    /// </summary>
    public static Game NewGame(int level = 1)
    {
        Click("New Game");
        Wait(1);
        Click("Level " + level);
        Until(() => GameObject.Find("Word found") != null && Text("Word found").Contains("words to find"));
        Wait(1.5f);
        return UnityEngine.Object.FindObjectOfType<Game>();
    }

    public static void Press(Vector3 p) { Player.Press(p.x, p.y); Player.Frame(); }
    public static void Move(Vector3 p) { Player.Move(p.x, p.y); Player.Frame(); }
    public static void Release() { Player.Release(); Player.Frame(); }

    public static void Drag(params Vector3[] points)
    {
        Press(points[0]);
        foreach (Vector3 p in points.Skip(1))
        {
            Move(p);
        }
        Release();
    }

    public static Vector3 ScreenPoint(Letter l) { return Camera.main.WorldToScreenPoint(l.letterCube.transform.position); }

    public static void DragAcross(IEnumerable<Letter> letters) { Drag(letters.Select(ScreenPoint).ToArray()); }

    /// <summary>
    /// Whether the pointer on the letter's cube picks that cube.
    /// </summary>
    public static bool Seen(Letter l)
    {
        return l.letterCube != null && Physics.Raycast(Camera.main.ScreenPointToRay(ScreenPoint(l)), out RaycastHit hit, 10000, ~(1 << Game.objectCubesLayer))
            && hit.collider.gameObject == l.letterCube.gameObject;
    }

    public static List<Letter> Letters(Game game)
    {
        return game.cubes.Select(c => c.GetComponent<LetterCube>().letter).Where(l => l != null).ToList();
    }

    public static List<Word> Words(Game game)
    {
        return Letters(game).SelectMany(l => l.words).Distinct().ToList();
    }

    /// <summary>
    /// A word of the cube whose every letter the pointer can reach, turning the cube by dragging
    /// beside it until there is one.
    /// </summary>
    public static Word SeenWord(Game game)
    {
        for (int turn = 0; turn < 40; turn++)
        {
            Word word = Words(game).FirstOrDefault(w => w.letters.All(Seen));
            if (word != null)
            {
                return word;
            }
            Drag(new Vector2(1100, 360), new Vector2(1080, 360), new Vector2(1060, 360), new Vector2(1040, 360));
            Wait(1);
        }
        throw new Exception("no word in view");
    }
}
