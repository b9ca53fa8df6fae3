/*
 * One finished game stored as a table row: game name, up to four players with their scores, the
 * round count and the UTC finish time.
 */
using System;
using SQLite;

namespace Scoreboard.Database
{
	public class GameResult : BusinessEntityBase
    {
		public int NumberOfRounds { get; set; } = 1;

		public string GameName { get; set; } = string.Empty;

		public string Player1Name { get; set; } = string.Empty;

		public string Player2Name { get; set; } = string.Empty;

		public string Player3Name { get; set; } = string.Empty;

		public string Player4Name { get; set; } = string.Empty;

		public DateTime FinishDate { get; set; } = DateTime.UtcNow;

		public GameResult()
		{
		}

		public double Player1Score { get; set; }

		public double Player2Score { get; set; }

		public double Player3Score { get; set; }

		public double Player4Score { get; set; }

		/// <summary>
		/// Ignore keeps this computed key out of the table; a null GameName sorts as "UNKNOWN".
		/// </summary>
		[Ignore]
		public string SortName => GameName?.ToUpper().Trim() ?? "UNKNOWN";

		/// <summary>
		/// FinishDate is converted from UTC to local time before formatting.
		/// </summary>
		public string DisplayDate => $"{FinishDate.ToLocalTime().ToShortDateString()} {FinishDate.ToLocalTime().ToShortTimeString()}";
	}
}
