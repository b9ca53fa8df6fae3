/*
 * Gets past game results from the IDataService registered at startup and passes its task straight
 * back.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Scoreboard.Database;
using Xamarin.Forms;

namespace Scoreboard
{
	public static class Statistics
	{
		public static Task<IEnumerable<GameResult>> GetPastGames() => DependencyService.Get<IDataService>().GetGameResults();
	}
}
