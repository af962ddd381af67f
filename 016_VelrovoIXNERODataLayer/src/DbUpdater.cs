/*
 * Brings a SQLite schema up to date by running numbered upgrade scripts, where script[i] moves the
 * stored version from i to i + 1. The current version is read from the DB_VERSION table, which is
 * created at version 0 if it is absent. Each remaining script then runs statement by statement,
 * and the new version is written after each script. A failing statement ends the run with a
 * DataException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Velrovo.IXNERO.Resources;
using Velrovo.Platform.Data;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;

namespace Velrovo.IXNERO.DataLayer
{
    internal static class DbUpdater
    {
        /// <summary>
        /// Example: with stored version 2 and five scripts, script[2], script[3] and script[4] run
        /// and version 5 is recorded. A stored version at or beyond script.Length runs nothing and
        /// only logs.
        /// </summary>
        public static void UpdateToCurrentVersion(IDatabase database, string[] script)
        {
            QueryResult res = null;
            // Get the current database version
            int startedWithVersion = GetDBVersionNumber(database);
            int newVersion = startedWithVersion;

            // Run the update statements up to the current version
            // If one of the statements fail, throw an exception
            for (int i = startedWithVersion; i < script.Length; i++)
            {
                int cmdCount = 0;
                string dbScript = script[i];

                // Statements must be separated by a semicolon followed by CRLF. For example,
                // "A;\r\nB;\r\n" yields "A" and "B", but statements split only by LF stay as one.
                List<string> cmds = GetUpdateScript(dbScript, ";\r\n").Where(s => !string.IsNullOrEmpty(s)).ToList();


                // Any stops at the first failing statement. cmdCount then holds that statement's
                // 1-based position and res holds its result, and both are reported in the
                // exception.
                if (cmds.Any(s =>
                    {
                        cmdCount++;
                        res = database.Execute(s);
                        return !res.Success;
                    }))
                {
                    throw new DataException($"Error updating Database to Version [{i}] in statement [{cmdCount}]", res.Exception);
                }

                // The version is recorded after each finished script, so a later failure leaves
                // earlier scripts counted and the next call starts at the failed one.
                var v = new DB_VERSION
                {
                    Version = i + 1
                };
                newVersion = v.Version;
                res = database.SqlUpdate<DB_VERSION>().Execute(v);
            }
            Log.Info($"Database upgrade succeeded: startedWithVersion={startedWithVersion}; newVersion={newVersion};", null, Tag.DBVerUpd);
        }

        private static int GetDBVersionNumber(IDatabase database)
        {
            int dbVersion = 0;
            // Determine if the DB_Version table exists and if not then create it and set the version to 0
            QueryResult res =
                database.ExecuteScalar("select count(*) from sqlite_master where name=\"DB_VERSION\"");
            if (res.Success)
            {
                // When the table is missing, it is created and seeded with version 0, and 0 is
                // returned, so every script will run.
                if (Convert.ToInt32(res.SingleFieldResult) == 0)
                {
                    res = database.Execute("Create table DB_VERSION(VERSION integer);");
                    if (res.Success)
                    {
                        var v = new DB_VERSION
                        {
                            Version = 0
                        };
                        database.SqlInsert<DB_VERSION>().Execute(v);
                    }
                    else
                    {
                        throw new InvalidOperationException("Cannot create table DB_VERSION.", res.Exception);
                    }
                }
                else
                {
                    // else determine the version number from the current database
                    res = database.SqlSelect<DB_VERSION>().Execute();
                    // First throws if the table exists but holds no row.
                    dbVersion = res.MappedData<DB_VERSION>().First().Version;
                }
            }
            else
            {
                throw new VersionNotFoundException("Could not determine existence of DB_VERSION. Exception = " + res.Exception?.Message + "; Stacktrace = " + res.Exception?.StackTrace );
            }

            return dbVersion;
        }

        private static IEnumerable<string> GetUpdateScript(string script, string seperator)
        {
            return script.Split(new[] { seperator }, System.StringSplitOptions.RemoveEmptyEntries).Where(s =>
                    !string.IsNullOrWhiteSpace(s.Trim())).Select(s =>
                    s.Trim());
        }
    }
}
