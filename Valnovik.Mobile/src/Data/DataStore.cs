/*
 * Opens the app's SQLite database through sqlite-net's async connection, with the file at the
 * platform's default location. It can also empty every table while keeping the schema.
 */
using System.Threading.Tasks;
using SQLite;
using Valnovik.Mobile.PlatformServices;
using Xamarin.Forms;
using System;

namespace Valnovik.Mobile.Data
{
	public class DataStore : SQLiteAsyncConnection
	{
		public DataStore(string databasePath, bool storeDateTimeAsTicks)
			: base(databasePath, storeDateTimeAsTicks)
		{
		}

		/// <summary>
		/// Resolves the path through the platform IFileIO service and creates its folder first, so
		/// opening does not fail on a missing directory.
		/// </summary>
		public static DataStore Create()
		{
			var fileIO = DependencyService.Get<IFileIO>();

			var databasePath = fileIO.GetDefaultFilePath(Files.Database);
			var directory = fileIO.GetPath(databasePath);
			fileIO.CreateDirectoryIfNotExists(directory);

			return new DataStore(databasePath, false);
		}

		private class TableData
		{
			public string tbl_name { get; set; }
		}


		public static async Task Reset()
		{
			var dataStore=	DataStore.Create();

			await dataStore.RunInTransactionAsync(conn =>
			{
				 var tables = conn.Query<TableData>("SELECT tbl_name FROM sqlite_master WHERE TYPE = 'table'");

				foreach (var table in tables)
				{
					// Closing brackets in the name are doubled so the bracket-quoted identifier
					// stays intact; only rows are deleted, and the tables remain.
					conn.Execute($"DELETE FROM [{table.tbl_name?.Replace("]", "]]")}]");
				}
			});
		}
	}
}
