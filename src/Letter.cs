/*
 * Models one letter cell in a grid indexed from 0 to below Game.size on each axis. Each letter
 * stores its coordinates, its alphabet index, the words it belongs to, and up to six side
 * neighbours recorded as coordinate triples. Every Letter built with the same Letter[,,] grid
 * writes itself into it, and the neighbour queries read it back through adjacentLetters or by
 * offset from cubePositions. Neighbour counts depend on the isInFillLetter and isFading flags, so
 * a letter stops counting as a neighbour as soon as Remove marks it fading. When Remove takes away
 * the last word, the letter hides its LetterCube, either instantly or by a fade, and enables its
 * neighbours' cubes.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Letter
{
    /// <summary>
    /// Grid coordinates x, y, z. The constructor copies them, so the caller's array can be reused.
    /// </summary>
    public int[] cubePositions;
    /// <summary>
    /// Values 0–25 select 'A'–'Z' and 26 selects a blank. Any other value leaves letterChar as
    /// '\0'.
    /// </summary>
    public int letterIndex;  

    [System.NonSerialized]
    public char letterChar; 
    [System.NonSerialized]
    public LetterCube letterCube;
    [System.NonSerialized]
    public int[,] adjacentLetters;
    [System.NonSerialized]
    public List<Word> words = new List<Word>();
    [System.NonSerialized]
    public bool isInFillLetter = false;
    [System.NonSerialized]
    public bool isFading = false;
    [System.NonSerialized]
    public Vector3 localPosition; 

    /// <summary>
    /// Shared grid, indexed [x, y, z] like cubePositions. Every letter built with it writes itself
    /// in and reads its neighbours from it.
    /// </summary>
    private Letter[,,] cells;
    /// <summary>
    /// Scratch list reused by GetIsolatedSides on each call.
    /// </summary>
    private List<int> tmpList = new List<int>();

    /// <summary>
    /// Registers this letter in cells at positions, overwriting any letter already there. It then
    /// marks all six sides unset and copies the coordinates.
    /// </summary>
    public Letter(int letterIndex, int[] positions, Letter[,,] cells)
    {
        this.letterIndex = letterIndex;
        this.cells = cells;

		switch (letterIndex) {
		case 0:
			letterChar = 'A';
			break;
		case 1:
			letterChar = 'B';
			break;
		case 2:
			letterChar = 'C';
			break;
		case 3:
			letterChar = 'D';
			break;
		case 4:
			letterChar = 'E';
			break;
		case 5:
			letterChar = 'F';
			break;
		case 6:
			letterChar = 'G';
			break;
		case 7:
			letterChar = 'H';
			break;
		case 8:
			letterChar = 'I';
			break;
		case 9:
			letterChar = 'J';
			break;
		case 10:
			letterChar = 'K';
			break;
		case 11:
			letterChar = 'L';
			break;
		case 12:
			letterChar = 'M';
			break;
		case 13:
			letterChar = 'N';
			break;
		case 14:
			letterChar = 'O';
			break;
		case 15:
			letterChar = 'P';
			break;
		case 16:
			letterChar = 'Q';
			break;
		case 17:
			letterChar = 'R';
			break;
		case 18:
			letterChar = 'S';
			break;
		case 19:
			letterChar = 'T';
			break;
		case 20:
			letterChar = 'U';
			break;
		case 21:
			letterChar = 'V';
			break;
		case 22:
			letterChar = 'W';
			break;
		case 23:
			letterChar = 'X';
			break;
		case 24:
			letterChar = 'Y';
			break;
		case 25:
			letterChar = 'Z';
			break;
		case 26:					// Blank
			letterChar = '\0';
			break;
		}

        // positions must hold three in-range indices; an index outside the grid throws here.
        cells[positions[0], positions[1], positions[2]] = this;

        adjacentLetters = new int[6, 3];
        for (int i = 0; i < 6; i++)
        {
            SetAdjacent(i, -1, -1, -1);
        }

        cubePositions = new int[3];
        System.Array.Copy(positions, cubePositions, 3);

        words.Clear();
    }

    /// <summary>
    /// True only when the letter belongs to two or more words; with exactly one word it returns
    /// false.
    /// </summary>
    public bool HasWord
    {
        get
        {
            return words.Count > 1;
        }
    }

    /// <summary>
    /// Builds a copy at the same coordinates in another grid, copying sides and flags. The Word
    /// objects are shared with the original, not copied, and letterCube and localPosition are left
    /// unset.
    /// </summary>
    public Letter Clone(Letter[,,] cells)
    {
        Letter l = new Letter(letterIndex, cubePositions, cells);
        for (int i = 0; i < 6; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                l.adjacentLetters[i, j] = adjacentLetters[i, j];
            }
        }
        l.isInFillLetter = isInFillLetter;
        l.isFading = isFading;

        foreach (Word w in words)
        {
            l.words.Add(w);
        }

        return l;
    }

    /// <summary>
    /// Counts sides whose recorded cell holds a letter. A letter in the fill letter counts only
    /// neighbours outside it, and any other letter counts every neighbour that isn't fading.
    /// Example: a non-fill letter with four occupied sides, one of them fading, gives 3.
    /// </summary>
    private int GetAdjacentLetterCount()
    {
        int surroundedCount = 0;
        for (int i = 0; i < 6; i++)
        {
            if (adjacentLetters[i, 0] != -1)
            {
                Letter l = cells[adjacentLetters[i, 0], adjacentLetters[i, 1], adjacentLetters[i, 2]];
                if (l != null)
                {
                    if (isInFillLetter)
                    {
                        if (!l.isInFillLetter)
                        {
                            surroundedCount++;
                        }
                    }
                    else
                    {
                        if (!l.isFading)
                        {
                            surroundedCount++;
                        }
                    }
                }
            }
        }
        return surroundedCount;
    }

    /// <summary>
    /// All six sides must count, so an unset side at the grid edge or a fading neighbour makes this
    /// false.
    /// </summary>
    public bool IsSurrounded()
    {
        return GetAdjacentLetterCount() == 6;
    }

    /// <summary>
    /// Lists the side indexes 0–5 that are unset, empty or fading. For example, a corner letter
    /// with three unset sides and its other sides occupied returns those three. isInFillLetter
    /// plays no part here.
    /// </summary>
    public int[] GetIsolatedSides()
    {
        tmpList.Clear();
        for (int i = 0; i < 6; i++)
        {
            if (adjacentLetters[i, 0] != -1)
            {
                Letter l = cells[adjacentLetters[i, 0], adjacentLetters[i, 1], adjacentLetters[i, 2]];
                if (l == null || l.isFading)
                {
                    tmpList.Add(i);
                }
            }
            else
            {
                tmpList.Add(i);
            }
        }

        // ToArray gives the caller its own array, since tmpList is cleared on the next call.
        return tmpList.ToArray();
    }

    /// <summary>
    /// True when no side counts under the same rules IsSurrounded uses.
    /// </summary>
    public bool IsIsolated()
    {
        return GetAdjacentLetterCount() == 0;
    }

    /// <summary>
    /// Returns the letter at cubePositions plus v, or null outside the grid. The sum is computed in
    /// floats and truncated by the cast. Example: from (2, 0, 1), v = (0, -1, 0) gives y = -1,
    /// which fails the check and returns null.
    /// </summary>
    public Letter GetAdjacentLetter(Vector3 v)
    {
        float x = cubePositions[0];
        float y = cubePositions[1];
        float z = cubePositions[2];
        x += v.x;
        y += v.y;
        z += v.z;
        if (x > -1 && x < Game.size && y > -1 && y < Game.size && z > -1 && z < Game.size)
        {
            return cells[(int)x, (int)y, (int)z];
        }
        return null;
    }

    /// <summary>
    /// Scans the 3×3×3 block centred here, so all 26 cells sharing a face, edge or corner count. It
    /// matches by reference against what the grid holds, so a letter not stored in this grid is
    /// never adjacent.
    /// </summary>
    public bool IsAdjacentTo(Letter letter)
    {
        // Skips itself, which the centre cell of the block would otherwise match.
        if (letter == this)
            return false;

        for (int i = -1; i < 2; i++)
        {
            for (int j = -1; j < 2; j++)
            {
                for (int k = -1; k < 2; k++)
                {
                    int x = cubePositions[0] + i;
                    int y = cubePositions[1] + j;
                    int z = cubePositions[2] + k;

                    if (x > -1 && x < Game.size && 
						y > -1 && y < Game.size && 
						z > -1 && z < Game.size)
                    {
                        Letter l = cells[x, y, z];
                        if (l != null && (l == letter))
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Counts occupied sides, ignoring the fading and fill flags. Returns true while at least one
    /// side is empty or unset.
    /// </summary>
    public bool CanDisplay()
    {
        int n = 0;
        for (int i = 0; i < 6; i++)
        {
            if (adjacentLetters[i, 0] != -1)
            {
                Letter l = cells[adjacentLetters[i, 0], adjacentLetters[i, 1], adjacentLetters[i, 2]];
                if (l != null)
                {
                    n++;
                }
            }
        }
        return n < 6;
    }

    /// <summary>
    /// True when letter is in one of the 26 cells around this one; direction is then the step
    /// from here to it, so that GetAdjacentLetter(direction) gives it back.
    /// </summary>
    public bool GetAdjacencyVector(Letter letter, out Vector3 direction)
    {
        direction = Vector3.zero;
        if (!IsAdjacentTo(letter))
        {
            return false;
        }
        direction = new Vector3(letter.cubePositions[0] - cubePositions[0], letter.cubePositions[1] - cubePositions[1], letter.cubePositions[2] - cubePositions[2]);
        return true;
    }

    /// <summary>
    /// Appends without a duplicate check, so a word added twice needs two removals.
    /// </summary>
    public void AddWord(Word word)
    {
        words.Add(word);
    }

    public bool IsInWord(Word word)
    {
        foreach (Word w in words)
        {
            if (w == word)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Records the neighbour coordinates for side i (0–5). Passing -1 as x marks the side unset.
    /// </summary>
    public void SetAdjacent(int i, int x, int y, int z)
    {
        adjacentLetters[i, 0] = x;
        adjacentLetters[i, 1] = y;
        adjacentLetters[i, 2] = z;
    }

    /// <summary>
    /// Drops the word and resets its colour, but never hides the letter, even when no words remain.
    /// A null word is ignored.
    /// </summary>
    public void Remove(Word word)
    {
        if (word != null)
        {
            words.Remove(word);
            word.SetDefaultColor();
        }
    }

    /// <summary>
    /// Empties only this letter's own slot; neighbours' side records still hold its coordinates.
    /// </summary>
    public void ClearCells()
    {
        cells[cubePositions[0], cubePositions[1], cubePositions[2]] = null;
    }

    /// <summary>
    /// When removing word leaves no words, the letter leaves play. On the instant path the callback
    /// runs first and then the LetterCube component is disabled. Otherwise isFading is set and the
    /// cube fades, calling callback when done. A letter still in another word is left as it is.
    /// </summary>
    public void Remove(bool instant, Word word, Game.RemoveLetterCallback callback)
    {
        if (word != null)
        {
            words.Remove(word);
            word.SetDefaultColor();
        }
        if (words.Count == 0)
        {
            if (instant)
            {
                if (callback != null)
                {
                    callback(this);
                }
                if (letterCube != null)
                {
                    letterCube.enabled = false;
                }
            }
            else
            {
                if (letterCube == null)
                {
                    // Without a cube the fade path returns here, so callback never runs and no
                    // neighbour is enabled.
                    return;
                }
                // Set before the fade so neighbours' counts treat this letter as gone at once.
                isFading = true;
                letterCube.FadeOutAndDisable(this, callback);
            }

            // Enables each neighbour's cube now that this one is leaving.
            for (int i = 0; i < 6; i++)
            {
                if (adjacentLetters[i, 0] != -1)
                {
                    Letter l = cells[adjacentLetters[i, 0], adjacentLetters[i, 1], adjacentLetters[i, 2]];
                    if (l != null && l.letterCube != null)
                    {
                        l.letterCube.Enable();
                    }
                }
            }
        }
    }

    public override string ToString()
    {
        return letterChar.ToString();
    }
}
