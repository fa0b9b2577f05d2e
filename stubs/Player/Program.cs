// Stand-in for the game engine's player: it loads the main menu and runs frames, taking the
// player's commands from standard input, one a line, with at least one frame after each.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Each line splits into a command word and the rest, which is read as invariant-culture numbers,
/// with any unparsable number taken as 0. The key command always sends Escape, the key BackKey
/// reads, whatever follows it.
/// </summary>
static class Program
{
    static void Main()
    {
        Player.buildScene = Scenes.Build;
        Player.Load("MainMenu");
        Player.Frame();
        string line;
        while (!Player.quit && (line = Console.ReadLine()) != null)
        {
            string[] word = line.Trim().Split(' ', 2);
            float[] xy = word.Length > 1 ? word[1].Split(' ').Select(v => float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0).ToArray() : new float[0];
            switch (word[0])
            {
                case "wait":
                    Player.Run(xy[0]);
                    break;
                case "click":
                    if (!Player.Click(word[1]))
                    {
                        Console.WriteLine("no button to click: " + word[1]);
                    }
                    break;
                case "press":
                    Player.Press(xy[0], xy[1]);
                    break;
                case "move":
                    Player.Move(xy[0], xy[1]);
                    break;
                case "release":
                    Player.Release();
                    break;
                case "key":
                    Player.KeyDown(KeyCode.Escape);
                    break;
                case "screen":
                    PrintScreen();
                    break;
                case "quit":
                    return;
                default:
                    Console.WriteLine("commands: wait SECONDS, click NAME, press X Y, move X Y, release, key back, screen, quit");
                    break;
            }
            Player.Frame();
        }
    }

    /// <summary>
    /// What the screen shows: texts, what OnGUI drew, and each letter cube in sight at its middle,
    /// nearest first.
    /// </summary>
    static void PrintScreen()
    {
        Player.Screen().ForEach(Console.WriteLine);
        Camera camera = Camera.main;
        if (camera == null)
        {
            return;
        }
        var cubes = UnityEngine.Object.FindObjectsOfType<LetterCube>()
            .Where(c => c.letter != null && c.GetComponent<MeshRenderer>().enabled)
            .Select(c => (c, p: camera.WorldToScreenPoint(c.transform.position)))
            .Where(t => Physics.Raycast(camera.ScreenPointToRay(t.p), out RaycastHit hit, 10000, ~(1 << Game.objectCubesLayer)) && hit.collider.gameObject == t.c.gameObject)
            .OrderBy(t => t.p.z);
        foreach (var (cube, p) in cubes)
        {
            Console.WriteLine("cube " + cube.letter.letterChar + " at " + (int)p.x + " " + (int)p.y);
        }
    }
}
