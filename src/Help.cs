/*
 * Runs a paged, swipeable help carousel drawn with immediate-mode GUI over the game. Show pauses
 * the game and disables every uGUI Button. It then enables the component, which resets state
 * through OnEnable, and slides the first page in. Update moves the horizontal offset dist toward a
 * target page or with the finger, and OnGUI draws the current page plus whichever neighbour that
 * offset reveals. Going back from the first page, the back key, Done and the purchase page's
 * buttons all end in EndHelp, which restores the buttons, notifies GameManager and disables the
 * component.
 */
using UnityEngine;
using UnityEngine.UI;
using System;  

public class Help : MonoBehaviour
{
	/// <summary>
	/// The automatic slide speed is Screen.width times this per second, so a page takes about half
	/// a second at any resolution.
	/// </summary>
	private const float scrollSpeedMult = 2.0f;
	/// <summary>
	/// Finger speed in pixels per second above which a release changes page, however short the
	/// drag.
	/// </summary>
	private const float flickSpeed = 4000.0f;
	private const float maxFlickSpeed = 8000.0f;
	
	public GUISkin helpSkin;
	
	public Texture2D fadeBG;
	public Texture2D fadeBG1;

	public Texture2D help1;
	public Texture2D help2;
	public Texture2D help3;
	public Texture2D help4;
	public Texture2D help5;
	public Texture2D help6;
	public Texture2D help7;
	public Texture2D help8;
	
	public GUIStyle leftButton;
	public GUIStyle rightButton;
	public GUIStyle fblogo;
	public GUIStyle buygamenow;
	public GUIStyle doneButton;
	public GUIStyle buynowbutton;
	public GUIStyle notnowbutton;

	public GUIStyle[] screenshots;

	/// <summary>
	/// 0 is idle, 1 slides to the next page and -1 to the previous; 2 and -2 settle leftward or
	/// rightward after a released swipe.
	/// </summary>
	private int scrollDir = 0;
	
	private float elapsedTime;
	private float startTime;
	/// <summary>
	/// Horizontal pixel offset of the current page: negative reveals the next page on the right,
	/// positive the previous one on the left.
	/// </summary>
	private float dist;
	private float scrollSpeed;
	
	/// <summary>
	/// Page relative to showIndex; -1 means none is shown, either before the opening slide lands or
	/// after leaving.
	/// </summary>
	private int currScreenOffset;
	private int numScreens;


	public Vector2 startPos;
	public Vector2 direction;
	
	private float startDist;
	/// <summary>
	/// While set, touches are not read as drags. It clears when a touch ends or is cancelled, or
	/// when a button slide lands.
	/// </summary>
	private bool ignoreFirstTouch;
	/// <summary>
	/// Set on release; it decides whether settling ends on a new page or back on the current one.
	/// </summary>
	private bool switchScreen;

	private float oldTime;
	private float swipeSpeed;
	private bool isScrolling;
	private Vector2 oldPos;
	private bool scrollButtonHit = false;
	
	private bool isShowingLevel1;

	private int showIndex;
	
	private int currentDifficulty;
	
	[HideInInspector]
	public bool shownOnce;

	private BackKey backKey;

	private AudioSource buttonClick;
	
	// Use this for initialization
	void Start ()
	{
		// Both objects must exist when Start runs, because GameObject.Find returns null for a
		// missing name and GetComponent would then throw.
		buttonClick = GameObject.Find ("sound_click").GetComponent<AudioSource>();

		isShowingLevel1 = false;
		
		currScreenOffset = -1;

		dist = oldTime = swipeSpeed = 0;

		backKey = GameObject.Find ("BackKey").GetComponent<BackKey>();
	}
	
	public void Show(int showIndex, int numScreens) {
		
		// These two steps run before the guard, so a repeated call while help is open still
		// disables buttons, then returns without resetting pages.
		GameServices.ExitAd ();

		HideAllButtons ();

		if (GameManager.isShowingHelp)
		{
			return;
		}

		this.showIndex = showIndex;
		
		this.numScreens = numScreens;

		// If the component was disabled, this triggers OnEnable and Init, which set
		// currScreenOffset to -1 before ScrollNext slides page 0 in.
		enabled = true;

		
		GameManager.isShowingHelp = true;
		if (GameManager.gameManager != null) {
			GameManager.gameManager.Pause();
		}
		GameManager.isGamePaused = true;
		
		ScrollNext();
	}

	private void HideAllButtons() {
		// Every Button in the scene is affected, so game UI cannot be pressed behind the pages.
		UnityEngine.UI.Button[] buttons = UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Button>();
		foreach (UnityEngine.UI.Button button in buttons) {
			button.enabled = false;
		}
	}

	private void ShowAllButtons() {
		UnityEngine.UI.Button[] buttons = UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Button>();
		foreach (UnityEngine.UI.Button button in buttons) {
			button.enabled = true;
		}
	}

	public void Hide()
	{
		ShowAllButtons ();

		EndHelp();
	}
	
	void OnEnable()
	{
		Init();
	}

	private void EndHelp()
	{
		GameManager.EndHelp();

		ShowAllButtons ();

		enabled = false;
		
		shownOnce = true;
		
		Score score = GetComponent<Score>();
		if (score != null)
		{
			score.Resume();
		}
	}

	private void Init()
	{
		// Example: a width of 1280 gives 2560 pixels per second, so a full page takes 0.5 seconds.
		scrollSpeed = Screen.width * scrollSpeedMult;
		ignoreFirstTouch = true;
		
		startTime = Time.realtimeSinceStartup;
		
		currScreenOffset = -1;
		
		shownOnce = false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// realtimeSinceStartup ignores Time.timeScale, so the pages keep animating while the game
		// is paused.
		elapsedTime = Time.realtimeSinceStartup - startTime;
		startTime = Time.realtimeSinceStartup;
		
		float lastDist = dist;
		
		// A fast swipe keeps its speed while settling; otherwise the automatic speed applies.
		float invSpeed = (swipeSpeed > scrollSpeed) ? swipeSpeed : scrollSpeed;
		
		if (scrollButtonHit) {
			ignoreFirstTouch = true;
		}
		
		switch (scrollDir)
		{
		case 1: //scroll to next screen
			
			dist -= invSpeed * elapsedTime;
			
			// After a full width, the next page becomes current, clamped to the last page, and the
			// offset returns to 0.
			if (dist <= -Screen.width) {
				dist = 0;
				currScreenOffset++;
				if (currScreenOffset > numScreens - 1) {
					currScreenOffset = numScreens - 1;
				}
				
				scrollDir = 0;
				scrollButtonHit = false;
				ignoreFirstTouch = false;
				isScrolling = false;
			}
			
			break;
		case -1: //scroll to previous screen
			
			dist += invSpeed * elapsedTime;

			if (dist >= Screen.width) {
				dist = 0;
				currScreenOffset--;
				scrollDir = 0;
				scrollButtonHit = false;
				ignoreFirstTouch = false;
				isScrolling = false;
				// Going back from page 0 leaves the offset at -1 and closes help.
				if (currScreenOffset < 0) {
					currScreenOffset = -1;
					EndHelp();
				}
			}
			
			break;
		case 2: //twitch right
			
			dist -= invSpeed * elapsedTime;
			
			// Stops when dist crosses 0, which snaps back from a rightward drag, or crosses
			// -Screen.width, which finishes moving to the next page.
			if ((lastDist >= 0 && dist <= 0) || (lastDist >= -Screen.width && dist <= -Screen.width)) {
				dist = 0;
				if (switchScreen) {
					currScreenOffset++;
				}
				if (currScreenOffset > numScreens - 1) {
					currScreenOffset = numScreens - 1;
				}
				
				scrollDir = 0;
				isScrolling = false;
			}
			break;
		case -2: //twitch left
			
			dist += invSpeed * elapsedTime;
			
			if ((lastDist <= 0 && dist >= 0) || (lastDist <= Screen.width && dist >= Screen.width)) {
				dist = 0;
				if (switchScreen) {
					currScreenOffset--;
				}
				scrollDir = 0;
				if (currScreenOffset < 0) {
					currScreenOffset = -1;
					EndHelp();
				}
				
				isScrolling = false;
			}
			break;
		}
		
		//touch swipe
		if (!isScrolling && !ignoreFirstTouch && Input.touchCount > 0) {
			
			// Only the first finger is tracked, and only while nothing animates and the opening
			// touch has been released.
			Touch touch = Input.GetTouch (0);

			switch (touch.phase) {
			
			case TouchPhase.Began:
				//Start a new touch event
				startPos = touch.position;
				startDist = dist;
				scrollDir = 0;
				switchScreen = false;
				direction = Vector2.zero;
				oldTime = Time.realtimeSinceStartup;
				oldPos = touch.position;
				swipeSpeed = 0;
				
				break;

			case TouchPhase.Moved:
				//Get the distance of the swipe
				direction = touch.position - startPos;
				//Check to ensure its a valid left twitch
				float cpSwipe = Vector2.Dot (Vector2.right, direction);

				// On the last page a leftward drag is discarded, since no page can come in from
				// the right.
				if (currScreenOffset == numScreens - 1 && cpSwipe < 0) {
					direction = Vector2.zero;
					break;
				}
				
				//storing the last distance to get the speed and direction
				Vector2 newDist = touch.position - oldPos;
				oldPos = touch.position;
				
				float tDiff = Time.realtimeSinceStartup - oldTime;
				oldTime = Time.realtimeSinceStartup;
				
				// Measured over the last move only; e.g. 100 pixels in 0.02 seconds is 5000, above
				// flickSpeed.
				swipeSpeed = (Vector2.Dot (Vector2.right, newDist)) / tDiff;
				GuiTextDebug.Log(swipeSpeed.ToString());
				
				if (swipeSpeed < 0) {
					swipeSpeed *= -1;
				}
				
				if (swipeSpeed > maxFlickSpeed) {
					swipeSpeed = maxFlickSpeed;
				}
				
				break;
				
			case TouchPhase.Ended:
				//check the twitch indirection
				if (dist > 0) {
					// Dragged right: past half the width or a flick goes back a page; otherwise it
					// settles with 2. With a width of 1280, dist 700 goes back and dist 300 snaps
					// back.
					scrollDir = (dist > (Screen.width / 2)) ? -2 : 2;
					//if it was a quick flick
					if (swipeSpeed > flickSpeed) {
						scrollDir = -2;
					}
					switchScreen = swipeSpeed > flickSpeed || dist > (Screen.width / 2);
				}
				else { //(dist <= 0)
					// Dragged left or not at all: past half the width or a flick advances a page;
					// otherwise -2 snaps back.
					scrollDir = (dist < (-Screen.width / 2)) ? 2 : -2;
					
					//if it was a quick flick
					if (swipeSpeed > flickSpeed) {
						scrollDir = 2;
					}
					switchScreen = swipeSpeed > flickSpeed || dist < (-Screen.width / 2);
				}
				
				isScrolling = true;
				
				break;
			}
			
			//get the position from the board based on the last swipe
			dist = Vector2.Dot (Vector2.right, direction) + startDist;
		}
		
		//after the first touch reset the reset flag once there was definately a release
		if (ignoreFirstTouch && Input.touchCount > 0) {
			
			Touch touch2 = Input.GetTouch (0);

			if (touch2.phase == TouchPhase.Ended || touch2.phase == TouchPhase.Canceled) {
				ignoreFirstTouch = false;
			}
		}

		// The back key slides back one page and closes help from page 0.
		if (backKey.BackKeyDown ()) {
			ScrollPrevious();
		}
	}
	
	/// <summary>
	/// Scales a layout size by GameManager.px; with a factor of 0.5, px(40) is 20.
	/// </summary>
	private int px(int p) {
		return (int) (p * GameManager.px);
	}
	
	public void ShowFirst() {
		// Normally pages 0 to 7; when GameManager.uryhngfut is true only 7 pages are shown, so
		// page 7 is never reached.
		if (!GameManager.uryhngfut) {
			Show(0, 8);
		}
		else {
			Show(0, 7);
		}
	}
	
	/// <summary>
	/// p is -1, 0 or 1 for the previous, current or next page; startX and endX bound that page
	/// after the drag offset.
	/// </summary>
	private void DrawScreen(int p)
	{
		int a = (int) dist + p * Screen.width;
		
		int startX = (int) (dist + Screen.width * p);
		int endX = (int) (dist + Screen.width * (p + 1));
		
		
		// Example: showIndex 0, currScreenOffset 2 and p 1 draw page 3 right of page 2.
		int screenIndex = showIndex + currScreenOffset + p;
		
		GUI.skin = helpSkin;
		helpSkin.GetStyle("Label").fontSize = px(40);

		int x;
		int y;
		
		int w;
		int h;
		
		switch (screenIndex)
		{
		case 0:
			DrawBG1(p);
			
			Texture2D t = help1;
			
			x = startX + px(140);
			y = (Screen.height - px(t.height)) / 2;
			GUI.DrawTexture(new Rect(x, y, px(t.width), px(t.height)), t);

			y -= px(10);
			
			x += px(40) + px(t.width);
			
			w = endX - startX - px(t.width) - px(280);
			h = px(600);
			GUI.Label(new Rect(x, y, w, h), "Find all the words hidden in the cube as quickly as you can.\nWhen you find a word, select it by touching and dragging across the letters.\nThe quicker you find words, the more points you score.");

			break;

		case 1:
			DrawBG1(p);

			t = help2;
			x = a + (endX - startX - px(t.width)) / 2;
			y = px(100);
			GUI.DrawTexture(new Rect(x, y, px(t.width), px(t.height)), t);
			
			x = px(100);
			w = endX - startX - px(200);
			h = px(500);
			GUI.Label(new Rect(startX + x, y, w, h), "Words may be found horizontally, vertically or diagonally anywhere in the cube.");

			break;

		case 2:
			DrawBG1(p);
			
			t = help3;
			x = a + (endX - startX - px(t.width)) / 2;
			y = px(100);
			GUI.DrawTexture(new Rect(x, y, px(t.width), px(t.height)), t);
			
			x = px(100);
			w = endX - startX - px(200);
			h = px(500);
			GUI.Label(new Rect(startX + x, y, w, h), "Words ONLY go in straight lines, and NEVER around corners.");
			
			break;

		case 3:
			DrawBG1(p);
			
			t = help4;
			x = endX - px(t.width) - px(200);
			y = (Screen.height - px(t.height)) / 2;
			GUI.DrawTexture(new Rect(x, y, px(t.width), px(t.height)), t);
			
			x = px(100);
			w = endX - startX - px(t.width) - px(200);
			h = px(500);
			GUI.Label(new Rect(startX + x, y, w, h), "To spin the cube, touch OUTSIDE the cube and drag towards the center.");
			
			break;

		case 4:
			DrawBG1(p);
			
			t = help5;
			x = endX - px(t.width) - px(200);
			y = (Screen.height - px(t.height)) / 2;
			GUI.DrawTexture(new Rect(x, y, px(t.width), px(t.height)), t);
			
			x = px(100);
			w = endX - startX - px(t.width) - px(250);
			h = px(500);
			GUI.Label(new Rect(startX + x, y, w, h), "To rotate the cube, touch OUTSIDE the cube and drag in a circle.\nTIP: rotate the cube to reverse word directions.");
			
			break;

		case 5:
			DrawBG1(p);
			
			t = help7;
			x = startX + px(100);
			y = (Screen.height - px(t.height)) / 2;
			GUI.DrawTexture(new Rect(x, y, px(t.width), px(t.height)), t);
			
			y -= px(50);
			x += px(t.width);
			w = endX - startX - px(t.width) - px(100);
			h = px(500);
			GUI.Label(new Rect(x, y, w, h), "<b>The Words Panel:</b>\n\n");

			x -= px(50);
			y += px(110);
			GUI.Label(new Rect(x, y, w, h), "When you find a word, tap the 'i' to see the definition.\n\n");

			x -= px(50);
			y += px(180);
			GUI.Label(new Rect(x, y, w, h), "These are all the words to find in the cube. The words shown in black are easiest to find.");
			
			break;

		case 6:
			DrawBG1(p);
			
			t = help6;
			x = startX + px(200);
			y = (Screen.height - px(t.height)) / 2;
			GUI.DrawTexture(new Rect(x, y, px(t.width), px(t.height)), t);
			
			x += px(t.width + 20);
			w = endX - startX - px(t.width) - px(300);
			h = px(600);
			GUI.Label(new Rect(x, y, w, h), "Always remember to look for words everywhere.\nOnly select letters which are in words - 'wrong' letters lose points.\nThere are also some hidden bonus words - find one to reveal other word locations and score bonus points!");
			
			break;

		case 7:
			DrawBG1(p);
			
			t = help8;
			x = endX - px(t.width) - px(20);
			y = (Screen.height - px(t.height)) / 2;
			GUI.DrawTexture(new Rect(x, y, px(t.width), px(t.height)), t);
			
			x = startX + px(120); 
			y = px(30);
			w = endX - startX - px(t.width) - px(170);
			h = px(500);
			
			GUI.Label(new Rect(x, y, w, h), "Get the definitions for all the words you find! Then, just click the 'i' when you find a word, and the complete dictionary definition will be there. \nThis will also remove the in-game adverts.");
			
			// Buttons take their size from the style's background texture, unscaled by px, and are
			// centred between startX and endX.
			w = buynowbutton.normal.background.width;
			h = buynowbutton.normal.background.height;
			x = (endX + startX - w) / 2;
			if (GUI.Button(new Rect(x, y + px(400), w, h), string.Empty, buynowbutton))
			{
				buttonClick.Play ();
				GameManager.Purchase();
				EndHelp();
			}

			w = notnowbutton.normal.background.width;
			h = notnowbutton.normal.background.height;
			x = (endX + startX - w) / 2;
			if (GUI.Button(new Rect(x, y + px(550), w, h), string.Empty, notnowbutton))
			{
				buttonClick.Play ();
				EndHelp();
			}
			
			break;
		}
		
		float bw = leftButton.normal.background.width;
		float bh = leftButton.normal.background.height;
		int by = (int) ((Screen.height - bh) / 2f);
		
		float bx = px(40);
		
		// The left arrow is always drawn; on the first page it leads to closing help.
		if (GUI.Button (new Rect (startX + bx, by, bw, bh), string.Empty, leftButton)) {
			buttonClick.Play ();
			ScrollPrevious ();
		}
		
		if (currScreenOffset + p < numScreens - 1) {
			if (GUI.Button (new Rect (endX - bw - bx, by, bw, bh), string.Empty, rightButton)) {
				buttonClick.Play ();
				ScrollNext ();
			}
		}
	
		bw = doneButton.normal.background.width;
		bh = doneButton.normal.background.height;
		// The purchase page has its own two buttons instead of Done.
		if (screenIndex != 7) {
			if (GUI.Button (new Rect ((endX - startX - bw) / 2f + startX, Screen.height - bh - px(30), bw, bh), string.Empty, doneButton)) {
				buttonClick.Play ();
				EndHelp();
			}
		}
	}

	private void DrawBG1(float p) {
		DrawBG (0.9f, p, true);
	}
	
	/// <summary>
	/// The label font size is saved first and restored at the end, so later labels keep their size.
	/// </summary>
	private void ShowHelp2(int p)
	{
		GUI.skin = helpSkin;
		GUIStyle label = helpSkin.GetStyle("Label");
		int labelFontSize = label.fontSize;
		helpSkin.GetStyle("Label").fontSize = px(30);
		
		int c = Screen.width / 2 - px(300) + (int) dist + p * Screen.width;
		int d = Screen.width / 2 + px(300) + (int) dist + p * Screen.width;

		isShowingLevel1 = false;
		
		DrawBG(1, p, false);
		
		int w = px(460);
		int x = (d - c - w) / 2 + c;
		int y = px(40);
		
		GUI.Label(new Rect(x, y, w, px(80)), "Your ball has gone down the drain, and it's stuck in the sewer!");
		
		y += px(100);
		
		GUI.Label(new Rect(x, y, w, px(160)), "To get the ball back, you must connect the pipes so the ball rolls all the way down to the outlet pipe at the bottom.");
		
		label.fontSize = labelFontSize;
	}
	
	private void DrawBG(float fade, float p, bool black)
	{
		Texture2D t = black ? fadeBG : fadeBG1;
		// The tint applies to everything drawn until reset, so it goes back to opaque right after
		// the texture.
		GUI.color = new Color(1, 1, 1, fade);
		GUI.DrawTexture (new Rect (dist + p * Screen.width, 0, Screen.width, Screen.height), t);
		GUI.color = new Color(1, 1, 1, 1);
	}

	void OnGUI ()
	{
		GUI.depth = -1;

		// The previous page is drawn only while dragging right with a page to show; at page 0 the
		// game shows through.
		if (dist > 0 && currScreenOffset > 0) {
			DrawScreen (-1);
		}
		
		if (currScreenOffset >= 0) {
			DrawScreen(0);
		}

		// This also draws page showIndex sliding in while currScreenOffset is still -1.
		if (dist < 0 && currScreenOffset < numScreens - 1) {
			DrawScreen(1);
		}
	}

	void ScrollPrevious ()
	{
		// Ignored while no page is current, so the back key does nothing before the opening slide
		// lands or after closing.
		if (currScreenOffset == -1) {
			return;
		}

		scrollDir = -1;
		swipeSpeed = 0;
		isScrolling = true;
	}
	
	void ScrollNext ()
	{
		if (currScreenOffset == numScreens - 1) {
			return;
		}

		// Touches are ignored until the slide lands, so the arrow press is not read as a drag.
		scrollButtonHit = true;

		swipeSpeed = 0;
		scrollDir = 1;
		isScrolling = true;
	}
}
