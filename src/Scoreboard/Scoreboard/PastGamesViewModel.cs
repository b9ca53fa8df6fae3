/*
 * Loads finished games from the statistics store and exposes them both as a flat list and grouped
 * for a list view. RefreshCommand runs the load, which replaces Games and then calls Sort to
 * rebuild GamesGrouped from it.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

using Acr.UserDialogs;
using Xamarin.Forms;
using MvvmHelpers;

using Scoreboard.Database;

namespace Scoreboard
{
    public class PastGamesViewModel : ViewModelBase
    {
        #region Constructors

        public PastGamesViewModel(INavigation navigation) : base(navigation) { }

        #endregion

        #region Properties

        public ObservableRangeCollection<GameResult>                   Games        { get; } = new ObservableRangeCollection<GameResult>();
        public ObservableRangeCollection<Grouping<string,GameResult>>  GamesGrouped { get; } = new ObservableRangeCollection<Grouping<string, GameResult>>();

        #endregion

        #region Commands

        Command refreshCommand;
        /// <summary>
        /// Created on first access and cached, so every binding gets the same command.
        /// </summary>
        public Command RefreshCommand => refreshCommand ?? (refreshCommand = new Command(async () => { await RefreshGames(); }));

        #endregion

        #region Functions

        // Load up the game history from the database
        async Task RefreshGames()
        {
            // If any dialog is already showing, the refresh is dropped instead of stacking a
            // second loading overlay.
            if (UserDialogs.Instance.IsShowing)
                return;

            var progress = UserDialogs.Instance.Loading("Refreshing", null, null, true, MaskType.Black);

            try
            {
                var games = await Statistics.GetPastGames();                

                Games.ReplaceRange(games);
                
                // GamesGrouped only changes through Sort, so Sort must run after Games is
                // replaced.
                Sort();
            }
            catch (Exception ex)
            {
                // On failure both collections keep their previous contents.
                Debug.WriteLine("Exception occurred: " + ex);
                await UserDialogs.Instance.AlertAsync(@"We could not load the past games at this time.", "Oops", "OK");
            }
            finally
            {
                progress.Hide();
            }
        }

        public void Sort()
        {
            // Sort the items by tournament name and down by finish date for each game
            // Alphabetical by tournament
            // Date descending for each tournament (or individual game if not in a series)
            var sortedList = Games.OrderBy(game => game.SortName)
                                  .ThenByDescending(game => game.FinishDate)
                                  .GroupBy(gameGroup => gameGroup.SortName, game => game)
                                  .Select(gameGroup => new Grouping<string, GameResult>(gameGroup.Key, gameGroup));

            // GroupBy keeps groups in first-appearance order and items in source order, so groups
            // stay alphabetical and newest first. For example, games A on day 3, B on day 1 and A
            // on day 5 give A: day 5, day 3, then B: day 1.
            GamesGrouped.ReplaceRange(sortedList);
        }

        #endregion
    }
}
