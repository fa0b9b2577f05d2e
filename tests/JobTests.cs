/*
 * Plays the game end to end as a person would, through the Play helpers. Each test begins with
 * Play.Start, which points settings and saves at a new temporary folder, resets the shared statics
 * and loads the main menu. The test then drives scenes with clicks, taps and drags, and runs
 * frames for a given number of simulated seconds. Checks read game state from statics such as
 * GameManager and Game, from components found by object name, and from the player's log and drawn
 * GUI lines. Because Play.Start resets shared statics, the assembly turns off parallel test runs
 * so that tests run one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GooglePlayGames;
using Soomla.Store;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test for each job the game offers, played through the player.
/// </summary>
public class JobTests
{
    [Fact]
    public void StartOpensTheMainMenu()
    {
        Play.Start();
        // The menu gets four simulated seconds before its music, sign-in and store flags are
        // checked.
        Play.Wait(4);
        Assert.NotNull(GameObject.Find("New Game"));
        Assert.True(GameManager.music.isPlaying);
        // The default platform in the stub never signs in, so this passes only if the game
        // activated another platform while starting up.
        Assert.True(Social.localUser.authenticated);
        Assert.True(GameManager.soomlaInitialized);
        Assert.False(GameObject.Find("Load Game").GetComponent<Button>().interactable);

        // The preferences are written directly and the menu is loaded again so that it reads them.
        // Muting stops the music, and the saved-game flag enables Load Game, which a new data
        // folder leaves disabled.
        PlayerPrefs.SetInt("mutemusic", 1);
        PlayerPrefs.SetInt("gamesaved", 1);
        Play.Load("MainMenu");
        Assert.False(GameManager.music.isPlaying);
        Assert.True(GameObject.Find("Load Game").GetComponent<Button>().interactable);
    }

    [Fact]
    public void NewGameOpensEachLevel()
    {
        for (int level = 1; level <= 4; level++)
        {
            Play.Start();
            Play.Click("New Game");
            Play.Wait(1);
            Assert.NotNull(GameObject.Find("LevelSelect"));
            // fromMenu is false because New Game was already clicked and the level screen is open.
            Game game = Play.NewGame(level, false);
            // Level n gives size n + 6. For level 4, both the static size and the first dimension
            // of the cell array must be 10, and there must be at least 35 * 4 = 140 words.
            Assert.Equal(6 + level, Game.size);
            Assert.Equal(6 + level, Play.Cube(game).cells.GetLength(0));
            Assert.True(Play.Words(game).Count >= 35 * level);
            // Any logged line that mentions an exception while the level is built fails that
            // level.
            Assert.DoesNotContain(Player.log, l => l.Contains("Exception"));
        }
        // A last run checks that Back on the level screen returns to the main menu.
        Play.Start();
        Play.Click("New Game");
        Play.Wait(1);
        Play.Click("Back");
        Play.Wait(1);
        Assert.NotNull(GameObject.Find("MainMenu"));
    }

    [Fact]
    public void BuildingTheCube()
    {
        Play.Start();
        Game game = Play.NewGame();
        var words = Play.Words(game);
        // The counter wraps its number in italic tags, which are removed before it is compared
        // with the count of words that the letters hold.
        Assert.Equal(words.Count + " words to find!", Play.Text("Word found").Replace("<i>", "").Replace("</i>", ""));
        // The stored characters of each word must equal its letters spelled in order.
        Assert.All(words, w => Assert.Equal(w.characters, new string(w.letters.Select(l => l.letterChar).ToArray())));
        Assert.All(words, w => Assert.Contains(w.characters, Play.Text("Words")));
        Assert.Contains(Play.Letters(game), l => l.isInFillLetter);
        Assert.True(Play.Logged("Extra words found"));
    }

    [Fact]
    public void FindingAWord()
    {
        Play.Start();
        Game game = Play.NewGame();
        Word word = Play.SeenWord(game);
        int words = Play.Words(game).Count;
        Play.DragAcross(word.letters);
        // The message is checked straight after the release, before any wait, with the word in
        // italic tags.
        Assert.Equal("<i>" + word.characters + "</i> found!", Play.Text("Word found"));
        Play.Wait(4);
        Assert.Equal(words - 1, Play.Words(game).Count);
        Assert.Equal(10, game.GetComponent<Score>().currentScore);
        Assert.DoesNotMatch("\\b" + word.characters + "\\b", Play.Text("Words"));

        // Each seen word is tried in turn as the first of a pair until some other fully pickable
        // word shares none of its cells. SeenWord throws once every seen word has been tried.
        var tried = new List<Word>();
        Word next = null;
        while (next == null)
        {
            word = Play.SeenWord(game, w => !tried.Contains(w));
            tried.Add(word);
            next = Play.Words(game).FirstOrDefault(w => w != word && w.letters.All(Play.Seen) && !w.letters.Intersect(word.letters).Any());
        }
        Play.DragAcross(word.letters);
        // The second word is dragged only 0.6 seconds after the first. It must still add exactly
        // 10 to the score read between the two drags.
        Play.Wait(0.6f);
        int banked = game.GetComponent<Score>().currentScore;
        Play.DragAcross(next.letters);
        Play.Wait(2);
        Assert.Equal(banked + 10, game.GetComponent<Score>().currentScore);
    }

    [Fact]
    public void BonusWord()
    {
        Play.Start();
        Game game = Play.NewGame();
        // BonusLetters may start new games until it finds a bonus line, so the score below is read
        // from whatever Score exists, not from game.
        Letter[] bonus = Play.BonusLetters(game);
        Play.DragAcross(bonus);
        Assert.StartsWith("Bonus word: ", Play.Text("Word found"));
        Assert.Equal("Bonus word\n+50", Play.Text("Bonus"));
        Play.Wait(5);
        // The final score must be 60, which includes the +50 shown.
        Assert.Equal(60, UnityEngine.Object.FindObjectOfType<Score>().currentScore);
    }

    [Fact]
    public void WrongSelection()
    {
        Play.Start();
        Game game = Play.NewGame();
        Letter letter = Play.Letters(game).First(Play.Seen);
        // A single letter is not a word. The first such miss leaves the score at 0, and the second
        // costs one point, which shows as -1 in the Bonus text.
        Play.DragAcross(new[] { letter });
        Assert.Equal(0, game.GetComponent<Score>().currentScore);
        Play.DragAcross(new[] { letter });
        Assert.Equal(-1, game.GetComponent<Score>().currentScore);
        Assert.Equal("-1", Play.Text("Bonus"));
    }

    [Fact]
    public void TurningTheCube()
    {
        Play.Start();
        Game game = Play.NewGame();
        Transform cube = Game.rootObject.transform;
        Quaternion start = cube.rotation;
        // A horizontal drag, 20 pixels per step to the left, must turn the cube about its upright
        // axis. Its change, released * inverse(start), must keep up pointing almost straight up.
        Play.Drag(new Vector2(1100, 360), new Vector2(1080, 360), new Vector2(1060, 360));
        Quaternion released = cube.rotation;
        Assert.True(Angle(start, released) > 1, "tumbles");
        Assert.True(Mathf.Abs((released * Quaternion.Inverse(start) * Vector3.up).y) > 0.99f, "about the upright axis");
        // With no input for a further 0.2 seconds, the cube must still turn by more than 0.1
        // degree.
        Play.Wait(0.2f);
        Assert.True(Angle(released, cube.rotation) > 0.1f, "coasts");

        Quaternion before = cube.rotation;
        // A vertical drag near the right edge, at x 1200, must roll the cube about the view axis
        // so that forward stays on z.
        Play.Drag(new Vector2(1200, 100), new Vector2(1200, 120), new Vector2(1200, 140));
        Quaternion rolled = cube.rotation * Quaternion.Inverse(before);
        Assert.True(Angle(before, cube.rotation) > 1, "rolls");
        Assert.True(Mathf.Abs((rolled * Vector3.forward).z) > 0.99f, "about the view axis");

        // After six more horizontal drags and a second of waiting, the first letter cube's own
        // local rotation must have changed by over 45 degrees.
        Quaternion letterTurn = game.cubes[0].transform.localRotation;
        for (int i = 0; i < 6; i++)
        {
            Play.Drag(new Vector2(1100, 360), new Vector2(1080, 360), new Vector2(1060, 360));
        }
        Play.Wait(1);
        Assert.True(Angle(letterTurn, game.cubes[0].transform.localRotation) > 45, "letters turn");
    }

    /// <summary>
    /// Gives the angle in degrees between two rotations. The relative turn d spans 2 * acos(|w|),
    /// and taking |w| treats q and -q alike. For example, a 90-degree turn has w = cos 45° ≈ 0.707,
    /// and 2 * acos(0.707) = 90.
    /// </summary>
    static float Angle(Quaternion a, Quaternion b)
    {
        Quaternion d = Quaternion.Inverse(a) * b;
        return 2 * Mathf.Acos(Mathf.Abs(d.w)) * 180 / Mathf.PI;
    }

    [Fact]
    public void SaveAndLoad()
    {
        Play.Start();
        Game game = Play.NewGame();
        // One missed letter is enough to make HasSavedGame true, before any word is found.
        Play.DragAcross(new[] { Play.Letters(game).First(Play.Seen) });
        Assert.True(GameManager.HasSavedGame);
        Play.DragAcross(Play.SeenWord(game).letters);
        Play.Wait(3);
        Play.Click("Menu button");
        // The save file is deleted first, so its presence afterwards shows that Save Game wrote
        // it.
        File.Delete(Path.Combine(Application.persistentDataPath, "savedgame.wc"));
        Play.Click("Save Game");
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "savedgame.wc")));
        Play.Click("Quit");
        Play.Click("SaveAndQuit");
        // The state is captured after SaveAndQuit but before the menu loads, so it can be compared
        // with the loaded game.
        var words = Play.Words(game).Select(w => w.characters).OrderBy(w => w).ToList();
        Quaternion turn = Game.rootObject.transform.rotation;
        int points = game.GetComponent<Score>().currentScore;
        float time = Play.Cube(game).gameTime;
        Play.Until(() => GameObject.Find("MainMenu") != null);

        Play.Click("Load Game");
        Play.Until(() => GameObject.Find("Game") != null);
        Play.Wait(1);
        game = UnityEngine.Object.FindObjectOfType<Game>();
        Assert.Equal(words, Play.Words(game).Select(w => w.characters).OrderBy(w => w).ToList());
        Assert.True(Angle(turn, Game.rootObject.transform.rotation) < 0.1f);
        Assert.Equal(points, game.GetComponent<Score>().currentScore);
        // The game time may have advanced by up to about the one second waited after loading.
        Assert.InRange(Play.Cube(game).gameTime, time, time + 1.1f);

        // The Number text is run down to 0 before saving. After a reload and 35 more seconds it
        // must read -3, so it keeps counting below zero across a load.
        Play.Until(() => Play.Text("Number") == "0");
        Play.Click("Menu button");
        Play.Click("Quit");
        Play.Click("SaveAndQuit");
        Play.Until(() => GameObject.Find("MainMenu") != null);
        Play.Click("Load Game");
        Play.Until(() => GameObject.Find("Game") != null);
        Play.Wait(35);
        Assert.Equal("-3", Play.Text("Number"));
    }

    [Fact]
    public void InGameMenu()
    {
        Play.Start();
        Game game = Play.NewGame();
        Play.Click("Menu button");
        Score score = game.GetComponent<Score>();
        // While the menu is open, both the score's elapsed time and the cube's game time must stay
        // exactly the same over two seconds. After Resume, both must grow.
        Play.Wait(5);
        float elapsed = score.totalElapsedTime, time = Play.Cube(game).gameTime;
        Play.Wait(2);
        Assert.Equal(elapsed, score.totalElapsedTime);
        Assert.Equal(time, Play.Cube(game).gameTime);
        Play.Click("Resume");
        Play.Wait(3);
        Assert.True(score.totalElapsedTime > elapsed);
        Assert.True(Play.Cube(game).gameTime > time);
        Play.Wait(1);
        Play.Click("Menu button");
        Play.Click("Quit");
        // Quit first offers SaveAndQuit, and choosing it must leave a saved game.
        Assert.NotNull(GameObject.Find("SaveAndQuit"));
        Play.Click("SaveAndQuit");
        Play.Until(() => GameObject.Find("MainMenu") != null);
        Assert.True(GameManager.HasSavedGame);
    }

    [Fact]
    public void Winning()
    {
        Play.Start();
        Game game = Play.NewGame();
        // Words are found one at a time until the end-game menu appears. SeenWord throws if no
        // word can be brought into view.
        while (GameObject.Find("End game menu") == null)
        {
            Play.DragAcross(Play.SeenWord(game).letters);
            Play.Wait(1.5f);
        }
        Assert.Empty(Play.Words(game));
        Play.Wait(12);
        // The log is cleared so that the later check sees only lines from the repeated unlock
        // below.
        Player.log.Clear();
        Assert.NotNull(GameObject.Find("s1"));
        Assert.NotNull(GameObject.Find("sc1"));
        Assert.NotNull(GameObject.Find("w1"));
        Assert.NotNull(GameObject.Find("b1"));
        // The final score must have reached the first leaderboard and achievement 4 must be at
        // 100. Winning must also remove the saved game.
        Assert.Equal(game.GetComponent<Score>().currentScore, PlayGamesPlatform.Instance.scores[GameServices.leaderboardId1]);
        Assert.Equal(100, PlayGamesPlatform.Instance.achievements[GameServices.achievementId4]);
        Assert.False(GameManager.HasSavedGame);

        Play.Load("MainMenu");
        GameManager.UnlockAchievement(4, 100);
        Assert.False(Play.Logged("Unlocking achievement 4"), "an unlocked achievement is not reported again");
    }

    [Fact]
    public void Help()
    {
        // Starting without the first-help flag makes help open by itself in a new game.
        Play.Start(helpSeen: false);
        Play.NewGame();
        Play.Wait(2);
        Assert.True(GameManager.isShowingHelp);
        Assert.Contains(Player.Screen(), l => l.Contains("Find all the words"));
        // Taps take OnGUI rectangles measured from the top of the screen, and Tap presses their
        // middle. The rectangle at x 1160 pages forward and the one at x 40 pages back.
        Play.Tap(1160, 320, 80, 80);
        Play.Wait(1);
        Assert.Contains(Player.Screen(), l => l.Contains("horizontally, vertically or diagonally"));
        Play.Tap(40, 320, 80, 80);
        Play.Wait(1);
        Assert.Contains(Player.Screen(), l => l.Contains("Find all the words"));
        Play.Tap(1160, 320, 80, 80);
        Play.Wait(1);
        // Escape on the second page must bring back the first page without closing help. The wide
        // rectangle near the bottom then closes it.
        Player.KeyDown(KeyCode.Escape);
        Play.Wait(1);
        Assert.Contains(Player.Screen(), l => l.Contains("Find all the words"));
        Play.Tap(540, 630, 200, 60);
        Play.Wait(1);
        Assert.False(GameManager.isShowingHelp);

        // Once help has been closed, a new game does not open it again, but the Help button still
        // does.
        Play.Load("MainMenu");
        Play.NewGame();
        Play.Wait(2);
        Assert.False(GameManager.isShowingHelp);
        Play.Click("Help button");
        Play.Wait(1);
        Assert.True(GameManager.isShowingHelp);
    }

    [Fact]
    public void Options()
    {
        Play.Start();
        Play.Wait(4);
        Play.Click("Options");
        Play.Click("Music off");
        Play.Click("Sound off");
        Play.Click("Toggle");
        Assert.False(GameManager.music.isPlaying);
        Assert.Equal(0, AudioListener.volume);
        Assert.Equal(30, GameManager.fontSize);

        // The first run's folder is kept. After Play.Start points elsewhere, the folder is set
        // back so that the reloaded menu shows the options saved earlier: music and sound off, and
        // the toggle on.
        string folder = Application.persistentDataPath;
        Play.Start();
        Environment.SetEnvironmentVariable("PLAYER_DATA_PATH", folder);
        Play.Load("MainMenu");
        Play.Wait(4);
        Play.Click("Options");
        Assert.NotNull(GameObject.Find("Music on"));
        Assert.NotNull(GameObject.Find("Sound on"));
        Assert.True(GameObject.Find("Toggle").GetComponent<Toggle>().isOn);
        Play.Click("Sound on");
        Play.Click("Music on");
        Assert.Equal(1, AudioListener.volume);
        Assert.True(GameManager.music.isPlaying);
    }

    [Fact]
    public void LeaderboardsAndAchievements()
    {
        Play.Start();
        Assert.True(GameObject.Find("Leaderboards").GetComponent<Button>().interactable);
        // A score and an achievement are reported directly through GameServices. The two menu
        // buttons must then log them, with progress 5 listed as 100%.
        GameServices.AddToLeaderboards(12, "board");
        GameServices.UnlockAchievement("medal", 5);
        Player.log.Clear();
        Play.Click("Leaderboards");
        Assert.True(Play.Logged("Leaderboard board: 12"));
        Play.Click("Achievements");
        Assert.True(Play.Logged("Achievement medal: 100%"));
    }

    [Fact]
    public void PremiumOffer()
    {
        Play.Start();
        Play.Click("Remove ads");
        Play.Wait(1);
        Assert.Contains(Player.Screen(), l => l.Contains("Get the definitions"));
        // The tap on the offer's buy rectangle only requests the purchase, so a second later
        // uryhngfut is still false and Remove ads is still there.
        Play.Tap(490, 430, 300, 80);
        Assert.True(Play.Logged("purchase of fullversion1 requested"));
        Play.Wait(1);
        Assert.False(GameManager.uryhngfut);
        Assert.NotNull(GameObject.Find("Remove ads"));
    }

    [Fact]
    public void Definitions()
    {
        Play.Start();
        Game game = Play.NewGame();
        Word word = Play.SeenWord(game);
        Play.DragAcross(word.letters);
        Play.Click("Question mark");
        Play.Wait(2);
        Assert.NotNull(GameObject.Find("buynow"));
        Assert.Equal(string.Empty, Play.Text("Definition"));

        // Recording the full-version purchase directly must, within a second, remove the buy
        // prompt and fill in the definition with the word and a numbered sense.
        StoreInventory.RecordPurchase(WordCubeStoreAssets.FULL_VERSION_ITEM_ID);
        Play.Wait(1);
        Assert.Null(GameObject.Find("buynow"));
        Assert.Contains(word.characters + ":", Play.Text("Definition"));
        Assert.Contains("1 - ", Play.Text("Definition"));

        word = Play.SeenWord(game);
        // After Down arrow, the definition panel for a newly found word must sit at local y 0.
        Play.Click("Down arrow");
        Play.DragAcross(word.letters);
        Play.Click("Question mark");
        Play.Wait(2);
        Assert.Equal(0, GameObject.Find("Definition panel").transform.localPosition.y);
    }

    [Fact]
    public void Ads()
    {
        Play.Start();
        // The in-game ad flag is set before the game starts, so 16 seconds of play must bring an
        // ad. Either a banner is logged or an Ad Button object is shown.
        PlayerPrefs.SetInt(GameManager.CAN_SHOW_ADS_INGAME, 1);
        Play.NewGame();
        Play.Wait(16);
        Assert.True(Play.Logged("showing in-game ad"));
        Assert.True(Play.Logged("Banner shown") || GameObject.Find("Ad Button") != null);
        // A press and release near the top right corner, measured from the bottom, must remove the
        // ad button.
        Play.Press(new Vector2(1200, 700));
        Play.Release();
        Play.Wait(1);
        Assert.Null(GameObject.Find("Ad Button"));
        Assert.True(Play.Logged("Banner gone") || !Play.Logged("Banner shown"));

        // Opening the menu must itself log an ad.
        Player.log.Clear();
        Play.Click("Menu button");
        Assert.True(Play.Logged("showing ad"));
    }
}
