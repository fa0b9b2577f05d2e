using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A word laid in a straight line on the grid, one step of directions per character. Only its
/// ends, steps and characters are saved; Build lays it on the grid again after a load.
/// </summary>
[System.Serializable]
public class Word
{
    public int[] startPositions = new int[3];
    public int[] endPositions = new int[3];
    public int[] directions = new int[3];
    public string characters;

    [System.NonSerialized]
    public Letter[] letters;
    /// <summary>
    /// The letters that stand beside this word on its least covered side; IsVisibleOneSide
    /// fills it.
    /// </summary>
    [System.NonSerialized]
    public List<Letter> occluders;
    [System.NonSerialized]
    private Letter[,,] cells;

    public Word(int[] startPositions, int[] endPositions, int[] directions, string characters, Letter[,,] cells, GameObject rootObject)
    {
        System.Array.Copy(startPositions, this.startPositions, 3);
        System.Array.Copy(endPositions, this.endPositions, 3);
        System.Array.Copy(directions, this.directions, 3);
        this.characters = characters;
        Build(rootObject, cells);
    }

    public int Length
    {
        get
        {
            return characters.Length;
        }
    }

    /// <summary>
    /// Takes the letter already in each cell of the line, or makes it, and joins it.
    /// </summary>
    public void Build(GameObject rootObject, Letter[,,] cells)
    {
        this.cells = cells;
        letters = new Letter[characters.Length];
        occluders = new List<Letter>();
        int[] position = new int[3];
        for (int i = 0; i < characters.Length; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                position[j] = startPositions[j] + directions[j] * i;
            }
            Letter l = cells[position[0], position[1], position[2]];
            if (l == null)
            {
                l = new Letter(characters[i] - 'A', position, cells);
            }
            l.AddWord(this);
            letters[i] = l;
        }
    }

    /// <summary>
    /// True when s spells this word from either end.
    /// </summary>
    public bool Is(string s)
    {
        char[] reverse = characters.ToCharArray();
        System.Array.Reverse(reverse);
        return s == characters || s == new string(reverse);
    }

    public bool Contains(Letter l)
    {
        return System.Array.IndexOf(letters, l) > -1;
    }

    public bool Contains(List<Letter> selection)
    {
        foreach (Letter l in selection)
        {
            if (!Contains(l))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// A side counts unless the word runs straight along its axis, where the word's own letters
    /// cover each other. The word is visible when a side is open for every letter; occluders are
    /// the letters covering the side with the fewest of them.
    /// </summary>
    public bool IsVisibleOneSide()
    {
        List<Letter> fewest = null;
        for (int side = 0; side < 6; side++)
        {
            int axis = side / 2;
            if (directions[axis] != 0 && directions[(axis + 1) % 3] == 0 && directions[(axis + 2) % 3] == 0)
            {
                continue;
            }
            List<Letter> covering = new List<Letter>();
            foreach (Letter l in letters)
            {
                if (System.Array.IndexOf(l.GetIsolatedSides(), side) == -1)
                {
                    covering.Add(cells[l.adjacentLetters[side, 0], l.adjacentLetters[side, 1], l.adjacentLetters[side, 2]]);
                }
            }
            if (fewest == null || covering.Count < fewest.Count)
            {
                fewest = covering;
            }
        }
        occluders = fewest;
        return fewest.Count == 0;
    }

    public void HideOccluders()
    {
        ForEachCube(occluders, c => c.Disable());
    }

    public void ShowOccluders()
    {
        ForEachCube(occluders, c => c.Enable());
    }

    public bool Test()
    {
        return IsVisibleOneSide();
    }

    public void Highlight()
    {
        ForEachCube(letters, c => c.Highlight());
    }

    public void UnHighlight()
    {
        ForEachCube(letters, c => c.UnHighlight());
    }

    public void HighlightFade()
    {
        ForEachCube(letters, c => c.HighlightFade());
    }

    public void SetDefaultColor()
    {
        ForEachCube(letters, c => c.SetDefaultColor());
    }

    /// <summary>
    /// The same call on the cube of each letter that has one.
    /// </summary>
    private static void ForEachCube(IEnumerable<Letter> letters, System.Action<LetterCube> call)
    {
        foreach (Letter l in letters)
        {
            if (l.letterCube != null)
            {
                call(l.letterCube);
            }
        }
    }

    /// <summary>
    /// Takes this word off its letters; the letters stay on the grid.
    /// </summary>
    public void RemoveLetters()
    {
        foreach (Letter l in letters)
        {
            l.Remove(this);
        }
    }

    /// <summary>
    /// With instant, a letter left in no word also leaves the grid.
    /// </summary>
    public void RemoveLetters(bool instant, Game.RemoveLetterCallback callback)
    {
        foreach (Letter l in letters)
        {
            l.Remove(instant, this, callback);
            if (instant && l.words.Count == 0)
            {
                l.ClearCells();
            }
        }
    }

    /// <summary>
    /// The same word on a grid of cloned letters, standing in this word's place in their lists.
    /// </summary>
    public Word Clone(Letter[,,] cells)
    {
        Word w = (Word)MemberwiseClone();
        w.cells = cells;
        w.occluders = new List<Letter>();
        w.letters = new Letter[letters.Length];
        for (int i = 0; i < letters.Length; i++)
        {
            int[] p = letters[i].cubePositions;
            Letter l = cells[p[0], p[1], p[2]];
            l.words[l.words.IndexOf(this)] = w;
            w.letters[i] = l;
        }
        return w;
    }

    public override string ToString()
    {
        return characters;
    }
}
