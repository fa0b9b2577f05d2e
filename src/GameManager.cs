/*
 * Holds the game's global state and services in static members of one scene component: Soomla
 * store setup and full-version unlocking, binary save and load of the current WordCube,
 * achievement unlocking, music fading, sound muting, pausing, and the first help and back-key
 * pause menu. WordCubeStoreAssets supplies the single purchasable item. When the store reports it
 * is initialized, onSoomlaStoreInitialized caches the item list and CheckTrialVersion sets
 * isFullVersion, which onMarketPurchase can later set. Unity calls Start to load stored flags and
 * find the error panel and Help child, then Update each frame to fade the error panel, advance
 * music fades, show the first help and animate the pause menu. Pause and Resume share isGamePaused
 * and previousTimeScale and broadcast to every object tagged pausable.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Soomla;
using Soomla.Store;
using UnityEngine.UI;

/// <summary>
/// Store description handed to Soomla: every category is empty except the non-consumable list,
/// which holds only the full-version item.
/// </summary>
public class WordCubeStoreAssets : IStoreAssets
{
	/// <summary>
	/// Product id the market sells. Inventory checks and purchase callbacks use
	/// FULL_VERSION_ITEM_ID instead.
	/// </summary>
	public const string FULL_VERSION_NONCONS_PRODUCT_ID = "noads_definitions1";
	public const string FULL_VERSION_ITEM_ID = "fullversion1";

	/// <summary>
	/// Sold through the market at 0.99. Its item id is what CheckTrialVersion and onMarketPurchase
	/// compare against.
	/// </summary>
	public static NonConsumableItem NONCONS_FULLVERSION = new NonConsumableItem("Word Search Cubes premium", "Purchase of MANAGED item fullversion.", FULL_VERSION_ITEM_ID, new PurchaseWithMarket(new MarketItem(FULL_VERSION_NONCONS_PRODUCT_ID, MarketItem.Consumable.NONCONSUMABLE, 0.99)));

	public int GetVersion()
	{
		return 0;
	}

	public VirtualCurrency[] GetCurrencies()
	{
		return new VirtualCurrency[]{};
	}

	public VirtualGood[] GetGoods()
	{
		return new VirtualGood[]{};
	}

	public VirtualCurrencyPack[] GetCurrencyPacks()
	{
		return new VirtualCurrencyPack[]{};
	}

	public VirtualCategory[] GetCategories()
	{
		return new VirtualCategory[]{};
	}

	public NonConsumableItem[] GetNonConsumableItems()
	{
		return new NonConsumableItem[]{ NONCONS_FULLVERSION };
	}
}

public class GameManager : MonoBehaviour
{
	public static bool forceFullVersion = false;
	public static bool debug = false;
	public static bool cheat = false;
	public static bool alwaysTrial = false;
	public static bool showDebug = false;
	public static bool resetHelp = false;
	public static bool resetArrows = false;
	public static bool showQuitButton = false;
	public static bool isFullVersion = false;
	/// <summary>
	/// Read-only mirror of isFullVersion.
	/// </summary>
	public static bool uryhngfut { get { return isFullVersion; } }
	public static bool useGamecircle = false;

	private const int defaultFontSize = 20;
	private const int largeFontSize = 30;

	/// <summary>
	/// Either 20 or 30, taken from the stored largetext flag in Start and flipped by
	/// ToggleTextSize.
	/// </summary>
	public static int fontSize = defaultFontSize;

	internal static bool autoSave  = true;

	public static bool isShowingHelp = false;
	public static bool canFadeMusicIn = true;

	/// <summary>
	/// Stays null until onSoomlaStoreInitialized fills it, so a Purchase call before then throws
	/// inside its try block and is only logged.
	/// </summary>
	public static List<NonConsumableItem> NonConsumableItems = null;

	private const float transtime = 0.2f;

	public static bool soomlaInitialized = false;
	public static bool hasJustPurchased = false;
	public static GameObject errorPanel;
	public static GameObject canvasError;
	/// <summary>
	/// Created under Application.persistentDataPath by Save and read back by Load.
	/// </summary>
	static string SAVED_GAMES_FILENAME = "savedgame.wc";

	private const string FIRST_HELP = "firsthelpdone";
	public bool showfirsthelp;

	private float levelTime;

	private float elapsedHelpTime;

	private bool transitionMenuIn;
	private bool transitionMenuOut;

	private static Help help;

	private AudioSource buttonClick;

	private BackKey backKey ;
	private float elapsedtime;
	private float startMenuTime;
	private float firstHelpTime;
	private float scale;
	[HideInInspector]
	public static int currentDifficulty;
	private static bool isShowingError = false;

	public static Letter[,,] cells1;
	public static Letter[,,] cells2;

	public static WordCube wordCube = null;
	public static List<Letter> nullLetters = new List<Letter>();
	public static List<Word> words = new List<Word>();

	/// <summary>
	/// Precedence is alwaysTrial, then forceFullVersion, then the store inventory. The inventory
	/// branch is meant to run after Soomla has initialized, which is why onSoomlaStoreInitialized
	/// calls this.
	/// </summary>
	public static void CheckTrialVersion()
	{
		if (alwaysTrial)
		{
			isFullVersion = false;
			GuiTextDebug.Log("Always trial set");
		}
		else if (forceFullVersion)
		{
			isFullVersion = true;
			GuiTextDebug.Log("Full version set");
		}
		else
		{
			// The literal matches WordCubeStoreAssets.FULL_VERSION_ITEM_ID.
			isFullVersion = StoreInventory.NonConsumableItemExists("fullversion1");
			GuiTextDebug.Log("Full version from store inventory: " + isFullVersion.ToString());
		}
	}

	/**
     * SOOMLA Initialization callback Handler
     * Called when Soomla Store Initializes
     */
	public static void onSoomlaStoreInitialized()
	{
		// Cached before the trial check so that Purchase can take its first entry.
		NonConsumableItems = StoreInfo.GetNonConsumableItems();
		soomlaInitialized = true;
		CheckTrialVersion();
		GuiTextDebug.Log("onSoomlaStoreInitialzied");
	}

	public static void PurchaseButtonClicked()
	{
		help.Show(7, 1);
	}

	public static void Purchase()
	{
		try
		{
			// Buys the first non-consumable item, which is the full version because the store
			// assets declare only that one. A null or empty list ends in the catch block.
			NonConsumableItem item = NonConsumableItems[0];
			StoreInventory.BuyItem(item.ItemId);
		}
		catch (Exception e)
		{
			GuiTextDebug.Log("SOOMLA/UNITY " + e.Message);
		}
	}

	public static void onMarketPurchase(PurchasableVirtualItem pvi, string purchaseToken, string payload, string orderId)
	{
		GuiTextDebug.Log("onMarketPurchased success.");
		GuiTextDebug.Log("ID: " + pvi.ID);
		GuiTextDebug.Log("itemId: " + pvi.ItemId);
		GuiTextDebug.Log("name: " + pvi.Name);
		GuiTextDebug.Log("payload " + payload);

		// Only the full-version item changes state. hasJustPurchased is raised for other code to
		// react to the new purchase.
		if (pvi.ItemId == WordCubeStoreAssets.FULL_VERSION_ITEM_ID)
		{
			isFullVersion = true;
			hasJustPurchased = true;
		}
	}

	public static void DisplayError(string error)
	{
		Debug.Log(error);
		// The message is always logged, but nothing is shown unless Start found the error panel.
		if (errorPanel == null)
			return;

		isShowingError = true;

		if (canvasError != null)
		    canvasError.SetActive(true);
		errorPanel.SetActive(true);
		// Alpha is reset to 1 because Update fades it by half a unit per second and hides the
		// panel at 0, about two seconds after each call.
		Image cs = errorPanel.GetComponent<Image>();
		Color c = cs.color;
		c.a = 1.0f;
		cs.color = c;

		Text txt = errorPanel.GetComponentInChildren<Text>();
		txt.text = error;
	}

	/// <summary>
	/// Writes the whole WordCube graph with BinaryFormatter, replacing any earlier file. Returns
	/// false on any exception.
	/// </summary>
	public static bool Save(WordCube wordCube)
	{

		try
		{

			BinaryFormatter bf = new BinaryFormatter();
			using (FileStream file = File.Create(Application.persistentDataPath + "/" + SAVED_GAMES_FILENAME))
			{
				bf.Serialize(file, wordCube);
			}
			// The flag is set only after serialization succeeds, so HasSavedGame never points at a
			// write that threw.
			PlayerPrefs.SetInt("gamesaved", 1);
		}
		catch (Exception e)
		{
			Debug.Log(e.ToString());
			return false;
		}
		return true;

	}

	/// <summary>
	/// Does nothing unless HasSavedGame is true. Returns true only when deserialization, PreInit
	/// and PostDeserialize all complete.
	/// </summary>
	public static bool Load()
	{
		try
		{
			if (HasSavedGame)
			{
				BinaryFormatter bf = new BinaryFormatter();
				WordCube wc;
				using (FileStream file = File.Open(Application.persistentDataPath + "/" + SAVED_GAMES_FILENAME, FileMode.Open))
				{
					wc = (WordCube)bf.Deserialize(file);
					// The static wordCube is assigned before PreInit and PostDeserialize run, so
					// an exception in either leaves it set while Load returns false.
					wordCube = wc;
				}
				bf = null;
				wc.PreInit();
				wc.PostDeserialize();

				return true;
			}
		}
		catch (Exception e)
		{
			Debug.Log(e.ToString());
		}
		return false;
	}

	/// <summary>
	/// Reads the PlayerPrefs flag, not the file. An unset key reads as 0, which counts as no save.
	/// </summary>
	public static bool HasSavedGame
	{
		get
		{
			return PlayerPrefs.GetInt("gamesaved") == 1;
		}
	}

	/// <summary>
	/// Only clears the flag. The file stays on disk, but Load skips it.
	/// </summary>
	public static void ClearSavedGame()
	{
		PlayerPrefs.SetInt("gamesaved", 0);

	}

	/// <summary>
	/// Searches the scene on every access and is null when no GameManager exists.
	/// </summary>
	public static GameManager gameManager
	{
		get
		{
			return GameObject.FindObjectOfType<GameManager>();
		}
	}

	public static void LaunchUrlFB()
	{
		Application.OpenURL("http://www.facebook.com/Mitafen");
	}

	public const string PAUSABLE_OBJECT = "pausable";
	private const string ON_GAME_PREPAUSED_EVENT = "OnGamePrePaused";
	private const string ON_GAME_PAUSED_EVENT = "OnGamePaused";
	private const string ON_GAME_RESUMED_EVENT = "OnGameResumed";

	public static bool achivement_1_found = false;
	public static bool achivement_2_found = false;
	public static bool achivement_3_found = false;
	public static bool achivement_4_found = false;
	public static bool achivement_5_found = false;
	public static bool achivement_6_found = false;
	public static bool achivement_7_found = false;


	/// <summary>
	/// num selects one of seven ids. Any other value leaves the id empty and the found flag false,
	/// so the call still goes through. The found flags are read in Start and are not changed here.
	/// </summary>
	public static void UnlockAchievement(int num, float pc)
	{
		string achievementId = string.Empty;
		bool achievementFound = false;
		switch (num)
		{
		case 1:
			{
				achievementFound = achivement_1_found;
				achievementId = GameServices.achievementId1;
				break;
			}
		case 2:
			{
				achievementFound = achivement_2_found;
				achievementId = GameServices.achievementId2;
				break;
			}
		case 3:
			{
				achievementFound = achivement_3_found;
				achievementId = GameServices.achievementId3;
				break;
			}
		case 4:
			{
				achievementFound = achivement_4_found;
				achievementId = GameServices.achievementId4;
				break;
			}
		case 5:
			{
				achievementFound = achivement_5_found;
				achievementId = GameServices.achievementId5;
				break;
			}
		case 6:
			{
				achievementFound = achivement_6_found;
				achievementId = GameServices.achievementId6;
				break;
			}
		case 7:
			{
				achievementFound = achivement_7_found;
				achievementId = GameServices.achievementId7;
				break;
			}

		}

		// Skips the call when Start found a stored value of 1 for this achievement.
		if (achievementFound == true)
		{
			return;
		}

		Debug.Log("Unlocking achievement " + num.ToString());
		GameServices.UnlockAchievement(achievementId, pc);

	}

	/// <summary>
	/// Reports full completion through Unity's Social API. On success it stores 1 under the
	/// achievement id, the same key Start reads into the found flags.
	/// </summary>
	static void ReportProgress(string achievement)
	{
		Social.Active.ReportProgress(achievement, 100.0, success =>
				                                                   {
			if (success)
			{
				GameServices.SetInt(achievement, 1);
				Debug.Log("Achievement applied");
			}
		});
	}

	public static string CAN_SHOW_ADS_INGAME = "canshowads";

	public static void SetCanShowAds()
	{
		GameServices.SetInt(CAN_SHOW_ADS_INGAME, 1);
	}

	public static AudioSource music = null;
	private static float maxVolume = 1.0f;
	private static bool musicPaused = false;

	/// <summary>
	/// Requires a scene object named Music. AudioListener volume is 1 minus the mutesound value, so
	/// a stored 1 silences everything and 0 gives full volume.
	/// </summary>
	public static void InitMusic()
	{
		music = GameObject.Find("Music").GetComponent<AudioSource>();

		AudioListener.volume = 1 - GameServices.GetInt("mutesound");
		if (music != null)
		{
			muteMusic = GameServices.GetInt("mutemusic") == 1 ? true : false;
			if (music.isPlaying)
			{
				if (AudioListener.volume == 0 || muteMusic)
					music.Pause();
			}

			// Music resumes only when it is not muted and the global volume is above zero. It is
			// unpaused if an earlier fade left it paused, and otherwise started through PlayMusic.
			if (!muteMusic && AudioListener.volume > 0)
			{
				if (!musicPaused)
					PlayMusic();
				else
				{
					music.UnPause();
					Debug.Log("unpausing");
				}
			}
		}
	}

	/// <summary>
	/// Restores full target volume. canFadeMusicIn is set back to true afterwards, so clearing it
	/// skips the fade for a single call only.
	/// </summary>
	public static void PlayMusic()
	{
		maxVolume = 1.0f;
		if (canFadeMusicIn)
			FadeMusicIn();
		else
			PlayMusicImmediate();
		canFadeMusicIn = true;
	}

	/// <summary>
	/// Fades in toward 0.4 instead of 1.0.
	/// </summary>
	public static void PlayMusicSofter()
	{
		maxVolume = 0.4f;
		FadeMusicIn();
	}

	public static void EndHelp()
	{
		if (!isShowingHelp)
			return;
		// Resume returns early when isGamePaused is false, so the flag is forced true to make it
		// run. The flag is then cleared after the call.
		isGamePaused = true;
		if (gameManager != null)
			gameManager.Resume();
		isGamePaused = false;
		isShowingHelp = false;

		FadeMusicOut();
	}

	public static void FadeMusicOut()
	{
		if (music == null || !music.isPlaying || muteMusic)
			return;
		float currvolume = music.volume;
		// Starts the fade-out clock at the point matching the current volume. At volume 0.4,
		// elapsed becomes 1.0 × 0.6 = 0.6, and FadeMusic reaches silence after another 0.4
		// seconds.
		elapsedFadeMusicTime = fadeMusicOutTime * (1.0f - currvolume);
		fadeMusicOut = true;
		fadeMusicIn = false;
	}

	public static void FadeMusicIn()
	{
		if (music == null || muteMusic)
			return;
		if (musicPaused)
		{
			music.UnPause();
			musicPaused = false;
			Debug.Log("unpausing 2");
		}

		float currvolume = music.volume;
		// Matches the clock to the current volume. At volume 0.4 the clock becomes 1.2 of 3
		// seconds, and FadeMusic computes maxVolume × 1.2 / 3, which is 0.4 when maxVolume is 1.
		elapsedFadeMusicTime = fadeMusicInTime * currvolume;
		fadeMusicOut = false;
		fadeMusicIn = true;
	}

	public static void PauseMusic()
	{
		if (music != null)
			music.Pause();
		musicPaused = false;
	}

	/// <summary>
	/// Starts at maxVolume with no fade. A paused clip is unpaused at whatever volume it had.
	/// </summary>
	public static void PlayMusicImmediate()
	{
		if (!music.isPlaying)
		{
			if (musicPaused)
			{
				music.UnPause();
				musicPaused = false;
			}
			else
			{
				music.Play();
				music.volume = maxVolume;
			}
			Debug.Log("Playing 1");
		}
	}

	private const float fadeMusicOutTime = 1.0f;
	private const float fadeMusicInTime = 3.0f;

	private static float elapsedFadeMusicTime;

	private static bool fadeMusicOut;
	private static bool fadeMusicIn;


	/// <summary>
	/// Called every frame from Update. It advances at most one of the two fades set by FadeMusicIn
	/// or FadeMusicOut. Because it uses Time.deltaTime, it stalls while timeScale is 0.
	/// </summary>
	public static void FadeMusic()
	{
		if (music == null)
			return;
		if (fadeMusicOut)
		{
			elapsedFadeMusicTime += Time.deltaTime;
			if (elapsedFadeMusicTime > fadeMusicOutTime)
				elapsedFadeMusicTime = fadeMusicOutTime;
			// Linear ramp from 1 to 0 over fadeMusicOutTime. The clamp above keeps it from going
			// negative.
			float vol = 1.0f - elapsedFadeMusicTime / fadeMusicOutTime;
			Debug.Log(vol);
			if (vol <= 0)
			{
				fadeMusicOut = false;
				elapsedFadeMusicTime = 0;
			}
			music.volume = vol;
		}

		if (fadeMusicIn)
		{
			if (!music.isPlaying)
			{
				if (musicPaused)
				{
					music.UnPause();
					musicPaused = false;
				}
				else
				{
					music.Play();
				}
				Debug.Log("Playing 1");
			}
			elapsedFadeMusicTime += Time.deltaTime;
			if (elapsedFadeMusicTime > fadeMusicInTime)
				elapsedFadeMusicTime = fadeMusicInTime;
			// Linear ramp from 0 to maxVolume over fadeMusicInTime. The fade ends once it reaches
			// maxVolume.
			float vol = maxVolume * elapsedFadeMusicTime / fadeMusicInTime;
			if (music.isPlaying)
				music.volume = vol;
			if (vol >= maxVolume)
			{
				fadeMusicIn = false;
				elapsedFadeMusicTime = 0;
			}
		}
	}

	private static float previousTimeScale;
	private static bool muteMusic = false;

	/// <summary>
	/// Pauses music while it is muted or the game is paused, and otherwise starts it if it is
	/// stopped.
	/// </summary>
	public static void SetMuteMusic()
	{
		muteMusic = GameServices.GetInt("mutemusic") == 1 ? true : false;
		if (music != null)
		{
			if (muteMusic || isGamePaused)
			{
				if (music.isPlaying)
					music.Pause();
			}
			else
			{
				if (!music.isPlaying)
				{
					music.Play();
					Debug.Log("playing 2");
				}
			}
		}
	}

	/// <summary>
	/// Applies both stored mute settings: global volume from mutesound, then music pause or play
	/// from mutemusic.
	/// </summary>
	public static void SetSoundMute()
	{
		AudioListener.volume = 1 - GameServices.GetInt("mutesound");
		if (music != null)
		{
			muteMusic = GameServices.GetInt("mutemusic") == 1 ? true : false;
			if (music.isPlaying)
			{
				if (AudioListener.volume == 0 || muteMusic)
				{
					music.Pause();
					Debug.Log("pausing 1");
				}
			}
			if (!muteMusic && !music.isPlaying && AudioListener.volume > 0)
			{
				Debug.Log("playing 3");
				music.Play();
			}
		}
	}

	private static List<AudioSource> playingSounds = new List<AudioSource>();

	public static bool isGamePaused = false;

	/// <summary>
	/// On mute or pause, records every playing AudioSource and pauses it. On unmute while not
	/// paused, plays the recorded ones again and empties the list.
	/// </summary>
	public static void MuteSoundFX(bool mute)
	{
		if (mute || isGamePaused)
		{
			playingSounds.Clear();
			AudioSource[] audioSources = GameObject.FindObjectsOfType<AudioSource>();
			foreach (AudioSource audioSource in audioSources)
			{
				if (audioSource.isPlaying)
				{
					playingSounds.Add(audioSource);
					audioSource.Pause();
				}
			}
		}
		if (!mute && !isGamePaused)
		{
			foreach (AudioSource audioSource in playingSounds)
			{
				if (!audioSource.isPlaying)
					audioSource.Play();
			}
			playingSounds.Clear();
		}
		// The music source can be caught in the sweep above, so its state is then set again from
		// the mute setting and isGamePaused.
		SetMuteMusic();
	}

	private bool canShowHelp;

	/// <summary>
	/// Formats seconds as minutes:seconds with two-digit seconds. For example, 125.7 truncates to
	/// 125, which gives 2 minutes and 5 seconds, shown as "2:05".
	/// </summary>
	private string GetLevelTime(float time)
	{
		int ti = (int)time;
		int minutes = ti / 60;
		ti = ti % 60;
		string secs = ti < 10 ? "0" : string.Empty;
		return minutes.ToString() + ":" + secs + ti.ToString();

	}
	private void DrawOverlay()
	{

	}

	/// <summary>
	/// Loads stored achievement flags, hides the error UI until DisplayError needs it, and finds
	/// the Help child that the help methods rely on.
	/// </summary>
	void Start()
	{
		achivement_1_found = GameServices.GetInt(GameServices.achievementId1) == 1 ? true : false;
		achivement_2_found = GameServices.GetInt(GameServices.achievementId2) == 1 ? true : false;
		achivement_3_found = GameServices.GetInt(GameServices.achievementId3) == 1 ? true : false;
		achivement_4_found = GameServices.GetInt(GameServices.achievementId4) == 1 ? true : false;
		achivement_5_found = GameServices.GetInt(GameServices.achievementId5) == 1 ? true : false;
		achivement_6_found = GameServices.GetInt(GameServices.achievementId6) == 1 ? true : false;
		achivement_7_found = GameServices.GetInt(GameServices.achievementId7) == 1 ? true : false;

        isShowingError = false;
		errorPanel = GameObject.Find("Leaderboard Error Panel");
        canvasError = GameObject.Find("Canvas Error");

        if (errorPanel != null)
        {
            errorPanel.SetActive(false);
        }

        if (canvasError != null)
        {
            canvasError.SetActive(false);
        }

		elapsedFadeMusicTime = 0;

		elapsedtime = startMenuTime = firstHelpTime = 0;
		previousTimeScale = Time.timeScale;

		help = GetComponentInChildren<Help>();
		previousTimeScale = Time.timeScale;

		if (resetHelp)
		{
			GameServices.SetInt(FIRST_HELP, 0);
		}

		// A stored 1 selects the large size. Any other value selects the default size.
		fontSize = GameServices.GetInt("largetext") == 1 ? largeFontSize : defaultFontSize;
	}

	public static void OnClickBD() {
		Application.OpenURL("http://books.example/example-ebook");
	}

	/// <summary>
	/// Scale factor against a 720-pixel-high layout. A screen 1080 pixels high gives 1.5.
	/// </summary>
	public static float px
	{
		get
		{
			return Screen.height / 720.0f;
		}
	}

	/// <summary>
	/// Only broadcasts the pre-pause message. It does not change time scale or audio.
	/// </summary>
	public void PrePause()
	{
		GameObject[] gameObjectsToPause = GameObject.FindGameObjectsWithTag(PAUSABLE_OBJECT);
		foreach (GameObject go in gameObjectsToPause)
		{
			go.BroadcastMessage(ON_GAME_PREPAUSED_EVENT, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void Pause()
	{
		// The guard stops a second call from overwriting previousTimeScale with 0.
		if (isGamePaused == true) return;

		GuiTextDebug.Log("Game pausing.");

		// With timeScale at 0, deltaTime is 0 and a running fade-out would stop part way, so the
		// music is paused outright.
		if (fadeMusicOut && music.isPlaying)
			music.Pause();
		previousTimeScale = Time.timeScale;
		Time.timeScale = 0.0f;
		isGamePaused = true;
		MuteSoundFX(true);

		GameObject[] gameObjectsToPause = GameObject.FindGameObjectsWithTag(PAUSABLE_OBJECT);
		foreach (GameObject go in gameObjectsToPause)
		{
			go.BroadcastMessage(ON_GAME_PAUSED_EVENT, SendMessageOptions.DontRequireReceiver);
		}

		GuiTextDebug.Log(string.Format("Game paused on Time.TimeScale = {0}.", Time.timeScale));
	}

	public void Resume()
	{
		if (isGamePaused == false) return;

		GuiTextDebug.Log("Game resuming.");

		isGamePaused = false;
		MuteSoundFX(false);

		GameObject[] gameObjectsToPause = GameObject.FindGameObjectsWithTag(PAUSABLE_OBJECT);
		foreach (GameObject go in gameObjectsToPause)
		{
			go.BroadcastMessage(ON_GAME_RESUMED_EVENT, SendMessageOptions.DontRequireReceiver);
		}


		// Restores the scale saved by Pause. This happens after listeners are notified, so they
		// still see the paused time scale.
		Time.timeScale = previousTimeScale;

		GuiTextDebug.Log(string.Format("Game resumed on Time.TimeScale = {0}.", Time.timeScale));
	}

	private void ShowMenu()
	{
		DrawOverlay();
	}

	/// <summary>
	/// A stored FIRST_HELP of 0 means the first help has not been shown yet. The Score component is
	/// paused so that Update can open the help one second later.
	/// </summary>
	public void ShowFirstHelp()
	{
		Debug.Log("ShowFirstHelp() == " + GameServices.GetInt(FIRST_HELP));
		showfirsthelp = GameServices.GetInt(FIRST_HELP) == 0 ? true : false;

		if (resetHelp)
			showfirsthelp = true;

		canShowHelp = true;

		if (showfirsthelp)
		{
			Score score = GetComponent<Score>();
			if (score != null)
				score.Pause();
		}
	}

	public void ShowHelp()
	{
		help.ShowFirst();
	}

	void Update()
	{
		GameServices.Update();

		if (isShowingError)
		{
			Image cs = errorPanel.GetComponent<Image>();
			Color c = cs.color;
			// Alpha falls by half a unit per second, so a full-opacity panel hides after about two
			// seconds.
			c.a -= Time.deltaTime / 2.0f;
			if (c.a < 0)
				c.a = 0;
			cs.color = c;
			if (c.a == 0)
			{
				isShowingError = false;
				errorPanel.SetActive(false);
			}
		}

		FadeMusic();

		// Waits just over one second of scaled time, then opens the help and stores 1 so it is not
		// shown again.
		if (showfirsthelp)
		{
			elapsedHelpTime += Time.deltaTime;
			if (elapsedHelpTime > 1.0f)
			{
				showfirsthelp = false;
				fadeMusicOut = false;
				help.ShowFirst();
				GameServices.SetInt(FIRST_HELP, 1);
			}
		}

		// Menu transitions use real time, because Pause sets timeScale to 0 and scaled time would
		// not advance.
		if (transitionMenuIn)
		{
			elapsedtime += Time.realtimeSinceStartup - startMenuTime;
			startMenuTime = Time.realtimeSinceStartup;
			if (elapsedtime >= transtime)
			{
				elapsedtime = transtime;
				transitionMenuIn = false;
			}
			scale = elapsedtime / transtime;
		}

		if (transitionMenuOut)
		{
			elapsedtime += Time.realtimeSinceStartup - startMenuTime;
			startMenuTime = Time.realtimeSinceStartup;
			if (elapsedtime >= transtime)
			{
				elapsedtime = transtime;
				transitionMenuOut = false;
				Resume();
			}
			// Scale runs from 1 down to 0 over 0.2 seconds. Resume is called only when the
			// fade-out ends.
			scale = 1.0f - elapsedtime / transtime;
		}

		if (scale > 1.0f)
			scale = 1.0f;

		// The back key is ignored while help is showing. Otherwise it toggles the pause menu.
		if (!isShowingHelp && backKey != null && backKey.BackKeyDown())
		{
			if (!isGamePaused)
			{
				StartPauseMenu();
			}
			else
			{
				EndPauseMenu();
			}
		}
	}
	/// <summary>
	/// Pauses at once and then animates the menu in from the current real time.
	/// </summary>
	private void StartPauseMenu()
	{

		Pause();
		transitionMenuIn = true;
		startMenuTime = Time.realtimeSinceStartup;
		elapsedtime = 0;
	}

	/// <summary>
	/// Does not resume immediately. Update calls Resume once the 0.2-second transition out
	/// finishes.
	/// </summary>
	private void EndPauseMenu()
	{
		elapsedtime = 0;
		startMenuTime = Time.realtimeSinceStartup;
		transitionMenuOut = true;

	}

	private void DrawText(int x, int y, string text)
	{
		float multX = 140.0f * px;
		float multY = 100.0f * px;
	}

	/// <summary>
	/// Flips the stored largetext flag. Any stored value other than 1 counts as off and becomes 1.
	/// </summary>
	public static void ToggleTextSize()
	{
		int flag;
		flag = GameServices.GetInt("largetext");
		if (flag == 1)
		{
			flag = 0;
			fontSize = defaultFontSize;
		}
		else
		{
			flag = 1;
			fontSize = largeFontSize;
		}
		GameServices.SetInt("largetext", flag);
	}

	public void OnEndAnimComplete()
	{
		PlayMusicSofter();
	}

	public static void PanSound(AudioSource audioSource, float pos)
	{
		if (!audioSource.isPlaying)
			return;
		// Maps pos 0 to 1 onto a stereo pan of -1 to 1: 0 is full left, 0.5 is centre, 1 is full
		// right. Sources that are not playing are left unchanged.
		audioSource.panStereo = pos * 2.0f - 1.0f;
	}

	/// <summary>
	/// Starts the source only when it is not already playing, then applies the pan.
	/// </summary>
	public static void PlaySound(AudioSource audioSource, float pos)
	{
		if (!audioSource.isPlaying)
			audioSource.Play();
		PanSound(audioSource, pos);
	}
}
