using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;

using Velrovo.Platform.Data;
using Velrovo.Platform.Data.Sqlite;

namespace Velrovo.IXNERO.ChatBase.Data;

/// <summary>
/// Base for SQLite stores: the constructor opens the file and brings its schema up to the script
/// count before any derived code runs, so a derived constructor body always sees an upgraded
/// Context.
/// </summary>
public abstract class DatabaseContext
{
    /// <summary>
    /// Maximale Anzahl von Wiederholungsversuchen.
    /// </summary>
    private const uint _maxRetryCount = 2;

    /// <summary>
    /// Die aktuelle Datenbank-Verbindung.
    /// </summary>
    protected SqliteDb Context;

    /// <summary>
    /// Initialisiert eine neue Instanz der <see cref="DatabaseContext" />-Klasse und stellt die Verbindung
    /// sowie die Aktualisierung der Datenbank bereit.
    /// </summary>
    /// <param name="filepath">Datenbankdatei, die vom Kontext initialisiert werden soll.</param>
    protected DatabaseContext(string filepath)
    {
        // Rejects null or empty paths before anything touches the file system, so a corrupt-file
        // delete can never be aimed at an empty path.
        ArgumentException.ThrowIfNullOrEmpty(filepath, nameof(filepath));
        // Calls the abstract GetUpdateScripts from the base constructor, so derived overrides must
        // not depend on fields set in the derived constructor.
        InitializeDatabase(filepath);
    }

    /// <summary>
    /// Gibt die Update-Skripte für die Datenbank zurück.
    /// </summary>
    /// <returns>Liste der Update-Skripte.</returns>
    protected abstract IReadOnlyList<string> GetUpdateScripts();

    /// <summary>
    /// Initialisiert die Datenbank, öffnet die Verbindung und führt Upgrades durch.
    /// </summary>
    protected void InitializeDatabase(string filepath)
    {
        // With a limit of 2, a corrupt file gets one delete and one fresh attempt; a second
        // failure of any kind throws.
        TryWithRetries(
            () =>
            {
                OpenConnection(filepath);
                UpgradeDatabase(GetUpdateScripts());
            },
            ex =>
            {
                // Matches SQLite's error text, so this recovery depends on the message wording
                // staying unchanged.
                if (ex.Message.Contains("file is encrypted or is not a database"))
                {
                    // Deletes the whole database, so all stored chats are lost; only the second
                    // attempt then creates an empty file.
                    HandleCorruptDatabase(filepath);
                    return true; // Retry after handling corrupt database.
                }

                return false; // No retry for other exceptions.
            });
    }

    /// <summary>
    /// Führt eine Aktion mit einem bestimmten Wiederholungsmechanismus aus.
    /// </summary>
    private static void TryWithRetries(Action action, Func<Exception, bool> onException)
    {
        // Counts failed attempts, not successes; the loop ends on the first successful action.
        var retryCount = 0u;

        while (retryCount < DatabaseContext._maxRetryCount)
            try
            {
                action();
                break;
            }
            catch (Exception ex)
            {
                retryCount++;

                // Throws when the handler declines or the limit is hit, so the error is always
                // wrapped, even on the first failure with no retry.
                if (!onException(ex) || retryCount >= DatabaseContext._maxRetryCount)
                    throw new InvalidOperationException(
                        "Error during database operation. Max retry attempts reached.", ex);
            }
    }

    /// <summary>
    /// Behandelt beschädigte Datenbankdateien, indem sie gelöscht werden.
    /// </summary>
    protected virtual void HandleCorruptDatabase(string filepath)
    {
        // Overridable so derived stores can keep the file or back it up instead of deleting it.
        File.Delete(filepath);
    }

    /// <summary>
    /// Verbindung zum SQLite-Datenbankserver herstellen.
    /// </summary>
    /// <param name="path">SQLite-Datenbankdatei, zu der eine Verbindung hergestellt werden soll.</param>
    private void OpenConnection(string path)
    {
        // WAL with NORMAL sync lets readers run during writes; the 30 passed as defaultQueryTimeout
        // decides how long a locked database is waited on before an error.
        Context = new SqliteDb(path, true, defaultQueryTimeout: 30)
        {
            Synchronous = "NORMAL",
            JournalMode = "WAL"
        };
    }

    /// <summary>
    /// Aktualisiert die Datenbank basierend auf den Update-Skripten.
    /// </summary>
    /// <param name="scripts">Liste von Datenbankskripten zur Aktualisierung.</param>
    private void UpgradeDatabase(IReadOnlyList<string> scripts)
    {
        // A store with no scripts leaves the file untouched and creates no DB_VERSION table.
        if (scripts == null || scripts.Count == 0)
            return;

        // The stored version is the count of applied scripts: version 2 with 5 scripts runs
        // scripts[2], [3] and [4]. Scripts must only be appended, never reordered or edited, or
        // existing files skip or repeat steps.
        for (var version = GetDatabaseVersion(); version < scripts.Count; version++)
            ApplyUpgradeScript(scripts[version], version);
    }

    /// <summary>
    /// Führt ein einzelnes Upgrade-Skript aus.
    /// </summary>
    private void ApplyUpgradeScript(string script, int version)
    {
        try
        {
            // Statements split only on ";" followed by CRLF, so a script saved with LF line
            // endings runs as one statement, and a semicolon at a line end inside a string literal
            // splits it.
            var statements = SplitScriptIntoStatements(script, ";\r\n");
            var executedStatementCount = 0;

            foreach (var statement in statements)
            {
                // Counted before execution so the error message names the failing statement
                // 1-based.
                executedStatementCount++;
                var result = Context.Execute(statement);

                if (!result.Success)
                    throw new InvalidOperationException(
                        $"Error applying script for version {version} at statement {executedStatementCount}.",
                        result.Exception);
            }

            // Written only after every statement of the script succeeded; there is no transaction,
            // so a failure midway leaves earlier statements applied and the script reruns in full
            // next time.
            UpdateDatabaseVersion(version + 1);
        }
        catch (Exception ex)
        {
            throw new InvalidOperationException($"Failed to update database to version {version}.", ex);
        }
    }

    /// <summary>
    /// Ruft die aktuelle Datenbankversion ab.
    /// </summary>
    private int GetDatabaseVersion()
    {
        try
        {
            // Checks the catalog instead of selecting directly, so a fresh file is told apart from
            // a query error.
            var result = Context.ExecuteScalar("SELECT count(*) FROM sqlite_master WHERE name='DB_VERSION'");
            if (!result.Success)
                throw new InvalidOperationException("Failed to query database version table.", result.Exception);

            if (Convert.ToInt32(result.SingleFieldResult) == 0)
                return CreateVersionTable();

            var versionHolder = Context.SqlSelect<Entities.ChatDbVersionDataHolder>()
                .Execute()
                .MappedData<Entities.ChatDbVersionDataHolder>()
                .FirstOrDefault();

            // An existing table with no row counts as version 0, so every script runs again.
            return versionHolder?.Version ?? 0;
        }
        catch (Exception ex)
        {
            throw new InvalidOperationException("Failed to retrieve database version.", ex);
        }
    }

    /// <summary>
    /// Erstellt eine neue DB_VERSION-Tabelle, wenn sie nicht existiert.
    /// </summary>
    private int CreateVersionTable()
    {
        try
        {
            // The result of Execute is not checked here; a failure shows only through the insert
            // or later reads.
            Context.Execute("CREATE TABLE DB_VERSION (VERSION INTEGER);");

            var versionHolder = new Entities.ChatDbVersionDataHolder { Version = 0 };
            // Exactly one row is inserted; UpdateDatabaseVersion relies on this single row.
            Context.SqlInsert<Entities.ChatDbVersionDataHolder>().Execute(versionHolder);
            return 0;
        }
        catch (Exception ex)
        {
            throw new InvalidOperationException("Failed to create DB_VERSION table.", ex);
        }
    }

    /// <summary>
    /// Aktualisiert die Datenbankversion in der DB_VERSION-Tabelle.
    /// </summary>
    private void UpdateDatabaseVersion(int newVersion)
    {
        try
        {
            var versionHolder = new Entities.ChatDbVersionDataHolder { Version = newVersion };
            var result = Context.SqlUpdate<Entities.ChatDbVersionDataHolder>().Execute(versionHolder);

            if (!result.Success)
                throw new InvalidOperationException($"Failed to update database version to {newVersion}.",
                    result.Exception);
        }
        catch (Exception ex)
        {
            throw new InvalidOperationException($"Error updating database version to {newVersion}.", ex);
        }
    }

    /// <summary>
    /// Teilt ein Skript in einzelne SQL-Anweisungen auf.
    /// </summary>
    private static IEnumerable<string> SplitScriptIntoStatements(string script, string separator)
    {
        // Empty and whitespace-only pieces are dropped, so a trailing separator adds no empty
        // statement.
        return script
            .Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries)
            .Select(statement => statement.Trim())
            .Where(statement => !string.IsNullOrWhiteSpace(statement));
    }
}
