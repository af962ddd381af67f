using System;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using Velrovo.Platform.Data;
using Velrovo.Platform.Toolbox;

namespace Velrovo.Platform.Data.Sqlite;

/// <summary>
/// <para>
/// Minimal Sqlite adapter for <see cref="IDatabase"/>.
/// </para>
/// </summary>
public class SqliteDb : IDatabase
{
	/// <summary>
	/// Connect string. Can be modified after initialization.
	/// </summary>
	public string ConnectString { get; set; } = "";

	/// <summary>
	/// DefaultQueryTimeout. Can be modified after initialization.
	/// </summary>
	public int DefaultQueryTimeout { get; set; } = 30; // in seconds

	/// <summary>
	/// SQLite synchronous mode. "OFF" is much faster, because SQLite does not wait for data to be written to disk.
	/// </summary>
	public string Synchronous { get; set; } = "OFF";

	/// <summary>
	/// SQLite journal mode.
	/// "MEMORY" is much faster, because the rollback journal is kept in memory instead of a file.
	/// </summary>
	public string JournalMode { get; set; } = "MEMORY";

	/// <summary>
	/// SqliteDb
	/// </summary>
	public SqliteDb() { }

	/// <summary>
	/// SqliteDb
	/// </summary>
	public SqliteDb(string dbFilename, bool createIfNotExists = false, int defaultQueryTimeout = 30, int defaultQueryCacheTime = 0, string password = "")
	{
		this.dbFilename = dbFilename;
		// FailIfMissing is the inverse of createIfNotExists, so without the flag opening a missing
		// file fails instead of silently creating an empty database.
		ConnectString = $"Data Source={dbFilename};FailIfMissing={(createIfNotExists ? "False" : "True")}";
		this.DefaultQueryTimeout = defaultQueryTimeout;
		this.DefaultQueryCacheTime = defaultQueryCacheTime;
		this.dbPassword = password;

		if (!File.Exists(dbFilename))
		{
			if (createIfNotExists)
			{
				// The file is created only by opening a connection; the password must be set
				// before Open so the new file is encrypted from the start.
				IDbConnection cn = new SQLiteConnection(ConnectString, parseViaFramework: true);
				// special case (cannot use SetPwd method, because db file does not exist)
				if (dbPassword != "")
					((SQLiteConnection)cn).SetPassword(dbPassword);

				cn.Open();
				cn.Close();
			}
			else
			{
				throw new FileNotFoundException($"SqliteDb() failed. \"{dbFilename}\" does not exist and \"createIfNotExists == false\".");
			}
		}
	}


	private readonly string dbFilename;
	private readonly string dbPassword; // default is "" (no password)

	/// <summary>
	/// DefaultQueryCacheTime
	/// </summary>
	public int DefaultQueryCacheTime { get; set; } // in minutes; 0 cache off

	/// <inheritdoc/>
	public long GetLastInsertedId(IDbConnection connection, IDbTransaction transaction)
	{
		// The command is built once and reused; only its connection and transaction are swapped
		// per call, so concurrent callers share one command object and are serialized by a lock.
		lock (lastInsertedLock)
		{
		if (lastInsertedCommand == null)
		{
			lastInsertedCommand = CreateCommand();
			lastInsertedCommand.CommandType = System.Data.CommandType.Text;
			lastInsertedCommand.CommandText = "SELECT LAST_INSERT_ROWID()";
		}

		lastInsertedCommand.Connection = connection;
		lastInsertedCommand.Transaction = transaction;

		// LAST_INSERT_ROWID is per connection, so the caller must pass the same connection that
		// did the insert, or the result is the wrong id.
		return Convert.ToInt64(lastInsertedCommand.ExecuteScalar());
		}
	}


	private IDbCommand lastInsertedCommand;
	private readonly object lastInsertedLock = new object();

	/// <inheritdoc/>
	public DateTime GetServerTimestamp()
		=> DateTime.Now;


	#region Framework

	/// <inheritdoc/>
	public virtual IDbConnection CreateConnection()
	{
		IDbConnection cn = new SQLiteConnection(ConnectString, parseViaFramework: true);

		if (dbPassword != "") // use SetPwd method
			((SQLiteConnection)cn).SetPassword(dbPassword);

		cn.Open();

		// Disable SQLite journal file -> much faster than writing to disk (I/O is slow and the app can dealt with errors like corrupted data)
		cn.Execute(this, $@"PRAGMA synchronous = {PragmaValue(Synchronous, nameof(Synchronous))}; PRAGMA journal_mode = {PragmaValue(JournalMode, nameof(JournalMode))};");

		return cn;
	}

	private static string PragmaValue(string value, string name)
	{
		foreach (char c in value ?? "")
		{
			if (!char.IsLetterOrDigit(c))
				throw new ArgumentException($"Invalid value for {name}.", name);
		}

		return value;
	}

	/// <inheritdoc/>
	public virtual IDbCommand CreateCommand()
		=> new SQLiteCommand();

	/// <inheritdoc/>
	public virtual IDataParameter CreateParameter()
		=> new SQLiteParameter();

	/// <inheritdoc/>
	public virtual IDataAdapter CreateDataAdapter(IDbCommand command)
	{
		Velrovo.Platform.Toolbox.Validate.IsTrue(nameof(command), command is SQLiteCommand, $"{nameof(CreateDataAdapter)}");
		return new SQLiteDataAdapter((SQLiteCommand)command);
	}

	#endregion
	#region Backup

	/// <inheritdoc/>
	public bool CanSnapshot => true;

	/// <summary>
	/// Snapshot
	/// </summary>
	public void Snapshot(string directory, bool withVacuum = true)
	{
		// create resulting directory, if not already exists
		Directory.CreateDirectory(directory);

		string dbFile = Path.Combine(directory, Path.GetFileName(dbFilename));
		using var currentDatabase = (SQLiteConnection)CreateConnection();
		using var targetDatabase = new SQLiteConnection($"Data Source={dbFile}");

		targetDatabase.Open();

		int pages = 5; // pages per step

		// Copies all pages (-1) in steps of 5 pages each; a null callback means no progress
		// reporting.
		currentDatabase.BackupDatabase(targetDatabase, "main", "main", -1, null, pages);

		// VACUUM runs on the copy only, compacting it without touching the live database.
		if (withVacuum)
		{
			using var command = targetDatabase.CreateCommand();
			command.CommandText = "VACUUM";
			command.ExecuteNonQuery();
		}
	}

	#endregion
}
