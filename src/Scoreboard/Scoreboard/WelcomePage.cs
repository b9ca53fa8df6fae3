/*
 * Builds the start screen in code: an entry for the game name, four player entries, and buttons to
 * start, resume, open past games or open settings. To start a game, at least two players must be
 * named. The shared Settings.Current game state is then reset. If the auto-save settings ask for
 * it, the game and player names are saved through the data service. The scoreboard then replaces
 * this page. The resume button is shown only while Settings reports a game in progress, and this
 * is checked each time the page appears.
 */
using System.Linq;
using System.Threading.Tasks;
using Scoreboard.Database;
using Xamarin.Forms;

namespace Scoreboard
{
	public class WelcomePage : ContentPage
	{
		Entry gameName = new Entry { Placeholder = "Game Name" };
		Entry[] players = Enumerable.Range(1, 4).Select(i => new Entry { Placeholder = $"Player {i} Name" }).ToArray();
		Button resumeGame;

		public WelcomePage()
		{
			Title = "Scoreboard";
			var layout = new StackLayout { Padding = new Thickness(10, 10, 10, 10) };
			layout.Children.Add(gameName);
			foreach (var player in players)
				layout.Children.Add(player);
			layout.Children.Add(new Button { Text = "Start New Game", Command = new Command(async () => await StartNewGame()) });
			layout.Children.Add(resumeGame = new Button { Text = "Resume Game", Command = new Command(async () => await ShowScoreboard()) });
			layout.Children.Add(new Button { Text = "Past Games", Command = new Command(async () => await Navigation.PushAsync(new PastGamesPage())) });
			layout.Children.Add(new Button { Text = "Settings", Command = new Command(async () => await Navigation.PushAsync(new SettingsPage())) });
			Content = layout;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			resumeGame.IsVisible = Settings.Current.GameInProgress;
		}

		async Task StartNewGame()
		{
			// Blank entries are dropped and the rest keep their order. For example, names typed
			// only in slots 1 and 3 become Player1Name and Player2Name.
			var names = players.Select(p => p.Text?.Trim()).Where(n => !string.IsNullOrWhiteSpace(n)).ToArray();
			if (string.IsNullOrWhiteSpace(gameName.Text) || names.Length < 2)
			{
				await Acr.UserDialogs.UserDialogs.Instance.AlertAsync("Please enter a game name and at least two players.", "New Game", "OK");
				return;
			}

			var settings = Settings.Current;
			settings.GameName = gameName.Text.Trim();
			settings.Player1Name = names[0];
			settings.Player2Name = names[1];
			// When fewer than four names are given, the unused slots hold empty strings rather
			// than null.
			settings.Player3Name = names.ElementAtOrDefault(2) ?? string.Empty;
			settings.Player4Name = names.ElementAtOrDefault(3) ?? string.Empty;
			settings.Player1Score = settings.Player2Score = settings.Player3Score = settings.Player4Score = 0;
			settings.CurrentPlayer = 0;
			settings.CurrentRound = 1;
			settings.GameInProgress = true;
			settings.GamesStarted++;

			var dataService = DependencyService.Get<IDataService>();
			if (settings.AutoSaveGames)
				await dataService.AddGameName(settings.GameName);
			if (settings.AutoSavePlayers)
				await dataService.AddPlayers(names);

			await ShowScoreboard();
		}

		async Task ShowScoreboard()
		{
			await Navigation.PushAsync(new ScoreboardPage());
			// This page removes itself after the push, so going back from the scoreboard does not
			// return here.
			Navigation.RemovePage(this);
		}
	}
}
