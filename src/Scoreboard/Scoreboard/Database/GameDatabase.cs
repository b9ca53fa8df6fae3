/*
 * Synchronous SQLite access to game results, game names and player names, with one connection per
 * instance. Generic helpers read, save, delete and clear the table of any IBusinessEntity type,
 * and SaveItem picks insert or update from the Id.
 */
using System;
using SQLite;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.IO;

namespace Scoreboard.Database
{
	public class GameDatabase
	{
		const string location = "scoreboard.db3";

		public GameDatabase()
		{
			Root = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // Opens scoreboard.db3 under the personal folder; every new instance reassigns the
            // static Root.
            Connection = new SQLiteConnection(Path.Combine(Root, location), true);
			Connection.CreateTable<GameResult>();
			Connection.CreateTable<GameName>();
			Connection.CreateTable<PlayerName>();
		}

        public static string Root {get; set;}

		SQLiteConnection Connection
		{
			get;
		}

		public IEnumerable<T> GetItems<T>() where T : IBusinessEntity, new()
		{
			return Connection.Table<T>().Select(i => i);
		}

		public IEnumerable<GameResult> GetGameResultsByDate()
        {
			return Connection.Table<GameResult>().OrderBy(i => i.FinishDate);
        }

		public T GetItem<T>(int id) where T : IBusinessEntity, new()
		{
			return Connection.Table<T>().Where(i => i.Id == id).FirstOrDefault();
		}

		public int SaveItem<T>(T item) where T : IBusinessEntity
		{
			// A nonzero Id means the row already exists; zero means new, and Insert lets the
			// auto-increment key assign it.
			if (item.Id != 0)
			{
				Connection.Update(item);
				return item.Id;
			}
			else
			{
				return Connection.Insert(item);
			}
		}

		public void SaveItems<T>(IEnumerable<T> items) where T: IBusinessEntity
		{
			// All saves share one transaction and are committed together.
			Connection.BeginTransaction();

			foreach (var item in items)
			{
				SaveItem(item);
			}

			Connection.Commit();
		}

		public int DeleteItem<T>(T item) where T: IBusinessEntity, new()
		{
			return Connection.Delete(item);
		}

		public int DeleteItem<T>(int id) where T: IBusinessEntity, new()
		{
			return Connection.Delete<T>(id);
		}

		public void ClearTable<T>() where T: IBusinessEntity, new()
		{
			// Relies on the table being named after the entity type.
			Connection.Execute($"delete from \"{typeof(T).Name}\"");
		}
	}
}
