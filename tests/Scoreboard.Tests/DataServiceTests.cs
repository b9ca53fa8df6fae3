/*
 * Calls the data service directly, without the phone, and checks how it treats names and results.
 * Each test gets a fresh database because xUnit builds a new test instance and the AppTest
 * constructor points the documents folder at a new temporary directory.
 */
using Scoreboard.Database;
using Xunit;

namespace Scoreboard.Tests;

public class DataServiceTests : AppTest
{
    [Fact]
    public async Task AddingNamesIgnoresBlanksAndNamesThatExistInAnotherCase()
    {
        await Data.AddGameName("Hearts");
        await Data.AddGameName(" hearts ");
        await Data.AddGameName(" ");
        // "ANN" differs from "Ann" only in case and "" is blank, so only Ann and Bob are expected
        // to be stored.
        await Data.AddPlayers("Ann", "ANN", "", "Bob");

        // " hearts " is expected to count as the stored Hearts, so neither surrounding spaces nor
        // case make a new name, and the first spelling is the one kept.
        Assert.Equal(["Hearts"], (await Data.GetGameNames()).Select(g => g.Name));
        Assert.Equal(["Ann", "Bob"], (await Data.GetPlayerNames()).Select(p => p.Name));
    }

    [Fact]
    public async Task RenamingToANameThatExistsIsIgnoredAndARemovedNameIsGone()
    {
        await Data.AddGameName("Hearts");
        await Data.AddGameName("Spades");
        await Data.AddPlayers("Ann", "Bob");
        var spades = (await Data.GetGameNames()).Single(g => g.Name == "Spades");
        var bob = (await Data.GetPlayerNames()).Single(p => p.Name == "Bob");

        // Both renames clash with a stored name only by case, so both lists are expected to be
        // unchanged: the case rule holds for updates as well as adds.
        spades.Name = "HEARTS";
        await Data.UpdateGameName(spades);
        bob.Name = "ann";
        await Data.UpdatePlayer(bob);
        Assert.Equal(["Hearts", "Spades"], (await Data.GetGameNames()).Select(g => g.Name));
        Assert.Equal(["Ann", "Bob"], (await Data.GetPlayerNames()).Select(p => p.Name));

        // The fetched objects still hold the rejected names HEARTS and ann in memory, yet the
        // stored Spades and Bob are the ones expected to go.
        await Data.RemoveGameName(spades);
        await Data.RemovePlayer(bob);
        Assert.Equal(["Hearts"], (await Data.GetGameNames()).Select(g => g.Name));
        Assert.Equal(["Ann"], (await Data.GetPlayerNames()).Select(p => p.Name));
    }

    [Fact]
    public async Task GameResultsComeBackOldestFirst()
    {
        // The results are added in the order now, +1 day, −1 day, so insertion order would give
        // Second, Third, First rather than the expected order.
        var now = DateTime.UtcNow;
        await Data.AddOrUpdateGameResult(new GameResult { GameName = "Second", FinishDate = now });
        await Data.AddOrUpdateGameResult(new GameResult { GameName = "Third", FinishDate = now.AddDays(1) });
        await Data.AddOrUpdateGameResult(new GameResult { GameName = "First", FinishDate = now.AddDays(-1) });

        Assert.Equal(["First", "Second", "Third"], (await Data.GetGameResults()).Select(r => r.GameName));
    }
}
