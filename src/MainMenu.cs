/*
 * Drives the main menu scene: Start looks up its UI objects by name or tag, sets their starting
 * state and, once per process, hooks and initialises the Soomla store. Update then runs per-frame
 * work: it scrolls two background panels in a loop, enables the leaderboard and achievement
 * buttons once game services are ready, fades the load-error header out, and fades the screen to
 * black before loading the "Game" scene. Button handlers play a click and then start a new game,
 * load a saved one, open the options panel or change settings. Mute and text-size settings go
 * through GameServices and GameManager, and the options icons are kept in line with them.
 */
using UnityEngine;
using System.Collections;
using Soomla.Store;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
    private Help help;
    private bool toggleFXMuteState;
    private bool toggleMusicMuteState;
    private AudioSource buttonClick;
    private AudioSource buttonError;
    private AudioSource loadLevelSound;
    private AudioSource music;
    private GameObject menuPanel, optionsPanel;
    private GameObject musicOn, musicOff, soundOn, soundOff;
    private GameObject fadeOverlay, errorPanel;
    private GameObject buynow;
    private Button leaderboards, acheivements;
    private bool isShowingError;
    private RectTransform rt1, rt2;
    private bool isFading, canToggleTextSize = true;
    /// <summary>
    /// Static, so it outlives scene reloads; returning to the menu never subscribes the store
    /// handlers or initialises the store a second time.
    /// </summary>
    static bool soomlaStarted = false;

    void Start()
    {
        GameServices.Start();
		musicOn = GameObject.Find("Music on");
		musicOff = GameObject.Find("Music off");
		soundOn = GameObject.Find("Sound on");
		soundOff = GameObject.Find("Sound off");
        // Every Find here depends on exact object names and tags in the scene; if one is renamed,
        // Find returns null and Start throws on first use.
        menuPanel = GameObject.FindGameObjectWithTag("menupanel");
        optionsPanel = GameObject.FindGameObjectWithTag("optionspanel");
        optionsPanel.SetActive(false);

        errorPanel=GameObject.Find("Header error");
        errorPanel.SetActive(false);

        // These buttons stay disabled until Update sees GameServices.serviceReady.
        leaderboards=GameObject.Find("Leaderboards").GetComponent<Button>();
        leaderboards.interactable=false;
        acheivements = GameObject.Find("Achievements").GetComponent<Button>();
        acheivements.interactable=false;
        fadeOverlay = GameObject.Find("FadeImage");

        var loadGame = GameObject.Find("Load Game").GetComponent<Button>();
        // Load Game can only be pressed when GameManager reports a saved game.
        loadGame.interactable = GameManager.HasSavedGame;

        buynow=GameObject.Find("Remove ads");

		GuiTextDebug.Log("Starting");

        GameManager.InitMusic();
		toggleFXMuteState = GameServices.GetInt("mutesound") == 1 ? true : false;
		toggleMusicMuteState = GameServices.GetInt("mutemusic") == 1 ? true : false;

        rt1 = GameObject.Find("Panel (1)").GetComponent<RectTransform>();
        rt2 = GameObject.Find("Panel (2)").GetComponent<RectTransform>();

        // Places Panel (2) one width to the left, less 2 units, so the two panels tile with a
        // 2-unit overlap; with a width of 500 it starts at x = -498.
        Vector2 p = rt2.localPosition;
        p.x = -rt2.rect.width + 2;
        rt2.localPosition = p;

        if(!soomlaStarted)
        {
            StoreEvents.OnSoomlaStoreInitialized += GameManager.onSoomlaStoreInitialized;
            StoreEvents.OnMarketPurchase += GameManager.onMarketPurchase;
            SoomlaStore.Initialize(new WordCubeStoreAssets());                                                                                       // IMPORTANT INIT!
            soomlaStarted = true;
        }
       
        help = GetComponentInChildren<Help>();
        buttonClick = GameObject.Find("sound_click").GetComponent<AudioSource>();
        buttonError = GameObject.Find("sound_error").GetComponent<AudioSource>();
        music = GameObject.Find("Music").GetComponent<AudioSource>();
        toggleFXMuteState = PlayerPrefs.GetInt("mutesound") == 1 ? true : false;
        toggleMusicMuteState = PlayerPrefs.GetInt("mutemusic") == 1 ? true : false;
        DontDestroyOnLoad(GameManager.music);

        if(!GameManager.showQuitButton)
        {
            GameObject quitButton=GameObject.Find("Quit");
            quitButton.SetActive(false);
        }
	}

    void Update()
    {
        // Checked every frame, so the Remove ads button hides as soon as the flag turns true, for
        // example after a purchase completes.
        if(GameManager.uryhngfut)
        {
            buynow.SetActive(false);
        }
        if(GameServices.serviceReady)
        {
            leaderboards.interactable=true;
            acheivements.interactable = true;
        }
        // Both panels move right at 8 units per second.
        float speed = 8;
        Vector3 p = rt1.localPosition;
        p.x += Time.deltaTime*speed;
        // Panel (1) wraps back to 0 after travelling one width; Panel (2) wraps back to its start
        // once it passes 2, also one width on, keeping the pair aligned.
        if(p.x > rt1.rect.width)
        {
            p.x = 0;
        }
        rt1.localPosition = p;
        p = rt2.localPosition;
        p.x += Time.deltaTime * speed;
        if (p.x > 2)
        {
            p.x = -rt2.rect.width + 2;
        }
        rt2.localPosition = p;

        // The error header fades at half an alpha unit per second, so it vanishes 2 seconds after
        // LoadGame shows it at full alpha.
        if (isShowingError)
        {
            Image i=errorPanel.GetComponent<Image>();
            Color c = i.color;
            c.a -= Time.deltaTime / 2;
            if (c.a < 0)
            {
                c.a = 0;
            }
            i.color = c;

            if (c.a == 0)
            {
                errorPanel.SetActive(false);
                isShowingError = false;
            }
        }

        // Alpha rises by 1 per second, so the overlay is fully opaque about a second after
        // LoadGame starts the fade, and only then is the Game scene loaded.
        if(isFading)
        {
            Color c = fadeOverlay.GetComponent<Image>().color;
            float a = c.a;
            a += Time.deltaTime;
            if(a > 1)
            {
                a = 1;
                // Cleared before LoadLevel so this branch runs only once per fade.
                isFading = false;
                Application.LoadLevel("Game");
                GameManager.PauseMusic();
            }
            c.a = a;
            fadeOverlay.GetComponent<Image>().color = c;
        }
    }
    public void NewGame()
    {
        // Clearing the saved cube means the next game starts fresh rather than resuming.
        GameManager.wordCube=null;
		buttonClick.Play();
        StartCoroutine(StartLoadLevel());
        isFading = false;
	}

    IEnumerator StartLoadLevel()
    {
        // The half-second wait lets the click sound play before LevelSelect replaces this scene.
        yield return new WaitForSeconds(0.5f);
        Application.LoadLevel("LevelSelect");

    }

    public void LoadGame()
    {
        buttonClick.Play();
        // On success, the overlay fade in Update finishes the switch to the Game scene. On
        // failure, the error header is shown at full opacity and Update fades it out.
        if(GameManager.Load())
        {
            GameManager.FadeMusicOut();
            isFading = true;
        }
        else
        {
            isShowingError = true;
            errorPanel.SetActive(true);
            Image i=errorPanel.GetComponent<Image>();
            Color c=i.color;
            c.a = 1;
            i.color = c;
        }
    }

    public void Options()
    {
        buttonClick.Play();

	}

    public void ShowLeaderboards()
    {
        buttonClick.Play();
        GameServices.ShowLeaderboards();
    }

    public void ShowAchievements()
    {
        buttonClick.Play();
        GameServices.ShowAchievements();
    }

    public void Quit()
    {
        buttonClick.Play();
        Application.Quit();
    }

    public void ShowOptions()
    {
        buttonClick.Play();
        optionsPanel.SetActive(true);
        menuPanel.SetActive(false);

        // Mute states are read from GameServices each time the panel opens, so the icons match
        // whatever was last stored.
        int mutemusic = GameServices.GetInt("mutemusic");
        int mutesound = GameServices.GetInt("mutesound");
        Debug.Log((mutemusic == 1) ? "Music muted" : "Music on");
        Debug.Log((mutesound == 1) ? "Sound muted" : "Sound on");

        Toggle t=GameObject.Find("Toggle").GetComponent<Toggle>();
        // Setting isOn raises the toggle's value-changed event. The flag makes ToggleTextSize
        // return early during this sync, so loading the saved value does not flip the setting.
        canToggleTextSize = false;
            t.isOn = GameServices.GetInt("largetext")==1?true:false;
        canToggleTextSize = true;

        // The visible music icon is the opposite of the current state: while music plays (0), the
        // "Music off" button shows, and pressing it calls MusicOff.
        if (mutemusic == 0)
        {
            musicOn.SetActive(false);
            musicOff.SetActive(true);
        }
        else
        {
            musicOn.SetActive(true);
            musicOff.SetActive(false);
        }

        // While sound effects are muted, both music buttons are disabled, so music cannot be
        // changed until sound is turned back on.
        if (mutesound == 0)
        {
            soundOn.SetActive(false);
            soundOff.SetActive(true);
            musicOff.GetComponent<Button>().interactable = true;
            musicOn.GetComponent<Button>().interactable = true;
        }
        else
        {
            soundOn.SetActive(true);
            soundOff.SetActive(false);
            musicOff.GetComponent<Button>().interactable=false;
            musicOn.GetComponent<Button>().interactable = false;
        }
    }

    public void ToggleTextSize()
    {
        // False only while ShowOptions is syncing the toggle from saved settings.
        if (!canToggleTextSize)
        {
            return;
        }
        GameManager.ToggleTextSize();
        buttonClick.Play();
    }

    public void QuitOptions()
    {
        optionsPanel.SetActive(false);
        menuPanel.SetActive(true);
        buttonClick.Play();
    }

    public void MusicOff()
    {
        buttonClick.Play();
        // The value is stored before GameManager.SetMuteMusic is called, which lets that call pick
        // up the new setting. The icons then swap so the unmute button shows.
        GameServices.SetInt("mutemusic", 1);
        GameManager.SetMuteMusic();
        musicOff.SetActive(false);
        musicOn.SetActive(true);
        Debug.Log("Music muted");
    }

    public void MusicOn()
    {
        buttonClick.Play();
        GameServices.SetInt("mutemusic", 0);
        GameManager.SetMuteMusic();
        musicOff.SetActive(true);
        musicOn.SetActive(false);
        Debug.Log("Music unmuted");
    }

    public void SoundOff()
    {
        buttonClick.Play();
        // Muting sound effects also disables both music buttons, the same rule ShowOptions applies
        // when the panel opens.
        GameServices.SetInt("mutesound", 1);
        GameManager.SetSoundMute();
        soundOff.SetActive(false);
        soundOn.SetActive(true);

        musicOff.GetComponent<Button>().interactable = false;
        musicOn.GetComponent<Button>().interactable = false;

        Debug.Log("Sound muted");
    }

    public void SoundOn()
    {
        buttonClick.Play();
        GameServices.SetInt("mutesound", 0);
        GameManager.SetSoundMute();
        soundOff.SetActive(true);
        soundOn.SetActive(false);

        musicOff.GetComponent<Button>().interactable = true;
        musicOn.GetComponent<Button>().interactable = true;
        Debug.Log("Sound unmuted");
    }

    public void Purchase()
    {
        GameManager.PurchaseButtonClicked();
    }
}
