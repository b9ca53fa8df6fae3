/*
 * Persists a scoreboard's state and preferences in a key-value settings store: four players' names
 * and scores, the current player and round, whether a game is in progress and its name, auto-save
 * switches, ad removal, and counts of games started and finished. Every property reads straight
 * from the store through AppSettings on each get and writes back on each set. No value is cached
 * in the object, so every instance sees the same data. Setters raise a change notification for
 * listeners only when the store's write call returns true. Current gives a shared, lazily created
 * instance.
 */
namespace Scoreboard
{
    using System.Collections.Generic;
    using MvvmHelpers;
    using Plugin.Settings.Abstractions;

    /// <summary>
    /// Persistent application settings. All settings are laid out the same exact way with getters
    /// and setters.
    /// </summary>
    public class Settings : BaseViewModel
    {
        /// <summary>
        /// Backing field for Current; it stays null until Current is first read.
        /// </summary>
        static Settings settings;
        /// <summary>
        /// Creates the instance on first access and returns that same one afterwards, so every
        /// binding that uses Current gets notifications from one object.
        /// </summary>
        public static Settings Current => settings ?? (settings = new Settings());
        /// <summary>
        /// Public, so other instances can be made; they read and write the same store, but each
        /// raises change notifications only for setters called on itself.
        /// </summary>
        public Settings()
        {

        }

        /// <summary>
        /// Computed on every read from IAPAdRemoval; setting IAPAdRemoval raises a notification
        /// named IAPAdRemoval, not ShowAds.
        /// </summary>
        public bool ShowAds => !this.IAPAdRemoval;

        #region Setting Constants
        /// <summary>
        /// Store keys under which each value is saved. If a key string is changed, values saved
        /// under the old key are no longer read, so that setting starts again from its default.
        /// </summary>
        private const string Player1NameKey = "player1name";
        private const string Player2NameKey = "player2name";
        private const string Player3NameKey = "player3name";
        private const string Player4NameKey = "player4name";

        private const string Player1ScoreKey = "player1score";
        private const string Player2ScoreKey = "player2score";
        private const string Player3ScoreKey = "player3score";
        private const string Player4ScoreKey = "player4score";

        private const string CurrentPlayerKey = "currentplayer";
        private const string RoundKey = "currentround";

        private const string GameInProgressKey = "gameinprogress";
        private const string GameNameKey = "gamename";

        private const string AutoSavePlayersKey = "auto_players";
        private const string AutoSaveGamesKey = "auto_games";

        private const string IAPAdRemovalKey = "iap_ad_removal";

        private const string GamesStartedKey = "games_started";
        private const string GamesFinishedKey = "games_finished";


        /// <summary>
        /// Values returned when nothing is stored under the matching key, such as on first run. The
        /// type of each default also picks which typed GetValueOrDefault overload is called.
        /// </summary>
        private static readonly string Player1NameDefault = string.Empty;
        private static readonly string Player2NameDefault = string.Empty;
        private static readonly string Player3NameDefault = string.Empty;
        private static readonly string Player4NameDefault = string.Empty;

        private static readonly double Player1ScoreDefault = 0;
        private static readonly double Player2ScoreDefault = 0;
        private static readonly double Player3ScoreDefault = 0;
        private static readonly double Player4ScoreDefault = 0;

        private static readonly int CurrentPlayerDefault = 0;
        /// <summary>
        /// Rounds read as 1 until a round is first saved, while the current player reads as 0.
        /// </summary>
        private static readonly int RoundDefault = 1;

        private static readonly bool GameInProgressDefault = false;
        private static readonly string GameNameDefault = string.Empty;

        private static readonly bool AutoSavePlayersDefault = true;
        private static readonly bool AutoSaveGamesDefault = true;

        private static readonly bool IAPAdRemovalDefault = false;

        private static readonly int GamesStartedDefault = 0;
        private static readonly int GamesFinishedDefault = 0;
        #endregion


        public bool IAPAdRemoval
        {
            // Returns false until a true value has been stored.
            get { return AppSettings.GetValueOrDefault(IAPAdRemovalKey, IAPAdRemovalDefault); }
            set
            {
                // OnPropertyChanged takes the property name from the calling member, so a new
                // property copied from this setter pattern needs no name argument. The
                // notification is skipped when AddOrUpdateValue returns false.
                if (AppSettings.AddOrUpdateValue(IAPAdRemovalKey, value))
                    OnPropertyChanged();
            }
        }

        public bool AutoSaveGames
        {
            get { return AppSettings.GetValueOrDefault(AutoSaveGamesKey, AutoSaveGamesDefault); }
            set
            {
                if (AppSettings.AddOrUpdateValue(AutoSaveGamesKey, value))
                    OnPropertyChanged();
            }
        }
        public bool AutoSavePlayers
        {
            get { return AppSettings.GetValueOrDefault(AutoSavePlayersKey, AutoSavePlayersDefault); }
            set
            {
                if (AppSettings.AddOrUpdateValue(AutoSavePlayersKey, value))
                    OnPropertyChanged();
            }
        }


        public string GameName
        {
            get { return AppSettings.GetValueOrDefault(GameNameKey, GameNameDefault); }
            set
            {
                if (AppSettings.AddOrUpdateValue(GameNameKey, value))
                    OnPropertyChanged();
            }
        }

        public int GamesFinished
        {
            // Counters are not incremented inside the class. GamesFinished++ reads the stored
            // value, say 4, and the setter writes 5 back under the key.
            get { return AppSettings.GetValueOrDefault(GamesFinishedKey, GamesFinishedDefault); }
            set
            {
                if (AppSettings.AddOrUpdateValue(GamesFinishedKey, value))
                    OnPropertyChanged();
            }
        }
        public int GamesStarted
        {
            get { return AppSettings.GetValueOrDefault(GamesStartedKey, GamesStartedDefault); }
            set
            {
                if (AppSettings.AddOrUpdateValue(GamesStartedKey, value))
                    OnPropertyChanged();
            }
        }

        public int CurrentPlayer
        {
            get { return AppSettings.GetValueOrDefault(CurrentPlayerKey, CurrentPlayerDefault); }
            set
            {
                if (AppSettings.AddOrUpdateValue(CurrentPlayerKey, value))
                    OnPropertyChanged();
            }
        }
        public int CurrentRound
        {
            // Example: on a fresh install this returns 1. After CurrentRound = 3 it returns 3,
            // also from a new Settings instance, because the value sits in the store.
            get { return AppSettings.GetValueOrDefault(RoundKey, RoundDefault); }
            set
            {
                if (AppSettings.AddOrUpdateValue(RoundKey, value))
                    OnPropertyChanged();
            }
        }
        public bool GameInProgress
        {
            get { return AppSettings.GetValueOrDefault(GameInProgressKey, GameInProgressDefault); }
            set
            {
                if (AppSettings.AddOrUpdateValue(GameInProgressKey, value))
                    OnPropertyChanged();
            }
        }

        public string Player1Name
        {
            // Names default to empty text, so an unnamed player reads as string.Empty rather than
            // null.
            get { return AppSettings.GetValueOrDefault(Player1NameKey, Player1NameDefault); }
            set
            {
                if (AppSettings.AddOrUpdateValue(Player1NameKey, value))
                    OnPropertyChanged();
            }
        }
        public double Player1Score
        {
            // Scores are stored as double, so fractional points are kept; a player with no saved
            // score reads 0.
            get { return AppSettings.GetValueOrDefault(Player1ScoreKey, Player1ScoreDefault); }
            set
            {
                if (AppSettings.AddOrUpdateValue(Player1ScoreKey, value))
                    OnPropertyChanged();
            }
        }

        public string Player2Name
        {
            get { return AppSettings.GetValueOrDefault(Player2NameKey, Player2NameDefault); }
            set
            {
                if (AppSettings.AddOrUpdateValue(Player2NameKey, value))
                    OnPropertyChanged();
            }
        }
        public double Player2Score
        {
            get { return AppSettings.GetValueOrDefault(Player2ScoreKey, Player2ScoreDefault); }
            set
            {
                if (AppSettings.AddOrUpdateValue(Player2ScoreKey, value))
                    OnPropertyChanged();
            }
        }

        public string Player3Name
        {
            get { return AppSettings.GetValueOrDefault(Player3NameKey, Player3NameDefault); }
            set
            {
                if (AppSettings.AddOrUpdateValue(Player3NameKey, value))
                    OnPropertyChanged();
            }
        }
        public double Player3Score
        {
            get { return AppSettings.GetValueOrDefault(Player3ScoreKey, Player3ScoreDefault); }
            set
            {
                if (AppSettings.AddOrUpdateValue(Player3ScoreKey, value))
                    OnPropertyChanged();
            }
        }

        public string Player4Name
        {
            get { return AppSettings.GetValueOrDefault(Player4NameKey, Player4NameDefault); }
            set
            {
                if (AppSettings.AddOrUpdateValue(Player4NameKey, value))
                    OnPropertyChanged();
            }
        }
        public double Player4Score
        {
            get { return AppSettings.GetValueOrDefault(Player4ScoreKey, Player4ScoreDefault); }
            set
            {
                if (AppSettings.AddOrUpdateValue(Player4ScoreKey, value))
                    OnPropertyChanged();
            }
        }


        private static ISettings AppSettings
        {
            // Resolved again on each access rather than held in a field; every property goes
            // through here to reach the platform settings store.
            get { return Plugin.Settings.CrossSettings.Current; }
        }

    }
}
