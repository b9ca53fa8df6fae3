using Scoreboard.Database;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Scoreboard.Tests;

// Each test starts the app on the phone stand-in, with its own folder for the database and settings,
// and acts as the phone's user: commands, dialog answers on standard input, messages on standard output.
public abstract class AppTest
{
    protected readonly StringWriter Output = new();
    protected readonly Phone Phone = new();

    protected AppTest()
    {
        Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Directory.CreateTempSubdirectory().FullName);
        // Console and environment are process-wide, which is why the assembly runs its tests one
        // at a time.
        Console.SetOut(Output);
        // Starts with empty input, so a dialog with no prepared answer reads nothing rather than
        // the runner's own console.
        Answer();
        Phone.Start();
    }

    protected Settings Settings => Settings.Current;

    protected IDataService Data => DependencyService.Get<IDataService>();

    protected void Do(params string[] commands)
    {
        // A command the phone cannot carry out fails the test, naming that command.
        foreach (var command in commands) Assert.True(Phone.Do(command), command);
    }

    /// <summary>
    /// Replaces any answers not yet read; dialogs take the lines in order.
    /// </summary>
    protected static void Answer(params string[] lines) => Console.SetIn(new StringReader(string.Join("\n", lines)));

    protected void StartGame(string game, params string[] players)
    {
        // Entry 1 is the game name and entries 2 to 5 the players, so two players leave entries 4
        // and 5 empty.
        Do("type 1 " + game);
        for (var i = 0; i < players.Length; i++) Do($"type {i + 2} {players[i]}");
        Do("tap Start New Game");
    }

    protected void Finish()
    {
        Answer("yes");
        Do("tap Finish");
    }

    /// <summary>
    /// The element itself comes first, then its logical children depth first.
    /// </summary>
    protected static IEnumerable<T> Find<T>(Element element) =>
        (element is T found ? [found] : Enumerable.Empty<T>()).Concat(element.LogicalChildren.SelectMany(Find<T>));
}
