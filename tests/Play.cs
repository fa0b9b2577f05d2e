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
        GameManager.isFullVersion = false;
        GameServices.KillAd();
        Player.log.Clear();
        Player.buildScene = Scenes.Build;
        Load("MainMenu");
    }

    public static void Wait(float seconds) { Player.Run(seconds); }

    public static void Until(Func<bool> done, float seconds = 120)
    {
        for (float t = 0; !done(); t += Player.step)
        {
            Assert.True(t < seconds, "timed out");
            Player.Frame();
        }
        Player.Frame();
    }

    public static void Load(string scene)
    {
        Player.Load(scene);
        Player.Frame();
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
    public static Game NewGame(int level = 1, bool fromMenu = true)
    {
        if (fromMenu)
        {
            Click("New Game");
            Wait(1);
        }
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

    /// <summary>
    /// A tap in the middle of a rectangle that OnGUI measures from the top of the screen.
    /// </summary>
    public static void Tap(float x, float y, float width, float height)
    {
        Press(new Vector2(x + width / 2, Screen.height - y - height / 2));
        Release();
    }

    public static Vector3 ScreenPoint(Letter l) { return Camera.main.WorldToScreenPoint(l.letterCube.transform.position); }

    public static void DragAcross(IEnumerable<Letter> letters) { Drag(letters.Select(l => PickPoint(l).Value).ToArray()); }

    /// <summary>
    /// A point on the screen where the pointer picks the letter's cube, or none.
    /// </summary>
    public static Vector3? PickPoint(Letter l)
    {
        if (l.letterCube == null)
        {
            return null;
        }
        Vector3[] offsets = { Vector3.zero, Vector3.left, Vector3.right, Vector3.down, Vector3.up, Vector3.forward, Vector3.back };
        foreach (Vector3 offset in offsets)
        {
            Vector3 p = Camera.main.WorldToScreenPoint(l.letterCube.transform.position + Game.rootObject.transform.rotation * offset * 0.4f);
            if (Physics.Raycast(Camera.main.ScreenPointToRay(p), out RaycastHit hit, 10000, ~(1 << Game.objectCubesLayer)) && hit.collider.gameObject == l.letterCube.gameObject)
            {
                return p;
            }
        }
        return null;
    }

    public static bool Seen(Letter l) { return PickPoint(l) != null; }

    public static WordCube Cube(Game game)
    {
        return (WordCube)typeof(Game).GetField("wordCube", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(game);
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
    /// until the open side of a word faces the screen.
    /// </summary>
    public static Word SeenWord(Game game, Func<Word, bool> wanted = null)
    {
        Vector3 goal = Vector3.back;
        var blocked = new List<Word>();
        for (int turn = 0; turn < 300; turn++)
        {
            List<Word> words = Words(game).Where(wanted ?? (w => true)).ToList();
            Word word = words.FirstOrDefault(w => w.letters.All(Seen));
            if (word != null)
            {
                return word;
            }
            Word target = words.FirstOrDefault(w => !blocked.Contains(w) && OpenSide(w) != Vector3.zero);
            if (target == null)
            {
                blocked.Clear();
                continue;
            }
            Vector3 facing = Game.rootObject.transform.rotation * OpenSide(target);
            if (Vector3.Dot(facing, goal) > 0.98f)
            {
                blocked.Add(target);
                continue;
            }
            // A drag of d pixels turns the cube d degrees, then it coasts about d * d / 4 more.
            float angle = Mathf.Acos(Vector3.Dot(facing, goal)) * 180 / Mathf.PI;
            float step = Math.Max(2, 2 * (Mathf.Sqrt(1 + angle / 2) - 1));
            Vector3 middle = Letters(game).Select(ScreenPoint).Aggregate((a, b) => a + b) / game.cubes.Count;
            Vector2 press = new[] { new Vector2(middle.x, 5), new Vector2(middle.x, 715) }.FirstOrDefault(p => !Physics.Raycast(Camera.main.ScreenPointToRay(p), out RaycastHit hit));
            if (Mathf.Abs(facing.x) > Mathf.Abs(facing.y) || press == Vector2.zero)
            {
                Drag(new Vector2(1270, middle.y), new Vector2(1270 - Math.Sign(facing.x) * step, middle.y));
            }
            else
            {
                Drag(press, press - new Vector2(0, Math.Sign(facing.y) * step));
            }
            Wait(0.5f);
        }
        var ws = Words(game);
        throw new Exception("no word in view: " + string.Join(",", ws.Select(w => w.characters + ":" + w.letters.Count(Seen) + "/" + w.Length + " open " + OpenSide(w) + " facing " + (Game.rootObject.transform.rotation * OpenSide(w)) + (w.letters.Any(l => l.letterCube == null) ? "nocube" : ""))));
    }

    /// <summary>
    /// The direction, in the cube's own space, of a side where no shown letter covers the word.
    /// </summary>
    static Vector3 OpenSide(Word word)
    {
        Vector3[] sides = { Vector3.left, Vector3.right, Vector3.down, Vector3.up, Vector3.forward, Vector3.back };
        for (int side = 0; side < 6; side++)
        {
            if (word.letters.All(l => l.letterCube != null && Covering(l, side) == null))
            {
                return sides[side];
            }
        }
        return Vector3.zero;
    }

    static Letter Covering(Letter l, int side)
    {
        Letter next = l.GetAdjacentLetter(new Vector3(side / 2 == 0 ? side * 2 - 1 : 0, side / 2 == 1 ? side * 2 - 5 : 0, side / 2 == 2 ? side * 2 - 9 : 0));
        return next != null && next.letterCube != null && next.letterCube.isEnabled ? next : null;
    }

    /// <summary>
    /// Letters in view, in a straight line and partly filler, that spell a word of the lists that
    /// is not in the cube, starting new games until there are some.
    /// </summary>
    public static Letter[] BonusLetters(Game game)
    {
        for (int tries = 0; tries < 20; tries++)
        {
            var letters = Letters(game).Where(Seen).ToList();
            var words = Words(game);
            foreach (Letter first in letters)
            {
                for (int d = 0; d < 27; d++)
                {
                    var step = new Vector3(d % 3 - 1, d / 3 % 3 - 1, d / 9 - 1);
                    var line = new List<Letter> { first };
                    for (Letter l = first.GetAdjacentLetter(step); l != null && step != Vector3.zero && letters.Contains(l) && line.Count < 5; l = l.GetAdjacentLetter(step))
                    {
                        line.Add(l);
                        string s = new string(line.Select(x => x.letterChar).ToArray());
                        string found = string.Empty;
                        if (line.Count > 2 && Game.wordLists.ExistsBothWays(s, ref found) != 0 && !words.Any(w => w.Is(s)) && line.Any(x => x.words.Count == 0))
                        {
                            return line.ToArray();
                        }
                    }
                }
            }
            Load("MainMenu");
            game = NewGame();
        }
        throw new Exception("no bonus word in view");
    }
}
