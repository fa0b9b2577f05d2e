/*
 * Runs one game of a 3D word search in which every letter is a small cube parented to a shared
 * root object. A new puzzle comes from Start, then Init, then the BuildWordCube coroutine, then
 * PostInit. A saved WordCube held by GameManager is rebuilt instead through PostDeserialize and
 * _PostDeserialize. Update then runs each frame: it advances the queued build sounds, the panel
 * and menu fades and the one-time screen fit, then reads input. A press on a letter drags a
 * highlight that IsWord tests on release, while a press anywhere else spins the cube. Removing a
 * word may reveal more words, and removing the last one calls GameWon, which shows the totals,
 * pans the camera and submits the leaderboard score.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Several fields are static, so they keep their values across scene loads until PreInit or Start
/// sets them again, and the static input helpers below can read isShowingMenu without an instance.
/// </summary>
public class Game : MonoBehaviour
{		
	private System.Random random = new System.Random();
	private const float c_cubeSpeed = 5;
	private const float c_camDist = 20.0f;
	private const float bottomMarginPC = 0f;
	private const float rightMarginPC = 0.39f;
	private const float topMarginPC = 0f;
	/// <summary>
	/// These margins are fractions of the screen size; only leftMarginPC and topMarginPC are read,
	/// and they set the left and lower edges of the screen area that Update fits the cube into.
	/// </summary>
	private const float leftMarginPC = 0.05f;
	private Vector3 c_camPos = new Vector3(0, 0, -c_camDist);
	private float inertia = 1.1f;
	private float minVal = 0.1f;
	private float rotSpeed = 10.0f;
	private float touchRotSpeed = 2.0f;

	/// <summary>
	/// Start takes this from a component on the same object; BuildWordCube and _PostDeserialize
	/// wait until its complete flag is set before calling Duplicate.
	/// </summary>
	public static WordLists wordLists = null;
	private WordCube wordCube = null;
	/// <summary>
	/// This is the index of the next entry in wordCube.nullLetters that has no LetterCube yet;
	/// AddNullLetter and the brick loop in BuildWordCube both advance it, and PreInit sets it back
	/// to 0.
	/// </summary>
	private int nullLetterCount = 0;
	private Word prevColoredWord = null, selectedWord = null;
	private bool gameReady = false;
	private bool cubeFired = false;
	public CubeBounds rootObjectBounds = null;
	private Vector3 touchPos, currPos;
	private float lastTouchPosAngle, lastAngleChange;
	/// <summary>
	/// This is the edge length of one letter cube in world units, set by SetRootobjectBounds from
	/// the template mesh; AddLetterCube places cubes at whole multiples of it.
	/// </summary>
	public static float dims;
	/// <summary>
	/// Init sets this to 1 and BuildWordCube adds one before any letter is placed, so the build
	/// percentage in AddLetterCube starts just above zero.
	/// </summary>
	public int cubeCount = 1;
	public static int targetCubesLayer, objectCubesLayer, sweepTestLayer;
	public static int numCubes;
	/// <summary>
	/// xMin, yMin, xMax and yMax hold the cube's screen rectangle widened by CalculateScreenBounds;
	/// in the fitting loop of Update, locals with the same names hold the target area, so these
	/// fields are reached there through this.
	/// </summary>
	private float xMin = 1000.0f;
	private float yMin = 1000.0f;
	private int wordHltIndex = 0;
	private GameObject cubeModel = null, activeCube = null;
	public static GameObject rootObject = null;
	private float xMax = 0.0f, yMax = 0.0f;
	/// <summary>
	/// This is the number of letters along one edge of the cube: Start sets 7 to 10 from the
	/// difficulty, and _PostDeserialize takes it from the saved cube.
	/// </summary>
	public static int size = 10;
	private bool hasScreenBounds = false;
	private int numWordsInCube = 10 * 10 * 10;
	/// <summary>
	/// BuildWordCube makes rounds of step attempts, so with these values it gives up and restarts
	/// after 5000000 / 100000 = 50 rounds without completing the cube.
	/// </summary>
	private int maxIterations = 5000000;
	private int step = 100000;
	private bool hasSaved = false;
	private Vector2 rotBuildSpeed = new Vector2(0.4f, 0.7f);
	/// <summary>
	/// If a failed AddWordToCube leaves wordCube.crossCount above this value, the current round of
	/// attempts ends early.
	/// </summary>
	private int maxCrosses = 20;
	private string guiString = string.Empty;
	private List<Letter> highlightedLetters = new List<Letter>();
	private List<Word> highlightedWords = new List<Word>();
	public static Material hltMaterial, hltMaterial1, fadeMaterial;
	private bool isHighlighting = false;
	private int xyMoveCount = 0, zMoveCount = 0;
	/// <summary>
	/// Start clones the first arrow three times; only indices 2 and 3 are rotated, positioned and
	/// faded, while hiding in PositionArrows deactivates all four.
	/// </summary>
	GameObject[] uiArrows = new GameObject[4];
	private GameObject downArrow, questionMark, endGameMenuButton;
	/// <summary>
	/// The fitting loop in Update repeats while this is false; PreInit clears it and the loop sets
	/// it once the cube's offset and size are each within 0.1 pixels of the target area.
	/// </summary>
	private bool fitted = true;
	/// <summary>
	/// These hold the largest per-pass move on each axis and the last direction moved; each
	/// reversal of direction halves that axis's speed, so the fit closes in on its target instead
	/// of swinging past it forever.
	/// </summary>
	private Vector3 camMoveSpeed = new Vector3(20.0f, 20.0f, 20.0f);
	private Vector3 camMoveDir = new Vector3(1.0f, 1.0f, 1.0f);
	private bool firstCamMove = true;
	private bool firstWrongLetter = true;
	private bool isShowingSaveHeader = false;
	private int wordTarget;
	private int numDecomposeFails = 0;
	private int numMaxIterations = 0;
	private int numMaxCrosses = 0;
	private int numStepLimits = 0;
	/// <summary>
	/// This is a ring of the completion fractions from the last four rounds; BuildWordCube restarts
	/// the build when the progress across the ring falls below stepTerminateValue.
	/// </summary>
	private float[] stepArray = new float[] { 0, 0, 0, 0 };
	private const int numStepTests = 4;
	private const float stepTerminateValue = 0.015f;
	private GameObject inGameMenuCanvas, fadeOverlay, gameSavedHeader;
	private bool cubeTouched = false;
	private bool isFading = false;
	private bool showArrows = true;
	private float lastCubeSoundTime = 0.0f;
	public AudioSource cubeSound, wordFade, wordError, cubeFade, buttonClick, panelRotate, wordBuild, cubeBuild, cubeComplete, cubeBuilding, applause, bonusWord;
	/// <summary>
	/// The build sounds work as queues: PlayCubeBuildSound and PlayWordBuildSound add to a count,
	/// and Update plays one clip per interval, cycling through the clip array, until the count
	/// falls to zero.
	/// </summary>
	private int numCubeBuildSounds = 5;
	private int numWordBuildSounds = 5;
	private int numPlayingCubeBuildSounds = 0;
	private int numPlayingWordBuildSounds = 0;
	private int currentCubeBuildSound = 0;
	private int currentWordBuildSound = 0;
	private float cubeBuildSoundInterval = 0.1f;
	private float wordBuildSoundInterval = 0.2f;
	private float cubeBuildSoundTime = 0.0f;
	private float wordBuildSoundTime = 0.0f;
	public AudioClip[] cubeBuildClips = null;
	public AudioClip[] wordBuildClips = null;
	private AudioSource cubeBuildAudio = null;
	private Vector2 cubeSpin;
	private bool touchedUI = false;
	/// <summary>
	/// InertiaSpin moves each spin component toward zero by this much per second; a spin of 20
	/// stops after a third of a second.
	/// </summary>
	private const float c_slerpTimeZ = 60.0f;
	/// <summary>
	/// UserCubeRotate clamps each axis of the per-frame drag rotation to plus or minus this value.
	/// </summary>
	private const float c_maxSpinSpeed = 20.0f;
	private float changeCount = 0.0f;
	private bool justTapped = false;
	/// <summary>
	/// This is +1 or -1 and gives the direction of the roll that SpinZ applies, chosen from the
	/// angular motion of the pointer in SpinCubes.
	/// </summary>
	private float zSpinDir = 0;
	/// <summary>
	/// This records whether the last spin was a tumble from SpinXY or a roll from SpinZ, so
	/// InertiaSpin carries on with the same kind after release.
	/// </summary>
	private bool lastSpinXY;
	private List<GameObject> culledCubes = new List<GameObject>();
	private Vector3[] rays = new Vector3[c_numRays];
	private const int c_numRays = 4;
	/// <summary>
	/// ReorientCubes does its work only when this is set, and then clears it; it is set by each
	/// rotation and by PostInit.
	/// </summary>
	private bool userRotated = true;
	/// <summary>
	/// While this is true, a score of 0 is not written to the score panel; it clears on the first
	/// nonzero score or when a saved game is restored.
	/// </summary>
	private bool firstScore = true;
	private List<GameObject> pendingBoundsUpdatesAdd = new List<GameObject>();
	private List<GameObject> pendingBoundsUpdatesRemove = new List<GameObject>();
	/// <summary>
	/// This list holds every letter cube GameObject under rootObject, kept by AddToBounds and
	/// RemoveFromBounds; UpdateBounds builds the bounds from it, ReorientCubes rotates its members,
	/// and cubes[0] supplies rotation axes and the saved cube rotation.
	/// </summary>
	public List<GameObject> cubes = new List<GameObject>();
	private Score score;
	private GameObject progressPanel, myAd, myAd1, endGameAnimation, endGameMenu, saveAndQuit;
	private bool autoRemove = false;	
	/// <summary>
	/// This is the axis for the vertical part of a drag: it points left and tilts slightly down,
	/// and is normalized so that AngleAxis gets a unit axis.
	/// </summary>
	private Vector3 adjustedLeft = new Vector3(-1, -0.1f, 0).normalized;
	private bool isRotatingPanel = false, isFadingFinalMenuIn = false, panelRotating = false, timePanelRotating = true, timeShowing = false;
	private RectTransform panelTransform, timePanelTransform;
	/// <summary>
	/// At the start of a game the outer panel turns from 125 degrees down to 13 and the score panel
	/// from -125 up to -13; at the end of a game both turn back.
	/// </summary>
	private const float minPanelRotation = 125;
	private const float maxPanelRotation = 13;
	private float panelRotation = minPanelRotation, timePanelRotation = -125;
	private GameObject timePanel;
	private WordFound wf;
	private bool gameOver = false;
	/// <summary>
	/// StartColinearLetters sets lineTime to one second, and Update calls HighlightLine when it
	/// runs out, so the selection is straightened after the drag pauses.
	/// </summary>
	private float lineTime = 0, lineWaitTime = 1;
	private bool isWaitingLine = false;
	private float cubeSelectSoundTime = 0;
	private const float cubeSoundInterval = 0.5f;
	private bool isPlayingCubeSound = false;
	private float cubeSoundTime = 0;
	/// <summary>
	/// These flags are static so that the static GetMouseButton helpers can block input while the
	/// menu is visible.
	/// </summary>
	private static bool isFadingMenuIn = false, isFadingMenuOut = false, isShowingMenu = false;
	private float finalCubeSpinTime = 0, endGameLBTime = 0;
	private bool hasShownLB = false;
	private GameObject menuPanel, confirmPanel, menuButton, helpButton;
	private float inactiveTime = 0;	
	private bool progressPanelActive = false;
	private float arrowAlpha = 0;
	private bool shimmerArrows = false, hasFadedArrowsIn = false, stopShimmer = false;
	private bool dontUnhighlight = false;
	private int numMaxScores = 0;
	private bool isSpinning = false;
	private bool updateBounds = false;
	private float pointerX, pointerY;

	/// <summary>
	/// Builds a new puzzle as a coroutine, yielding often so that the scene keeps drawing and
	/// spinning during the build. It waits for the word lists, then places core words in rounds of
	/// step attempts until numWordsInCube are in, giving each letter its own frame. It then
	/// completes the cube, adds extra short words until wordTarget is met, places the remaining
	/// filler letters in groups and finally calls PostInit. A round over the cross limit, the
	/// iteration cap, stalled progress or an exception in CompleteWordCube all end the coroutine
	/// after calling Init, which starts a fresh build.
	/// </summary>
	private IEnumerator BuildWordCube()
	{
		wf = GameObject.FindGameObjectWithTag("wordfound").GetComponent<WordFound>();
		// Only sizes 7 to 10 are listed, which are the sizes Start chooses. wordTarget is the
		// total word count wanted, core plus extra: for size 8 it is 70 core words and 80 in all,
		// leaving 10 extra words.
		switch (size) 
		{
		case 7: 
			numWordsInCube = 35;
			wordTarget = 40;
			break;
		case 8:
			numWordsInCube = 70;
			wordTarget = 80;
			break;
		case 9:
			numWordsInCube = 105;			
			wordTarget = 120;
			break;
		case 10:
			numWordsInCube = 140;
			wordTarget = 160;
			break;
		}
		GuiDebug("#" + cubeCount + " ------------ " + size + " letter cube, " + numWordsInCube + " words... --------------");
		cubeCount++;
		WordText wt = GetComponent<WordText>();
		wf = GameObject.FindGameObjectWithTag("wordfound").GetComponent<WordFound>();
		wf.SetText("Building... 0%");
		// wordLists loads over several frames, so Duplicate and AddWordToCube must not run until
		// complete is set.
		while (!wordLists.complete)
		{
			yield return null;
		}
		wordLists.Duplicate();
		bool cubeDone = false;
		int count = 0, count1 = 0;
		int stepCount = 0;
		// wordCount is indexed by word length, so it needs size + 1 slots, covering lengths 0 to
		// size.
		if (size < 5)
		{
			size = 5;
		}
		int [] wordCount = new int[size+1];
		// This loop builds one cube from empty; a build that fails is restarted through Init.
		while (!cubeDone)
		{			
			wordCube.InitWordCube(size, numWordsInCube, rootObject);
			while(true)
			{
				count = 0;				
				for (int i = 0; i < size; ++i)
				{
					wordCount[i] = 0;
				}
				for (int i = 0; i < step; ++i)
				{
					// Every loop in the build checks this condition, so the build halts while the
					// game is paused or the in-game menu is up.
					while (GameManager.isGamePaused || isShowingMenu)
					{
						yield return null;
					}
					count = i;
					Word word = null;
					// A false result counts as a hard failure only when the cross count is over
					// maxCrosses; otherwise the round carries on, and word may still come back set
					// through ref.
					if (!wordCube.AddWordToCube(ref word))
					{
						if (wordCube.crossCount > maxCrosses)
						{
							GuiDebug("Maximum cross count reached, aborting!");
							numMaxCrosses++;
							break;
						}
					}
					if (word != null)
					{
						int numLetters = word.Length;
						wordCount[numLetters]++;
						wt.Init(wordCube.wordsInCube, wordCube.wordsInCube);
						// Each letter of the placed word gets its cube and then a frame yield, so
						// the word appears one letter per frame.
						foreach (Letter l in word.letters)
						{
							AddLetterCube(l);
							yield return null;
						}
					}
					if (wordCube.wordsInCube.Count == numWordsInCube)
					{
						break;
					}
					// For size 8 (70 words), 8 four-letter words in a round gives 8/70 ≈ 0.114,
					// which is over 0.1, so the minimum length becomes 5; 7 words gives exactly
					// 0.1, which does not.
					float pc1 = (float)wordCount[4] / numWordsInCube;
					if (pc1 > 0.1)//if we're getting bored with 4-letter words..
					{
						wordCube.minWordLength = 5;
					}
					PlayWordBuildSound();
				}
				if (wordCube.wordsInCube.Count == numWordsInCube)
				{
					break;
				}
				count1++;
				//No more additions to cube after a few iterations?
				if (count1 > maxIterations / step)
				{
					GuiDebug("Max iterations reached");
					numMaxIterations++;
					Init();
					yield break;
				}
				//Iterations not decreasing enough?												
                float amtDone = (float)wordCube.wordsInCube.Count/numWordsInCube;
				// stepCount cycles from 0 to 3, and slot (stepCount + 1) % 4 holds the fraction
				// from three rounds earlier. For example, 0.600 then 0.610 differ by 0.010, which
				// is below 0.015, so the build restarts; 0.500 then 0.535 continues.
				stepArray[stepCount] = amtDone;
				// The check starts from the fifth round, when every slot has been written.
				if (count1 > numStepTests)
				{
					int lastStepIndex = (stepCount + 1) % numStepTests; 
					float stepDifference = stepArray[stepCount] - stepArray[lastStepIndex];
					GuiDebug(stepDifference.ToString());
					if (stepDifference < stepTerminateValue)
					{
						GuiDebug("Min step value reached");
						numStepLimits++;
						Init();
						yield break;
					}
				}
				stepCount++;
				stepCount %= numStepTests;
				yield return null;
				while (GameManager.isGamePaused || isShowingMenu)
				{
					yield return null;
				}
			}
			// If completing the cube throws, the error is logged and the build is restarted, as at
			// the step and iteration limits.
			try
			{				
				wordCube.CompleteWordCube();
			}
			catch (System.Exception e)
			{
				GuiTextDebug.Log(e.ToString());
				Init();
				yield break;
			}
			yield return null;
			cubeDone = true;
			yield return null;
		}						
		// This forces the next UpdateBounds call to rebuild the bounds from all the cubes placed
		// so far.
		updateBounds = true;
		Debug.Log("Looking for additional words...");
		int t3 = 0, t4 = 0, t5 = 0;
		// These are quotas for extra words by length; with 70 core words they are 70/6 = 11
		// three-letter, 23 four-letter and 23 five-letter words, though wordTarget usually stops
		// the search sooner.
		int _3letter = numWordsInCube / 6, _4letter = numWordsInCube / 3, _5letter = numWordsInCube / 3;
		int yieldCount = 0, yieldLimit = 50;
        // wordTarget now counts only extra words: for size 9 it is 120 - 105 = 15.
        wordTarget -= numWordsInCube;
        Debug.Log("numWordsInCube:" + numWordsInCube);
        Debug.Log("word target:" + wordTarget);
        // Each pass tries one word of each length whose quota is still open, for at most size³ ×
        // 10 passes, and stops as soon as wordTarget reaches 0.
        for (int i = 0; i < (size * size * size) * 10; ++i)
		{
			if (wordTarget == 0)
			{
				break;
			}
			int letters = 0;
			if (_3letter > 0)
			{
				letters = wordCube.GetAdditionalWordRandom(3, 3);
				while (GameManager.isGamePaused || isShowingMenu)
				{
					yield return null;
				}
				if (letters == 3)
				{
					_3letter--;
					t3++;
					wt.Init(wordCube.wordsInCube, wordCube.wordsInCube);
					wt.hasUpdated = false;
					// Only an accepted 3-letter extra places a pending filler cube at this point;
					// the brick loop below places the rest.
					AddNullLetter();
					wordTarget--;
					if (wordTarget == 0)
					{
						break;
					}
					PlayWordBuildSound();
					yield return null;
				}
			}
			if (_4letter > 0)
			{
				while (GameManager.isGamePaused || isShowingMenu)
				{
					yield return null;
				}
				letters = wordCube.GetAdditionalWordRandom(4, 4);
				if (letters == 4)
				{
					_4letter--;
					t4++;
					wt.Init(wordCube.wordsInCube, wordCube.wordsInCube);
					wt.hasUpdated = false;
					wordTarget--;
					if (wordTarget == 0)
					{
						break;
					}
					PlayWordBuildSound();
					yield return null;
				}
			}
			if (_5letter > 0)
			{
				while (GameManager.isGamePaused || isShowingMenu)
				{
					yield return null;
				}
				letters = wordCube.GetAdditionalWordRandom(5, 5);
				if (letters == 5)
				{
					_5letter--;
					t5++;
					wt.Init(wordCube.wordsInCube, wordCube.wordsInCube);
					wt.hasUpdated = false;
					wordTarget--;
					if (wordTarget == 0)
					{
						break;
					}
					PlayWordBuildSound();
					yield return null;
				}
			}	
			// This loop yields only after a word is accepted, so a forced yield every 51 fruitless
			// passes keeps the frame rate up.
			yieldCount++;
			if (yieldCount > yieldLimit)
			{
				yieldCount = 0;
				yield return null;
			}
		}		
		StopWordBuildSounds();
		Debug.Log("Extra words found:");
		Debug.Log(t3 + " 3-letter, " + t4 + " 4-letter, " + t5 + " 5-letter");
		//Add null letter cubes to form bricks
		int j = nullLetterCount;
		// Filler cubes are placed size - 6 per frame, for example 3 per frame for size 9; the
		// sizes that Start chooses make this at least 1.
		while (j < wordCube.nullLetters.Count)
		{
			int m = size - 6;
			while (m > 0)
			{
				while (GameManager.isGamePaused || isShowingMenu)
				{
					yield return null;
				}
				if (j < wordCube.nullLetters.Count)
				{
					Letter letter = wordCube.nullLetters[j];
					AddLetterCube(letter);
					nullLetterCount++;
					j++;
					PlayCubeBuildSound();
				}
				m--;
			}
			yield return null;
		}
		// nullLetters is cut down to the filler letters whose cell belongs to no word; letters
		// that ended up inside a word are dropped from it.
		List<Letter> _nulls = new List<Letter>();
		foreach (Letter l in wordCube.nullLetters)
		{
			if (wordCube.cells[l.cubePositions[0], l.cubePositions[1], l.cubePositions[2]].words.Count == 0)
			{
				_nulls.Add(l);
			}
		}
		wordCube.nullLetters.Clear();
		foreach (Letter l in _nulls)
		{
			wordCube.nullLetters.Add(l);
		}
		StopCubeBuildSounds();
		yield return null;//allow word text  to update
		while (GameManager.isGamePaused || isShowingMenu)
		{
			yield return null;
		}
		PostInit();	
	}
			
	/// <summary>
	/// Finishes a build or a restore. With the root's rotation set to identity, each letter records
	/// its cube's local position, and the cube is given a local rotation of 270 degrees about x.
	/// The root's rotation and oriented bounds are then put back. The visible words are computed
	/// before WordText is filled, and then the score, the save button and the first help screen are
	/// started.
	/// </summary>
	private void PostInit()	
	{
		Quaternion rot = rootObject.transform.rotation;
		Quaternion iRot = Quaternion.AngleAxis(270, Vector3.right);
		rootObject.transform.rotation = Quaternion.identity;
		Letter l;
		Letter[,,] cubes = wordCube.cells;
		int len0 = cubes.GetLength(0);
		int len1 = cubes.GetLength(1);
		int len2 = cubes.GetLength(2);
		for (int i = 0; i < len0; i++)
		{
			for (int j = 0; j < len1; j++)
			{
				for (int k = 0; k < len2; k++)
				{
					l = cubes[i, j, k];
					if (l != null && l.letterCube != null)
					{
						l.localPosition = l.letterCube.transform.localPosition;
						l.letterCube.transform.rotation = Quaternion.identity;
						l.letterCube.transform.localPosition = l.localPosition;
						l.letterCube.transform.localRotation = iRot;
					}
				}
			}
		}		
		rootObject.transform.rotation = rot;
		rootObjectBounds.TransformOOBB(rootObject.transform.position, rot);
		userRotated = true;
		gameReady = true;
		// A null callback is passed here, while GetVisibleWords in the coroutine passes
		// RemoveLetter.
		wordCube.GetVisibleWords(null);
		WordText wt = GetComponent<WordText>();
		wt.Init(wordCube.visibleWords, wordCube.wordsInCube);		
		wf = GameObject.FindGameObjectWithTag("wordfound").GetComponent<WordFound>();
		wf.SetText(wordCube.wordsInCube.Count + " words to find!");
		if (showArrows)
		{
			StartCoroutine(FadeArrowsIn());
		}
		cubeBuilding.Play();
        timeShowing = true;
        progressPanel.SetActive(true);
		score.Resume();
		saveAndQuit.GetComponent<Button>().interactable = true;
		GameManager.gameManager.ShowFirstHelp();
	}
	/// <summary>
	/// When GameManager.cheat is set, this button highlights the next visible word instead of
	/// opening help.
	/// </summary>
	public void ShowHelp()
	{
		if (GameManager.cheat)
		{
			SelectWord();
		}
		else
		{
			GameManager.gameManager.ShowHelp();
		}
	}
	/// <summary>
	/// The full edge is the template's width times size: extents.x of 0.5 gives dims = 1, and size
	/// 8 gives bounds of 8. The template renderer is disabled so that only the instantiated copies
	/// are drawn.
	/// </summary>
	private void SetRootobjectBounds()
	{
		MeshRenderer mr = cubeModel.GetComponent<MeshRenderer>();
		Bounds b = mr.bounds;
		float d = b.extents.x * 2 * size;
		rootObjectBounds.SetBounds(d);
		hasScreenBounds = true;
		dims = b.extents.x * 2;
		mr.enabled = false;
	}
	/// <summary>
	/// A restored game may have a score of 0, and clearing firstScore lets that 0 be shown.
	/// </summary>
	private void PostDeserialize()
	{
		StartCoroutine(_PostDeserialize());
		firstScore = false;
	}
	/// <summary>
	/// Restores a saved puzzle. PreInit must run first, because it finds rootObject and cubeModel,
	/// which SetRootobjectBounds and AddLetterCube need. PostInit runs next, and the saved root
	/// rotation, bounds axes and per-cube rotation are applied after it so that they replace the
	/// rotations PostInit sets. Setting wordCubeReady at the end skips the build spin in Update.
	/// </summary>
	private IEnumerator _PostDeserialize()
	{
		PreInit();
		size = wordCube.size;
		SetRootobjectBounds();
		updateBounds = true;
		foreach (Word w in wordCube.wordsInCube)
		{
			foreach (Letter letter in w.letters)
			{
				AddLetterCube(letter);
			}
		}
		foreach (Letter letter in wordCube.nullLetters)
		{
			AddLetterCube(letter);
		}
		while (!wordLists.complete)
		{
			yield return null;
		}
		wordLists.Duplicate();
		PostInit();
		rootObject.transform.rotation = wordCube.Rotation;
		rootObjectBounds.rotatedForward = wordCube.RotatedForward;
		rootObjectBounds.rotatedUp = wordCube.RotatedUp;
		rootObjectBounds.TransformOOBB(rootObject.transform.position, wordCube.Rotation);
		cubeSpin = Vector2.zero;
		score.savedTime = score.totalElapsedTime = wordCube.scoreTime;
		score.score = score.savedScore = wordCube.currentScore;
		Quaternion rot = wordCube.CubeRotation;
		Letter[,,] cubes = wordCube.cells;
		int len0 = cubes.GetLength(0);
		int len1 = cubes.GetLength(1);
		int len2 = cubes.GetLength(2);
		for (int i = 0; i < len0; ++i)
		{
			for (int j = 0; j < len1; ++j)
			{
				for (int k = 0; k < len2; ++k)
				{
					Letter l = cubes[i, j, k];
					if (l != null)
					{
						LetterCube lc = l.letterCube;
						lc.transform.localRotation = rot;
					}
				}
			}
		}		
		wordCube.wordCubeReady = true;
		score.currentScore = wordCube.score;
		score.scale = wordCube.scoreScale;
		Debug.Log("score is " + score.currentScore);
        progressPanel.SetActive(true);
	}
	/// <summary>
	/// Places a cube for the next pending filler letter, and does nothing once every filler letter
	/// has one.
	/// </summary>
	private void AddNullLetter()
	{
		if (wordCube.nullLetters.Count > nullLetterCount)
		{
			Letter l = wordCube.nullLetters[nullLetterCount];
			AddLetterCube(l);
			nullLetterCount++;
		}
	}
	/// <summary>
	/// Widens the cube's screen rectangle by a margin based on its width, using a factor chosen by
	/// size. For example, a width of 400 pixels at size 8 (1.47) gives 400 × 0.47 / 2 = 94 pixels
	/// on each side. The same margin is applied vertically. A zero width returns without setting
	/// hasScreenBounds, and sizes outside 4 to 20 keep the factor 2.
	/// </summary>
	private void CalculateScreenBounds()
	{
		Rect r = rootObjectBounds.GetScreenRect();
		if (r.width == 0)
		{
			return;
		}
		float mult1 = 2.0f;
		switch (size)
		{
		case 4:
			mult1 = 1.58f;
			break;
		case 5:
			mult1 = 1.55f;
			break;
		case 6:
			mult1 = 1.52f;
			break;
		case 7:
			mult1 = 1.49f;
			break;
		case 8:
			mult1 = 1.47f;
			break;
		case 9:
			mult1 = 1.45f;
			break;
		case 10:
			mult1 = 1.43f;
			break;
		case 11:
			mult1 = 1.42f;
			break;
		case 12:
			mult1 = 1.41f;
			break;
		case 13:
			mult1 = 1.41f;
			break;
		case 14:
			mult1 = 1.41f;
			break;
		case 15:
			mult1 = 1.42f;
			break;
		case 16:
			mult1 = 1.44f;
			break;
		case 17:
			mult1 = 1.47f;
			break;
		case 18:
			mult1 = 1.53f;
			break;
		case 19:
			mult1 = 1.6f;
			break;
		case 20:
			mult1 = 1.7f;
			break;
		}
		float bufferZone = r.width * (mult1 - 1) / 2.0f;
		xMin = r.xMin - bufferZone;
		xMax = r.xMax + bufferZone;
		yMin = r.yMin - bufferZone;
		yMax = r.yMax + bufferZone;
		hasScreenBounds = true;
	}
	/// <summary>
	/// Creates the cube for one letter at its grid cell, centred on the root. For size 8 with dims
	/// 1, the offset is 3.5, so cell (0,0,0) goes to (-3.5,-3.5,3.5) and cell (7,7,7) to
	/// (3.5,3.5,-3.5); the grid z index runs toward -z. A letter that already has a cube is left
	/// alone, so calling this twice for the same letter does nothing.
	/// </summary>
	private void AddLetterCube(Letter letter)
	{
		if (letter.letterCube != null)
		{
			return;
		}		
		GameObject cube = Instantiate(cubeModel);
		cube.layer = targetCubesLayer;
		cube.transform.parent = rootObject.transform;
		LetterCube lc = cube.GetComponent<LetterCube>();
		MeshRenderer mr = cube.GetComponent<MeshRenderer>();
		mr.enabled = true;
		mr.material.color = Color.white;
		float offset = (size - 1) * dims / 2.0f;
		Vector3 invOffset = new Vector3(offset, offset, -offset);
		currPos.x = dims * letter.cubePositions[0];
		currPos.y = dims * letter.cubePositions[1];
		currPos.z = -dims * letter.cubePositions[2];
		cube.transform.localPosition = currPos - invOffset;
		int frame = letter.letterIndex;
		letter.letterCube = lc;
		lc.Init(frame, letter);
		cube.transform.rotation = rootObject.transform.rotation;
		AddToBounds(cube);
		// cubeCount grows with each letter cube placed and starts again with each build.
		cubeCount++;
		// Integer division by the full cell count: 256 cubes at size 8 reads 256 × 100 / 512 =
		// 50%.
		int pc = (int)(100.0f*cubeCount/(size*size*size));
		if (wf != null)
		{
			wf.SetText("Building... " + pc + "%");
		}
	}
	/// <summary>
	/// The body is empty, so every message passed here is discarded.
	/// </summary>
	private void GuiDebug(string s)
	{
	}
	private void PlayCubeFadeSound()
	{
		cubeFade.Play();
	}
	/// <summary>
	/// The first sound queued sets the timer, so the first clip plays one interval later; further
	/// calls only lengthen the queue.
	/// </summary>
	private void PlayCubeBuildSound()
	{
		if (numPlayingCubeBuildSounds == 0)
		{
			cubeBuildSoundTime = cubeBuildSoundInterval;
		}
		numPlayingCubeBuildSounds++;
	}
	private void StopCubeBuildSounds()
	{
        numPlayingCubeBuildSounds = 0;
    }
	private void PlayWordBuildSound()
	{
		if (numPlayingWordBuildSounds == 0)
		{
			wordBuildSoundTime = wordBuildSoundInterval;
		}
		numPlayingWordBuildSounds++;
	}
	private void StopWordBuildSounds()
	{
		numPlayingWordBuildSounds = 0;
	}
	/// <summary>
	/// Gathers the scene objects, hiding most of them until they are needed, and reads the
	/// difficulty into size. It takes the highlight and fade materials from hidden template cubes,
	/// looks up the layers and clones the arrows. Last, it either restores the saved cube held by
	/// GameManager or starts a new build.
	/// </summary>
	void Start() 
	{
		autoRemove = false;
		GameManager.PauseMusic();
		saveAndQuit = GameObject.Find("SaveAndQuit");
		saveAndQuit.GetComponent<Button>().interactable = false;
		numCubeBuildSounds = cubeBuildClips.Length;
		numWordBuildSounds = wordBuildClips.Length;
		myAd = GameObject.Find("Ad Button");
		myAd.SetActive(false);
		myAd1 = GameObject.Find("Ad Button Small");
		myAd1.SetActive(false);
		cubeBuildAudio = GetComponent<AudioSource>();
		gameSavedHeader = GameObject.Find("Game Saved Header");
		gameSavedHeader.SetActive(false);		
		fadeOverlay = GameObject.Find("FadeImage");
		menuPanel = GameObject.FindWithTag("menupanel");
		confirmPanel = GameObject.FindWithTag("confirmpanel");
		confirmPanel.SetActive(false);
		inGameMenuCanvas = GameObject.FindWithTag("ingamemenu");
		inGameMenuCanvas.SetActive(false);
		menuButton = GameObject.Find("Menu button");
		helpButton = GameObject.Find("Help button");
		buttonClick = GameObject.Find("sound_click").GetComponent<AudioSource>();
		progressPanel = GameObject.Find("Progress Panel");
		endGameMenuButton = GameObject.Find("EndGameMenuButton");
		endGameMenuButton.SetActive(false);
		if (GameManager.resetArrows)
		{
			GameServices.SetInt("hidearrows", 0);
		}	
		// A stored value of 0 means the arrows are shown; GameManager.resetArrows forces that
		// value first.
		showArrows = GameServices.GetInt("hidearrows") == 0 ? true : false;
		endGameAnimation = GameObject.Find("End Game Animation");
		endGameMenu = GameObject.Find("End game menu");
		endGameMenu.SetActive(false);
		endGameAnimation.SetActive(false);
		score = GetComponent<Score>();
		score.Pause();
		score.currentScore = 0;
		switch (GameManager.currentDifficulty)
		{
		case 0:
			size = 7;
			break;
		case 1:
			size = 8;
			break;
		case 2:
			size = 9;
			break;
		case 3:
			size = 10;
			break;
		}
		questionMark = GameObject.Find("Question mark");
		downArrow = GameObject.Find("Down arrow");
		GameObject fadeCubeModel = GameObject.FindWithTag("fadecubemodel");
		MeshRenderer fadeMesh = fadeCubeModel.GetComponent<MeshRenderer>();
		fadeMaterial = fadeMesh.material;
		fadeMesh = fadeCubeModel.GetComponent<MeshRenderer>();
		fadeMesh.enabled = false;
		GameObject hltCubeModel = GameObject.Find("highlight cube bonus");
		MeshRenderer hltMesh = hltCubeModel.GetComponent<MeshRenderer>();
		hltMaterial1 = hltMesh.material;
		hltMesh.enabled = false;
		hltCubeModel = GameObject.FindWithTag("hltcubemodel");
		hltMesh = hltCubeModel.GetComponent<MeshRenderer>();
		hltMaterial = hltMesh.material;
		hltMesh.enabled = false;
		targetCubesLayer = LayerMask.NameToLayer("TargetCubes");
		objectCubesLayer = LayerMask.NameToLayer("ObjectCube");
		sweepTestLayer = LayerMask.NameToLayer("SweepTest");
		wordLists = GetComponent<WordLists>();
		GameObject uiArrow = GameObject.Find("uiarrow1");
		uiArrows[0] = uiArrow;
		for (int j = 1; j < 4; j++)
		{
			uiArrows[j] = Instantiate(uiArrow);
		}
		// With j from 2 to 3 the two arrows used are turned 135 and 225 degrees and start fully
		// transparent, so that FadeArrowsIn can raise them.
		for (int j = 2; j < 4; j++)
		{
			MeshRenderer mr = uiArrows[j].GetComponent<MeshRenderer>();			
			switch (j)
			{
			case 0:
				mr.transform.Rotate(0, 0, -45);
				break;
			case 1:
				mr.transform.Rotate(0, 0, 45);
				break;
			case 2:
				mr.transform.Rotate(0, 0, 135);
				break;
			case 3:
				mr.transform.Rotate(0, 0, 225);
				break;
			}			
			Color c = mr.material.color;
			c.a = 0;
			mr.material.color = c;
		}
		if (GameManager.wordCube != null)
		{
			wordCube = GameManager.wordCube;
			PostDeserialize();
		}
		else
		{
			Init();
		}
	}
	/// <summary>
	/// Runs before both a new build and a restore. It rewinds the two panels to their hidden angles
	/// so that Update swings them in again, replaces the bounds object, finds the root and template
	/// cube, and clears the menu, fit and ready flags and the selection.
	/// </summary>
	private void PreInit()
	{
		score.Pause();
		panelTransform = GameObject.Find("Outer panel").GetComponent<RectTransform>();
		timePanel = GameObject.Find("Score panel");
		timePanelTransform = timePanel.GetComponent<RectTransform>();		
		isRotatingPanel = true;
		timeShowing = false;
		panelRotation = minPanelRotation;
        timePanelRotation = -125;
        panelTransform.rotation = Quaternion.Euler(0, panelRotation, 0);
		timePanelTransform.rotation = Quaternion.Euler(0, timePanelRotation, 0);
		rootObjectBounds = new CubeBounds();
		rootObject = GameObject.Find("Models");
		rootObject.transform.rotation = Quaternion.identity;
		cubeModel = GameObject.FindWithTag("cubemodel");
		currPos = Vector3.zero;
		// fitted is cleared so that the next Update fits the new cube on screen, and isShowingMenu
		// is static, so it has to be cleared here.
		isShowingMenu = isFadingMenuOut = isFadingMenuIn = fitted = gameReady = false;
		nullLetterCount = 0;
		panelRotating = false;
		timePanelRotating = true;
		prevColoredWord = selectedWord = null;
	}
	/// <summary>
	/// Destroys every cube from the previous attempt and starts a fresh build; BuildWordCube calls
	/// this on failure and then ends itself with yield break.
	/// </summary>
	private void Init()
	{		
		PreInit();
		gameOver = false;
		foreach (GameObject o in cubes)
		{
			Destroy(o);
		}
		cubes.Clear();		
		cubeCount = 1;
		wordCube = new WordCube();			
		SetRootobjectBounds();								
		StartCoroutine(BuildWordCube());
	}	
	/// <summary>
	/// Adds the letter under the pointer to the selection while dragging. The raycast ignores
	/// objectCubesLayer. Moving back onto the second-to-last letter removes the last one, which
	/// lets a drag be undone letter by letter. Every current letter is highlighted again on each
	/// call.
	/// </summary>
	private void DragHighlight()
	{		
		isHighlighting = true;
		RaycastHit hit;
		if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 10000, ~(1<<objectCubesLayer)))
		{
			GameObject g = hit.collider.gameObject;
			LetterCube lc = g.GetComponent<LetterCube>();
			if (lc != null)
			{				
				Letter l = lc.letter;
				if (l != null)
				{	
					GameServices.ExitAd();
					int count = highlightedLetters.Count;
					if (count > 0)
					{
						Letter prev = highlightedLetters[count - 1];
						if (prev == l)
						{
							return;
						}
						else if (l.letterCube != null && l.letterCube.isHighlighted && count > 1 && highlightedLetters[count - 2] == l && prev.letterCube != null)//unhighlight last letter
						{
							prev.letterCube.UnHighlight();
							highlightedLetters.Remove(prev);
							return;							
						}						
					}
					// Only a new letter plays the select sound; a letter already selected is still
					// appended, so it can appear twice in the list.
					if (!highlightedLetters.Contains(l))
					{						
						PlayCubeSelectSound(Input.mousePosition.x);
					}					
					highlightedLetters.Add(l);
					if (l.letterCube != null)
					{
						l.letterCube.Highlight();
					}
					// CheckForNewLine may reduce the selection to a straight run, and the timer is
					// restarted so that HighlightLine runs one second after the last letter added.
					CheckForNewLine();
					StopColinearLetters();
					StartColinearLetters();
				}
			}
		}		
		foreach (Letter l in highlightedLetters)
		{
			if (l.letterCube != null)
			{
				l.letterCube.Highlight();
			}
		}
	}	
	private void StopColinearLetters()
	{
		isWaitingLine = false;
	}	
	private void StartColinearLetters()
	{
		isWaitingLine = true;
		lineTime = 1.0f;
	}
	/// <summary>
	/// Counts how many selected letters lie in an unbroken line from n0 along preferredVec,
	/// counting n0 as 1. The walk stops at the first neighbour that is missing or not selected. For
	/// example, with selection A, B, C, D, where stepping from D gives C, B, A, the result is 4.
	/// </summary>
	private int GetInlineCount(Letter n0, Vector3 preferredVec)
	{
		Letter prev = n0;
		int ret = 1;
		int count = highlightedLetters.Count;
		for (int i = count - 2; i > -1; i--)
		{
			Letter adjacentLetter = prev.GetAdjacentLetter(preferredVec);
			if (adjacentLetter != null)
			{
				bool findAdjacent = false;
				foreach (Letter l in highlightedLetters)
				{
					if (adjacentLetter == l)
					{
						prev = adjacentLetter;
						ret++;
						findAdjacent = true;
						break;
					}
				}
				if (!findAdjacent)
				{
					return ret;
				}
			}
			else
			{
				break;
			}
		}
		return ret;
	}
	/// <summary>
	/// Once four or more letters are selected, checks whether the last letter starts a straight run
	/// of at least four selected letters toward either of the two before it. If it does, the
	/// selection becomes that run alone and any stray letters are dropped.
	/// </summary>
	private void CheckForNewLine()
	{
		int count = highlightedLetters.Count;
		int cap = 4;
		if (count < cap)
		{
			return;
		}
		Letter n0 = highlightedLetters[count - 1];
		Letter n1 = highlightedLetters[count - 2];
		Letter n2 = highlightedLetters[count - 3];
		Vector3 dir01;
		Vector3 dir12;
		Vector3 dir;
		int ic10 = 0, ic20 = 0, inlineCount = 0;
		if (n0.GetAdjacencyVector(n1, out dir01))
		{
			ic10 = GetInlineCount(n0, dir01);
		}		
		if (n0.GetAdjacencyVector(n2, out dir12))
		{
			ic20 = GetInlineCount(n0, dir12);
		}
		if (ic10 > cap-1 || ic20 > cap-1)
		{
			// On a tie the direction toward the third-to-last letter wins.
			inlineCount = ic10 > ic20 ? ic10 : ic20;
			dir = ic10 > ic20 ? dir01 : dir12;
			List<Letter> finalHighlightedLetters = new List<Letter>();
			finalHighlightedLetters.Add(n0);
			Letter prev = n0;
			for (int i = 0; i < count; i++)
			{
				Letter adjacentLetter = prev.GetAdjacentLetter(dir);
				if (adjacentLetter != null)
				{
					foreach (Letter l in highlightedLetters)
					{
						if (adjacentLetter == l)
						{
							finalHighlightedLetters.Add(adjacentLetter);
							prev = l;
							break;
						}
					}
				}
			}
			foreach (Letter l in highlightedLetters)
			{
				if (l.letterCube != null)
				{
					l.letterCube.UnHighlight();
				}
			}
			highlightedLetters.Clear();
			// Adding the run in reverse puts n0, the last letter dragged, back at the end of the
			// list; letters without a cube are skipped.
			for (int i = finalHighlightedLetters.Count-1; i > -1; i--)
			{
				if (finalHighlightedLetters[i].letterCube != null)
				{
					highlightedLetters.Add(finalHighlightedLetters[i]);
					finalHighlightedLetters[i].letterCube.Highlight();
				}
			}
		}
	}
	/// <summary>
	/// Classifies the selection. It returns 1 when the string matches a word in the cube and 2 when
	/// it is a dictionary word, read either way, that uses at least one letter belonging to no
	/// word; in that case a new Word is built. It returns 3 when the letters are only part of a
	/// word in the cube, and 0 otherwise. Update counts 1 and 2 as finds and 0 and 3 as misses.
	/// </summary>
	private int IsWord(List<Letter> lettersList, out Word word)
	{
		word = null;
		if (lettersList.Count < 3)
		{
			return 0;
		}
		string s = string.Empty;
		foreach (Letter l in lettersList)
		{
			s += l.letterChar;
		}
		foreach (Word w in wordCube.wordsInCube)
		{
			if (w.Is(s))
			{
				word = w;
				return 1;
			}
		}
		string actualWord = string.Empty;
		// Unless res is notExists, the string is a word read forwards or backwards; read backwards,
		// its start and end cells swap.
		int res = wordLists.ExistsBothWays(s, ref actualWord);
		if (res != wordExists.notExists)
		{	
			foreach (Letter l in lettersList)
			{
				// A dictionary match counts as a bonus only if some selected letter belongs to no
				// word in the cube; otherwise the search moves on to partial matches.
				if (l.words.Count == 0)
				{
					Debug.Log("EXTRA WORD: " + actualWord);				
					int[] l0, l1;
					if (res == wordExists.forwards)
					{
						l0 = lettersList[0].cubePositions;
						l1 = lettersList[lettersList.Count - 1].cubePositions;
					}
					else
					{
						l1 = lettersList[0].cubePositions;
						l0 = lettersList[lettersList.Count - 1].cubePositions;						
					}
					// Each axis gets the sign of the step from start to end, or 0: start (2,5,1)
					// and end (2,3,3) give (0,-1,1).
					int[] delta = new int[] { 0, 0, 0 };
					for (int i = 0; i < 3; ++i)
					{
						delta[i] = l1[i] - l0[i] < 0 ? -1 : 1;
						if (l1[i] == l0[i])
						{
							delta[i] = 0;
						}
					}
					word = new Word(l0, l1, delta, actualWord, wordCube.cells, rootObject);
					Debug.Log("Returned word: " + word);
					return 2;
				}
			}	
		}
		foreach (Word w in wordCube.wordsInCube)
		{
			if (w.Contains(lettersList))
			{
				word = w;
				return 3;
			}
		}
		return 0;
	}
	/// <summary>
	/// Straightens the selection into a line. It takes a direction from the first three letters and
	/// fills single-cell gaps between consecutive letters along it. The selection is then rebuilt
	/// by walking from the first letter along -dir through the filled set. If the last letter is
	/// not next to that run, only the last letter stays selected.
	/// </summary>
	private void HighlightLine()
	{
		int count = highlightedLetters.Count;
		if (count < 3)
		{
			return;
		}
		Letter n0 = highlightedLetters[2];
        Letter n1 = highlightedLetters[1];
        Letter n2 = highlightedLetters[0];
		Vector3 dir01, dir12, dir02, dir;
		dir = Vector3.zero;
		bool getAdjacent1 = n0.GetAdjacencyVector(n1, out dir01);
		bool getAdjacent2 = n0.GetAdjacencyVector(n2, out dir12);
		bool getAdjacent3 = n1.GetAdjacencyVector(n2, out dir02);
		if (getAdjacent1 || getAdjacent2 || getAdjacent3)
		{
			// Each value is the sum of the absolute components of an adjacency vector, so a result
			// above 1 means the step moves along more than one axis. Diagonal directions are
			// preferred, then axis-aligned ones, each in the order 01, 12, 02.
			int dot01 = (int)(Mathf.Abs(dir01.x) + Mathf.Abs(dir01.y) + Mathf.Abs(dir01.z));			
			int dot12 = (int)(Mathf.Abs(dir12.x) + Mathf.Abs(dir12.y) + Mathf.Abs(dir12.z));
			int dot02 = (int)(Mathf.Abs(dir02.x) + Mathf.Abs(dir02.y) + Mathf.Abs(dir02.z));			
			if (dot01 > 1)
			{				
				dir = dir01;
			}
			else if (dot12 > 1)
			{
				dir = dir12;
			}
			else if (dot02 > 1)
			{
				dir = dir02;
			}
			else if (dot01 == 1)
			{
				dir = dir01;
			}
			else if (dot12 == 1)
			{
				dir = dir12;
			}
			else if (dot02 == 1)
			{
				dir = dir02;
			}
			n0 = highlightedLetters[0];
			List<Letter> missingLetters = new List<Letter>();
			missingLetters.Add(n0);
			Letter prev = n0;
			// Stepping always continues from prev, so once there is no neighbour the remaining
			// steps add nothing.
			for (int m = 1; m < size; ++m)
			{
				Letter adjacentLetter = prev.GetAdjacentLetter(-dir);
				if (adjacentLetter != null)
				{
					missingLetters.Add(adjacentLetter);
					prev = adjacentLetter;
				}
			}
			List<Letter> finalMissingLetters = new List<Letter>();
			// A letter is inserted between l0 and l1 only if it is l0's next cell along -dir and
			// l1's previous cell along dir, which is exactly one skipped cell: a drag from A to C
			// with B between them becomes A, B, C.
			for (int m = 0; m < highlightedLetters.Count - 1; ++m)
			{
				Letter l0 = highlightedLetters[m];				
				Letter l1 = highlightedLetters[m + 1];
				finalMissingLetters.Add(l0);
				foreach (Letter l in missingLetters)
				{
					if (!finalMissingLetters.Contains(l) && l == l0.GetAdjacentLetter(-dir))
					{
						if (l == l1.GetAdjacentLetter(dir))
						{							
							finalMissingLetters.Add(l);
						}
					}
				}
			}
			finalMissingLetters.Add(highlightedLetters[highlightedLetters.Count - 1]);
			count = finalMissingLetters.Count;
			List<Letter> finalHighlightedLetters = new List<Letter>();
			finalHighlightedLetters.Add(n0);
			prev = n0;
			for (int m = 1; m < count; ++m)
			{
				Letter adjacentLetter = prev.GetAdjacentLetter(-dir);
				if (adjacentLetter != null)
				{
					foreach (Letter l in finalMissingLetters)
					{
						if (adjacentLetter == l)
						{
							finalHighlightedLetters.Add(adjacentLetter);
							prev = adjacentLetter;
							break;
						}
					}
				}
			}						
			foreach (Letter l in highlightedLetters)
			{
				if (l.letterCube != null)
				{
					l.letterCube.UnHighlight();
				}
			}
			bool found = false;
			Letter n = highlightedLetters[highlightedLetters.Count - 1];
			highlightedLetters.Clear();
			foreach (Letter l in finalHighlightedLetters)
			{
				if (n.IsAdjacentTo(l))
				{
					found = true;
					break;
				}
			}
			if (!found)
			{
				finalHighlightedLetters.Clear();
				finalHighlightedLetters.Add(n);
			}			
			// Adding the letters in reverse makes the list start at the far end of the run and end
			// at the first letter; letters without a cube are dropped.
			for (int i = finalHighlightedLetters.Count-1; i > -1; i--)
			{
				if (finalHighlightedLetters[i].letterCube != null)
				{
					highlightedLetters.Add(finalHighlightedLetters[i]);
					finalHighlightedLetters[i].letterCube.Highlight();
				}
			}
		}
	}
	private void UnHighlightAll()
	{
		foreach (Letter l in highlightedLetters)
		{
			if (l != null && l.letterCube != null)
			{
				l.letterCube.UnHighlight();
			}
		}
		highlightedLetters.Clear();
		isHighlighting = false;
	}
	/// <summary>
	/// Places arrows 2 and 3 below the root on the two lower diagonals, half the cube size toward
	/// -z. short0 is sqrt(size² × 0.375): for size 8 it is sqrt(24) ≈ 4.9.
	/// </summary>
	private void PositionArrows()
	{
		if (!showArrows)
		{
			for (int i = 0; i < 4; i++)
			{
				uiArrows[i].SetActive(false);
			}
			return;
		}
		Vector3 pos = rootObject.transform.position;
		pos.z -= (float)size / 2;
		float short0 = Mathf.Sqrt(size * size * 0.5f * 0.75f); 
		for (int i = 2; i < 4; i++)
		{			
			Vector3 altPos = pos;
			switch (i)
			{
			case 0:
				altPos.y += short0;
				altPos.x -= short0;
				break;
			case 1:
				altPos.y += short0;
				altPos.x += short0;
				break;
			case 2:
				altPos.y -= short0;
				altPos.x += short0;
				break;
			case 3:
				altPos.y -= short0;
				altPos.x -= short0;
				break;
			}
			uiArrows[i].transform.position = altPos;
		}
	}
	/// <summary>
	/// Pans by the pointer's fraction of the screen width. If the sound is already playing, its
	/// remaining time grows by the time since the last select; otherwise it restarts with
	/// cubeSoundInterval. Update stops the sound when the timer goes below zero.
	/// </summary>
	private void PlayCubeSelectSound(float xPos)
	{
		float pan = xPos / Screen.width;
		if (isPlayingCubeSound)
		{
			float timeSinceLast = Time.timeSinceLevelLoad - lastCubeSoundTime;
			cubeSelectSoundTime += timeSinceLast;
			GameManager.PanSound(cubeSound, pan);
		}
		else
		{
			cubeSelectSoundTime = cubeSoundInterval;
			GameManager.PlaySound(cubeSound, pan);
		}
		isPlayingCubeSound = true;
		lastCubeSoundTime = Time.timeSinceLevelLoad;
	}
	private int GetScore()
	{
		if (score == null)
		{
			return 0;
		}
		return score.GetScore;
	}
	/// <summary>
	/// Ends the game once, guarded by gameOver, and does nothing while autoRemove is set. It clears
	/// the saved game, pauses the score, shows the end screen and writes the time, bonus words,
	/// wrong letters and score into number cubes, one digit per cube, hiding some leading zero
	/// digits. isRotatingPanel starts the exit swing of the panels in Update.
	/// </summary>
	public void GameWon()
	{		
		if (gameOver)
		{
			return;
		}		
        if (autoRemove)
        {
            return;
        }
        if (!applause.isPlaying)
		{
			applause.Play();
		}
		cubeSound.Stop();
		gameOver = true;
		GameManager.ClearSavedGame();
		GameManager.SetCanShowAds();
        wordCube.GameOver();		
		progressPanel.SetActive(false);
		score.Pause();
		endGameAnimation.SetActive(true);
		endGameMenu.SetActive(true);
		endGameMenu.GetComponent<CanvasGroup>().alpha = 0;
		fadeOverlay = GameObject.Find("FadeImage (1)");
		Debug.Log("Game time: " + wordCube.gameTime + "s");
		Debug.Log("Bonus words:" + wordCube.bonusWords);
		Debug.Log("Letter picked wrongly: " + wordCube.wrongLetters);
		Debug.Log("SCORE:" + GetScore());			
		GameObject h = GameObject.Find("h");
		GameObject ml = GameObject.Find("m10");
		GameObject m = GameObject.Find("m1");
		GameObject mins = GameObject.Find("mins");
		GameObject hours = GameObject.Find("hours");
		GameObject ssl = GameObject.Find("s10");
		GameObject sl = GameObject.Find("s1");		
		float gt = wordCube.gameTime;		
		// Splits the time into h, tens of minutes, minutes, tens of seconds and seconds: 3725 s
		// gives 1, 0, 2, 0, 5.
		int hc = (int)gt / 3600;
		int mlc = ((int)gt - hc * 3600) / (60 * 10);
		int mc = ((int)gt - hc * 3600 - mlc * 600) / 60;
		int ssc = ((int)gt - hc * 3600 - mlc * 600 - mc * 60) / 10;
		int sc = ((int)gt - hc * 3600 - mlc * 600 - mc * 60 - ssc * 10);
		h.GetComponent<LetterCube>().InitUVsNumber(hc);
		ml.GetComponent<LetterCube>().InitUVsNumber(mlc);
		m.GetComponent<LetterCube>().InitUVsNumber(mc);
		ssl.GetComponent<LetterCube>().InitUVsNumber(ssc);
		sl.GetComponent<LetterCube>().InitUVsNumber(sc);
		if (hc == 0)
		{
			h.SetActive(false);		
			hours.SetActive(false);
		}
		if (hc == 0 && mlc == 0)
		{
			ml.SetActive(false);	
		}
		if (hc == 0 && mlc == 0 && mc == 0)
		{
			m.SetActive(false);	
			mins.SetActive(false);
		}
		if (ssc == 0)
		{
			ssl.SetActive(false);				
		}
		
		float bw = wordCube.bonusWords;
		GameObject bw1 = GameObject.Find("b10");
		GameObject bw2 = GameObject.Find("b1");
		GameObject bw3 = GameObject.Find("b100");
		int b0 = (int)bw / 100;
		int b1 = ((int)bw - b0 * 100) / 10;
		int b2 = ((int)bw - b0 * 100 - b1 * 10);
		bw3.GetComponent<LetterCube>().InitUVsNumber(b0);
		bw1.GetComponent<LetterCube>().InitUVsNumber(b1);
		bw2.GetComponent<LetterCube>().InitUVsNumber(b2);
		if (b0 == 0)
		{
			bw3.SetActive(false);		
		}
		if (b0 == 0 && b1 == 0)
		{
			bw1.SetActive(false);		
		}
		
		float wl = wordCube.wrongLetters;
		GameObject w3 = GameObject.Find("w1000");
		GameObject w1 = GameObject.Find("w100");
		GameObject w2 = GameObject.Find("w10");
		GameObject w4 = GameObject.Find("w1");
		int w0 = (int)wl / 1000;
		int w00 = ((int)wl - w0 * 1000) / 100;
		int w000 = ((int)wl - w0 * 1000 - w00 * 100) / 10;
		int w0001 = ((int)wl - w0 * 1000 - w00 * 100 - w000 * 10);
		w3.GetComponent<LetterCube>().InitUVsNumber(w0);
		w1.GetComponent<LetterCube>().InitUVsNumber(w00);
		w2.GetComponent<LetterCube>().InitUVsNumber(w000);
		w4.GetComponent<LetterCube>().InitUVsNumber(w0001);
		if (w0 == 0)
		{
			w3.SetActive(false);		
		}
		if (w0 == 0 && w00 == 0)
		{
			w1.SetActive(false);		
		}
		if (w0 == 0 && w00 == 0 && w000 == 0)
		{
			w2.SetActive(false);		
		}
		
		float finalScore = GetScore();		
		GameObject sc3 = GameObject.Find("sc1000");
		GameObject sc1 = GameObject.Find("sc100");
		GameObject sc2 = GameObject.Find("sc10");
		GameObject sc0 = GameObject.Find("sc1");
		// A score of 472 gives digits 0, 4, 7, 2; the thousands cube is hidden because its digit
		// is 0.
		int s0 = (int)finalScore / 1000;
		int s00 = ((int)finalScore - s0 * 1000) / 100;
		int s000 = ((int)finalScore - s0 * 1000 - s00 * 100) / 10;
		int s1 = ((int)finalScore - s0 * 1000 - s00 * 100 - s000 * 10);
		sc3.GetComponent<LetterCube>().InitUVsNumber(s0);
		sc1.GetComponent<LetterCube>().InitUVsNumber(s00);
		sc2.GetComponent<LetterCube>().InitUVsNumber(s000);
		sc0.GetComponent<LetterCube>().InitUVsNumber(s1);
		if (s0 == 0)
		{
			sc3.SetActive(false);		
		}
		if (s0 == 0 && s00 == 0)
		{
			sc1.SetActive(false);		
		}
		if (s0 == 0 && s00 == 0 && s000 == 0)
		{
			sc2.SetActive(false);		
		}
        isRotatingPanel = true;
		isFadingFinalMenuIn = false;
	}
	/// <summary>
	/// Runs every frame and keeps going after game over, for the end screen and the quit fade. The
	/// early return below stops all play logic while the game is paused or over. After that come
	/// the sound queues, the fades, the one-time screen fit and then the input handling, which sits
	/// inside a try so that an exception is logged instead of escaping Update.
	/// </summary>
	private void Update() 
	{				
		if (!progressPanelActive && gameReady)
		{
			progressPanel.SetActive(true);
			progressPanelActive = true;
		}
		float gt = wordCube != null ? wordCube.gameTime : 0;
		int hc = (int)gt / 3600;
		int m = ((int)gt - hc * 3600) / 60;
		int s = ((int)gt - hc * 3600 - m * 60);
		string timeString = string.Empty;
		if (hc != 0)
		{
			timeString += hc + ":";
		}
		if (m != 0)
		{
			timeString += m + ":";
		}
		if (s != 0)
		{
			timeString += s;
		}		
		int currScore = GetScore();
		if (currScore > 0)
		{
			firstScore = false;
		}
		if (timeShowing)
		{
			// A score of 0 is shown only after firstScore is cleared, so a new game does not show
			// 0 before the first word is found.
			if (currScore != 0 || (currScore == 0 && !firstScore))
			{
				timePanel.GetComponentInChildren<Text>().text = currScore.ToString();
			}
        }		
		if (gameOver)
		{			
			BackKey backKey = GetComponent<BackKey>();
			if (backKey.BackKeyDown())
			{
				QuitGame();
			}
            // At the end of a game the outer panel turns back up to 125 degrees and the score
            // panel down to -125, at 100 degrees a second, and then both are deactivated.
            if (isRotatingPanel)
            {
				if (!panelRotating)
				{
					panelRotate.Play();
				}
				panelRotating = true;
                panelRotation += Time.deltaTime * 100;
                if (panelRotation > minPanelRotation)
                {
                    panelRotation = minPanelRotation;
                    isRotatingPanel = false;
                }
                panelTransform.rotation = Quaternion.Euler(0, panelRotation, 0);
                timePanelRotation -= Time.deltaTime * 100;
                if (timePanelRotation < -125)
                {
                    timePanelRotation = -125;
                }
                timePanelTransform.rotation = Quaternion.Euler(0, timePanelRotation, 0);
                if (!isRotatingPanel)
                {                    
                    GameObject.Find("Outer panel").SetActive(false);
                    GameObject.Find("Score panel").SetActive(false);
                    timeShowing = false;
                }
            }
            else
            {
                // Once the panels have turned away, the camera slides along +x at 10 units a
                // second until it reaches 38, and at that point the end menu starts fading in at 2
                // alpha a second.
                float xMax = 38;
                Vector3 camPos = Camera.main.transform.position;
                camPos.x += 10 * Time.deltaTime;
                if (camPos.x > xMax)
                {
                    camPos.x = xMax;
					isFadingFinalMenuIn = true;
					GameServices.ShowAd(myAd, false);								
				}
                Camera.main.transform.position = camPos;
            }
			if (isFadingFinalMenuIn)
			{
				float alpha = endGameMenu.GetComponent<CanvasGroup>().alpha;
				alpha += Time.deltaTime * 2;
				if (alpha > 1)
				{
					alpha = 1;
					isFadingFinalMenuIn = false;
				}
				endGameMenu.GetComponent<CanvasGroup>().alpha = alpha;
			}	
			if (!hasShownLB)
			{
				endGameLBTime += Time.deltaTime;
				// Six seconds after game over the achievements are checked against the game time
				// for each size (7 under 600 s, 8 under 1200 s, 9 under 1800 s, 10 under 2700 s),
				// and the score is submitted once.
				if (endGameLBTime > 6)
				{					
					if (size == 7 && gt < 600)
					{
						GameManager.UnlockAchievement(4, 100);
					}
					if (size == 8 && gt < 1200)
					{
						GameManager.UnlockAchievement(5, 100);
					}
					if (size == 9 && gt < 1800)
					{
						GameManager.UnlockAchievement(6, 100);
					}
					if (size == 10 && gt < 2700)
					{
						GameManager.UnlockAchievement(7, 100);
					}
					AddToLeaderboard();
					endGameMenuButton.SetActive(true);
					hasShownLB = true;
				}
			}
		}
		// QuitGame sets isFading; the overlay is stretched to the screen and gains 1 alpha a
		// second, and MainMenu loads when it becomes opaque.
		if (isFading)
		{
			Image img = fadeOverlay.GetComponent<Image>();
			RectTransform rt = img.GetComponent<RectTransform>();
			rt.sizeDelta = new Vector2(Screen.width, Screen.height);
            Color c = img.color;
			float alpha = c.a;
			alpha += Time.deltaTime;
			if (alpha > 1)
			{
				alpha = 1;
				isFading = false;
				GameServices.KillAd();
				Application.LoadLevel("MainMenu");				
			}			
			c.a = alpha;
			img.color = c;
		}
		if (GameManager.isGamePaused || gameOver)
		{
			return;
		}
		if (wordCube != null)
		{
			wordCube.Update(Time.deltaTime);
		}
		if (!isShowingMenu)
		{
			if (!GameManager.uryhngfut && wordCube != null && wordCube.wordCubeReady)
			{
				GameServices.ShowAdInGame(myAd1, myAd);
			}
			// Plays one queued clip whenever the timer runs out, cycling through the clips with a
			// modulo, and restarts the timer only while clips remain in the queue.
			if (numPlayingCubeBuildSounds > 0)
			{
				if (cubeBuildSoundTime <= 0)
				{
					cubeBuildAudio.PlayOneShot(cubeBuildClips[currentCubeBuildSound]);
					currentCubeBuildSound++;
					currentCubeBuildSound %= numCubeBuildSounds;
					numPlayingCubeBuildSounds--;
					if (numPlayingCubeBuildSounds > 0)
					{
						cubeBuildSoundTime = cubeBuildSoundInterval;
					}
				}
				cubeBuildSoundTime -= Time.deltaTime;
			}
			if (numPlayingWordBuildSounds > 0)
			{
				if (wordBuildSoundTime <= 0)
				{
					cubeBuildAudio.PlayOneShot(wordBuildClips[currentWordBuildSound]);
					currentWordBuildSound++;
					currentWordBuildSound %= numWordBuildSounds;
					numPlayingWordBuildSounds--;
					if (numPlayingWordBuildSounds > 0)
					{
						wordBuildSoundTime = wordBuildSoundInterval;
					}
				}
				wordBuildSoundTime -= Time.deltaTime;
			}
			if (isPlayingCubeSound)
			{				
				cubeSelectSoundTime -= Time.deltaTime;				
				if (cubeSelectSoundTime < 0)
				{
					cubeSound.Stop();
					isPlayingCubeSound = false;				
				}
			}
		}
		// The save header loses 0.5 alpha a second, so it disappears over two seconds and is then
		// deactivated.
		if (isShowingSaveHeader)
		{			
			Image i = gameSavedHeader.GetComponent<Image>();
			Color c = i.color;			
			c.a -= Time.deltaTime / 2;
			if (c.a < 0)
			{
				c.a = 0;
			}
			i.color = c;
			if (c.a == 0)
			{
				isShowingSaveHeader = false;
				gameSavedHeader.SetActive(false);
			}
		}		
		if (wordCube != null)
		{
			if (!wordCube.wordCubeReady || wordCube.gamePaused)
			{
				inactiveTime = 0;
			}
		}
		// With fewer than five words left, every remaining word's ShowOccluders runs on each
		// frame.
		if (wordCube.wordsInCube.Count < 5)
		{
			foreach (Word w in wordCube.wordsInCube)
			{
				w.ShowOccluders();
			}
		}		
		if (isShowingMenu)
		{
			if (isFadingMenuIn)
			{
				float alpha = inGameMenuCanvas.GetComponent<CanvasGroup>().alpha;
				alpha += Time.deltaTime * 2;
				if (alpha > 1)
				{
					alpha = 1;
					isFadingMenuIn = false;					
				}
				inGameMenuCanvas.GetComponent<CanvasGroup>().alpha = alpha;
			}
			// Fading out takes half a second; only when it ends do isShowingMenu and the canvas
			// turn off, so input stays blocked until then.
			if (isFadingMenuOut)
			{
				float alpha = inGameMenuCanvas.GetComponent<CanvasGroup>().alpha;
				alpha -= Time.deltaTime * 2;
				if (alpha < 0)
				{
					alpha = 0;
					isFadingMenuOut = false;
					isShowingMenu = false;
                    inGameMenuCanvas.SetActive(false);
					GameServices.ExitAd();
				}
				else
				{
					inGameMenuCanvas.GetComponent<CanvasGroup>().alpha = alpha;
				}
			}
		}
		// At the start of a game the panels turn in at 100 degrees a second: the outer panel from
		// 125 to 13 takes about 1.1 seconds.
		if (isRotatingPanel)
        {
			if (!panelRotating)
			{
				panelRotate.Play();
			}
			panelRotating = true;
			panelRotation -= Time.deltaTime * 100;
            if (panelRotation < maxPanelRotation)
            {
                panelRotation = maxPanelRotation;
                isRotatingPanel = false;
            }
            panelTransform.rotation = Quaternion.Euler(0, panelRotation, 0);
        }
        if (timePanelRotating)
        {
            timePanelRotation += Time.deltaTime * 100;
            if (timePanelRotation > -13)
            {
                timePanelRotation = -13;
                timePanelRotating = false;
            }
            timePanelTransform.rotation = Quaternion.Euler(0, timePanelRotation, 0);
        }
		if (wordCube == null)
		{
			return;
		}
		// The build spin uses fixed angles per frame rather than scaling by deltaTime, so it turns
		// faster at higher frame rates.
		if (!wordCube.wordCubeReady && !isShowingMenu)
		{
			SpinXY(rotBuildSpeed.x, rotBuildSpeed.y);
			lastSpinXY = true;
		}
		// After PostInit the cube spins at double speed for one second while it reorients.
		// wordCubeReady then opens input, and the spin hands over to inertia at rotBuildSpeed × 8
		// = (3.2, 5.6), which InertiaSpin brings to a stop in under a tenth of a second.
		if (gameReady && !wordCube.wordCubeReady)
		{
			SpinXY(rotBuildSpeed.x * 2, rotBuildSpeed.y * 2);
			lastSpinXY = true;
			userRotated = true;
			ReorientCubes();
			wordCube.CheckVisibility();
			finalCubeSpinTime += Time.deltaTime;
			if (finalCubeSpinTime > 1)
			{
				wordCube.wordCubeReady = true;
				cubeSpin = rotBuildSpeed * 8;
			}
			else
			{
				return;
			}
		}
		try
		{
			InertiaSpin();									
			wordCube.CheckVisibility();
			if (hasScreenBounds)
			{						
				// Repeats within this one frame until the cube fits. The first pass moves
				// rootObject onto the ray through the centre of the target area, keeping its
				// distance from the camera. Later passes move rootObject by at most camMoveSpeed
				// per axis, scaled by a clamped deltaTime, to centre it in x and y, and along z to
				// make its size match the area.
				while (!fitted)
				{
					CalculateScreenBounds();
					// The target area runs from 5% to 0.61 × 0.98 ≈ 59.8% of the screen width, and
					// from 0 up to the full height. Here the local yMin and xMin are its left and
					// right edges, xMax its lower edge and yMax its upper edge.
					float yMin = Screen.width * leftMarginPC, xMin = Screen.width * 0.61f * 0.98f;
					float xMax = Screen.height * topMarginPC, yMax = Screen.height * 1.0f;
					float dx0 = yMin - this.xMin, dx1 = this.xMax - xMin, dy0 = xMax - this.yMin, dy1 = this.yMax - yMax;					
					Vector3 camOffset = Vector3.zero;
					fitted = true;
					// This is the target centre minus the cube centre in x: a positive value puts
					// the cube left of centre, so camOffset.x is negative, and subtracting
					// camOffset then moves the root to the right.
					float dXmargins = (yMin + xMin - this.xMax - this.xMin ) / 2;					
					float abs = Mathf.Abs(dXmargins);
					if (abs > 0.1f)
					{
						float mag = abs > camMoveSpeed.x ? camMoveSpeed.x : abs;
						camOffset.x = dXmargins > 0 ? -mag : mag;
						fitted = false;
						if (firstCamMove)
						{							
							camMoveDir.x = dXmargins > 0 ? -1 : 1;
						}
						if (dXmargins * camMoveDir.x < 0)
						{
							camMoveDir.x = -camMoveDir.x;
							camMoveSpeed.x *= 0.5f;
						}
					}
					dXmargins = (xMax + yMax - this.yMax - this.yMin) / 2;

					abs = Mathf.Abs(dXmargins);
					if (abs > 0.1f)
					{
						float mag = abs > camMoveSpeed.y ? camMoveSpeed.y : abs;
						camOffset.y = dXmargins > 0 ? mag : -mag;
						fitted = false;
						if (firstCamMove)
						{				
							camMoveDir.y = dXmargins > 0 ? 1 : -1;
						}
						if (dXmargins * camMoveDir.y < 0)
						{
							camMoveDir.y = -camMoveDir.y;
							camMoveSpeed.y *= 0.5f;
						}
					}					
					float yDiff = xMin - yMin, xDiff = yMax - xMax;										
					float currXDiff = this.xMax - this.xMin, currYDiff = this.yMax - this.yMin;					
					// If the cube's rectangle is larger than the area in either dimension, the
					// root moves along +z by the larger excess. If it is smaller in both, the root
					// moves along -z by the smaller gap. Each case halves the z speed when it
					// reverses the previous z direction.
					if (currXDiff > yDiff || currYDiff > xDiff)
					{
						float diffX = currXDiff - yDiff, diffY = currYDiff - xDiff;
						dXmargins = diffX > diffY ? diffX : diffY;
						if (dXmargins > 0.1f)
						{
							float mag = dXmargins > camMoveSpeed.z ? camMoveSpeed.z : dXmargins;
							camOffset.z = -mag;
							fitted = false;
						}
						if (firstCamMove)
						{				
							camMoveDir.z = -1;
						}
						if (camMoveDir.z > 0)
						{
							camMoveSpeed.z *= 0.5f;
							camMoveDir.z = -1;
						}
					}
					else if (currXDiff < yDiff && currYDiff < xDiff)
					{
						float diffX = yDiff - currXDiff, diffY = xDiff - currYDiff;
						dXmargins = diffX < diffY ? diffX : diffY;
						if (dXmargins > 0.1f)
						{
							float mag = dXmargins > camMoveSpeed.z ? camMoveSpeed.z : dXmargins;
							camOffset.z = mag;
							fitted = false;
						}
						if (firstCamMove)
						{				
							camMoveDir.z = 1;
						}
						if (camMoveDir.z < 0)
						{
							camMoveSpeed.z *= 0.5f;
							camMoveDir.z = 1;
						}
					}										
					if (firstCamMove)
					{
						Vector3 middle = new Vector3((xMin - yMin) / 2 + yMin, (yMax - xMax) / 2 + xMax, 0);
						Ray ray = Camera.main.ScreenPointToRay(middle);						
						float camDist = Vector3.Magnitude(Camera.main.transform.position - rootObject.transform.position);
						Vector3 newPos = ray.origin + ray.direction * camDist;
						rootObject.transform.position = newPos;
						rootObjectBounds.TransformOOBB(newPos, Quaternion.identity);
						firstCamMove = false;
					}
					else
					{				
						Vector3 cp = Camera.main.transform.position;
						float dt = Time.deltaTime;
						// deltaTime is clamped so that a slow frame cannot make one pass jump past
						// the target.
						if (dt > 0.066f)
						{
							dt = 0.066f;
						}
						cp.z += camOffset.z * dt;
						cp = rootObject.transform.position;
						cp -=  camOffset * dt;
                        rootObject.transform.position = cp;
						rootObjectBounds.TransformOOBB(cp, Quaternion.identity);
					}
					PositionArrows();
				}
				// Fitting runs only once for each SetRootobjectBounds call, which means once per
				// build or restore.
				hasScreenBounds = false;
			}			
			if (GetMouseButton())
			{
				GameServices.ExitAd();
			}
			if (wordCube.wordCubeReady)
			{				
				if (isWaitingLine)
				{
					lineTime -= Time.deltaTime;
					if (lineTime <= 0)
					{
						HighlightLine();
						isWaitingLine = false;
					}
				}
				// A press that hits a letter cube starts highlighting; any other press leaves
				// cubeTouched false, and the drag spins the cube instead. Each press clears the
				// old selection.
				if (GetMouseButtonDown())
				{
					GameServices.ExitAd();
					inactiveTime = 0;
					RaycastHit hit;
					if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
					{
						GameObject g = hit.collider.gameObject;						
						LetterCube lc = g.GetComponent<LetterCube>();
						if (lc != null)
						{
							cubeTouched = true;
						}
					}	
					UnHighlightAll();					
				}
				if (cubeTouched && GetMouseButton())
				{		
					inactiveTime = 0;
					DragHighlight();
				}
				if (isHighlighting && GetMouseButtonUp())
				{
                    // The length is taken before HighlightLine changes the selection, so a miss
                    // charges the number of letters actually dragged.
                    int len = highlightedLetters.Count;
					HighlightLine();
					Word w;
					int wordType = IsWord(highlightedLetters, out w);
					if(wordType == 1 || wordType == 2) 
					{						
						RemoveWord(w);						
						GameManager.PlaySound(wordFade, 0.5f);
						if (wordType == 2)
						{
							BonusWord(w);
						}
					}
					if (wordType == 0 || wordType == 3)
					{
						// The first miss of the session is not charged; every later miss plays the
						// error sound and adds to the wrong-letter count and the score penalty.
						if (!firstWrongLetter)
						{
							GameManager.PlaySound(wordError, 0.5f);
							wordCube.wrongLetters+=len;
							score.WrongLetters(1);
						}
						firstWrongLetter = false;
					}
					StopColinearLetters();
					UnHighlightAll();
					SaveGame();
				}
				if (GetMouseButtonUp())
				{
					cubeTouched = false;
				}
				if (!cubeTouched)
				{
					UserCubeRotate();
					ReorientCubes();
				}
				// After the player has both tumbled and rolled more than 100 degrees' worth, the
				// arrows fade out and the stored flag keeps them hidden in later games.
				if (showArrows && xyMoveCount > 100 && zMoveCount > 100)
				{											
					StopCoroutine(FadeArrowsIn());
					StartCoroutine(FadeArrowsOut());
					stopShimmer = true;
					GameServices.SetInt("hidearrows", 1);
					showArrows = false;				
				}
				UpdateBounds(true);
				rootObjectBounds.DrawBounds();
			}			
		} 
		catch (System.Exception e)
		{
			GuiTextDebug.Log(e.ToString());
		}
	}	
	/// <summary>
	/// Announces a bonus word and shows its definition. It runs HighlightFade on up to the first
	/// four visible words, then increases the bonus count, the score and an achievement.
	/// </summary>
	private void BonusWord(Word w)
	{
		wf = GameObject.FindGameObjectWithTag("wordfound").GetComponent<WordFound>();
		wf.Bonus(w.ToString());
		WordDefinition wd = GameObject.FindGameObjectWithTag("worddefinitions").GetComponent<WordDefinition>();
		wd.SetDefinition(wordLists.GetDefinition(w.characters, true), w.characters);
		bonusWord.Play();		
		for(int i = 0; i < 4; ++i)
		{
			if (i < wordCube.visibleWords.Count)
			{
				Word word = wordCube.visibleWords[i];				
				word.HighlightFade();
			}
		}
		wordCube.bonusWords++;
		score.BonusWord();
		GameManager.UnlockAchievement(1, 5);
	}
	/// <summary>
	/// Alpha falls by a quarter per second, so arrows at full alpha take four seconds to disappear,
	/// after which they are deactivated.
	/// </summary>
	private IEnumerator FadeArrowsOut()
	{
		while (true)
		{
            arrowAlpha -= Time.deltaTime/4;
            if (arrowAlpha <= 0)
            {
                arrowAlpha = 0;
            }
            for (int i = 2; i < 4; ++i)
            {
                MeshRenderer mr = uiArrows[i].GetComponent<MeshRenderer>();
                Color c = mr.material.color;
                c.a = arrowAlpha;
                mr.material.color = c;
            }
            if (arrowAlpha <= 0)
			{
                for (int i = 2; i < 4; ++i)
                {
                    uiArrows[i].SetActive(false);
                }				
				yield break;
            }
			else
			{
				yield return null;
			}
		}
	}
	/// <summary>
	/// First fades the arrows in over two seconds, then pulses them between 1 and 0.2 at half an
	/// alpha unit per second until stopShimmer ends the coroutine.
	/// </summary>
	private IEnumerator FadeArrowsIn()
	{
		while (true)
		{
			if (!hasFadedArrowsIn)
			{
				arrowAlpha += Time.deltaTime/2;
				if (arrowAlpha >= 1)
				{
					arrowAlpha = 1;
					hasFadedArrowsIn = true;
				}
            }
            else if (shimmerArrows)
			{
				arrowAlpha -= Time.deltaTime / 2;
				if (arrowAlpha < 0.2f)
				{
					shimmerArrows = !shimmerArrows;
				}
			}
			else
			{
				arrowAlpha += Time.deltaTime / 2;
				if (arrowAlpha >= 1)
				{
					arrowAlpha = 1;
					shimmerArrows = !shimmerArrows;
				}
			}
			for (int i = 2; i < 4; ++i) 
            {
				MeshRenderer mr = uiArrows[i].GetComponent<MeshRenderer>();
                Color c = mr.material.color;
				c.a = arrowAlpha;
                mr.material.color = c;
			}
			if (stopShimmer)
			{
				yield break;
			}
            else
            {
				yield return null;
            }
		}
	}
	/// <summary>
	/// These three helpers merge the "Fire1" mouse button with the first touch and report nothing
	/// while the menu is shown. For touch, GetMouseButton is true only in the Moved phase, so a
	/// finger held still reads as not pressed.
	/// </summary>
	public static bool GetMouseButtonDown()
	{
		if (isShowingMenu)
		{
			return false;
		}
		return Input.GetButtonDown("Fire1") || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began);
	}
	public static bool GetMouseButtonUp()
	{
		if (isShowingMenu)
		{
			return false;
		}
		return Input.GetButtonUp("Fire1") || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended);
	}
	public static bool GetMouseButton()
	{
		if (isShowingMenu)
		{
			return false;
		}
		return Input.GetButton("Fire1") || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved);
	}
    private void _SelectWord()
    {
        selectedWord = wordCube.GetVisibleWord();
    }
	/// <summary>
	/// Cycles through the visible words, unhighlighting the previous one: with three visible words
	/// the index goes 0, 1, 2, 0. The modulo is applied before indexing, so the index stays valid
	/// even if the list has shrunk.
	/// </summary>
	public void SelectWord()
	{
		if (wordCube.visibleWords.Count > 0)
		{
			if (prevColoredWord != null)
			{
				prevColoredWord.UnHighlight();
			}
			wordHltIndex %= wordCube.visibleWords.Count;
			selectedWord = wordCube.visibleWords[wordHltIndex];
			prevColoredWord = selectedWord;
			wordHltIndex++;
            if (selectedWord != null)
            {
                selectedWord.Highlight();
            }
		}
        dontUnhighlight = true;
	}	
	public delegate void RemoveLetterCallback(Letter l);
	/// <summary>
	/// Matches RemoveLetterCallback and is passed to WordCube so that it can remove letter cubes.
	/// It frees the letter's cells, takes the cube out of the cubes list, destroys it and clears
	/// the letter's link to it.
	/// </summary>
	public void RemoveLetter(Letter l)
	{
		if (l != null && l.letterCube != null)
		{
			l.ClearCells();
			RemoveFromBounds(l.letterCube.gameObject);
			Destroy(l.letterCube.gameObject);
			l.letterCube = null;
			l.isFading = false;
		}
	}
	private void RemoveWord()
	{
		RemoveWord(selectedWord);
	}
	/// <summary>
	/// Removes a found word. It shows the word and its definition, updates the word list, removes
	/// the letters through wordCube with RemoveLetter, and looks for newly visible words a second
	/// later. Three calls in a row where ApplyScore returns 10 unlock achievement 2; any other
	/// return value resets the run. Removing the last word wins the game.
	/// </summary>
	private void RemoveWord(Word selectedWord)
	{	
		WordText wt = GetComponent<WordText>();
		WordDefinition wd = GameObject.FindGameObjectWithTag("worddefinitions").GetComponent<WordDefinition>();
		wd.SetDefinition(wordLists.GetDefinition(selectedWord.characters, true), selectedWord.characters);
		WordFound wf = GameObject.FindGameObjectWithTag("wordfound").GetComponent<WordFound>();
		wf.Found(selectedWord.ToString());		
		wt.RemoveWord(selectedWord);
		wordCube.RemoveWord(false, selectedWord, RemoveLetter);
		StartCoroutine(GetVisibleWords());
		// Filler letters used in a found word, and in no word still in the cube, go as well.
		foreach (Letter l in highlightedLetters)
		{
            if (l.isInFillLetter && l.words.Count == 0)
            {
				RemoveLetter(l);
				Debug.Log("Word selected from incidental letters, removing both word and letters");
            }
        }
		UnHighlightAll();
		int sc = score.ApplyScore();
		if (sc == 10)
		{
			GameManager.UnlockAchievement(3, 2.5f);
			numMaxScores++;
			if (numMaxScores == 3)
			{
				GameManager.UnlockAchievement(2, 100);
			}
		}
		else
		{
			numMaxScores = 0;
		}
		if (wordCube.wordsInCube.Count == 0)
        {
            GameWon();            
        }
	}
	/// <summary>
	/// Waits one second for the removal animations, clears filler letters, refreshes the visible
	/// words and the list, and plays the fade sound if either step removed anything. If BadCube
	/// returns true, the game ends as won.
	/// </summary>
	private IEnumerator GetVisibleWords()
	{
		yield return new WaitForSeconds(1);//allow removal animations to complete
		bool play1 = wordCube.RemoveNullLetters(false, RemoveLetter);
		WordText wl = GetComponent<WordText>();
		bool play2 = wordCube.GetVisibleWords(RemoveLetter);
		wl.Init(wordCube.visibleWords, wordCube.wordsInCube);
		if (play1 || play2)
		{
			PlayCubeFadeSound();
		}
		if (wordCube.BadCube())
        {
            GameWon();            
		}
	}
	/// <summary>
	/// Once the game is ready, selects and removes one visible word per frame; pressing X removes
	/// two words and starts a new build. Setting autoRemove makes GameWon return without ending the
	/// game.
	/// </summary>
	private IEnumerator RemoveWordsAuto()
	{
		while (!gameReady)
		{
			yield return new WaitForSeconds(1);
		}		
		SelectWord();
		while (true)
		{
			autoRemove = true;
			if (Input.GetKeyDown(KeyCode.X))
			{
				SelectWord();
				RemoveWord();
				SelectWord();
				RemoveWord();
				Init();
				while (!gameReady)
				{
					yield return new WaitForSeconds(1);
				}
				StartCoroutine(RemoveWordsAuto());
			}
			else if (wordCube.visibleWords.Count > 0)
			{
				SelectWord();
				RemoveWord();
				if (wordCube.visibleWords.Count == 0)
				{
					wordCube.GetVisibleWords(null);					
				}
				yield return null;
			}
			else
			{
				break;
			}
			if (wordCube.wordsInCube.Count > 0)
			{			
				GuiDebug("Failed to get out with " + wordCube.wordsInCube.Count + " words remaining");
				StopCoroutine(RemoveWordsAuto());			
				yield return null;
			}
			else
			{
				Init();
				while (!gameReady)
				{
					yield return new WaitForSeconds(1);
				}
				if (wordCube.TestCube())
				{
					Debug.Log("BAD CUBE");
				}
			}
		}
	}
	/// <summary>
	/// Returns the angle of the xy part of pos from +x, in radians from 0 to 2π; a negative y flips
	/// it, so (0,-1,0) gives 3π/2.
	/// </summary>
	private float GetCurrentAngle(Vector3 pos)
	{
		pos.z = 0;
		float cosUpAngle = Vector3.Dot(pos, Vector3.up);
		float cosRightAngle = Vector3.Dot(pos, Vector3.right);
		float acosAngle = Mathf.Acos(cosRightAngle);
		if (cosUpAngle < 0)
		{
			acosAngle = Mathf.PI * 2 - acosAngle;
		}
		return acosAngle;
	}
	/// <summary>
	/// Runs after each rotation and makes up to three checks: the bounds forward against world up,
	/// forward against world right, and up against world right. Wherever the vector lies within 45
	/// degrees of the world axis (0.7071 is cos 45°), every letter cube turns 90 degrees about an
	/// axis of cubes[0]'s transform, and the bounds axes turn with it. The sign of the dot product
	/// picks the direction of the turn.
	/// </summary>
	private void ReorientCubes()
	{
		if (cubes.Count == 0)
		{
			return;
		}		
		if (!userRotated)
		{
			return;
		}
		userRotated = false;
		Vector3 altPos = rootObject.transform.position;
		Vector3 altForward = altPos + rootObjectBounds.up * 10;
		Debug.DrawLine(altPos, altForward, Color.red);
		altForward = altPos - rootObjectBounds.forward * 10;
		Debug.DrawLine(altPos, altForward, Color.blue);
		float dot = Vector3.Dot(rootObjectBounds.forward, Vector3.up);
		Vector3 dir = rootObjectBounds.forward - Vector3.up * dot;
		float diffAngle = Vector3.Dot(dir.normalized, rootObjectBounds.forward);
		if (diffAngle < 0.7071f)
		{						
			if (dot > 0)
			{												
				Quaternion q = Quaternion.AngleAxis(90, cubes[0].transform.right);
				foreach (GameObject g in cubes)
				{							
					LetterCube lc = g.GetComponent<LetterCube>();					
					if (lc != null)
					{
						lc.Rotate(q);						
					}
				}
				Vector3 u = Vector3.Cross(rootObjectBounds.rotatedUp, rootObjectBounds.rotatedForward);
				rootObjectBounds.RotateAxes(90, u);
			}
			else
			{				
				Quaternion q = Quaternion.AngleAxis(-90, cubes[0].transform.right);
				foreach (GameObject g in cubes)
				{							
					LetterCube lc = g.GetComponent<LetterCube>();					
					if (lc != null)
					{
						lc.Rotate(q);
					}
				}
				Vector3 u = Vector3.Cross(rootObjectBounds.rotatedUp, rootObjectBounds.rotatedForward);
				rootObjectBounds.RotateAxes(-90, u);
			}
		}
		dot = Vector3.Dot(rootObjectBounds.forward, Vector3.right);		
		dir = rootObjectBounds.forward - Vector3.right * dot;
		diffAngle = Vector3.Dot(dir.normalized, rootObjectBounds.forward);
		if (diffAngle < 0.7071f)
		{						
			if (dot > 0)
			{			
				Quaternion q = Quaternion.AngleAxis(-90, cubes[0].transform.forward);				
				foreach (GameObject g in cubes)
				{
					LetterCube lc = g.GetComponent<LetterCube>();
					if (lc != null)
					{
						lc.Rotate(q);
					}
				}
				rootObjectBounds.RotateAxes(-90, rootObjectBounds.rotatedUp);
			}
			else
			{			
				Quaternion q = Quaternion.AngleAxis(90, cubes[0].transform.forward);				
				foreach (GameObject g in cubes)
				{
					LetterCube lc = g.GetComponent<LetterCube>();
					if (lc != null)
					{
						lc.Rotate(q);
					}
				}
				rootObjectBounds.RotateAxes(90, rootObjectBounds.rotatedUp);
			}
		}
		dot = Vector3.Dot(rootObjectBounds.up, Vector3.right);
		dir = rootObjectBounds.up - Vector3.right * dot;
		diffAngle = Vector3.Dot(dir.normalized, rootObjectBounds.up);
		if (diffAngle < 0.7071f)
		{						
			if (dot > 0)
			{					
				Quaternion q = Quaternion.AngleAxis(-90, cubes[0].transform.up);
				foreach (GameObject g in cubes)
				{	
					LetterCube lc = g.GetComponent<LetterCube>();
					if (lc != null)
					{
						lc.Rotate(q);
					}
				}
				rootObjectBounds.RotateAxes(90, rootObjectBounds.rotatedForward);
			}
			else
			{				
				Quaternion q = Quaternion.AngleAxis(90, cubes[0].transform.up);
				foreach (GameObject g in cubes)
				{	
					LetterCube lc = g.GetComponent<LetterCube>();
					if (lc != null)
					{
						lc.Rotate(q);
					}
				}
				rootObjectBounds.RotateAxes(-90, rootObjectBounds.rotatedForward);
			}
		}				
	}
	/// <summary>
	/// Lets a released spin coast. Nothing happens while the pointer is held. Each component moves
	/// toward zero by 60 per second without crossing it: at 60 fps, a spin of 12 loses 1 per frame
	/// and stops after 12 frames.
	/// </summary>
	private void InertiaSpin()
	{
		if (GetMouseButton())
		{			
			return;
		}
		if (cubeSpin.x != 0 || cubeSpin.y != 0)
		{
			userRotated = true;
			float dt0 = 0, dt1 = 0;
			if (cubeSpin.x != 0)
			{
				if (cubeSpin.x < 0)
				{
					dt0 = Time.deltaTime * c_slerpTimeZ;
					cubeSpin.x += dt0;
					if (cubeSpin.x > 0)
					{
						cubeSpin.x = 0;
					}
				}
				else
				{
					dt0 = -Time.deltaTime * c_slerpTimeZ;
					cubeSpin.x += dt0;
					if (cubeSpin.x < 0)
					{
						cubeSpin.x = 0;
					}
				}
			}
			if (cubeSpin.y != 0)
			{
				if (cubeSpin.y < 0)
				{
					dt1 = Time.deltaTime * c_slerpTimeZ;
					cubeSpin.y += dt1;
					if (cubeSpin.y > 0)
					{
						cubeSpin.y = 0;
					}
				}
				else
				{
					dt1 = -Time.deltaTime * c_slerpTimeZ;
					cubeSpin.y += dt1;
					if (cubeSpin.y < 0)
					{
						cubeSpin.y = 0;
					}
				}
			}
			if (lastSpinXY)
			{
				SpinXY(cubeSpin.x, cubeSpin.y);
			}
			else
			{
				SpinZ(cubeSpin.x, cubeSpin.y);
			}
		}		
	}
    /// <summary>
    /// Turns drags that did not start on a letter into rotation. A press records the angle of the
    /// touch point and stops any inertia. While the pointer is held, a drag that starts over UI is
    /// ignored, and touchedUI is then set so that passing over UI later does not stop the drag.
    /// Touch deltas are scaled by 2 and mouse axes by 10, clamped to ±20.
    /// </summary>
    private void UserCubeRotate()
	{		
		if (isShowingMenu)
		{
			return;
		}
		if (GetMouseButtonUp())
		{
			touchedUI = false;
			changeCount = 0;
			isSpinning = false;
		}				
		if (GetMouseButtonDown())
		{
			userRotated = true;
			changeCount = 0;
			justTapped = true;
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);					
			float camDist = (Camera.main.transform.position - rootObject.transform.position).magnitude;
			touchPos = ray.origin + ray.direction * camDist;                
			lastTouchPosAngle = GetCurrentAngle(touchPos.normalized);
			cubeSpin = Vector2.zero;
		}
		else if (GetMouseButton())
		{	
			UnityEngine.EventSystems.EventSystem eventSystem = UnityEngine.EventSystems.EventSystem.current;
			int test = Input.touchCount > 0 ? Input.GetTouch(0).fingerId : -1;			
			bool pointerOver = eventSystem.IsPointerOverGameObject(test);
			if (!touchedUI && pointerOver)
			{
				return;
			}
			touchedUI = true;
			float x = 0, y = 0;
			if (Input.touchCount > 0)
			{						
				Vector2 deltaPos = Input.GetTouch(0).deltaPosition;
				x = deltaPos.x * touchRotSpeed;
				y = deltaPos.y * touchRotSpeed;
			}
			else
			{				
				x = Input.GetAxis("Mouse X") * rotSpeed;
				y = Input.GetAxis("Mouse Y") * rotSpeed;
			}
			if (x != 0 || y != 0)
			{
				userRotated = true;
				if (x > c_maxSpinSpeed)
				{
					x = c_maxSpinSpeed;
				}
				if (x < -c_maxSpinSpeed)
				{
					x = -c_maxSpinSpeed;
				}
				if (y > c_maxSpinSpeed)
				{
					y = c_maxSpinSpeed;
				}
				if (y < -c_maxSpinSpeed)
				{
					y = -c_maxSpinSpeed;
				}
			}
			cubeSpin.Set(x, y);					
			SpinCubes(x, y);
		}			
	}		
	/// <summary>
	/// Both turns are multiplied on the left, so they happen about world axes: -x degrees about
	/// world up and -y degrees about adjustedLeft. xyMoveCount adds whole degrees, so x = 3.7 and y
	/// = -1.2 add 3 + 1 = 4.
	/// </summary>
	private void SpinXY(float x, float y)
	{					
		xyMoveCount += (int)Mathf.Abs(x) + (int)Mathf.Abs(y);		
		Quaternion q = Quaternion.AngleAxis(-y, adjustedLeft);
		Quaternion q1 = Quaternion.AngleAxis(-x, Vector3.up);
		Quaternion sphereRotation = q1 * q * rootObject.transform.rotation;
		rootObject.transform.rotation = sphereRotation;			
		rootObjectBounds.TransformOOBB(rootObject.transform.position, sphereRotation);
	}
	/// <summary>
	/// Rolls the root about world forward by the drag length in the direction given by zSpinDir;
	/// zMoveCount adds whole degrees as in SpinXY.
	/// </summary>
	private void SpinZ(float x, float y)
	{	
		Vector2 vec = new Vector2(x, y);
		float mag = vec.magnitude;
		zMoveCount += (int)Mathf.Abs(x) + (int)Mathf.Abs(y);
		Quaternion q = Quaternion.AngleAxis(mag * zSpinDir, Vector3.forward);
		Quaternion q1 = q * rootObject.transform.rotation;
		rootObject.transform.rotation = q1;
		rootObjectBounds.TransformOOBB(rootObject.transform.position, q1);
	}
	/// <summary>
	/// Picks the kind of spin for a drag. If a line through the pointer along the drag direction
	/// crosses the cube's bounds, the cube tumbles; otherwise it rolls, following the pointer's
	/// angle about the world origin. Once a drag is spinning it keeps the same kind of spin. A
	/// change of roll direction takes effect only after it has been seen twice, which filters out
	/// jitter.
	/// </summary>
	private void SpinCubes (float x, float y)
	{
		updateBounds = true;
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);					
		float camDist = (Camera.main.transform.position - rootObject.transform.position).magnitude;
		touchPos = ray.origin + ray.direction * camDist;
		Vector3 s = new Vector3(x, y, 0).normalized;
		if (s == Vector3.zero)
		{
			return;
		}
		Vector3 s1 = touchPos + s;
		Ray s2 = new Ray(touchPos - s * 50, s * 100);
		Vector3 i;
		// The test segment runs from 50 units behind the pointer to 100 units ahead of it along
		// the drag direction.
		bool intersects = rootObjectBounds.LineIntersectBox(touchPos - s * 50, touchPos + s * 100, out i);
		if (isSpinning)
		{
			intersects = lastSpinXY;
		}
		if (intersects)
		{	
			SpinXY(x, y);
			lastSpinXY = true;
			isSpinning = true;
		}
		else
		{					
			ray = Camera.main.ScreenPointToRay(Input.mousePosition);		
			Vector3 rayDir = ray.direction.normalized;
			float camDist1 = (Camera.main.transform.position - rootObject.transform.position).magnitude;
			Vector3 touchPos1 = ray.origin + ray.direction * camDist1;
			float angle = GetCurrentAngle(touchPos1.normalized);
			float angleDir = angle - lastTouchPosAngle > 0 ? 1 : -1;
			if (angle - lastTouchPosAngle == 0)
			{
				lastTouchPosAngle = angle;
				return;
			}
			if (!justTapped && angleDir != lastAngleChange)
			{
				changeCount++;
				if (changeCount > 1)
				{
					changeCount = 0;
					lastAngleChange = angleDir;
				}
				else
				{
					angleDir = lastAngleChange;
				}
			}
			else
			{
				lastAngleChange = angleDir;
				changeCount = 0;
			}
			justTapped = false;
			lastTouchPosAngle = angle;
			zSpinDir = angleDir;
			SpinZ(x, y);
			lastSpinXY = false;
			isSpinning = true;
		}
	}
	/// <summary>
	/// Public so that it can also be passed as a callback, as ShootCubes does with SetTargetPos.
	/// </summary>
	public void AddToBounds(GameObject cube)
	{
		cubes.Add(cube);
		updateBounds = true;
	}
	private void RemoveFromBounds(GameObject cube)
	{
		cubes.Remove(cube);
		updateBounds = true;
	}
	/// <summary>
	/// Rebuilds the root's local bounds from each cube's local position plus or minus its own
	/// extents. The box starts at zero size at the local origin, so the origin is always inside it.
	/// The oriented bounds are then updated from the root's transform.
	/// </summary>
	private void UpdateBounds(bool scale)
	{
		if (!updateBounds)
		{
			return;
		}	
		Bounds b = new Bounds();
		rootObjectBounds.bounds.SetMinMax(Vector3.zero, Vector3.zero);
		foreach (GameObject g in cubes)
		{
			LetterCube lc = g.GetComponent<LetterCube>();	
			if (lc != null && lc.cubeBounds != null)
			{
				lc.TransformOOBB();
				b.SetMinMax(g.transform.localPosition - lc.cubeBounds.bounds.extents, g.transform.localPosition + lc.cubeBounds.bounds.extents);
				rootObjectBounds.bounds.Encapsulate(b);
			}
		}
		rootObjectBounds.UpdateBounds(rootObject.transform.position, rootObject.transform.rotation);
		updateBounds = false;
	}
    /// <summary>
    /// Opens the in-game menu with a half-second fade-in, hides the menu and help buttons, and
    /// pauses the word cube timer, the score and GameServices; after game over the Save Game button
    /// is disabled.
    /// </summary>
    public void ShowInGameMenu()
    {
        GameManager.MuteSoundFX(true);
        inGameMenuCanvas.SetActive(true);
        menuPanel.SetActive(true);
		confirmPanel.SetActive(false);
        isShowingMenu = true;
        isFadingMenuIn = true;
        isFadingMenuOut = false;
        inGameMenuCanvas.GetComponent<CanvasGroup>().alpha = 0;
        menuButton.SetActive(false);
        helpButton.SetActive(false);
        wordCube.gamePaused = true;
		score.Pause();
		GameServices.Pause();
		if (gameOver)
		{
			Button b = GameObject.Find("Save Game").GetComponent<Button>();
			b.interactable = false;
		}	
		GameServices.KillAd();
		GameServices.ShowAd(myAd, false);
	}
	public void AddToLeaderboard()
	{
		SetLeaderboardScores();
	}
	public void Purchase()
	{
		GameManager.PurchaseButtonClicked();
	}
	/// <summary>
	/// Picks the leaderboard by cube size; a size other than 7 to 10 submits with an empty id.
	/// </summary>
	private void SetLeaderboardScores()
	{
		string leaderboardID = string.Empty;
		switch (size)
		{
		case 7:
			leaderboardID = GameServices.leaderboardId1;
			break;
		case 8:
			leaderboardID = GameServices.leaderboardId2;
			break;
		case 9:
			leaderboardID = GameServices.leaderboardId3;
			break;
		case 10:
			leaderboardID = GameServices.leaderboardId4;
			break;
		}	
		GameServices.AddToLeaderboards(GetScore(), leaderboardID);
	}
	/// <summary>
	/// Submits the score again once a second for as long as GameServices.leaderboardError stays
	/// set.
	/// </summary>
	private IEnumerator CheckLeaderboardSubmit()
	{
        while (true)
        {
			yield return new WaitForSeconds(1);
			if (GameServices.leaderboardError)
            {
				SetLeaderboardScores();
			}
			else
			{
				yield break;
			}
		}
	}
	/// <summary>
	/// isShowingMenu stays true while the menu fades out, and Update clears it when the fade
	/// finishes. The score resumes only once the build has finished.
	/// </summary>
	public void Resume()
	{
		GameManager.MuteSoundFX(false);
		wordCube.gamePaused = false;
        isShowingMenu = true;
        isFadingMenuIn = false;
        isFadingMenuOut = true;
        menuButton.SetActive(true);
        helpButton.SetActive(true);
        if (gameReady)
		{
			score.Resume();
		}
		GameServices.Resume();
	}
	/// <summary>
	/// Copies the root rotation, the bounds axes, the rotation of cubes[0] and the score state into
	/// wordCube and hands it to GameManager.Save, which requires at least one cube in cubes. The
	/// saved header appears only when the save succeeds and is not an autosave. Nothing is saved
	/// after game over.
	/// </summary>
	public void SaveGame()
	{
		if (gameOver)
		{
			return;
		}
		hasSaved = true;
		if (wordCube.gameTime > 900)
		{
			GameManager.SetCanShowAds();
		}
        wordCube.Rotation = rootObject.transform.rotation;
        wordCube.RotatedUp = rootObjectBounds.rotatedUp;
        wordCube.RotatedForward = rootObjectBounds.rotatedForward;
		wordCube.SaveCubeRotation(cubes[0]);
		wordCube.score = score.currentScore;
		wordCube.scoreScale = score.scale;
		wordCube.scoreTime = score.totalElapsedTime;
		wordCube.currentScore = score.score;
		inactiveTime = 0;
		if (GameManager.Save(wordCube) && !GameManager.autoSave)
		{
			isShowingSaveHeader = true;
			gameSavedHeader.SetActive(true);
			Image i = gameSavedHeader.GetComponent<Image>();
			Color c = i.color;			
			c.a = 1;
			i.color = c;
		}
	}
	private void OnGameResumed()
	{
	}
	private void OnGamePaused()
	{
	}
	public void Click()
	{
		buttonClick.Play();
	}
	public void QuitToMainMenu()
	{
		menuPanel.SetActive(false);
		confirmPanel.SetActive(true);		
	}
	/// <summary>
	/// Starts the quit fade before saving; Update loads the main menu about a second later, when
	/// the fade completes.
	/// </summary>
	public void QuitGame()
	{
		isFading = true;
		SaveGame();
	}
    public void CancelQuitGame()
    {
		Resume();
	}
	/// <summary>
	/// Moves activeCube along +z at 5 units a second. Once two probe lines from its upper corners
	/// reach the root bounds, it sphere-casts against nearby cubes to find the one it hits and the
	/// face it meets. If the cell beyond that face is free, the cube attaches through SetTargetPos;
	/// if it is taken, the cube is destroyed. A cube that hits nothing is destroyed 20 units past
	/// the root.
	/// </summary>
	private void ShootCubes()
	{
		if (cubeFired)
		{
			LetterCube lc = activeCube.GetComponent<LetterCube>();
			if (lc.cubeBounds == null)
			{
				return;
			}
			float halfDim = lc.cubeBounds.bounds.size.x / 2;			
			Vector3 pos = activeCube.transform.position;
			float cubeDist = Time.deltaTime * c_cubeSpeed;
			Vector3 displacement = Vector3.forward * cubeDist;
			Vector3 newPos = pos + displacement;
			Vector3 rayDir = Vector3.forward;
			bool cubeSet = false;
			rays[0] = pos + Vector3.left * halfDim + Vector3.up * halfDim - Vector3.forward;
			rays[1] = pos + Vector3.right * halfDim + Vector3.up * halfDim - Vector3.forward;
			Vector3 intersection;
			if (lc.hasIntersectedTarget || 
				rootObjectBounds.LineIntersectBox(rays[0], rays[0] + Vector3.forward * (halfDim * 3 + cubeDist), out intersection) ||
				rootObjectBounds.LineIntersectBox(rays[1], rays[1] + Vector3.forward * (halfDim * 3 + cubeDist), out intersection))
			{
				Vector3 testPos = activeCube.transform.position;
				lc.hasIntersectedTarget = true;
				culledCubes.Clear();
				foreach (GameObject g in cubes)
				{					
					Vector3 pos1 = g.transform.position;						
					LetterCube lc1 = g.GetComponent<LetterCube>();
					float radius = lc1.cubeBounds.radius;		
					Vector3 dif = pos1 - testPos;
					float mag = dif.magnitude;
					// Only cubes within twice their bounding radius of activeCube are considered,
					// which keeps the set of cubes moved to the sweep layer small.
					if (mag <= 2 * radius)
					{
						culledCubes.Add(g);//sphere casts are done for these cubes only
					}
				}
				RaycastHit rc = new RaycastHit();					
				RaycastHit rc1 = new RaycastHit();
				float bestDist = 1000;
				GameObject hitCube = null;
				Vector3 normal1 = Vector3.zero;
				intersection = testPos + Vector3.back * 1;
				float sphereR = halfDim - 0.01f;
				float dist1 = 1 + cubeDist + 0.01f;
				// The nearby cubes move to sweepTestLayer so that the sphere cast's mask sees only
				// them; the loop below returns them to targetCubesLayer.
				foreach (GameObject g in culledCubes)
				{
					g.layer = sweepTestLayer;
				}
				int layerMask = (1 << sweepTestLayer);
				if (Physics.SphereCast(intersection, sphereR, rayDir, out rc, dist1, layerMask))
				{
					if (bestDist > rc.distance)
					{	
						rc1 = rc;
						hitCube = rc.collider.gameObject;
						Vector3 normal2 = (hitCube.transform.position - pos).normalized;
						Ray ray = new Ray(pos, normal2);
						BoxCollider bb = hitCube.GetComponent<BoxCollider>();
						if (bb != null)
						{
							if (bb.Raycast(ray, out rc, halfDim + 2))
							{
								normal1 = rc.normal;
							}
						}
					}					
				}
				foreach (GameObject g in culledCubes)
				{
					g.layer = targetCubesLayer;
				}
				if (hitCube != null)
				{
					bool intersectTarget = false;
					// The landing cell is one full cube width, 2 × halfDim, out from the hit cube
					// along the face normal; a cube already within 0.1 of that point on every axis
					// means the cell is taken.
					Vector3 pd = hitCube.transform.position + (normal1 * halfDim * 2);
					foreach (GameObject g in cubes)
					{
						Vector3 targ = g.transform.position;
						if (Mathf.Abs(targ.x - pd.x) < 0.1f && Mathf.Abs(targ.y - pd.y) < 0.1f && Mathf.Abs(targ.z - pd.z) < 0.1f)
						{
							intersectTarget = true;
							GuiDebug("Position taken");
							Destroy(activeCube);
						}
					}
					if (!intersectTarget)
					{
						MeshRenderer mr = hitCube.GetComponent<MeshRenderer>();
						cubeFired = false;
						Quaternion hitCubeRot = hitCube.transform.rotation;							
						LetterCube hitLetterCube = hitCube.GetComponent<LetterCube>();							
						Quaternion invRot = Quaternion.Inverse(rootObject.transform.rotation);
						// The normal is turned into the root's local space before SetTargetPos
						// uses it.
						normal1 = invRot * normal1;						
						activeCube.transform.parent = rootObject.transform;
						lc.SetTargetPos(hitCube, normal1, AddToBounds);
						cubeSet = true;
						activeCube.layer = targetCubesLayer;
					}
					cubeFired = false;						
					cubeSet = true;
				}
			}
			if (!cubeSet)
			{
				activeCube.transform.position = newPos;
				if (newPos.z > rootObject.transform.position.z + 20)
				{					
					cubeFired = false;
					cubeSet = true;
					Destroy(activeCube);
				}
			}
		}
	}
	private Vector3 GetCubePos()
	{
		return new Vector3(0, 0, -13);
	}
	private Vector3 GetPointerPos()
	{
		return GetCubePos();
	}
	/// <summary>
	/// Spawns a loose cube at the fixed start point on objectCubesLayer, which the highlight
	/// raycast in DragHighlight ignores.
	/// </summary>
	private void AddObjectCube()
	{
		GameObject go = Instantiate (cubeModel);
		Vector3 pos = GetCubePos();
		go.transform.position = pos;
		MeshRenderer mr = go.GetComponent<MeshRenderer>();
		mr.enabled = true;
		LetterCube lc = go.GetComponent<LetterCube>();
		lc.Init(0, null);
		go.layer = objectCubesLayer;
		activeCube = go;
	}
	/// <summary>
	/// Adds the mouse axis motion to pointerX and pointerY and sets activeCube's rotation from
	/// those totals instead of turning it step by step.
	/// </summary>
	private void MovePointer()
	{		
		float rotY = Input.GetAxis("Mouse X") * rotSpeed;
		float rotX = Input.GetAxis("Mouse Y") * rotSpeed;
		if (rotY != 0 || rotX != 0)
		{
			pointerX += rotY;
			pointerY += rotX;
			Quaternion q = Quaternion.AngleAxis (-pointerY, Vector3.left);
			Quaternion q1 = Quaternion.AngleAxis (-pointerX, Vector3.up);
			Quaternion sphereRotation = q1 * q;
			activeCube.transform.rotation = sphereRotation;			
		}
	}	
	public void ShowLeaderboards()
	{		
		GameServices.ShowLeaderboards();
	}
    public void ClickBD()
    {
        Debug.Log("Web site launch");
        GameManager.OnClickBD();
    }
}
