using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that the jobs rest on.
/// </summary>
public class RuleTests
{
    /// <summary>
    /// Starts play, adds a WordLists component to a new GameObject, waits until its complete flag
    /// is set (5 is the limit passed to Play.Until), then calls Duplicate before the lists are
    /// handed to a test.
    /// </summary>
    static WordLists LoadWordLists()
    {
        Play.Start();
        WordLists lists = new GameObject("Lists").AddComponent<WordLists>();
        Play.Until(() => lists.complete, 5);
        lists.Duplicate();
        return lists;
    }

    [Fact]
    public void WordListsLookUpBothWaysAndKeepDefinitions()
    {
        WordLists lists = LoadWordLists();
        string actual = string.Empty;
        // ExistsBothWays returns 1 for a forward match, -1 when the reversed string is a word
        // (writing the forward spelling into actual, so "TAC" gives "CAT"), and 0 when neither
        // direction matches.
        Assert.Equal(1, lists.ExistsBothWays("CAT", ref actual));
        Assert.Equal(-1, lists.ExistsBothWays("TAC", ref actual));
        Assert.Equal("CAT", actual);
        Assert.Equal(0, lists.ExistsBothWays("QZX", ref actual));
        // After removal the lookup reports 0, yet GetDefinition with true still returns the
        // definition, so definitions are kept apart from the word set.
        lists.RemoveWord("CAT");
        Assert.Equal(0, lists.ExistsBothWays("CAT", ref actual));
        Assert.Equal("a small furry pet that purrs", lists.GetDefinition("CAT", true));
        // An unknown word yields an empty definition whichever flag is passed.
        Assert.Equal(string.Empty, lists.GetDefinition("QZX", true));
        Assert.Equal(string.Empty, lists.GetDefinition("QZX", false));
    }

    [Fact]
    public void WordsAreLaidAlongTheirStepsAndShareCrossingLetters()
    {
        Game.size = 5;
        var cells = new Letter[5, 5, 5];
        // CATS runs from (0,1,1) to (3,1,1) in steps of (1,0,0); APE runs from (1,1,1) to (1,3,3)
        // in steps of (0,1,1), so both put their A in cell (1,1,1), and that cell holds one shared
        // Letter object.
        var cats = new Word(new[] { 0, 1, 1 }, new[] { 3, 1, 1 }, new[] { 1, 0, 0 }, "CATS", cells, null);
        var ape = new Word(new[] { 1, 1, 1 }, new[] { 1, 3, 3 }, new[] { 0, 1, 1 }, "APE", cells, null);
        Assert.Equal("CATS", new string(Enumerable.Range(0, 4).Select(x => cells[x, 1, 1].letterChar).ToArray()));
        Assert.Equal('E', cells[1, 3, 3].letterChar);
        Assert.Same(cats.letters[1], ape.letters[0]);
        Assert.True(cats.letters[1].HasWord);
        // Is accepts the exact spelling or its reverse ("STAC"), but not another ordering of the
        // same letters ("CAST").
        Assert.True(cats.Is("STAC") && cats.Is("CATS") && !cats.Is("CAST"));
        // Contains ignores the order of the letters it is given but fails if any of them belongs
        // to another word.
        Assert.True(cats.Contains(new List<Letter> { cats.letters[2], cats.letters[1] }));
        Assert.False(cats.Contains(new List<Letter> { cats.letters[2], ape.letters[1] }));

        // Removing APE clears only its unshared cells, such as (1,2,2); the crossing letter stays
        // in place with CATS as its one remaining word.
        ape.RemoveLetters(true, null);
        Assert.Null(cells[1, 2, 2]);
        Assert.Same(cats.letters[1], cells[1, 1, 1]);
        Assert.Single(cats.letters[1].words);
    }

    [Fact]
    public void WordCrossesTurnsDownAWordThatWallsInALetterAndLeavesNoStrayLetter()
    {
        var cube = new WordCube();
        cube.InitWordCube(5, 3, null);
        // CAT, BAG and MAP run along x, y and z through (2,2,2), each with its middle A in that
        // cell; WordCrosses reports true for the third of them.
        new Word(new[] { 1, 2, 2 }, new[] { 3, 2, 2 }, new[] { 1, 0, 0 }, "CAT", cube.cells, null);
        new Word(new[] { 2, 1, 2 }, new[] { 2, 3, 2 }, new[] { 0, 1, 0 }, "BAG", cube.cells, null);
        var third = new Word(new[] { 2, 2, 1 }, new[] { 2, 2, 3 }, new[] { 0, 0, 1 }, "MAP", cube.cells, null);
        Assert.True(cube.WordCrosses(third));
        // Removing MAP clears its two end cells, while the shared centre keeps CAT and BAG.
        third.RemoveLetters(true, null);
        Assert.Null(cube.cells[2, 2, 1]);
        Assert.Null(cube.cells[2, 2, 3]);
        Assert.Equal(2, cube.cells[2, 2, 2].words.Count);

        // A word laid along an edge from the corner crosses nothing, so WordCrosses reports false.
        var open = new Word(new[] { 0, 0, 0 }, new[] { 0, 0, 2 }, new[] { 0, 0, 1 }, "MAP", cube.cells, null);
        Assert.False(cube.WordCrosses(open));
    }

    [Fact]
    public void ABuiltCubeHoldsEachWordOnceSpelledOnTheGridAndFillersInTheRest()
    {
        Game.wordLists = LoadWordLists();
        Game.size = 10;
        var cube = new WordCube();
        cube.InitWordCube(10, 140, null);
        Word word = null;
        // AddWordToCube is called until it returns true, with a cap of a million attempts so a
        // cube that never completes cannot hang the test.
        for (int i = 0; i < 1000000 && !cube.AddWordToCube(ref word); i++)
        {
        }
        Assert.Equal(140, cube.wordsInCube.Count);
        cube.CompleteWordCube();
        Assert.All(cube.wordsInCube, w => Assert.Equal(w.characters, new string(w.letters.Select(l => l.letterChar).ToArray())));
        Assert.Equal(140, cube.wordsInCube.Select(w => w.characters).Distinct().Count());
        // After CompleteWordCube every cell holds a Letter, and isInFillLetter is set exactly on
        // letters that belong to no word.
        Assert.All(cube.cells.Cast<Letter>(), l => Assert.True(l != null && (l.isInFillLetter == (l.words.Count == 0))));
        // The 10x10x10 grid has 1000 cells; removing the null letters from that count leaves the
        // number of distinct letters used by words.
        Assert.Equal(1000 - cube.nullLetters.Count, cube.wordsInCube.SelectMany(w => w.letters).Distinct().Count());
    }

    [Fact]
    public void AWordIsVisibleWhenOneSideIsOpenElseItsFewestCoveringLettersOcclude()
    {
        Game.size = 5;
        var cube = new WordCube();
        cube.InitWordCube(5, 1, null);
        // CATS fills x = 1 to 4 along the row at y = 2, z = 2; surrounded by filler, the test
        // expects it to have four occluders and the cube to be judged bad.
        var cats = new Word(new[] { 1, 2, 2 }, new[] { 4, 2, 2 }, new[] { 1, 0, 0 }, "CATS", cube.cells, null);
        cube.wordsInCube.Add(cats);
        cube.CompleteWordCube();
        Assert.False(cats.IsVisibleOneSide());
        Assert.Equal(4, cats.occluders.Count);
        Assert.True(cube.BadCube());
        Assert.All(cats.occluders, l => Assert.True(l.isInFillLetter && cats.letters.Any(c => c.IsAdjacentTo(l))));

        foreach (Letter l in cats.letters)
        {
            // Fading the cell above each of its letters is enough to make the word visible from
            // one side and to empty its occluder list.
            l.GetAdjacentLetter(Vector3.up).isFading = true;
        }
        Assert.True(cats.IsVisibleOneSide());
        Assert.Empty(cats.occluders);
        Assert.False(cube.BadCube());
        Assert.True(cube.RemoveNullLetters(true, null));
        Assert.DoesNotContain(cube.nullLetters, l => l.IsIsolated());
    }

    [Fact]
    public void AHiddenWordWhoseOccludersBelongToASeenWordIsPassedOverForTheNext()
    {
        Game.size = 5;
        var cube = new WordCube();
        cube.InitWordCube(5, 3, null);
        // seen lies on the y = 0 face, under sits directly behind it at y = 1, and deep reaches
        // the x = 4 face at y = 3.
        var seen = new Word(new[] { 1, 0, 2 }, new[] { 3, 0, 2 }, new[] { 1, 0, 0 }, "CAT", cube.cells, null);
        var under = new Word(new[] { 1, 1, 2 }, new[] { 3, 1, 2 }, new[] { 1, 0, 0 }, "DOG", cube.cells, null);
        var deep = new Word(new[] { 1, 3, 2 }, new[] { 4, 3, 2 }, new[] { 1, 0, 0 }, "BIRD", cube.cells, null);
        cube.wordsInCube.AddRange(new[] { seen, under, deep });
        cube.CompleteWordCube();
        // Null letters are cleared so that GetVisibleWords works on the full grid.
        cube.nullLetters.Clear();
        cube.GetVisibleWords(null);
        // under is passed over and the list holds seen and deep, in that order.
        Assert.Equal(new[] { seen, deep }, cube.visibleWords);
    }

    [Fact]
    public void LettersKnowTheirNeighbours()
    {
        Game.size = 3;
        var cells = new Letter[3, 3, 3];
        // a at (1,1,1) reaches b at (2,0,1) by step (1,-1,0) and c at (0,0,0) by (-1,-1,-1); c and
        // d are two cells apart, so the check fails and step is zero.
        var a = new Letter(0, new[] { 1, 1, 1 }, cells);
        var b = new Letter(1, new[] { 2, 0, 1 }, cells);
        var c = new Letter(2, new[] { 0, 0, 0 }, cells);
        var d = new Letter(3, new[] { 2, 2, 2 }, cells);
        Assert.True(a.GetAdjacencyVector(b, out Vector3 step));
        Assert.Same(b, a.GetAdjacentLetter(step));
        Assert.True(a.GetAdjacencyVector(c, out step));
        Assert.Same(c, a.GetAdjacentLetter(step));
        Assert.False(c.GetAdjacencyVector(d, out step));
        Assert.Equal(Vector3.zero, step);
        // A letter is not adjacent to itself.
        Assert.False(a.IsAdjacentTo(a));
        Assert.True(b.IsAdjacentTo(a));
    }

    [Fact]
    public void ASelectionWithAGapSnapsIntoItsLineAndPartOfAWordCostsAPoint()
    {
        Play.Start();
        Game game = Play.NewGame();
        Word word = Play.SeenWord(game, w => w.Length > 4);
        // Letter index 2 is left out of the drag, yet the word is still reported as found.
        Play.DragAcross(word.letters.Where((l, i) => i != 2));
        Assert.Equal("<i>" + word.characters + "</i> found!", Play.Text("Word found"));

        Play.DragAcross(new[] { Play.Letters(game).First(Play.Seen) });
        // The word is chosen so that its first three letters spell no word in the game, which
        // makes the three-letter drag only part of a word.
        word = Play.SeenWord(game, w => w.Length > 4 && !Play.Words(game).Any(o => o.Is(w.characters.Substring(0, 3))));
        Play.Wait(4);
        int points = game.GetComponent<Score>().currentScore;
        Play.DragAcross(word.letters.Take(3));
        // The partial drag costs exactly one point and leaves the word in the game's list.
        Assert.Equal(points - 1, game.GetComponent<Score>().currentScore);
        Assert.Contains(word, Play.Words(game));
    }

    [Fact]
    public void TheScoreCountsDownFromTenAfterAGracePeriod()
    {
        Play.Start();
        Game game = Play.NewGame();
        Assert.Equal("10", Play.Text("Number"));
        // After 3 the display still reads 10; after a further 4.5, for 7.5 in all, it reads 8.
        Play.Wait(3);
        Assert.Equal("10", Play.Text("Number"));
        Play.Wait(4.5f);
        Assert.Equal("8", Play.Text("Number"));
        Play.DragAcross(Play.SeenWord(game).letters);
        Play.Wait(2);
        // Once a seen word is found, the score is expected to be between 1 and 8.
        Assert.InRange(game.GetComponent<Score>().currentScore, 1, 8);
    }
}
