/*
 * Asynchronous layer over one GameDatabase: each method runs its SQLite work on a thread-pool task
 * via Task.Run. The add and update methods for game and player names ignore blank input and skip
 * names already stored, comparing case-insensitively after trimming the new value. Removals and
 * game-result saves pass straight through to the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Scoreboard.Database
{
    public class DataService : IDataService
    {
		private readonly GameDatabase database;

		public DataService()
        {
			// Each DataService opens its own connection and makes sure the tables exist.
			this.database = new GameDatabase();
        }

		public Task AddGameName(string name)
        {
			return Task.Run(() =>
			{
				if (string.IsNullOrWhiteSpace(name))
					return;

				var allItems = database.GetItems<GameName>();
				string findItem = name.Trim().ToLowerInvariant();

				// Stored names are only lowercased, while the new one is also trimmed: adding "
				// chess " when "Chess" exists finds "chess" and saves nothing. Otherwise the
				// untrimmed name is saved.
				if (allItems.Any(arg => arg.Name.ToLowerInvariant() == findItem))
					return;

				database.SaveItem(new GameName { Name = name });
			});
		}

		public Task AddOrUpdateGameResult(GameResult gameResult)
        {
			return Task.Run(() =>
			{
				database.SaveItem(gameResult);
			});
		}

		public Task AddPlayers(params string[] names)
        {
			return Task.Run(() =>
			{
				var current = database.GetItems<PlayerName>().ToList();

				foreach (var name in names)
				{
					if (string.IsNullOrWhiteSpace(name))
						continue;

					string findItem = name.Trim().ToLowerInvariant();

					if (current.Any(arg => arg.Name.ToLowerInvariant() == findItem))
						continue;

					var player = new PlayerName { Name = name };

					database.SaveItem(player);

					// Adding the new player to the local list also skips duplicates within one
					// call: ("Ann", "ann") saves only "Ann".
					current.Add(player);
				}
			});
		}

		public Task<IEnumerable<GameName>> GetGameNames()
        {
			return Task.Run(() =>
			{
				return database.GetItems<GameName>();
			});
		}

		public Task<IEnumerable<GameResult>> GetGameResults()
        {
			return Task.Run(() =>
			{
				return database.GetGameResultsByDate();
			});
		}

		public Task<IEnumerable<PlayerName>> GetPlayerNames()
        {
			return Task.Run(() =>
			{
				return database.GetItems<PlayerName>();
			});
		}

		public Task RemoveGameName(GameName name)
        {
			return Task.Run(() =>
			{
				database.DeleteItem(name);
			});
		}

		public Task RemovePlayer(PlayerName player)
        {
			return Task.Run(() =>
			{
				database.DeleteItem(player);
			});
		}

		public Task UpdateGameName(GameName name)
        {
			return Task.Run(() =>
			{
				var newName = name.Name;

				if (string.IsNullOrWhiteSpace(newName))
					return;

				var allItems = database.GetItems<GameName>();
				string findItem = newName.Trim().ToLowerInvariant();

				// The record's own stored name is in this list too, so any save whose name matches
				// an existing entry, including itself, is skipped.
				if (allItems.Any(arg => arg.Name.ToLowerInvariant() == findItem))
					return;

				database.SaveItem(name);
			});
		}

		public Task UpdatePlayer(PlayerName player)
		{
			return Task.Run(() =>
			{
				var newName = player.Name;

				if (string.IsNullOrWhiteSpace(newName))
					return;

				var allItems = database.GetItems<PlayerName>();
				string findItem = newName.Trim().ToLowerInvariant();

				if (allItems.Any(arg => arg.Name.ToLowerInvariant() == findItem))
					return;

				database.SaveItem(player);
			});
		}
	}
}
