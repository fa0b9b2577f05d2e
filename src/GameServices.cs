/*
 * Wraps Google Play Games sign-in, leaderboards and achievements, AdMob banners and PlayerPrefs
 * storage in one static class. Start activates the platform and signs in once, and the social
 * methods act only for an authenticated user. For ads, ShowAd either queues the game's own banner
 * panel, which Update reveals after one second, or loads an AdMob banner. ExitAd makes Update call
 * KillAd about twenty frames later, and KillAd resets all ad state. Update must run every frame
 * for delayed panels and exits to take effect.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GoogleMobileAds.Api;

public static class GameServices
{
	/// <summary>
	/// Panel passed to the latest ShowAd; it is revealed or hidden only when isShowingMyAd picked
	/// it.
	/// </summary>
	private static GameObject myAd;
	private static Action<bool> authCallback, scoreCallback;

	/// <summary>
	/// Public and writable; the reporting methods below take an id as an argument instead of
	/// reading these fields.
	/// </summary>
	public static string leaderboardId1 = "YOUR_LEADERBOARD_ID_1";
	public static string leaderboardId2 = "YOUR_LEADERBOARD_ID_2";
	public static string leaderboardId3 = "YOUR_LEADERBOARD_ID_3";
	public static string leaderboardId4 = "YOUR_LEADERBOARD_ID_4";
	public static string achievementId1 = "YOUR_ACHIEVEMENT_ID_1";
	public static string achievementId2 = "YOUR_ACHIEVEMENT_ID_2";
	public static string achievementId3 = "YOUR_ACHIEVEMENT_ID_3";
	public static string achievementId4 = "YOUR_ACHIEVEMENT_ID_4";
	public static string achievementId5 = "YOUR_ACHIEVEMENT_ID_5";
    public static string achievementId6 = "YOUR_ACHIEVEMENT_ID_6";
    public static string achievementId7 = "YOUR_ACHIEVEMENT_ID_7";

    public static bool useGameCircle = false;

	/// <summary>
	/// Set only by a successful sign-in in Start; nothing here resets it.
	/// </summary>
	public static bool serviceReady = false;
	public static bool hasStarted = false;
	public static bool leaderboardError = false;
	
	private static int adCount = 0;
	/// <summary>
	/// True from ShowAd until KillAd; while set, ShowAd returns early and ShowAdInGame stops
	/// counting.
	/// </summary>
	private static bool isShowingAd = false;
	private static bool isShowingMyAd = false;
	private static float elapsedTime = 0.0f;
	private static bool showMyAdDelayed = false;
	
	private static System.Random random = new System.Random();

	private static BannerView bannerView = null;
	/// <summary>
	/// Seconds without an ad, counted by ShowAdInGame and cleared by KillAd.
	/// </summary>
	private static float hideTime = 0.0f;
	private static bool isExiting = false;
	/// <summary>
	/// Frames counted by Update after ExitAd; KillAd runs once this passes 20.
	/// </summary>
	private static int exitCount = 0;

	private static void serviceNotReadyHandler (String error)
	{
	}

	private static void serviceReadyHandler ()
	{
	}

	public static void Awake ()
	{

	}
	
	public static void Pause() {

	}
	
	public static void Resume() {

	}
	
	private static void SubmitScoreCompleted() {

	}
	
	public static void Start () {
		// Activation and sign-in are tried only once per run, even when the login fails.
		if (!hasStarted) {
			hasStarted = true;


			if (GameManager.debug)
			{
				PlayGamesPlatform.DebugLogEnabled = true;
			}
			PlayGamesPlatform.Activate();

			Debug.Log("Authenticating...");
			Social.localUser.Authenticate((bool success) => {
				if (success)
					{
					Debug.Log("Login true");
					serviceReady = true;
				}
				else
				{
					Debug.Log("Google Login failed");
				}
				return;
			});
		}
	}

	/// <summary>
	/// Each call while no ad is up adds the frame time; after more than 15 seconds the timer
	/// restarts and, if the stored flag is 1, the large banner is shown.
	/// </summary>
	public static void ShowAdInGame(GameObject smallBanner, GameObject largeBanner) {
		if (!isShowingAd) {
			hideTime += Time.deltaTime;
			if (hideTime > 15.0f) {
				hideTime = 0.0f;
				if (GameServices.GetInt(GameManager.CAN_SHOW_ADS_INGAME) == 1) {
					ShowAd(largeBanner, false);	
					Debug.Log("Unity ads: showing in-game ad");
				}
			}
		}
	}
	
	public static void ShowAd(GameObject banner, bool inGame) {
		if (GameManager.uryhngfut) return;
		Debug.Log("Unity ads: showing ad");
		
		// The panel reference is kept while an ad is already up, so KillAd hides the one shown.
		if (isShowingAd) {
			return;
		}
		myAd = banner;

		// Only resets the timers and flags here: isShowingAd is still false, so KillAd returns
		// before touching any banner.
		KillAd();
		
		isShowingAd = true;

		int ic = GetInt("adcount");
		// Own-panel odds: while adcount is 0 to 4, max is 4 and rnd 0 gives a 1 in 4 chance; from
		// 5 on, max is 8, a 1 in 8 chance.
		int max = (ic > 4) ? 8 : 4;

		int rnd = random.Next(max);
		
		isShowingMyAd = (rnd == 0) ? true : false;

		Debug.Log(max + ", " + ic + ", " + rnd);

		if (banner == null) isShowingMyAd = false;

		// The panel starts hidden and, if picked, Update reveals it after the delay.
		if (myAd != null) {
			myAd.SetActive(false);
		}

		elapsedTime = 0.0f;
		exitCount = 0;
		if (isShowingMyAd) {
			showMyAdDelayed = true;
		}
		else if (!inGame) {
			ShowBannerAd();
		}
		else {
			ShowBannerAdInGame();
		}
	}

	public static void ExitAd() {
		isExiting = true;
	}

	public static void ShowBannerAd() {
		Debug.Log("Showing banner ad");
		bannerView = new BannerView ("YOUR_AD_UNIT_ID", AdSize.IABBanner, AdPosition.Bottom);
		_ShowBannerAd (bannerView);
	}

	public static void ShowBannerAdInGame() {
		Debug.Log("Showing in game banner ad");
		bannerView = new BannerView ("YOUR_AD_UNIT_ID", AdSize.Banner, AdPosition.BottomLeft);
		_ShowBannerAd (bannerView);
	}

	/// <summary>
	/// Debug builds add a test device to the request; either way the given view loads the ad.
	/// </summary>
	public static void _ShowBannerAd(BannerView bannerView) {
		AdRequest request = null;
		if (GameManager.debug) {
			request = new AdRequest.Builder().AddTestDevice("YOUR_TEST_DEVICE_ID").Build();
		}
		else {
			request = new AdRequest.Builder().Build();
		}
		bannerView.LoadAd(request);
	}

	public static void Update () {
		// After more than one second the own panel is shown and the stored adcount goes up, which
		// lowers the odds in ShowAd.
		if (showMyAdDelayed) {
			elapsedTime += Time.deltaTime;
			if (elapsedTime > 1.0f) {
				showMyAdDelayed = false;
				if (myAd != null) {
					myAd.SetActive(true);
					int t = GetInt("adcount");
					t++;
					SetInt("adcount", t);
				}
			}
		}

		if (isExiting) {
			exitCount++;
			if (exitCount > 20) {
				KillAd();
			}
		}
	}
	
	/// <summary>
	/// Timers and flags are always cleared, but the banner and panel are torn down only while
	/// isShowingAd is set.
	/// </summary>
	public static void KillAd() {
		exitCount = 0;
		isExiting = false;
		showMyAdDelayed = false;
		hideTime = 0.0f;
		
		if (!isShowingAd) {
			return;
		}
		isShowingAd = false;

		if (bannerView != null) {
			bannerView.Destroy();
			bannerView = null;
		}

		if (isShowingMyAd) {
			if (myAd != null) {
				myAd.SetActive(false);
			}
			isShowingMyAd = false;
		}

	}
	
	public static void ShowLeaderboards() {

		if (Social.localUser.authenticated) {
			Social.Active.ShowLeaderboardUI();	
		}
		Debug.Log("showing leaderboards");
	}
	
	public static void AddToLeaderboards(long score, string leaderboard) {
		
		if (Social.localUser.authenticated) {

			// Reporting is asynchronous; success opens the leaderboard UI, and failure only logs.
			Social.ReportScore (score, leaderboard, (bool success) => {
				if(success){
					Debug.Log("Update Score Success");
					ShowLeaderboards();
				}else{
					Debug.Log("Update Score Fail");
				}
				return;
			});
		}
	}
	
	public static void ShowAchievements() {
		
		if (Social.localUser.authenticated) {
			Social.Active.ShowAchievementsUI();	
		}
	}
	
	public static void UnlockAchievement(string achievement, float pc) {
		
		if (Social.localUser.authenticated) {
			// Reports full progress; on success the id is stored as 1 so GetInt can read it back.
			Social.Active.ReportProgress(achievement, 100, (bool success) => {
				if(success){
					SetInt(achievement, 1);
					Debug.Log("Achievement applied");
				}
				return;
			});	
		}
	}


	/// <summary>
	/// PlayerPrefs gives 0 for a missing key, so counters such as adcount start at 0.
	/// </summary>
	public static int GetInt(string name) {
		return PlayerPrefs.GetInt(name);
	}
	
	public static void SetInt(string name, int value) {
		PlayerPrefs.SetInt(name, value);
	}
	
	public static float GetFloat(string name) {
		return PlayerPrefs.GetFloat(name);
	}
	
	public static void SetFloat(string name, float value) {
		PlayerPrefs.SetFloat(name, value);
	}

}
