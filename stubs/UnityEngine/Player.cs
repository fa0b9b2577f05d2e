// Stand-in for the game engine (UnityEngine): the player that runs a scene frame by frame at a fixed
// step, with its time, screen, input, log, settings and application calls. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>
    /// Runs the scenes: the program that hosts the game sets buildScene, which makes the scene
    /// objects of a name, then loads the first scene and runs frames.
    /// </summary>
    public static class Player
    {
        public const float step = 1f / 30;
        public static Action<string> buildScene;
        public static string[] layers = { "Default" };
        public static bool quit;
        public static readonly List<string> log = new List<string>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static string levelToLoad;

        public static void Load(string scene)
        {
            levelToLoad = scene;
            EndFrame();
        }

        public static void Frame()
        {
            Time.Advance();
            Behaviour[] snapshot = behaviours.ToArray();
            Coroutine[] running = coroutines.ToArray();
            foreach (Behaviour b in snapshot)
            {
                if (b is MonoBehaviour m && !m.started && m.isActiveAndEnabled)
                {
                    m.started = true;
                    m.Send("Start");
                }
            }
            foreach (Behaviour b in snapshot)
            {
                if (b is MonoBehaviour m && m.started && m.isActiveAndEnabled)
                {
                    m.Send("Update");
                }
            }
            foreach (Coroutine c in running)
            {
                c.Step();
            }
            coroutines.RemoveAll(c => c.done);
            GUI.drawn.Clear();
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (b is MonoBehaviour m && m.started && m.isActiveAndEnabled)
                {
                    m.Send("OnGUI");
                }
            }
            Input.EndFrame();
            EndFrame();
        }

        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds && !quit; t += step)
            {
                Frame();
            }
        }

        static void EndFrame()
        {
            foreach (Object o in destroyQueue.ToArray())
            {
                Remove(o);
            }
            destroyQueue.Clear();
            if (levelToLoad != null)
            {
                string scene = levelToLoad;
                levelToLoad = null;
                foreach (GameObject go in objects.ToArray())
                {
                    if (!go.transform.root.gameObject.keep)
                    {
                        Remove(go);
                    }
                }
                Time.timeSinceLevelLoad = 0;
                buildScene(scene);
            }
        }

        static void Remove(Object o)
        {
            o.destroyed = true;
            if (o is GameObject go)
            {
                objects.Remove(go);
                foreach (Component c in go.components.ToArray())
                {
                    Remove(c);
                }
                foreach (Transform child in go.transform.children.ToArray())
                {
                    Remove(child.gameObject);
                }
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (o is Component c)
            {
                c.gameObject.components.Remove(c);
                if (c is Behaviour b)
                {
                    behaviours.Remove(b);
                }
            }
        }

        public static void Press(float x, float y)
        {
            Input.mousePosition = new Vector3(x, y, 0);
            Input.held = true;
        }

        public static void Move(float x, float y)
        {
            Input.mousePosition = new Vector3(x, y, 0);
        }

        public static void Release()
        {
            Input.held = false;
        }

        public static void KeyDown(KeyCode key)
        {
            Input.keys.Add(key);
        }

        /// <summary>
        /// Clicks the active Button or Toggle of that name, as a tap on it would; false when there
        /// is none that takes a click.
        /// </summary>
        public static bool Click(string name)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.name == name && go.activeInHierarchy)
                {
                    Button button = go.GetComponent<Button>();
                    if (button != null && button.enabled && button.interactable)
                    {
                        button.onClick.Invoke();
                        return true;
                    }
                    Toggle toggle = go.GetComponent<Toggle>();
                    if (toggle != null && toggle.enabled)
                    {
                        toggle.isOn = !toggle.isOn;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The texts on screen and what OnGUI drew in the last frame, one a line.
        /// </summary>
        public static List<string> Screen()
        {
            var lines = new List<string>();
            foreach (Text t in Object.FindObjectsOfType<Text>())
            {
                if (t.enabled && !string.IsNullOrEmpty(t.text))
                {
                    lines.Add("text " + t.gameObject.name + ": " + t.text.Replace("\n", " | "));
                }
            }
            lines.AddRange(GUI.drawn);
            return lines;
        }
    }

    public static class Time
    {
        public static float deltaTime, time, realtimeSinceStartup, timeSinceLevelLoad;
        public static float timeScale = 1;

        internal static void Advance()
        {
            deltaTime = Player.step * timeScale;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
            realtimeSinceStartup += Player.step;
        }
    }

    public static class Screen
    {
        public static int width = 1280;
        /// <summary>
        /// A fixed screen size, where Unity reports the real window's size.
        /// </summary>
        public static int height = 720;
    }

    public static class Application
    {
        public static void LoadLevel(string name) { Player.levelToLoad = name; }
        /// <summary>
        /// Only sets the flag that stops Run; unlike Unity, nothing exits.
        /// </summary>
        public static void Quit() { Player.quit = true; }
        /// <summary>
        /// Logs the address instead of opening it as Unity does.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Opening " + url); }

        /// <summary>
        /// The user's folder for saved data, or the folder that PLAYER_DATA_PATH names.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PLAYER_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WordCube");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
    }

    public enum KeyCode { A, X, Escape }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
        public int fingerId;
    }

    /// <summary>
    /// The pointer as the player is given it: the mouse, held or not; there are no touches.
    /// </summary>
    public static class Input
    {
        internal static bool held, wasHeld;
        internal static Vector3 lastPosition;
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount { get { return 0; } }

        /// <summary>
        /// Any index gives an empty touch, where Unity throws for an index past touchCount.
        /// </summary>
        public static Touch GetTouch(int index) { return new Touch(); }
        /// <summary>
        /// The button name is ignored and every button reads the mouse's held state, whereas Unity
        /// reads the named virtual button and throws for an unknown one.
        /// </summary>
        public static bool GetButton(string name) { return held; }
        public static bool GetButtonDown(string name) { return held && !wasHeld; }
        public static bool GetButtonUp(string name) { return !held && wasHeld; }
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }

        /// <summary>
        /// Every axis name but "Mouse X" reads the vertical mouse movement, whereas Unity throws
        /// for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string name)
        {
            Vector3 delta = mousePosition - lastPosition;
            return (name == "Mouse X" ? delta.x : delta.y) * 0.1f;
        }

        internal static void EndFrame()
        {
            wasHeld = held;
            lastPosition = mousePosition;
            keys.Clear();
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Player.log.Add(message + string.Empty);
            Console.WriteLine(message);
        }

        /// <summary>
        /// Draws nothing, unlike Unity, which draws the line in the scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public static class LayerMask
    {
        public static int NameToLayer(string name) { return Array.IndexOf(Player.layers, name); }
    }

    /// <summary>
    /// Settings kept in a file under persistentDataPath; a missing one reads as 0.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string file;

        static Dictionary<string, string> Values
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "prefs.txt");
                if (path != file)
                {
                    file = path;
                    values = File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        /// <summary>
        /// Each change writes the whole file at once, where Unity keeps changes in memory until
        /// Save is called or the application quits.
        /// </summary>
        static void Set(string key, string value)
        {
            Values[key] = value;
            File.WriteAllLines(file, values.Select(p => p.Key + "\t" + p.Value));
        }

        public static int GetInt(string key) { return Values.TryGetValue(key, out string v) ? int.Parse(v) : 0; }
        public static float GetFloat(string key) { return Values.TryGetValue(key, out string v) ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : 0; }
        public static void SetInt(string key, int value) { Set(key, value.ToString()); }
        public static void SetFloat(string key, float value) { Set(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
    }
}
