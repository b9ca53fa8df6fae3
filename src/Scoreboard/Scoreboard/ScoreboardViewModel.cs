/*
 * Runs the in-game score screen: it reads whose turn it is from Settings, takes a typed score,
 * adds it to or subtracts it from that player's total, and passes the turn on. All game state
 * lives on Settings: the current player index 0 to 3, the player names and scores, and the round
 * counter. GoToNextPlayer changes that state and SetPlayersName reads it again, so
 * CurrentPlayersName follows the turn. Finishing picks a winner, saves a GameResult through
 * DataService and swaps the page for WelcomePage. Pausing only swaps the page.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Microsoft.Azure.Mobile.Analytics;
using System.Collections.Generic;
using Plugin.Settings;
using Xamarin.Forms;

namespace Scoreboard
{
	public class ScoreboardViewModel : ViewModelBase
	{
        private string currentPlayersName = string.Empty;
        /// <summary>
        /// Kept as text for the entry field and parsed only when the turn advances; reset to "0"
        /// after each accepted score.
        /// </summary>
        private string currentScore = "0";
        /// <summary>
        /// True means the typed score is added, false means it is subtracted; reset to true after
        /// each accepted turn.
        /// </summary>
        private bool addScore = true;

		public ScoreboardViewModel(INavigation navigation) 
            : base(navigation)
		{
            // Reads the turn index already on Settings, so a view model created mid-game shows
            // whoever's turn is stored there.
            SetPlayersName();
		}

        private void SetPlayersName()
        {
            // Maps index 0 to 3 onto the four stored names; any other index leaves the name as it
            // was, which is empty on a new instance.
            switch (this.Settings.CurrentPlayer)
            {
                case 0:
                    CurrentPlayersName = this.Settings.Player1Name;
                    break;
                case 1:
                    CurrentPlayersName = this.Settings.Player2Name;
                    break;
                case 2:
                    CurrentPlayersName = this.Settings.Player3Name;
                    break;
                case 3:
                    CurrentPlayersName = this.Settings.Player4Name;
                    break;
            }
        }

        public string CurrentPlayersName
		{
            get { return currentPlayersName;}
            set { SetProperty(ref currentPlayersName, value); }
		}

        public string CurrentScore
        {
            get { return currentScore; }
            set { SetProperty(ref currentScore, value); }
        }

        public bool AddScore
        {
            get { return addScore; }
            set { SetProperty(ref addScore, value); }
        }

        #region ChangeAddSubtractCommand

        private Command changeAddSubtractCommand;
        public Command ChangeAddSubtractCommand
        {
            get
            {
                // Built on first access and then reused, so bindings always get the same Command
                // instance.
                return changeAddSubtractCommand
                                ?? (changeAddSubtractCommand = new Command(ChangeAddSubtract));
            }
        }

        private void ChangeAddSubtract(object obj)
        {
            // A parameter of "0" forces adding, "1" forces subtracting and "2" toggles; any other
            // value leaves AddScore unchanged.
            switch (obj.ToString())
            {
                case "0":
                    AddScore = true;
                    break;
                case "1":
                    AddScore = false;
                    break;
                case "2":
                    AddScore = !AddScore;
                    break;
            }
        }

        #endregion

        #region NextPlayerCommand

        private Command nextPlayerCommand;
        public Command NextPlayerCommand
        {
            get
            {
                // The lambda awaits the task so the async turn logic runs from a plain Command.
                return nextPlayerCommand
                                ?? (nextPlayerCommand = new Command(async () => await GoToNextPlayer()));
            }
        }

		private async Task GoToNextPlayer()
		{
            // A blank or unparsable entry only shows an alert; no score, turn or round changes in
            // either case.
            if (string.IsNullOrWhiteSpace(CurrentScore))
            {
                await UserDialogs.Instance.AlertAsync("Please enter a score.", "Invalid Score", "OK");
            }
            else
            {
                double scoreDouble = 0;
                if (!double.TryParse(CurrentScore, out scoreDouble))
                {
                    await UserDialogs.Instance.AlertAsync("Please enter a valid score.", "Invalid Score", "OK");
                }
                else
                {
                    // The sign comes only from AddScore. For example, typing "-5" with AddScore
                    // true adds 5, and with AddScore false subtracts 5.
                    scoreDouble = Math.Abs(scoreDouble);
                    if (!AddScore)
                    {
                        scoreDouble = scoreDouble * -1;
                    }

                    // Player 1 always passes to player 2. Player 2 passes to 3 only if Player3Name
                    // is set, and player 3 passes to 4 only if Player4Name is set; otherwise the
                    // turn wraps to 0. With three named players the order is 0, 1, 2, 0. An
                    // out-of-range index scores nothing and resets to 0.
                    switch (Settings.CurrentPlayer)
                    {
                        case 0:
                            Settings.Player1Score += scoreDouble;
                            Settings.CurrentPlayer = Settings.CurrentPlayer + 1;
                            break;
                        case 1:
                            Settings.Player2Score += scoreDouble;
                            if (string.IsNullOrWhiteSpace(Settings.Player3Name))
                            {
                                Settings.CurrentPlayer = 0;
                            }
                            else
                            {
                                Settings.CurrentPlayer = Settings.CurrentPlayer + 1;
                            }
                            break;
                        case 2:
                            Settings.Player3Score += scoreDouble;
                            if (string.IsNullOrWhiteSpace(Settings.Player4Name))
                            {
                                Settings.CurrentPlayer = 0;
                            }
                            else
                            {
                                Settings.CurrentPlayer = Settings.CurrentPlayer + 1;
                            }
                            break;
                        case 3:
                            Settings.Player4Score += scoreDouble;
                            Settings.CurrentPlayer = 0;
                            break;
                        default:
                            Settings.CurrentPlayer = 0;
                            break;
                    }

                    // Must run after the index changes, or the screen would still show the player
                    // who just scored.
                    SetPlayersName();

                    // Every wrap to index 0 counts as a completed round, including a reset from an
                    // out-of-range index.
                    if (Settings.CurrentPlayer == 0)
                    {
                        Settings.CurrentRound++;
                    }

                    AddScore = true;
                    CurrentScore = "0";
                }
            }
		}

		#endregion

		#region FinishGameCommand

		private Command finishGameCommand;
        public Command FinishGameCommand
		{
			get
			{
                return finishGameCommand
								?? (finishGameCommand = new Command(async () => await ExecuteFinishGame()));
			}
		}

		private async Task ExecuteFinishGame()
		{
            // ConfirmAsync returns true only for "Yes, Finish"; Cancel leaves the game untouched.
            var doFinish = await UserDialogs.Instance.ConfirmAsync("Are you sure you want to finish this game of " + Settings.GameName + "?", "Finish Game?", "Yes, Finish", "Cancel");

            if (doFinish)
            {
                //Show Progress
                var progress = UserDialogs.Instance.Loading("Saving game data...", maskType: MaskType.None);
                progress.Show();

                //Get Winners Name, Score, and Tie Info
                var winner = Settings.Player1Name;
                var winnerScore = Settings.Player1Score;
                if (!string.IsNullOrWhiteSpace(Settings.Player4Name) &&
                   Settings.Player4Score > Settings.Player3Score &&
                   Settings.Player4Score > Settings.Player2Score &&
                   Settings.Player4Score > Settings.Player1Score)
                {
                    winner = Settings.Player4Name;
                    winnerScore = Settings.Player4Score;
                }
                else if (!string.IsNullOrWhiteSpace(Settings.Player3Name) &&
                         Settings.Player3Score > Settings.Player2Score &&
                         Settings.Player3Score > Settings.Player1Score)
                {
                    winner = Settings.Player3Name;
                    winnerScore = Settings.Player3Score;
                }
                else if (Settings.Player2Score > Settings.Player1Score)
                {
                    winner = Settings.Player2Name;
                    winnerScore = Settings.Player2Score;
                }

                // Counts named players whose score is within 0.0001 of the winning score. More
                // than one is a tie: the name becomes the tie text but winnerScore stays, so 10,
                // 10, 5 reads "Congratulations to everyone! It's a tie, with a total of 10
                // points!".
                if (new[] { (Settings.Player1Name, Settings.Player1Score), (Settings.Player2Name, Settings.Player2Score), (Settings.Player3Name, Settings.Player3Score), (Settings.Player4Name, Settings.Player4Score) }
                        .Count(p => !string.IsNullOrWhiteSpace(p.Item1) && Math.Abs(p.Item2 - winnerScore) < .0001) > 1)
                {
                    winner = "everyone! It's a tie,";
                }

                var resultsMessage = "Congratulations to " + winner + " with a total of " + winnerScore.ToString() + " points!";

                //Save Game Result to Database
				var gameResult = new Database.GameResult
				{
					GameName = Settings.GameName,
                    FinishDate = DateTime.UtcNow,
					Player1Name = Settings.Player1Name,
					Player1Score = Settings.Player1Score,

					Player2Name = Settings.Player2Name,
					Player2Score = Settings.Player2Score,

					Player3Name = Settings.Player3Name,
					Player3Score = Settings.Player3Score,

					Player4Name = Settings.Player4Name,
					Player4Score = Settings.Player4Score,

					NumberOfRounds = Settings.CurrentRound - 1,
				};

				// The saved result stores CurrentRound minus one as NumberOfRounds, while the
				// analytics event below sends CurrentRound unchanged. The save is awaited while
				// the progress dialog is still shown.
				await DataService.AddOrUpdateGameResult(gameResult);

                Analytics.TrackEvent("Finished Game", new Dictionary<string, string>{
                    { "name", Settings.GameName },
                    { "rounds", Settings.CurrentRound.ToString() }
                });

                //Hide Progress
                progress.Hide();

                //Increment Games Finished
                Settings.GamesFinished = Settings.GamesFinished + 1;
                // Cleared only after the result is saved and the counter is raised.
                Settings.GameInProgress = false;
                
                //Show Game Results
                await UserDialogs.Instance.AlertAsync(resultsMessage, "Game Results", "OK");

                //Return to Main Page
                var navPage = Application.Current.MainPage as NavigationPage;
                // The current page is captured before the push, so it can be removed afterwards
                // and WelcomePage replaces it instead of stacking on top. This relies on MainPage
                // being a NavigationPage.
                var oldPage = navPage.CurrentPage;
                await Navigation.PushAsync(new WelcomePage());
                Navigation.RemovePage(oldPage);
            }

		}

        #endregion

        #region SubtractCommand

        private Command<string> subtractCommand;
        public Command<string> SubtractCommand
        {
            get
            {
                return subtractCommand
                                ?? (subtractCommand = new Command<string>(Subtract));
            }
        }

        /// <summary>
        /// Takes a player number "1" to "4" as text and lowers that player's total by exactly one.
        /// It ignores the turn and AddScore, and any other string changes nothing.
        /// </summary>
        private void Subtract(string player)
        {
            switch (player)
            {
                case "1":
                    this.Settings.Player1Score--;
                    break;
                case "2":
                    this.Settings.Player2Score--;
                    break;
                case "3":
                    this.Settings.Player3Score--;
                    break;
                case "4":
                    this.Settings.Player4Score--;
                    break;
            }
        }
		#endregion

        #region AddCommand

        private Command<string> addCommand;
        public Command<string> AddCommand
        {
            get
            {
                return addCommand
                                ?? (addCommand = new Command<string>(Add));
            }
        }

        /// <summary>
        /// Mirrors Subtract: raises the named player's total by one whatever the turn or AddScore,
        /// and ignores unknown strings.
        /// </summary>
        private void Add(string player)
        {
            switch (player)
            {
                case "1":
                    this.Settings.Player1Score++;
                    break;
                case "2":
                    this.Settings.Player2Score++;
                    break;
                case "3":
                    this.Settings.Player3Score++;
                    break;
                case "4":
                    this.Settings.Player4Score++;
                    break;
            }
        }
        #endregion

        #region PauseGameCommand

        private Command pauseGameCommand;
        public Command PauseGameCommand
        {
            get
            {
                return pauseGameCommand
                                ?? (pauseGameCommand = new Command(async () => await ExecutePauseGame()));
            }
        }

        /// <summary>
        /// Pausing leaves Settings as it is, so the scores, turn index and round stay stored.
        /// Unlike finishing, it keeps GameInProgress as it was and saves no result.
        /// </summary>
        private async Task ExecutePauseGame()
        {
            var doPause = await UserDialogs.Instance.ConfirmAsync("Are you sure you want to pause this game of " + Settings.GameName + "? The current state will be saved and you can resume later.", "Pause Game?", "Yes, Pause", "Cancel");

            if (doPause)
            {
                Analytics.TrackEvent("Game Paused", new Dictionary<string, string>{
                    { "name", Settings.GameName },
                    { "rounds", Settings.CurrentRound.ToString() }
                });
                
                //Return to Main Page
                var navPage = Application.Current.MainPage as NavigationPage;
                // Uses the same replace-then-remove navigation as finishing, so back navigation
                // does not return to the paused game.
                var oldPage = navPage.CurrentPage;
                await Navigation.PushAsync(new WelcomePage());
                Navigation.RemovePage(oldPage);
            }
        }

        #endregion

    }
}
