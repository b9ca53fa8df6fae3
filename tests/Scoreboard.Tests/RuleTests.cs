/*
 * Checks two rules on a running app. The winner is taken from the scores held in Settings when a
 * game finishes, and the turn wraps after the last named player. Each InlineData row runs as a
 * separate test with its own fresh folder.
 */
using Xunit;

namespace Scoreboard.Tests;

// The rules the jobs rest on.
public class RuleTests : AppTest
{
    /// <summary>
    /// A single highest score names that player. When two players share the top score, a tie is
    /// announced, whichever seats they hold.
    /// </summary>
    [Theory]
    [InlineData(5, 1, 1, 1, "Ann with a total of 5")]
    [InlineData(1, 5, 3, 4, "Bob with a total of 5")]
    [InlineData(1, 2, 5, 4, "Cy with a total of 5")]
    [InlineData(1, 2, 3, 5, "Dee with a total of 5")]
    [InlineData(5, 5, 1, 1, "everyone! It's a tie, with a total of 5")]
    [InlineData(1, 5, 5, 1, "everyone! It's a tie, with a total of 5")]
    [InlineData(1, 2, 5, 5, "everyone! It's a tie, with a total of 5")]
    [InlineData(5, 1, 1, 5, "everyone! It's a tie, with a total of 5")]
    public void TheWinnerHasTheHighestScoreAndEqualLeadersTie(double ann, double bob, double cy, double dee, string announced)
    {
        // The scores are written straight into Settings while the scoreboard is open, and Finish
        // is expected to judge those values.
        StartGame("Hearts", "Ann", "Bob", "Cy", "Dee");
        (Settings.Player1Score, Settings.Player2Score, Settings.Player3Score, Settings.Player4Score) = (ann, bob, cy, dee);
        Finish();
        Assert.Contains("Congratulations to " + announced + " points!", Output.ToString());
    }

    [Theory]
    [InlineData(2)]
    [InlineData(3)]
    [InlineData(4)]
    public void NextPlayerWrapsAfterTheLastNamedPlayerAndCountsTheRound(int players)
    {
        // [..players] takes the first 2, 3 or 4 names. With 3 players, two taps reach Cy at index
        // 2, still in round 1. The third tap wraps to index 0 and round 2.
        StartGame("Hearts", new[] { "Ann", "Bob", "Cy", "Dee" }[..players]);
        for (var turn = 1; turn < players; turn++) Do("tap Next Player");
        Assert.Equal((players - 1, 1), (Settings.CurrentPlayer, Settings.CurrentRound));
        Do("tap Next Player");
        Assert.Equal((0, 2), (Settings.CurrentPlayer, Settings.CurrentRound));
    }
}
