using System.Linq;
using UnityEngine;
using Xunit;

public class JobTests
{
    [Fact]
    public void FindingAWord()
    {
        Play.Start();
        Game game = Play.NewGame();
        Word word = Play.SeenWord(game);
        int words = Play.Words(game).Count;
        Play.DragAcross(word.letters);
        Assert.Equal("<i>" + word.characters + "</i> found!", Play.Text("Word found"));
        Play.Wait(4);
        Assert.Equal(words - 1, Play.Words(game).Count);
        Assert.InRange(game.GetComponent<Score>().currentScore, 1, 10);
        Assert.DoesNotMatch("\\b" + word.characters + "\\b", Play.Text("Words"));
    }
}
