/*
 * Drives the app only through Phone commands, then checks three things: the page on screen, the
 * dialog text written to Output, and what was saved through Settings and the data service. Dialog
 * answers are read from standard input, so Answer must queue them before the command that opens
 * the dialog. Button texts that repeat get " #n" suffixes in screen order, which is why a command
 * can name "-1 #3".
 */
using Plugin.InAppBilling;
using Scoreboard.Controls;
using Xamarin.Forms;
using Xunit;

namespace Scoreboard.Tests;

// One test for each thing the app does, through the app as the phone's user drives it.
public class JobTests : AppTest
{
    [Fact]
    public void StartShowsWelcomePageInANavigationPage()
    {
        Assert.IsType<WelcomePage>(Assert.IsType<NavigationPage>(Phone.App.MainPage).CurrentPage);
        Assert.StartsWith("== Scoreboard ==", Phone.Screen());
        Assert.DoesNotContain("Resume Game", Phone.Screen());
    }

    [Fact]
    public async Task NewGameOpensTheScoreboardAndAddsTheNamesToTheFavourites()
    {
        // With one player the start is refused with a message and nothing is saved. The entries
        // keep their text, so the next step only adds names.
        Do("type 1 Hearts", "type 2 Ann", "tap Start New Game");
        Assert.Contains("Please enter a game name and at least two players.", Output.ToString());
        Assert.IsType<WelcomePage>(Phone.CurrentPage);
        Assert.False(Settings.GameInProgress);

        // Bob and Cy go into the third and fourth player entries, leaving the second empty. The
        // names are expected to close up, so Bob becomes Player2Name and Player4Name stays empty.
        Do("type 4 Bob", "type 5 Cy", "tap Start New Game");
        Assert.IsType<ScoreboardPage>(Phone.CurrentPage);
        Assert.Equal(("Hearts", "Ann", "Bob", "Cy", ""), (Settings.GameName, Settings.Player1Name, Settings.Player2Name, Settings.Player3Name, Settings.Player4Name));
        // A horizontal row is joined with two spaces, so "Ann  0" is Ann's name beside a starting
        // score of zero.
        Assert.Contains("Ann  0", Phone.Screen());
        Assert.Equal(["Hearts"], (await Data.GetGameNames()).Select(g => g.Name));
        Assert.Equal(["Ann", "Bob", "Cy"], (await Data.GetPlayerNames()).Select(p => p.Name));
    }

    [Fact]
    public void KeepScoreAddsAndSubtractsAndMovesToTheNextNamedPlayer()
    {
        StartGame("Hearts", "Ann", "Bob", "Cy");
        Label NameLabel(string name) => Find<Label>(Phone.CurrentPage).First(l => l.Text == name);
        Assert.Equal(FontAttributes.Bold, NameLabel("Ann").FontAttributes);

        // Ann enters 15 and the turn passes. Bob's 4 goes through Add / Subtract before Next
        // Player moves the turn to Cy. Ann, who was bold as the current player, is now expected to
        // be plain, and Cy is expected at size 26.
        Do("type 1 15", "tap Next Player", "type 1 4", "tap Add / Subtract", "tap Next Player");
        Assert.Equal((FontAttributes.None, FontAttributes.None, 26.0), (NameLabel("Ann").FontAttributes, NameLabel("Bob").FontAttributes, NameLabel("Cy").FontSize));
        // Cy's 3 ends the round, so the turn wraps to Ann in round 2. "+1" matches the first +1
        // button, giving Ann 15+1=16. "-1 #3" is the third -1 button, giving Cy 3−1−1=1. Bob's 4
        // is expected to have been saved as −4.
        Do("type 1 3", "tap Next Player", "tap +1", "tap -1 #3", "tap -1 #3");
        Assert.Equal((16.0, -4.0, 1.0), (Settings.Player1Score, Settings.Player2Score, Settings.Player3Score));
        Assert.Equal((0, 2), (Settings.CurrentPlayer, Settings.CurrentRound));
        Assert.Contains("Round 2", Phone.Screen());
        Assert.Contains("Current player: Ann", Phone.Screen());

        // "ten" is not a number, so the message appears and neither Ann's 16 nor the turn changes.
        Do("type 1 ten", "tap Next Player");
        Assert.Contains("Please enter a valid score.", Output.ToString());
        Assert.Equal((16.0, 0), (Settings.Player1Score, Settings.CurrentPlayer));
    }

    [Fact]
    public async Task FinishSavesTheResultAndAnnouncesTheWinner()
    {
        StartGame("Hearts", "Ann", "Bob");
        // Ann scores 15, then Bob 7, then Ann 2, giving 17 against 7. The turn wraps once, to
        // round 2, and the saved result is expected to record 1 round.
        Do("type 1 15", "tap Next Player", "type 1 7", "tap Next Player", "type 1 2", "tap Next Player");
        Finish();

        Assert.Contains("Congratulations to Ann with a total of 17 points!", Output.ToString());
        var result = Assert.Single(await Data.GetGameResults());
        Assert.Equal(("Hearts", "Ann", 17.0, "Bob", 7.0, "", 1), (result.GameName, result.Player1Name, result.Player1Score, result.Player2Name, result.Player2Score, result.Player3Name, result.NumberOfRounds));
        Assert.IsType<WelcomePage>(Phone.CurrentPage);
        Assert.False(Settings.GameInProgress);
        Assert.DoesNotContain("Resume Game", Phone.Screen());
    }

    [Fact]
    public void PausedGameResumesWithItsScoresAfterARestart()
    {
        StartGame("Hearts", "Ann", "Bob");
        Do("type 1 15", "tap Next Player");
        // The pause confirmation reads this "yes", so it has to be queued before the tap.
        Answer("yes");
        Do("tap Pause Game");
        Assert.IsType<WelcomePage>(Phone.CurrentPage);

        // A second Phone starts a new App over the same settings and database folder. Resume Game
        // is expected to bring back Ann's 15 and Bob's turn.
        var restarted = new Phone();
        restarted.Start();
        Assert.True(restarted.Do("tap Resume Game"));
        Assert.IsType<ScoreboardPage>(restarted.CurrentPage);
        Assert.Contains("Ann  15", restarted.Screen());
        Assert.Contains("Current player: Bob", restarted.Screen());
    }

    [Fact]
    public void PastGamesAreGroupedByNameNewestFirst()
    {
        // "hearts" differs from "Hearts" only in case and is expected under the same HEARTS
        // heading, with the later game listed first. Ann's 9 comes from one turn inside round 1,
        // so that result shows 0 rounds.
        StartGame("Hearts", "Ann", "Bob", "Cy");
        Do("type 1 9", "tap Next Player");
        Finish();
        StartGame("Spades", "Dee", "Eve");
        Finish();
        StartGame("hearts", "Fay", "Gus");
        Finish();

        Do("tap Past Games");
        var lines = Phone.Screen().Split(Environment.NewLine);
        Assert.Equal("== Past Games ==", lines[0]);
        // A row starts with its finish date, which differs every run, up to the first double
        // space. The Select cuts that part off, keeping the closing bracket. Headings have no date
        // and pass unchanged.
        Assert.Equal(["[HEARTS]", "hearts  0 Rounds  Fay  0  Gus  0]", "Hearts  0 Rounds  Ann  9  Bob  0  Cy  0]", "[SPADES]", "Spades  0 Rounds  Dee  0  Eve  0]"],
            lines[1..6].Select(l => l.Contains("Played on: ") ? l[(l.IndexOf("  ") + 2)..] : l));
    }

    [Fact]
    public void ManageFavouritesAddsRenamesAndDeletesNames()
    {
        Do("tap Settings", "tap Manage Game Names");
        Assert.Equal("Manage Games", Phone.CurrentPage.Title);
        // Each Add reads the new name from the prompt's answer. The second answer, HEARTS, is
        // expected to be rejected as a case duplicate of Hearts.
        Answer("Hearts");
        Do("tap Add");
        Answer("HEARTS");
        Do("tap Add");
        Assert.Contains("[Hearts  (Edit, Delete)]", Phone.Screen());
        Assert.DoesNotContain("HEARTS", Phone.Screen());

        // "menu Hearts Edit" opens the Edit action on the row whose text contains Hearts, and the
        // prompt's answer renames it to Spades. The first Delete is answered no and keeps the row;
        // only the yes answer removes it.
        Answer("Spades");
        Do("menu Hearts Edit");
        Answer("no");
        Do("menu Spades Delete");
        Assert.Contains("[Spades  (Edit, Delete)]", Phone.Screen());
        Answer("yes");
        Do("menu Spades Delete");
        Assert.DoesNotContain("Spades", Phone.Screen());
    }

    [Fact]
    public async Task SettingsSavesTheSwitchesAndOpensTheAboutLinks()
    {
        Do("tap Settings");
        Assert.Contains($"[Version {typeof(App).Assembly.GetName().Version}]", Phone.Screen());
        Do("tap Created by");
        Assert.Contains("http://profile.example/samcarver", Output.ToString());

        // Each toggle flips its switch once, so the expected false shows both switches started on.
        // After Save, a new game's names are expected to stay out of the favourites.
        Do("toggle Auto Add New Game Names", "toggle Auto Add New Players", "tap Save");
        Assert.IsType<WelcomePage>(Phone.CurrentPage);
        Assert.False(Settings.AutoSaveGames || Settings.AutoSavePlayers);
        StartGame("Hearts", "Ann", "Bob");
        Assert.Empty(await Data.GetGameNames());
        Assert.Empty(await Data.GetPlayerNames());
    }

    [Fact]
    public void RemoveAdsAnswersUnpaidUntilThePurchaseIsRecorded()
    {
        StartGame("Hearts", "Ann", "Bob");
        Do("tap Remove Ads");
        Assert.IsType<SettingsPage>(Phone.CurrentPage);
        Do("tap Restore Purchases");
        Assert.Contains("Looks like we couldn't find your previous purchase.", Output.ToString());
        Do("back");
        Assert.Contains("[Remove Ads]", Phone.Screen());
        Assert.True(Find<AdView>(Phone.CurrentPage).Single().IsVisible);

        CrossInAppBilling.Current.RecordPurchase("scoreboardads");
        Do("tap Remove Ads", "back");
        Assert.True(Settings.IAPAdRemoval);
        Assert.DoesNotContain("Remove Ads", Phone.Screen());
        Assert.False(Find<AdView>(Phone.CurrentPage).Single().IsVisible);
    }
}
