/*
 * Build dispatches on a scene name to MainMenu, LevelSelect or Game after handing the layer names
 * to Player, and any other name builds nothing. Each builder first creates the component whose
 * methods its buttons call. It then lays out objects through shared helpers: Make for UI objects
 * with a RectTransform, MakeButton, MakeText and MakeSound built on it, and Cube and Model for 3D
 * objects. The main menu and game scenes also get a Help component filled by AddManager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

/// <summary>
/// The game's three scenes as plain views, built when the player loads one by name: the objects
/// that the scripts look up, with the names, tags and components they look for, and buttons wired
/// to their handlers. Missing art is a blank placeholder and every sound is silent.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The project's layers, by number.
    /// </summary>
    public static readonly string[] layers = { "Default", "TargetCubes", "ObjectCube", "SweepTest" };

    /// <summary>
    /// Player.layers is set on every call, before the name is checked, so even a name that matches
    /// no case changes it.
    /// </summary>
    public static void Build(string name)
    {
        Player.layers = layers;
        switch (name)
        {
            case "MainMenu":
                MainMenu();
                break;
            case "LevelSelect":
                LevelSelect();
                break;
            case "Game":
                Game();
                break;
        }
    }

    /// <summary>
    /// Makes a named object with a RectTransform of 200 by 50 and the given tag. Callers that need
    /// another size set sizeDelta afterwards, as Panels does. A null parent leaves the object at
    /// the root.
    /// </summary>
    static GameObject Make(string name, GameObject parent, string tag = "Untagged")
    {
        var go = new GameObject(name);
        go.AddComponent<RectTransform>().sizeDelta = new Vector2(200, 50);
        go.tag = tag;
        if (parent != null)
        {
            go.transform.parent = parent.transform;
        }
        return go;
    }

    /// <summary>
    /// Each handler becomes its own onClick listener, added in argument order; the in-game menu
    /// passes game.Click first and the action second. With no handlers the button gets no listener.
    /// </summary>
    static Button MakeButton(string name, GameObject parent, params Action[] handlers)
    {
        GameObject go = Make(name, parent);
        go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        foreach (Action handler in handlers)
        {
            button.onClick.AddListener(handler);
        }
        return button;
    }

    static Text MakeText(string name, GameObject parent, string tag = "Untagged")
    {
        return Make(name, parent, tag).AddComponent<Text>();
    }

    /// <summary>
    /// Adds a new AudioSource with a new clip to the object it is given. Repeated calls on one
    /// object stack that many sources there, as Game does eleven times on Sounds.
    /// </summary>
    static AudioSource MakeSound(GameObject go)
    {
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = new AudioClip();
        return source;
    }

    /// <summary>
    /// Builds the help buttons' styles. Only the normal state gets a background, a new texture of
    /// the given size.
    /// </summary>
    static GUIStyle Style(int width, int height)
    {
        var style = new GUIStyle();
        style.normal.background = new Texture2D(width, height);
        return style;
    }

    /// <summary>
    /// Both panels are sized from Screen when the scene is built, so they keep that size if the
    /// screen changes later.
    /// </summary>
    static void Panels(string first, string second)
    {
        Make(first, null).GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
        Make(second, null).GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
    }

    /// <summary>
    /// Unlike Make, adds no RectTransform. The cube gets a LetterCube with a new 512 by 512 letters
    /// texture, a MeshFilter and a MeshRenderer.
    /// </summary>
    static GameObject Cube(string name, GameObject parent, string tag = "Untagged")
    {
        var go = new GameObject(name);
        go.tag = tag;
        if (parent != null)
        {
            go.transform.parent = parent.transform;
        }
        go.AddComponent<LetterCube>().lettersTexture = new Texture2D(512, 512);
        go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>();
        return go;
    }

    /// <summary>
    /// Adds only a MeshRenderer; two callers tint its material and the others leave it as it is.
    /// </summary>
    static GameObject Model(string name, string tag = "Untagged")
    {
        var go = new GameObject(name);
        go.tag = tag;
        go.AddComponent<MeshRenderer>();
        return go;
    }

    /// <summary>
    /// The game manager with the help pages, whose pictures and buttons are blank.
    /// </summary>
    static void AddManager(GameObject go)
    {
        go.AddComponent<GameManager>();
        Help help = go.AddComponent<Help>();
        help.helpSkin = new GUISkin();
        help.helpSkin.styles["Label"] = new GUIStyle();
        // fadeBG and fadeBG1 share one screen-sized texture, and the eight help pages share one
        // 400 by 300 texture, so a change to one shows in all of them.
        help.fadeBG = help.fadeBG1 = new Texture2D(Screen.width, Screen.height);
        help.help1 = help.help2 = help.help3 = help.help4 = help.help5 = help.help6 = help.help7 = help.help8 = new Texture2D(400, 300);
        help.leftButton = Style(80, 80);
        help.rightButton = Style(80, 80);
        help.doneButton = Style(200, 60);
        help.buynowbutton = Style(300, 80);
        help.notnowbutton = Style(300, 80);
        // fblogo and buygamenow share one style object.
        help.fblogo = help.buygamenow = Style(100, 100);
        // Screenshots is an empty array, not null.
        help.screenshots = new GUIStyle[0];
    }

    static void MainMenu()
    {
        // The MainMenu component is made first because every button below is bound to a method of
        // this instance.
        MainMenu menu = new GameObject("MainMenu").AddComponent<MainMenu>();
        AddManager(new GameObject("GameManager"));
        new GameObject("BackKey").AddComponent<BackKey>();
        // The two tagged panels hold their buttons as children, while the error header, fade
        // image, screen panels and sounds stay at the root.
        GameObject menuPanel = Make("Menu panel", null, "menupanel");
        MakeButton("New Game", menuPanel, menu.NewGame);
        MakeButton("Load Game", menuPanel, menu.LoadGame);
        MakeButton("Options", menuPanel, menu.ShowOptions);
        MakeButton("Leaderboards", menuPanel, menu.ShowLeaderboards);
        MakeButton("Achievements", menuPanel, menu.ShowAchievements);
        MakeButton("Remove ads", menuPanel, menu.Purchase);
        MakeButton("Quit", menuPanel, menu.Quit);
        GameObject optionsPanel = Make("Options panel", null, "optionspanel");
        MakeButton("Music on", optionsPanel, menu.MusicOn);
        MakeButton("Music off", optionsPanel, menu.MusicOff);
        MakeButton("Sound on", optionsPanel, menu.SoundOn);
        MakeButton("Sound off", optionsPanel, menu.SoundOff);
        // The toggle's new value is dropped: any change calls ToggleTextSize.
        Make("Toggle", optionsPanel).AddComponent<Toggle>().onValueChanged.AddListener(on => menu.ToggleTextSize());
        MakeButton("Back", optionsPanel, menu.QuitOptions);
        GameObject error = Make("Header error", null);
        error.AddComponent<Image>();
        MakeText("Error", error).text = "No saved game";
        // Black with alpha 0, so the fade image starts fully transparent.
        Make("FadeImage", null).AddComponent<Image>().color = new Color(0, 0, 0, 0);
        Panels("Panel (1)", "Panel (2)");
        MakeSound(new GameObject("sound_click"));
        MakeSound(new GameObject("sound_error"));
        MakeSound(new GameObject("Music"));
    }

    static void LevelSelect()
    {
        // Here GameManager gets no Help component, unlike the other two scenes, and all five
        // buttons sit at the root.
        LoadLevel levels = new GameObject("LevelSelect").AddComponent<LoadLevel>();
        new GameObject("GameManager").AddComponent<GameManager>();
        MakeButton("Level 1", null, levels.LoadLevel1);
        MakeButton("Level 2", null, levels.LoadLevel2);
        MakeButton("Level 3", null, levels.LoadLevel3);
        MakeButton("Level 4", null, levels.LoadLevel4);
        MakeButton("Back", null, levels.LoadMainMenu);
        Make("FadeImage", null).AddComponent<Image>().color = new Color(0, 0, 0, 0);
        MakeSound(new GameObject("Sound_click"));
        Panels("Panel (1)", "Panel (2)");
    }

    static void Game()
    {
        // The camera carries the MainCamera tag and stands at z -20.
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 0, -20);
        new GameObject("EventSystem").AddComponent<EventSystem>();
        new GameObject("BackKey").AddComponent<BackKey>();

        // The Game object also carries Score, WordText, WordLists, a sound source and the manager
        // with help. It holds a BackKey besides the one on the root BackKey object, so this scene
        // has two.
        GameObject main = Make("Game", null);
        Game game = main.AddComponent<Game>();
        main.AddComponent<Score>();
        main.AddComponent<WordText>();
        main.AddComponent<WordLists>();
        main.AddComponent<BackKey>();
        MakeSound(main);
        AddManager(main);
        // The Words text, tagged wordlist, sits under a ScrollRect added to the untagged Word list
        // object.
        MakeText("Words", Make("Word list", main).AddComponent<ScrollRect>().gameObject, "wordlist");

        GameObject sounds = new GameObject("Sounds");
        // Each of the eleven sounds is its own AudioSource on the one Sounds object, stored in a
        // field of Game.
        game.cubeSound = MakeSound(sounds);
        game.wordFade = MakeSound(sounds);
        game.wordError = MakeSound(sounds);
        game.cubeFade = MakeSound(sounds);
        game.panelRotate = MakeSound(sounds);
        game.wordBuild = MakeSound(sounds);
        game.cubeBuild = MakeSound(sounds);
        game.cubeComplete = MakeSound(sounds);
        game.cubeBuilding = MakeSound(sounds);
        game.applause = MakeSound(sounds);
        game.bonusWord = MakeSound(sounds);
        // Each clip array holds a single new clip.
        game.cubeBuildClips = new AudioClip[] { new AudioClip() };
        game.wordBuildClips = new AudioClip[] { new AudioClip() };
        MakeSound(new GameObject("sound_click"));

        new GameObject("Models");
        GameObject cubeModel = Cube("Cube model", null, "cubemodel");
        cubeModel.AddComponent<BoxCollider>();
        // The cube model is placed at z -50, 30 units farther back along z than the camera.
        cubeModel.transform.position = new Vector3(0, 0, -50);
        Model("Fade cube model", "fadecubemodel");
        // This model alone has no tag; it is tinted red, and the highlight model green.
        Model("highlight cube bonus").GetComponent<MeshRenderer>().material.color = Color.red;
        Model("Highlight cube model", "hltcubemodel").GetComponent<MeshRenderer>().material.color = Color.green;
        Model("uiarrow1");

        MakeText("Score", Make("Score panel", null));
        Make("Outer panel", null);
        GameObject progress = Make("Progress Panel", null);
        Make("Progress outer", progress).AddComponent<Image>().GetComponent<RectTransform>().sizeDelta = new Vector2(300, 20);
        Make("Progress inner1", progress).AddComponent<Image>().GetComponent<RectTransform>().sizeDelta = new Vector2(300, 20);
        Make("Progress inner2", progress).AddComponent<Image>();
        // The number text starts as "10".
        MakeText("Number", Make("Number container", progress)).text = "10";
        Make("Progress number", progress);
        MakeText("Bonus", null);

        MakeButton("Menu button", null, game.ShowInGameMenu);
        MakeButton("Help button", null, game.ShowHelp);
        MakeButton("Ad Button", null, game.ClickBD);
        MakeButton("Ad Button Small", null, game.ClickBD);
        Make("Game Saved Header", null).AddComponent<Image>();
        Make("FadeImage", null).AddComponent<Image>().color = new Color(0, 0, 0, 0);
        Make("FadeImage (1)", null).AddComponent<Image>().color = new Color(0, 0, 0, 0);
        GameObject inGameMenu = Make("In-game menu", null, "ingamemenu");
        inGameMenu.AddComponent<CanvasGroup>();
        GameObject menuPanel = Make("Menu panel", inGameMenu, "menupanel");
        // Each menu button runs game.Click and then its action, in the order its listeners were
        // added.
        MakeButton("Resume", menuPanel, game.Click, game.Resume);
        MakeButton("Save Game", menuPanel, game.Click, game.SaveGame);
        MakeButton("Quit", menuPanel, game.Click, game.QuitToMainMenu);
        GameObject confirmPanel = Make("Confirm panel", inGameMenu, "confirmpanel");
        MakeButton("SaveAndQuit", confirmPanel, game.Click, game.QuitGame);
        MakeButton("Cancel", confirmPanel, game.Click, game.CancelQuitGame);

        // Unlike the menu buttons, this one calls QuitGame without game.Click.
        MakeButton("EndGameMenuButton", null, game.QuitGame);
        GameObject endAnimation = Make("End Game Animation", null);
        // Makes sixteen digit cubes, one per name, all children of End Game Animation and all
        // placed at (38, 0, 0).
        foreach (string digit in new[] { "h", "m10", "m1", "s10", "s1", "b100", "b10", "b1", "w1000", "w100", "w10", "w1", "sc1000", "sc100", "sc10", "sc1" })
        {
            Cube(digit, endAnimation).transform.position = new Vector3(38, 0, 0);
        }
        Make("hours", endAnimation);
        Make("mins", endAnimation);
        Make("secs", endAnimation);
        GameObject endMenu = Make("End game menu", null);
        endMenu.AddComponent<CanvasGroup>();
        MakeButton("Leaderboards", endMenu, game.ShowLeaderboards);

        GameObject found = Make("Word found", null, "wordfound");
        found.AddComponent<Text>();
        WordFound wordFound = found.AddComponent<WordFound>();
        // MakeButton takes no tag, so the question mark and the down arrow are tagged after they
        // are made.
        MakeButton("Question mark", null, wordFound.ShowDefinition).gameObject.tag = "questionmark";
        GameObject panel = Make("Definition panel", null, "worddefpanel");
        // The definition panel starts at local y -400.
        panel.transform.localPosition = new Vector3(0, -400, 0);
        ScrollRect scroll = Make("Definition scroll", panel).AddComponent<ScrollRect>();
        GameObject definition = Make("Definition", scroll.gameObject, "worddefinitions");
        definition.AddComponent<Text>();
        WordDefinition wordDefinition = definition.AddComponent<WordDefinition>();
        // The scroll position is dropped: any scroll change calls OnScroll.
        scroll.onValueChanged.AddListener(position => wordDefinition.OnScroll());
        MakeButton("Down arrow", null, wordDefinition.HideDefinition).gameObject.tag = "downarrow";
        MakeButton("buynow", null, game.Purchase);
    }
}
