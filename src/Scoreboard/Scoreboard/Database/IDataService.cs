/*
 * Declares the asynchronous operations for storing, changing, removing and listing game results,
 * player names and game names.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Scoreboard.Database
{
    // data services interface
    public interface IDataService
    {
        Task AddOrUpdateGameResult(GameResult gameResult);
        Task<IEnumerable<GameResult>> GetGameResults();
        /// <summary>
        /// The params array lets one call add several players by name.
        /// </summary>
        Task AddPlayers(params string[] names);
        Task UpdatePlayer(PlayerName player);
        Task RemovePlayer(PlayerName player);
        Task<IEnumerable<PlayerName>> GetPlayerNames();
        Task AddGameName(string name);
        Task UpdateGameName(GameName name);
        Task RemoveGameName(GameName name);
        Task<IEnumerable<GameName>> GetGameNames();
    }
}
