/*
 * Holds a size-by-size-by-size grid of Letter cells and the Word objects laid through it, and
 * carries a word-search cube from generation through play. Generation starts with InitWordCube.
 * Repeated AddWordToCube calls then place random dictionary words along axis or face-diagonal
 * lines where they agree with the letters already there. CompleteWordCube fills the gaps with
 * random fill letters and links neighbours, and the CheckForAdditional and FindExtraWords scans
 * record other dictionary words the filled grid spells. During play, GetVisibleWords, RemoveWord
 * and RemoveNullLetters keep a minimum number of words visible, Decompose repeats removal to see
 * whether every word can be cleared, and CheckVisibility switches off letters with no exposed
 * camera-facing side. Rotations, counters and the word and fill-letter lists are serializable,
 * while cells and the working lists are not and are rebuilt by PreInit and PostDeserialize.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// This class contains all of the functions called on the WordCube by the GameScripts.
/// </summary>
[Serializable]
public class WordCube
{
    #region Public Members
    /// <summary>
    /// Threshold on the dot product of the camera's forward vector and a letter face's outward
    /// direction in CheckVisibility; faces whose dot is below it count as able to be seen. A face
    /// at right angles to the view gives 0 and counts, while one pointing straight away gives 1 and
    /// does not.
    /// </summary>
    private const float maxFacingDot = 0.3f;
    public static int numDimensions = 3;
    /// <summary>
    /// The q_, f_, u_ and c_ groups hold quaternion and vector parts as plain floats, and the
    /// Rotation, RotatedForward, RotatedUp and CubeRotation properties rebuild Unity values from
    /// them; RotatedForward and RotatedUp read and write only the x, y and z parts.
    /// </summary>
    public float q_x;
    public float q_y;
    public float q_z;
    public float q_w;
    public float f_x;
    public float f_y;
    public float f_z;
    public float f_w;
    public float u_x;
    public float u_y;
    public float u_z;
    public float u_w;
    public float c_x;
    public float c_y;
    public float c_z;
    public float c_w;
    public int size;
    public int score;
    public float scoreScale;


    /// <summary>
    /// Every Word placed in the cube, both generated words and extra words found afterwards;
    /// generation, removal, visibility and decomposition all work from this list.
    /// </summary>
    public List<Word> wordsInCube = new List<Word>();
    /// <summary>
    /// Fill letters, the random letters CompleteWordCube puts in cells no word uses; each is
    /// flagged isInFillLetter and is taken out as it becomes isolated or as GetVisibleWords and
    /// GetVisibleWord reveal it.
    /// </summary>
    public List<Letter> nullLetters = new List<Letter>();
    #endregion

    #region Private Members
    /// <summary>
    /// The letter grid, indexed [x, y, z]; it is not serialized, so PreInit allocates it and
    /// PostDeserialize relinks its neighbours.
    /// </summary>
    [NonSerialized]
    public Letter[,,] cells;
    [NonSerialized]
    public Letter[,,] cells1;

    [NonSerialized]
    private GameObject rootObject;
    [NonSerialized]
    public List<Word> visibleWords;
    /// <summary>
    /// Counts candidates AddWordToCube rejected because WordCrosses reported a crossing; nothing in
    /// this class resets it.
    /// </summary>
    [NonSerialized]
    public int crossCount;
    /// <summary>
    /// Scratch list cleared for each letter in WordCrosses and filled by CheckCross.
    /// </summary>
    [NonSerialized]
    private List<Word> crossingWords = new List<Word>();
    /// <summary>
    /// Seconds of play accumulated by Update, serialized with the cube.
    /// </summary>
    public float gameTime;
    public int wrongLetters;
    public int bonusWords;
    public float scoreTime;
    public int currentScore;
    private bool first;
    [NonSerialized]
    public bool wordCubeReady;

    /// <summary>
    /// Reusable three-element buffers; tmpArray holds the old start position while AddWordToCube
    /// swaps start and end.
    /// </summary>
    private int[] positions = new int[3];
    private int[] tmpArray = new int[3];

    private int maxWordLength;
    [NonSerialized]
    public bool gameOver;
    /// <summary>
    /// Per-length tally of placed words indexed by word length, so it is created with size + 1
    /// entries to reach index size.
    /// </summary>
    private int[] totWordsFound;
    private int numWords;
    private int numWordIterations;
    private int wordsFound;
    private int randomIterations;
    private int fixedIterationCount;
    private int currWordLength;
    private int numWordsInCube;
    private string w;
    private string forwardWord;
    private int fixedIterations = 100000;
    private float wordIterationMult = 1f;

    /// <summary>
    /// Cap on AddWordToCube calls per cube; once randomIterations reaches it, AddWordToCube returns
    /// true as if the cube were complete.
    /// </summary>
    private int maxRandomIterations = 601006;
    private float averageCount = 1f;
    [NonSerialized]
    private System.Random random = new System.Random();
    /// <summary>
    /// Has 20 entries, so the summing loop in InitWordCube stays in range only while size + 1 is at
    /// most 20.
    /// </summary>
    private int[] averageWordsFound = new int[20];
    private int[] tmp = new int[3];
    private int[] dirs = new int[3];

    [NonSerialized]
    private List<Letter> removeLetters;
    [NonSerialized]
    private List<Word> occludedWords;

    /// <summary>
    /// Shared start, direction and end buffers for the line being placed or scanned. AddWordToCube,
    /// the CheckForAdditionalWord methods, FindExtraWords and CheckForAdditionalWords all write
    /// them, so these calls must not run at the same time; reversePositions is scratch for
    /// AddExtraWord's swap.
    /// </summary>
    private int[] startPositions = new int[3];
    private int[] directions = new int[3];
    private int[] endPositions = new int[3];
    private int[] reversePositions = new int[3];

    /// <summary>
    /// Time.time recorded by the most recent PreInit.
    /// </summary>
    private float sessionStartTime;

    public bool gamePaused;
    /// <summary>
    /// Inclusive lower bound of the random word length AddWordToCube draws; InitWordCube resets it
    /// to 4.
    /// </summary>
    [NonSerialized]
    public int minWordLength = 4;
    /// <summary>
    /// How many words GetVisibleWords tries to keep visible at once; PreInit sets it from size.
    /// </summary>
    private int minVisWords = 4;
    #endregion


    #region Visibility jazz
    private int[] oldEndPositions = new int[3];
    private int[] oldStartPositions = new int[3];
    [NonSerialized]
    public bool doVertexFaceCheck = true;
    [NonSerialized]
    private Vector3[] rays = new Vector3[8];
    [NonSerialized]
    private List<float> keys = new List<float>();
    [NonSerialized]
    private List<Vector3> values = new List<Vector3>();
    [NonSerialized]
    private List<Vector3> vertices = new List<Vector3>();

    /// <summary>
    /// Stores the cube object's local rotation in the c_ fields, where CubeRotation reads it back.
    /// </summary>
    public void SaveCubeRotation(GameObject cube)
    {
        Quaternion q = cube.transform.localRotation;
        c_x = q.x;
        c_y = q.y;
        c_z = q.z;
        c_w = q.w;
    }
    public Quaternion CubeRotation
    {
        get
        {
            return new Quaternion(c_x, c_y, c_z, c_w);
        }
    }

    public Quaternion Rotation
    {
        get
        {
            return new Quaternion(q_x, q_y, q_z, q_w);
        }
        set
        {
            q_x = value.x;
            q_y = value.y;
            q_z = value.z;
            q_w = value.w;
        }
    }
    public Vector3 RotatedForward
    {
        get { return new Vector3(f_x, f_y, f_z); }
        set
        {
            f_x = value.x;
            f_y = value.y;
            f_z = value.z;
        }
    }

    public Vector3 RotatedUp
    {
        get { return new Vector3(u_x, u_y, u_z); }
        set
        {
            u_x = value.x;
            u_y = value.y;
            u_z = value.z;
        }
    }
    #endregion
    #region Game Logic

    /// <summary>
    /// Checks whether the cube can be cleared by removal alone: it repeatedly takes a visible word,
    /// removes it and its letters at once, then removes fill letters that have become isolated,
    /// until no word is visible. Returns false at once if no word starts visible, otherwise true
    /// only when wordsInCube ends empty. The words and letters it removes are this cube's own.
    /// </summary>
    public bool Decompose()
    {
        Debug.Log("Decomposing cube of " + wordsInCube.Count);
        bool firstWordFound = GetFirstVisibleWord();
        if (!firstWordFound)
        {
            return false;
        }
        Word w;

        // GetVisibleWord may itself remove fill letters to uncover a word, so the loop ends only
        // after all fill letters are gone with no word visible.
        while ((w = GetVisibleWord()) != null)
        {
            RemoveWord(true, w, null);
            RemoveNullLetters( true,null);
        }
        Debug.Log(wordsInCube.Count + " remaining after decomp.");
        return wordsInCube.Count == 0;
    }
    /// <summary>
    /// True as soon as any word reports IsVisibleOneSide; false for an empty word list.
    /// </summary>
    private bool GetFirstVisibleWord()
    {
        foreach (Word word in wordsInCube)
        {
            if (word.IsVisibleOneSide())
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Returns the first word that reports IsVisibleOneSide. If none does, it removes fill letters
    /// instantly one at a time, from the front of nullLetters, and rechecks every word after each
    /// removal, returning the first that becomes visible. Returns null once nullLetters is empty
    /// with no word visible, so one call can empty nullLetters.
    /// </summary>
    public Word GetVisibleWord()
    {
        foreach (Word word in wordsInCube)
        {
            if (word.IsVisibleOneSide())
            {
                int a = 0;
            }
        }
        foreach (Word word in wordsInCube)
        {
            if (word.IsVisibleOneSide())
            {
                return word;
            }
        }
        // Each removal is permanent even when it uncovers no word.
        while (nullLetters.Count > 0)
        {
            Letter l = nullLetters[0];
            nullLetters.Remove(l);
            l.Remove(true, null, null);
            foreach (Word word in wordsInCube)
            {
                if (word.IsVisibleOneSide())
                {
                    return word;
                }
            }
        }
        return null;
    }
    #endregion
    #region Initialization

    /// <summary>
    /// Builds a second WordCube of the same size: PreInit gives it its own grid and lists, each
    /// Letter is cloned into the new grid, fill letters are listed again by their isInFillLetter
    /// flag, and each Word is cloned with the new grid passed in. Score, timers and rotation fields
    /// are not copied. A null cell throws on its Clone call, which lands in the catch, is logged
    /// through GuiTextDebug and yields null, so callers must check for null.
    /// </summary>
    public WordCube Clone()
    {
        try
        {
            WordCube newCube = new WordCube();
            newCube.size = this.size;
            newCube.PreInit();
            newCube.numWordsInCube = this.numWordsInCube;
            newCube.cells = new Letter[size, size, size];
            // The root object is shared with the source cube, not copied.
            newCube.rootObject = rootObject;
            for (int i = 0; i < size; i++)
            {
                for (int j = 0; j < size; j++)
                {
                    for (int k = 0; k < size; k++)
                    {
                        Letter l = cells[i, j, k].Clone(newCube.cells);
                        newCube.cells[i, j, k] = l;
                        if (l.isInFillLetter)
                        {
                            newCube.nullLetters.Add(l);
                        }
                    }
                }
            }
            foreach (Word word in wordsInCube)
            {
                newCube.wordsInCube.Add(word.Clone(newCube.cells));
            }
            return newCube;
        }
        catch (Exception e)
        {
            GuiTextDebug.Log(e.ToString());
            return null;
        }
    }

    /// <summary>
    /// Resets the session state that is not serialized: fresh scratch lists, flags cleared and an
    /// empty grid sized from size, so size must be set before this is called.
    /// </summary>
    public void PreInit()
    {
        visibleWords = new List<Word>();
        removeLetters = new List<Letter>();
        occludedWords = new List<Word>();
        sessionStartTime = Time.time;
        gameOver = false;
        gamePaused = false;
        wordCubeReady = false;
        this.cells = new Letter[size, size, size];
        for (int i = 0; i < size; i++)
        {
            for (int j = 0; j < size; j++)
            {
                for (int k = 0; k < size; k++)
                {
                    cells[i, j, k] = null;
                }
            }
        }
        // Sizes 7 and 8 ask for 4 visible words, 9 for 5 and 10 for 6; any other size keeps
        // minVisWords at its current value, which starts at 4.
        switch (size)
        {
            case 7:
                this.minVisWords = 4;
                break;
            case 8:
                this.minVisWords = 4;
                break;
            case 9:
                this.minVisWords = 5;
                break;
            case 10:
                this.minVisWords = 6;
                break;
        }
    }
    /// <summary>
    /// Prepares an empty cube for generation. It stores size before PreInit because PreInit sizes
    /// the grid from it, clears words and fill letters, zeroes the game counters, resets the
    /// counters AddWordToCube uses, and caps word length at size.
    /// </summary>
    public void InitWordCube(int size, int numWordsInCube, GameObject rootObject)
    {
        this.size = size;
        PreInit();
        gameTime = 0f;
        wrongLetters = 0;
        bonusWords = 0;

        nullLetters.Clear();
        this.numWordsInCube = numWordsInCube;
        this.minWordLength = 4;
        this.rootObject = rootObject;
        totWordsFound = new int[size + 1];
        maxWordLength = size;
        numWords = 0;
        numWordIterations = 0;
        wordsFound = 0;
        randomIterations = 0;
        fixedIterationCount = 0;
        currWordLength = maxWordLength;
        wordsInCube.Clear();
        first = false;

        for (int i = 0; i < totWordsFound.Length; i++)
        {
            averageWordsFound[i] += totWordsFound[i];

        }
        averageCount++;
    }

    /// <summary>
    /// Advances gameTime only while the game is not over, the cube is ready and play is not paused;
    /// this class only ever sets wordCubeReady to false, in PreInit, so it has to be set true
    /// elsewhere for the timer to run.
    /// </summary>
    public void Update(float deltaTime)
    {
        if (!this.gameOver & wordCubeReady && this.gamePaused == false)
        {
            gameTime += deltaTime;
        }
    }

    public void GameOver()
    {
        gameOver = true;
    }

    /// <summary>
    /// Fills every empty cell with a fill letter of random index, flags it isInFillLetter and lists
    /// it in nullLetters. It then records for every cell the coordinates of its in-bounds
    /// neighbours in six slots: 0 and 1 for x-1 and x+1, 2 and 3 for y, 4 and 5 for z. Sides on the
    /// grid edge get no slot set, so the corner at (0,0,0) gets only slots 1, 3 and 5.
    /// </summary>
    public void CompleteWordCube()
    {
        int[] pos = new int[3];
        // lets set all the nulls in the cube
        for (int x = 0; x < size; x++)
        {
            for (int y = 0; y < size; y++)
            {
                for (int z = 0; z < size; z++)
                {
                    Letter l = cells[x, y, z];
                    if (l == null)
                    {
                        pos[0] = x;
                        pos[1] = y;
                        pos[2] = z;
                        // random.Next(26) gives an index from 0 to 25.
                        l = new Letter(random.Next(26), pos, cells);
                        l.isInFillLetter = true;
                        nullLetters.Add(l);
                    }
                    if (x > 0)
                    {
                        l.SetAdjacent(0, x - 1, y, z);
                    }
                    if (x < size - 1)
                    {
                        l.SetAdjacent(1, x + 1, y, z);
                    }
                    if (y > 0)
                    {
                        l.SetAdjacent(2, x, y - 1, z);
                    }
                    if (y < size - 1)
                    {
                        l.SetAdjacent(3, x, y + 1, z);
                    }
                    if (z > 0)
                    {
                        l.SetAdjacent(4, x, y, z - 1);
                    }
                    if (z < size - 1)
                    {
                        l.SetAdjacent(5, x, y, z + 1);
                    }
                }
            }
        }
    }

    public bool TestBuild(Word word)
    {
        return true;
    }

    public bool Test()
    {
        return true;
    }
    /// <summary>
    /// Replaces each entry of nullLetters with a new fill Letter of the same letter index and
    /// position built in the given grid. An entry whose slot in that grid is already occupied is
    /// logged as an error and dropped from the list.
    /// </summary>
    public void _Addnulls(Letter[,,] cells)
    {
        List<Letter> removeLetters = new List<Letter>();
        // lets set all the nulls in the cube
        foreach (Letter l in nullLetters)
        {
            if (cells[l.cubePositions[0], l.cubePositions[1], l.cubePositions[2]] != null)
            {
                Debug.Log("Error");
            }
            else
            {
                Letter newLetter = new Letter(l.letterIndex, l.cubePositions, cells);
                newLetter.isInFillLetter = true;
                removeLetters.Add(newLetter);
            }
        }
        nullLetters.Clear();
        foreach (Letter l in removeLetters)
        {
            nullLetters.Add(l);
        }
    }
    /// <summary>
    /// Rebuilds live objects after loading: it calls Build on each Word with the root object and
    /// grid, recreates fill letters as _Addnulls does, then records neighbour coordinates for every
    /// non-null cell in the same slot order as CompleteWordCube. cells is not serialized, so it has
    /// to be allocated, for instance by PreInit, before this runs.
    /// </summary>
    public void PostDeserialize()
    {
        foreach (Word w in wordsInCube)
        {
            w.Build(rootObject, cells);
        }
        List<Letter> removeLetters = new List<Letter>();
        foreach (Letter l in nullLetters)
        {
            // The occupancy test reads GameManager.wordCube.cells, while the new letters are built
            // in this cube's cells.
            if (GameManager.wordCube.cells[l.cubePositions[0], l.cubePositions[1], l.cubePositions[2]] != null)
            {
                Debug.Log("Error");
            }
            else
            {
                Letter newLetter = new Letter(l.letterIndex, l.cubePositions, cells);
                newLetter.isInFillLetter = true;
                removeLetters.Add(newLetter);
            }
        }
        nullLetters.Clear();
        foreach (Letter l in removeLetters)
        {
            nullLetters.Add((l));
        }

        for (int i = 0; i < size; i++)
        {
            for (int j = 0; j < size; j++)
            {
                for (int k = 0; k < size; k++)
                {
                    Letter l = cells[i, j, k];
                    if (l != null)
                    {
                        if (i > 0)
                        {
                            l.SetAdjacent(0, i - 1, j, k);
                        }
                        if (i < size - 1)
                        {
                            l.SetAdjacent(1, i + 1, j, k);
                        }
                        if (j > 0)
                        {
                            l.SetAdjacent(2, i, j - 1, k);
                        }
                        if (j < size - 1)
                        {
                            l.SetAdjacent(3, i, j + 1, k);
                        }
                        if (k > 0)
                        {
                            l.SetAdjacent(4, i, j, k - 1);
                        }
                        if (k < size - 1)
                        {
                            l.SetAdjacent(5, i, j, k + 1);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Picks a random cell and looks for an extra word running from it along +x, +y and +z. The
    /// order is chosen at random from x, y, z; y, z, x; and z, y, x. Returns the first positive
    /// result, the length of an added word, or 0 when none of the three adds one.
    /// </summary>
    public int GetAdditionalWordRandom(int minLetters, int maxLetters)
    {
        // The scans compare a zero-based offset with minLetters, so this decrement puts the first
        // dictionary check on a string of the original minLetters characters; with 4 passed in, it
        // becomes 3 and the first check comes at offset 3, the fourth letter.
        minLetters--;
        int x = random.Next(0, size);
        int y = random.Next(0, size);
        int z = random.Next(0, size);
        int result;
        int rand = random.Next(0, 3);
        switch (rand)
        {
            case 0:
                result = CheckForAdditionalWord1(x, y, z, minLetters, maxLetters);
                if (result > 0)
                {
                    return result;
                }
                result = CheckForAdditionalWord2(x, y, z, minLetters, maxLetters);
                if (result > 0)
                {
                    return result;
                }
                result = CheckForAdditionalWord3(x, y, z, minLetters, maxLetters);
                if (result > 0)
                {
                    return result;
                }
                break;
            case 1:
                result = CheckForAdditionalWord2(x, y, z, minLetters, maxLetters);
                if (result > 0)
                {
                    return result;
                }
                result = CheckForAdditionalWord3(x, y, z, minLetters, maxLetters);
                if (result > 0)
                {
                    return result;
                }
                result = CheckForAdditionalWord1(x, y, z, minLetters, maxLetters);
                if (result > 0)
                {
                    return result;
                }
                break;
            case 2:
                result = CheckForAdditionalWord3(x, y, z, minLetters, maxLetters);
                if (result > 0)
                {
                    return result;
                }
                result = CheckForAdditionalWord2(x, y, z, minLetters, maxLetters);
                if (result > 0)
                {
                    return result;
                }
                result = CheckForAdditionalWord1(x, y, z, minLetters, maxLetters);
                if (result > 0)
                {
                    return result;
                }
                break;
        }
        return 0;
    }


    /// <summary>
    /// Scans at most maxLetters cells along +x from (x,y,z), appending each letter. Once the string
    /// is long enough it asks the word lists whether it reads as a word either way, and passes each
    /// hit to AddExtraWord, so shorter words are tried before longer ones. result keeps the return
    /// of the most recent attempt, and the first null cell ends the scan with 0 whatever was added
    /// before it.
    /// </summary>
    private int CheckForAdditionalWord1(int x, int y, int z, int minLetters, int maxLetters)
    {
        int result = 0;
        w = forwardWord = string.Empty;

        startPositions[0] = x;
        startPositions[1] = y;
        startPositions[2] = z;

        endPositions[1] = y;
        endPositions[2] = z;

        // j counts letters so the string never exceeds maxLetters, and i stops at the grid edge;
        // from x = 5 in a size-8 cube with maxLetters 6, only cells 5, 6 and 7 are read.
        for (int i = x, j = 0; i < size && j < maxLetters; i++, j++)
        {
            endPositions[0] = i;
            if (cells[i, y, z] == null)
            {
                return 0;
            }
            w += cells[i, y, z].letterChar;
            if (i - x < minLetters)
            {
                continue;
            }
            int dir = Game.wordLists.ExistsBothWays(w, ref forwardWord);
            if (dir != wordExists.notExists)
            {
                result = AddExtraWord(forwardWord, startPositions, endPositions, dir);
            }
        }

        return result;
    }

    /// <summary>
    /// Same scan as CheckForAdditionalWord1 but along +y, with x and z fixed.
    /// </summary>
    private int CheckForAdditionalWord2(int x, int y, int z, int minLetters, int maxLetters)
    {
        int result = 0;
        w = forwardWord = string.Empty;

        startPositions[0] = x;
        startPositions[1] = y;
        startPositions[2] = z;

        endPositions[0] = x;
        endPositions[2] = z;

        for (int i = y, j = 0; i < size && j < maxLetters; i++, j++)
        {
            endPositions[1] = i;
            if (cells[x, i, z] == null)
            {
                return 0;
            }
            w += cells[x, i, z].letterChar;
            if (i - y < minLetters)
            {
                continue;
            }
            int dir = Game.wordLists.ExistsBothWays(w, ref forwardWord);
            if (dir != wordExists.notExists)
            {
                result = AddExtraWord(forwardWord, startPositions, endPositions, dir);
            }
        }

        return result;
    }

    /// <summary>
    /// Same scan as CheckForAdditionalWord1 but along +z, with x and y fixed.
    /// </summary>
    private int CheckForAdditionalWord3(int x, int y, int z, int minLetters, int maxLetters)
    {
        int result = 0;
        w = forwardWord = string.Empty;

        startPositions[0] = x;
        startPositions[1] = y;
        startPositions[2] = z;

        endPositions[0] = x;
        endPositions[1] = y;

        for (int i = z, j = 0; i < size && j < maxLetters; i++, j++)
        {
            endPositions[2] = i;
            if (cells[x, y, i] == null)
            {
                return 0;
            }
            w += cells[x, y, i].letterChar;
            if (i - z < minLetters)
            {
                continue;
            }
            int dir = Game.wordLists.ExistsBothWays(w, ref forwardWord);
            if (dir != wordExists.notExists)
            {
                result = AddExtraWord(forwardWord, startPositions, endPositions, dir);
            }
        }

        return result;
    }

    /// <summary>
    /// Records an extra word s found on the line from startPositions to endPositions and returns
    /// its length, or 0 when it is rejected. It is rejected when s or its reverse already appears
    /// inside an existing word's characters, when none of the new Word's letters reports HasWord
    /// false, or when WordCrosses reports a crossing. A rejected Word has RemoveLetters called,
    /// while an accepted one joins wordsInCube and its string is removed from the word lists.
    /// </summary>
    private int AddExtraWord(string s, int[] startPositions, int[] endPositions, int dir)
    {
        // first lets check if it already exists
        foreach (Word word in wordsInCube)
        {
            string chars1 = word.characters;
            if (chars1.Contains(s))
            {
                return 0;
            }
            // let's reverse it
            string reverse = string.Empty;
            // A match in either direction counts as already present; with s = "STAR", an existing
            // "STARE" is caught by the forward test and "RATS" by the reverse test.
            for (int i = s.Length - 1; i > -1; i--)
            {
                reverse += s[i];
            }
            if (chars1.Contains(reverse))
            {
                return 0;
            }
        }

        // A dir of backwards means the line spelled the word in reverse. Start and end are
        // swapped, in copies that leave the caller's arrays as they were, so that the Word begins
        // at the first character of forwardWord.
        if (dir == wordExists.backwards)
        {
            startPositions = (int[])startPositions.Clone();
            endPositions = (int[])endPositions.Clone();
            for (int i = 0; i < 3; i++)
            {
                reversePositions[i] = endPositions[i];
            }
            for (int i = 0; i < 3; i++)
            {
                endPositions[i] = startPositions[i];
            }
            for (int i = 0; i < 3; i++)
            {
                startPositions[i] = reversePositions[i];
            }
        }


        // Each axis step is the sign of end minus start, giving -1, 0 or 1; from (2,5,0) to
        // (5,2,0) this yields (1,-1,0).
        for (int i = 0; i < 3; i++)
        {
            int j = endPositions[i] - startPositions[i];
            if (j < 0)
            {
                j = -1;
            }
            if (j > 0)
            {
                j = 1;
            }
            directions[i] = j;
        }
        Word w = new Word(startPositions, endPositions, directions, s, cells, rootObject);
        // The word is kept only if at least one of its letters reports HasWord false.
        bool hasUniqueLetter = false;
        foreach (Letter l in w.letters)
        {
            if (l == null)
            {
                Debug.Log("Null letter in " + w.ToString() + " - ERROR -");
            }
            else if (l.HasWord == false)
            {
                hasUniqueLetter = true;
                break;
            }
        }
        if (!hasUniqueLetter)
        {
            w.RemoveLetters();
            return 0;
        }
        if (!WordCrosses(w))
        {
            wordsInCube.Add(w);
            wordsFound++;
            Game.wordLists.RemoveWord(s);
        }
        else
        {
            w.RemoveLetters();
            return 0;
        }
        return w.Length;
    }


    /// <summary>
    /// Result of CheckFit: the word fits the line read from start to end, fits it read backwards,
    /// or does not fit.
    /// </summary>
    private enum WordFit
    {
        FORWARD, REVERSE, NO_FIT
    }

    /// <summary>
    /// Makes one random attempt to place a dictionary word. It picks a length, a line direction and
    /// a start that keeps the whole word in the grid, then reads the letters already on that line.
    /// It then draws a random word of that length and places it forwards or backwards if it agrees
    /// with every non-fill letter there. Returns true when numWordsInCube words are placed or the
    /// attempt cap is reached, otherwise false.
    /// </summary>
    public bool AddWordToCube(ref Word newWord)
    {
        // newWord stays null unless this call places a word.
        newWord = null;
        for (int i = 0; i < 3; i++)
        {
            positions[i] = directions[i] = endPositions[i] = startPositions[i] = 0;
        }

        int currentWordLength;
        if (!(randomIterations < maxRandomIterations))
        {
            return true;
        }
        else
        {
            first = false;
            if (first)
            {
                currentWordLength = maxWordLength;
            }
            else
            {
                // Random.Next excludes its upper bound, so with size 8 and maxWordLength 8 the
                // length is 4 to 7.
                currentWordLength = this.random.Next(minWordLength, maxWordLength > size ? size : maxWordLength);
            }
            randomIterations++;
            wordsFound = 0;
        }

        bool complete = false;
        while (!complete)
        {
            complete = true;
            // Redraws until the direction has at least one nonzero and at least one zero
            // component, so words run along an axis or a face diagonal, never a space diagonal;
            // (1,0,-1) is kept, while (0,0,0) and (1,1,-1) are redrawn.
            while (true)
            {
                bool canContinue = false;
                for (int i = 0; i < 3; i++)
                {
                    directions[i] = random.Next(3) - 1;
                    if (directions[i] != 0)
                    {
                        canContinue = true;
                    }
                }
                if (canContinue)
                {
                    canContinue = false;
                    for (int i = 0; i < 3; i++)
                    {
                        if (directions[i] == 0)
                        {
                            canContinue = true;
                        }
                    }
                }
                if (canContinue)
                {
                    break;
                }
            }
            for (int i = 0; i < 3; i++)
            {
                startPositions[i] = random.Next(size);
                // End is start plus (length - 1) steps: length 5 from x = 2 with step 1 ends at 6,
                // which needs size of at least 7; if any axis leaves the grid, the outer loop
                // redraws both direction and start.
                endPositions[i] = startPositions[i] + directions[i] * currentWordLength - directions[i];
                if (endPositions[i] < 0 || endPositions[i] >= size)
                {
                    complete = false;
                }
            }

        }
        // Empty and fill cells come back as '\0', marking slots any letter may take.
        char[] targetChars = GetChars(startPositions, endPositions, currentWordLength);

        string newWordString = Game.wordLists.GetRandomWord(currentWordLength);

        // A word already in the cube ends this attempt with false.
        foreach (Word w in wordsInCube)
        {
            if (w.Is(newWordString))
            {
                Debug.Log("duplicate found ++++++++++++++++++++++++");
                return false;
            }
        }
        WordFit result = CheckFit(targetChars, newWordString);
        if (result == WordFit.NO_FIT)
        {
            return false;
        }
        first = false;
        // A reverse fit is placed by swapping start and end and flipping the direction, so the
        // Word still begins at its first character.
        if (result == WordFit.REVERSE)
        {
            for (int i = 0; i < 3; i++)
            {
                directions[i] = directions[i] * -1;
            }
            Array.Copy(startPositions, tmpArray, 3);
            Array.Copy(endPositions, startPositions, 3);
            Array.Copy(tmpArray, endPositions, 3);
        }

        Word w1 = new Word(startPositions, endPositions, directions, newWordString, cells, rootObject);
        // On success the word is recorded, tallied by length and removed from the word lists;
        // reaching numWordsInCube placed words returns true.
        if (!WordCrosses(w1))
        {
            wordsInCube.Add(w1);
            wordsFound++;
            totWordsFound[currentWordLength]++;
            Game.wordLists.RemoveWord(newWordString);
            newWord = w1;
            if (++numWords == numWordsInCube)
            {
                return true;
            }
        }
        else
        {
            // A crossing candidate's letters are removed again and the rejection is counted in
            // crossCount.
            w1.RemoveLetters(true, null);
            crossCount++;
        }
        return false;
    }

    /// <summary>
    /// Removes every fill letter that reports IsIsolated, instantly or not as instant says, passing
    /// callback through. Letters are gathered first and taken out of nullLetters after the loop,
    /// since a list cannot change while foreach enumerates it. Returns true if at least one was
    /// removed.
    /// </summary>
    public bool RemoveNullLetters(bool instant, Game.RemoveLetterCallback callback)
    {
        removeLetters.Clear();
        bool removed = false;
        foreach (Letter l in nullLetters)
        {
            if (l.IsIsolated())
            {
                l.Remove(instant, null, callback);
                removeLetters.Add(l);
                removed = true;
            }
        }
        foreach (Letter l in removeLetters)
        {
            nullLetters.Remove(l);
        }
        return removed;
    }
    /// <summary>
    /// Calls ShowOccluders on the word, then takes it out of wordsInCube and removes its letters,
    /// passing instant and callback through.
    /// </summary>
    public void RemoveWord(bool instant, Word word, Game.RemoveLetterCallback callback)
    {
        word.ShowOccluders();
        wordsInCube.Remove(word);
        word.RemoveLetters(instant, callback);
    }
    /// <summary>
    /// Returns 1 when the cell at (x,y,z) is in bounds and holds a non-fill letter tied to _l:
    /// either it belongs to w itself, or it belongs to another word that also contains _l.
    /// Out-of-range, empty and fill cells return 0. The matching word is added to crossingWords,
    /// the second kind only while fewer than six are listed.
    /// </summary>
    private int CheckCross(Letter _l, int x, int y, int z, Word w)
    {
        if (x >= 0 && x < size && y >= 0 && y < size && z >= 0 && z < size)
        {
            Letter l1 = cells[x, y, z];
            if (l1 == null || l1.isInFillLetter)
            {
                return 0;
            }
            // first check if they share a letter        
            if (w.Contains(l1))
            {
                crossingWords.Add(w);
                return 1;
            }
            foreach (Word w1 in l1.words)
            {
                if (w1 == w)
                {
                    continue;
                }
                if (w1.Contains(_l) == false)
                {
                    continue;
                }
                foreach (Letter l2 in w1.letters)
                {
                    if (_l == l2)
                    {
                        if (crossingWords.Count < 6)
                        {
                            crossingWords.Add(w1);
                        }
                        return 1;
                    }
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Same test as CheckCross, logging each letter and word it visits, and with no six-entry limit
    /// on crossingWords.
    /// </summary>
    private int _CheckCross(Letter _l, int x, int y, int z, Word w)
    {
        if (x >= 0 && x < size && y >= 0 && y < size && z >= 0 && z < size)
        {
            Letter l1 = cells[x, y, z];
            Debug.Log(l1.ToString());
            if (l1 == null || l1.isInFillLetter)
            {
                return 0;
            }
            // first check if they share a letter        
            if (w.Contains(l1))
            {
                crossingWords.Add(w);
                return 1;
            }
            Debug.Log("Letter " + _l.ToString() + ":");
            foreach (Word w1 in l1.words)
            {
                Debug.Log("Words in letter: " + w1.ToString());
                if (w1 == w)
                {
                    continue;
                }
                if (w1.Contains(_l) == false)
                {
                    continue;
                }
                foreach (Letter l2 in w1.letters)
                {
                    Debug.Log("l2:" + l2.ToString());
                    if (_l == l2)
                    {
                        crossingWords.Add(w1);
                        Debug.Log("Match");
                        return 1;
                    }
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Rejects a word when any of its letters has all six neighbours counted by CheckCross, every
    /// side taken by a letter of this word or of another word through that letter. A letter on the
    /// grid surface has an out-of-bounds side that counts 0, so only interior letters can reach
    /// six. A null letter also returns true.
    /// </summary>
    public bool WordCrosses(Word word)
    {
        for (int i = 0; i < word.letters.Length; i++)
        {
            int numCrossings = 0;
            crossingWords.Clear();
            Letter l = word.letters[i];
            if (l == null)
            {
                Debug.Log("Null letter in word!");
                return true;
            }
            int x = l.cubePositions[0];
            int y = l.cubePositions[1];
            int z = l.cubePositions[2];
            numCrossings += CheckCross(l, x - 1, y, z, word);
            numCrossings += CheckCross(l, x, y - 1, z, word);
            numCrossings += CheckCross(l, x, y, z - 1, word);
            numCrossings += CheckCross(l, x + 1, y, z, word);
            numCrossings += CheckCross(l, x, y + 1, z, word);
            numCrossings += CheckCross(l, x, y, z + 1, word);
            if (numCrossings > 5)
            {
                Debug.Log("Non-solvable crossing at word " + word.ToString() + ", letter " + l.ToString());
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Compares the candidate with the line's letters, where '\0' matches anything, first reading
    /// the line forwards and then from its far end. For a line "\0A\0\0", "CATS" fits forward,
    /// while for "\0\0A\0" it fails forward but fits in reverse, since index 2 read from the end
    /// lines up with the word's A. targetChars must be at least as long as the word.
    /// </summary>
    private WordFit CheckFit(char[] targetChars, string letters)
    {
        char[] wordChars = letters.ToCharArray();
        bool same = true;
        // first check for a forward match
        for (int i = 0; i < wordChars.Length; i++)
        {
            if (targetChars[i] != '\0' && wordChars[i] != targetChars[i])
            {
                same = false;
                break;
            }
        }
        if (same)
        {
            return WordFit.FORWARD;
        }
        same = true;
        // now check for a reverse match

        for (int i = 0; i < wordChars.Length; i++)
        {
            int j = wordChars.Length - i - 1;
            if (targetChars[j] != '\0' && wordChars[i] != targetChars[j])
            {
                same = false;
                break;
            }
        }
        if (same)
        {
            return WordFit.REVERSE;
        }
        return WordFit.NO_FIT;
    }

    /// <summary>
    /// Reads length cells from start, stepping by the sign of end minus start on each axis; empty
    /// cells and fill letters give '\0'. The tmp and dirs fields serve as scratch.
    /// </summary>
    private char[] GetChars(int[] startPositions, int[] endPositions, int length)
    {
        char[] targetChars = new char[length];
        Array.Copy(startPositions, tmp, 3);
        for (int i = 0; i < 3; i++)
        {
            dirs[i] = 0;
            int j = endPositions[i] - startPositions[i];
            if (j > 0)
            {
                dirs[i] = 1;
            }
            if (j < 0)
            {
                dirs[i] = -1;
            }
        }
        for (int i = 0; i < length; i++)
        {
            Letter l = cells[tmp[0], tmp[1], tmp[2]];
            targetChars[i] = (l == null || l.isInFillLetter) ? '\0' : l.letterChar;
            for (int j = 0; j < 3; j++)
            {
                tmp[j] += dirs[j];
            }
        }
        return targetChars;
    }
    /// <summary>
    /// Tries to have at least minVisWords words visible. It first lists words that report
    /// IsVisibleOneSide and, if too few, reveals fill letters one at a time with animation,
    /// returning as soon as enough words are visible. If still short, it repeatedly picks the
    /// remaining word with the fewest occluders and hides those occluders to make it visible.
    /// Returns true when any fill letter was revealed.
    /// </summary>
    public bool GetVisibleWords(Game.RemoveLetterCallback removeLetterCallback)
    {
        visibleWords.Clear();
        bool newLetterShown = false;
        foreach (Word w in wordsInCube)
        {
            if (w.IsVisibleOneSide())
            {
                visibleWords.Add(w);
            }
        }
        if (visibleWords.Count < minVisWords)
        {
            // we have too few visible words. hmm
            // lets first see if we have any null letters we can reveal
            while (nullLetters.Count > 0)
            {
                Letter l = nullLetters[0];
                nullLetters.Remove(l);
                newLetterShown = true;
                // The lambda forwards each removed letter to removeLetterCallback only when that
                // callback is non-null.
                l.Remove(false, null, (l1) =>
                {
                    if (removeLetterCallback != null)
                    {
                        removeLetterCallback(l1);
                    }
                });
                // check again
                foreach (Word w in wordsInCube)
                {
                    if (visibleWords.Contains(w) == false && w.IsVisibleOneSide())
                    {
                        visibleWords.Add(w);
                    }
                }
                if (visibleWords.Count >= minVisWords)
                {
                    return newLetterShown;
                }
            }
        }
        // now lets move on to setting occluders.
        occludedWords.Clear();
        // Words set aside here are not picked again during this call.
        List<Word> conflictingWords = new List<Word>();
        int itCount = 1000;
        while (visibleWords.Count < minVisWords && itCount > 0)
        {
            itCount--;
            // Words with 1000 or more occluders are never chosen, since minCount starts at 1000.
            int minCount = 1000;
            // first set occluders
            Word minWord = null;
            foreach (Word w in wordsInCube)
            {
                if (occludedWords.Contains(w) || visibleWords.Contains(w) || conflictingWords.Contains(w))
                {
                    continue;
                }
                if (w.occluders.Count < minCount)
                {
                    minCount = w.occluders.Count;
                    minWord = w;
                }
            }
            // With no candidate left the search ends early.
            if (minWord == null)
            {
                Debug.Log("Cannot show visible word!");
                return newLetterShown;
            }
            // but first, lets make sure that this word does not conflict with the other visible words
            bool conflicts = true;
            foreach (Word visWord in visibleWords)
            {
                foreach (Letter l in minWord.occluders)
                {
                    if (visWord.Contains(l))
                    {
                        conflicts = false;
                        break;
                    }
                }
            }
            if (conflicts)
            {
                occludedWords.Add(minWord);
                minWord.HideOccluders();
                visibleWords.Add(minWord);
            }
            else
            {
                conflictingWords.Add(minWord);
            }
        }
        foreach (Word w in occludedWords)
        {
            w.HideOccluders();
        }
        return newLetterShown;
    }
    /// <summary>
    /// Returns false whenever the cube holds more than 10 words; otherwise the result of TestCube.
    /// </summary>
    public bool BadCube()
    {
        if (wordsInCube.Count > 10)
        {
            return false;
        }
        return TestCube();
    }

    /// <summary>
    /// True only if no non-null word's Test returns true; an empty word list gives true.
    /// </summary>
    public bool TestCube()
    {
        foreach (Word w in wordsInCube)
        {
            if (w != null)
            {
                if (w.Test())
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Scans faces 0, 1 and 2, the planes z = 0, y = 0 and x = 0, for extra words, calling
    /// FindExtraWords twice per face with the two in-plane axes swapped as aIndex and bIndex.
    /// </summary>
    public void CheckForAdditionalWordsOuterShell()
    {
        int[] startPositions = new int[3];
        int[] directions = new int[3];
        FindExtraWords(0, 1, 2, 0);
        FindExtraWords(1, 0, 2, 0);
        FindExtraWords(0, 2, 1, 1);
        FindExtraWords(2, 0, 1, 1);
        FindExtraWords(1, 2, 0, 2);
        FindExtraWords(2, 1, 0, 2);
    }

    /// <summary>
    /// For each pair (d, e) on the chosen face, it builds the string from d to the edge along one
    /// in-plane line and from e along the other. It tests prefixes from the longest down to four
    /// letters against the word lists in both directions and passes each hit to AddExtraWord. It
    /// writes the shared startPositions and endPositions fields, holds cIndex at 0, and needs every
    /// cell it reads to be non-null.
    /// </summary>
    private void FindExtraWords(int aIndex, int bIndex, int cIndex, int face)
    {
        string w = string.Empty;
        string forwardWord = string.Empty;
        for (int d = 0; d < size; d++)
        {
            for (int e = 0; e < size; e++)
            {
                w = string.Empty;
                forwardWord = string.Empty;
                for (int c = d; c < size; c++)
                {
                    // Faces 0 to 2 read the planes at index 0 and faces 3 to 5 those at size - 1;
                    // in this first pass c advances along the first in-plane axis with e fixed.
                    switch (face)
                    {
                        case 0:
                            w += cells[c, e, 0].letterChar;
                            break;
                        case 1:
                            w += cells[c, 0, e].letterChar;
                            break;
                        case 2:
                            w += cells[0, c, e].letterChar;
                            break;
                        case 3:
                            w += cells[c, e, size - 1].letterChar;
                            break;
                        case 4:
                            w += cells[c, size - 1, e].letterChar;
                            break;
                        case 5:
                            w += cells[size - 1, c, e].letterChar;
                            break;
                    }
                }
                startPositions[aIndex] = d;

                startPositions[bIndex] = endPositions[bIndex] = e;
                startPositions[cIndex] = endPositions[cIndex] = 0;

                // Prefix lengths run from size - d down to 4: with size 8 and d = 2 the string has
                // 6 letters and lengths 6, 5 and 4 are tried, so a word and a shorter word at its
                // start can both be offered.
                for (int i = size - d; i > 3; i--)
                {
                    string subString = w.Substring(0, i);
                    int dir = Game.wordLists.ExistsBothWays(subString, ref forwardWord);
                    if (dir != wordExists.notExists)
                    {

                        endPositions[aIndex] = d + i - 1;
                        AddExtraWord(forwardWord, startPositions, endPositions, dir);
                    }
                }
                // second dimension
                w = string.Empty;
                forwardWord = string.Empty;
                for (int c = e; c < size; c++)
                {
                    switch (face)
                    {
                        case 0:
                            w += cells[d, c, 0].letterChar;
                            break;
                        case 1:
                            w += cells[d, 0, c].letterChar;
                            break;
                        case 2:
                            w += cells[0, d, c].letterChar;
                            break;
                        case 3:
                            w += cells[d, c, size - 1].letterChar;
                            break;
                        case 4:
                            w += cells[d, size - 1, c].letterChar;
                            break;
                        case 5:
                            w += cells[size - 1, d, c].letterChar;
                            break;
                    }
                }
                startPositions[bIndex] = d;
                startPositions[aIndex] = endPositions[aIndex] = e;
                startPositions[cIndex] = endPositions[cIndex] = 0;
                for (int i = size - e; i > 3; i--)
                {
                    string subString = w.Substring(0, i);
                    int dir = Game.wordLists.ExistsBothWays(subString, ref forwardWord);
                    if (dir != wordExists.notExists)
                    {

                        endPositions[bIndex] = e + i - 1;
                        AddExtraWord(forwardWord, startPositions, endPositions, dir);
                    }
                }
            }
        }
    }
    /// <summary>
    /// From every cell, it builds strings of up to four cells along +x, +y and +z from each
    /// Letter's ToString. It checks them against the word lists in both directions and passes hits
    /// to AddExtraWord, which may still reject them. Every cell must be non-null.
    /// </summary>
    public void CheckForAdditionalWords()
    {
        {

            for (int x = 0; x < size; x++)
            {
                startPositions[0] = x;
                for (int y = 0; y < size; y++)
                {
                    startPositions[1] = y;
                    for (int z = 0; z < size; z++)
                    {
                        startPositions[2] = z;
                        string w = string.Empty;
                        string forwardWord = string.Empty;

                        for (int i = x, j = 0; i < size && j < 4; i++, j++)
                        {
                            endPositions[0] = i;
                            endPositions[1] = y;
                            endPositions[2] = z;
                            w += cells[i, y, z].ToString();
                            // Offsets 0 and 1 are skipped, so checks happen once the string holds
                            // three and then four pieces.
                            if (i - x < 2)
                            {
                                continue;
                            }
                            int dir = Game.wordLists.ExistsBothWays(w, ref forwardWord);
                            if (dir != wordExists.notExists)
                            {
                                AddExtraWord(forwardWord, startPositions, endPositions, dir);
                            }
                        }

                        w = string.Empty;
                        for (int i = y, j = 0; i < size && j < 4; i++, j++)
                        {
                            endPositions[0] = x;
                            endPositions[1] = i;
                            endPositions[2] = z;
                            w += cells[x, i, z].ToString();
                            if (i - y < 2)
                            {
                                continue;
                            }
                            int dir = Game.wordLists.ExistsBothWays(w, ref forwardWord);
                            if (dir != wordExists.notExists)
                            {
                                AddExtraWord(forwardWord, startPositions, endPositions, dir);
                            }
                        }

                        w = string.Empty;

                        for (int i = z, j = 0; i < size && j < 4; i++, j++)
                        {
                            endPositions[0] = x;
                            endPositions[1] = y;
                            endPositions[2] = i;
                            w += cells[x, y, i].ToString();
                            if (i - z < 2)
                            {
                                continue;
                            }
                            int dir = Game.wordLists.ExistsBothWays(w, ref forwardWord);
                            if (dir != wordExists.notExists)
                            {
                                AddExtraWord(forwardWord, startPositions, endPositions, dir);
                            }

                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Turns each enabled letter cube's MeshRenderer on when at least one face turned toward the
    /// camera, per maxFacingDot, has no solid neighbour, and off otherwise. A neighbour counts as
    /// absent when its cell is null, has no letterCube, is fading or is disabled. Face directions
    /// follow Game.rootObject's rotation, so the result reflects the rotation at the time of the
    /// call.
    /// </summary>
    public void CheckVisibility()
    {
        int visible = 0;       
        int enabled = 0;
        int total = 0;
        int _total = 0;
        if (cells == null)
        {
            return;
        }
        foreach (Letter l in cells)
        {
            _total++;
            if (l != null && l.letterCube != null)
            {
                LetterCube lC = l.letterCube;
                if (lC.isEnabled)
                {
                    enabled++;
                    int[,] adjacentLetters = l.adjacentLetters;
                    bool hasEmptyFace = false;
                    Vector3 faceDirection = Vector3.zero;
                    float dot;
                    Quaternion rot = Game.rootObject.transform.rotation;
                    Vector3 cameraDirection = Camera.main.transform.forward;
                    for (int i = 0; i < 6; i++)
                    {
                        switch (i)
                        {
                            case 0:
                                faceDirection = rot * Vector3.left;
                                break;
                            case 1:
                                faceDirection = rot * Vector3.right;
                                break;
                            case 2:
                                faceDirection = rot * Vector3.down;
                                break;
                            case 3:
                                faceDirection = rot * Vector3.up;
                                break;
                            case 4:
                                faceDirection = Game.rootObject.transform.rotation * Vector3.forward;
                                break;
                            case 5:
                                faceDirection = rot * Vector3.back;
                                break;
                        }
                        dot = Vector3.Dot(cameraDirection, faceDirection);
                        if (dot < maxFacingDot)
                        {
                            // A -1 in any coordinate means no neighbour is recorded for that side;
                            // the letter is then on the cube's outside and is shown.
                            if (adjacentLetters[i, 0] != -1 && adjacentLetters[i, 1] != -1 && adjacentLetters[i, 2] != -1)
                            {
                                Letter l1 = cells[adjacentLetters[i, 0], adjacentLetters[i, 1], adjacentLetters[i, 2]];
                                if (l1 == null
                                    || l1.letterCube == null ||
                                    l1.isFading
                                    || l1.letterCube.isEnabled == false)

                                {
                                    hasEmptyFace = true;
                                    break;
                                }
                            }
                            else
                            {
                                // outer letter - lets show
                                hasEmptyFace = true;
                                break;
                            }
                        }
                    }
                    if (hasEmptyFace)
                    {
                        visible++;
                        MeshRenderer m = lC.GetComponent<MeshRenderer>();
                        m.enabled = true;
                    }
                    else
                    {
                        MeshRenderer m = lC.GetComponent<MeshRenderer>();
                        m.enabled = false;
                    }
                }
            }
        }

    }
    
    #endregion

}
