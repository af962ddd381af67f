/*
 * Reads and clears local application tables. VW_TEAMVIEW maps rows of the VW_TEAMVIEW view. Its
 * SelectBy joins a condition for each non-null argument with AND, runs the query on the given
 * database and maps the rows back to objects. The nested static classes under CustomQueries each
 * wipe or trim a group of tables through AppDb.Instance.DB, inside a transaction the caller owns,
 * deleting dependent rows before the rows they refer to. Each statement's result is checked at
 * once; a failure is logged and its exception rethrown, so later statements in that method don't
 * run and committing or rolling back is left to the caller.
 */
using System;
using System.Data;

using Velrovo.Platform.Data;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;

using Velrovo.UniConnect.Logging;
using static Velrovo.IXNERO.Resources.Const;

namespace Velrovo.IXNERO.DataLayer
{
    #region views
    /// <summary>
    /// Row shape of the VW_TEAMVIEW view; each DataMap attribute declares the DbType of its column.
    /// String columns start as empty strings, so a value the mapping never sets reads as "" rather
    /// than null.
    /// </summary>
    [DataMappedClass("VW_TEAMVIEW")]
    public class VW_TEAMVIEW : IDataHolder
    {
        #region mapped data
        [DataMap(DbType.Int32)]
        public int TEAMVIEWID { get; set; }
        [DataMap(DbType.Int32)]
        public int ACCOUNTID { get; set; }
        [DataMap(DbType.Int32)]
        public int PERSONID { get; set; }
        [DataMap(DbType.String)]
        public string GENDER { get; set; } = "";
        [DataMap(DbType.String)]
        public string TITLE { get; set; } = "";
        [DataMap(DbType.String)]
        public string ABBREVIATION { get; set; } = "";
        [DataMap(DbType.String)]
        public string FIRSTNAME { get; set; } = "";
        [DataMap(DbType.String)]
        public string LASTNAME { get; set; } = "";
        [DataMap(DbType.Int64)]
        public long BIRTHDAY { get; set; }
        [DataMap(DbType.String)]
        public string INTERNALNUMBER { get; set; } = "";
        [DataMap(DbType.String)]
        public string EXTERNALNUMBER { get; set; } = "";
        [DataMap(DbType.String)]
        public string FAXNUMBER { get; set; } = "";
        [DataMap(DbType.String)]
        public string MAIL { get; set; } = "";
        [DataMap(DbType.String)]
        public string AVATAR { get; set; } = "";
        [DataMap(DbType.String)]
        public string CHATID { get; set; } = "";
        [DataMap(DbType.String)]
        public string CHATDOMAIN { get; set; } = "";
        [DataMap(DbType.String)]
        public string GROUPS { get; set; } = "";
        /// <summary>
        /// SelectBy filters on this column with 1 unless the caller passes valid explicitly as
        /// null.
        /// </summary>
        [DataMap(DbType.Int32)]
        public int VALID { get; set; }
        [DataMap(DbType.Int32)]
        public int EMPLOYEE { get; set; }
        [DataMap(DbType.String)]
        public string COMPANYNUMBER { get; set; } = "";
        [DataMap(DbType.String)]
        public string COMPANYNAME { get; set; } = "";
        [DataMap(DbType.Int32)]
        public int FAVORITE { get; set; }
        /// <summary>
        /// The null-forgiving default leaves this array null until a value is assigned, unlike the
        /// string columns above.
        /// </summary>
        [DataMap(DbType.Binary)]
        public byte[] AVATARIMAGE { get; set; } = default!;
        [DataMap(DbType.String)]
        public string MOBILENUMBER { get; set; } = "";
        [DataMap(DbType.String)]
        public string LOCATION { get; set; } = "";
        [DataMap(DbType.Int32)]
        public int TEAMVIEW_GROUPID { get; set; }
        [DataMap(DbType.String)]
        public string GROUPNAME { get; set; } = "";
        [DataMap(DbType.Int32)]
        public int VISIBLE { get; set; }
        #endregion
        /// <summary>
        /// Returns the view rows that match every non-null argument, combined with AND. A null
        /// argument adds no condition. An empty string is not null, so it does add one and matches
        /// only empty values. Because valid defaults to 1, callers get only rows with VALID = 1
        /// unless they pass null for it. The database and the optional transaction come from the
        /// caller, unlike the CustomQueries methods, which always use AppDb.Instance.DB.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<VW_TEAMVIEW> SelectBy(IDatabase database
                                                                        , int? teamviewid = null
                                                                        , int? accountid = null
                                                                        , int? personid = null
                                                                        , string? gender = null
                                                                        , string? title = null
                                                                        , string? abbreviation = null!
                                                                        , string? firstname = null!
                                                                        , string? lastname = null!
                                                                        , long? birthday = null
                                                                        , string? internalnumber = null!
                                                                        , string? externalnumber = null!
                                                                        , string? faxnumber = null!
                                                                        , string? mail = null!
                                                                        , string? avatar = null!
                                                                        , string? chatid = null!
                                                                        , string? chatdomain = null!
                                                                        , string? groups = null!
                                                                        , int? employee = null
                                                                        , string? companynumber = null!
                                                                        , string? companyname = null!
                                                                        , int? favorite = null
                                                                        , byte[]? avatarimage = null!
                                                                        , string? mobilenumber = null!
                                                                        , string? location = null!
                                                                        , int? teamview_groupid = null
                                                                        , string? groupname = null!
                                                                        , int? visible = null
                                                                        , int? valid = 1
                                                                        , IDbTransaction? transaction = null
                                                                        )
        {
            // Checked before any SQL is built, since every later step calls into database.
            Validate.IsNotNull(nameof(database), database, nameof(SelectBy));

            // Collects the condition text. Each appended piece ends with " AND ", except the VALID
            // one, which is always appended last.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // Each block below adds one equality condition per non-null argument, in a fixed
            // order; the order shapes only the text, not which rows match.
            if (teamviewid != null)
            {
                sb.Append("TEAMVIEWID = @TEAMVIEWID AND ");
            }
            if (accountid != null)
            {
                sb.Append("ACCOUNTID = @ACCOUNTID AND ");
            }
            if (personid != null)
            {
                sb.Append("PERSONID = @PERSONID AND ");
            }
            if (gender != null)
            {
                sb.Append("GENDER = @GENDER AND ");
            }
            if (title != null)
            {
                sb.Append("TITLE = @TITLE AND ");
            }
            if (abbreviation != null)
            {
                sb.Append("ABBREVIATION = @ABBREVIATION AND ");
            }
            if (firstname != null)
            {
                sb.Append("FIRSTNAME = @FIRSTNAME AND ");
            }
            if (lastname != null)
            {
                sb.Append("LASTNAME = @LASTNAME AND ");
            }
            // Compared as Int64 for exact equality, so the argument must be in the same form as
            // the stored BIRTHDAY value.
            if (birthday != null)
            {
                sb.Append("BIRTHDAY = @BIRTHDAY AND ");
            }
            if (internalnumber != null)
            {
                sb.Append("INTERNALNUMBER = @INTERNALNUMBER AND ");
            }
            if (externalnumber != null)
            {
                sb.Append("EXTERNALNUMBER = @EXTERNALNUMBER AND ");
            }
            if (faxnumber != null)
            {
                sb.Append("FAXNUMBER = @FAXNUMBER AND ");
            }
            if (mail != null)
            {
                sb.Append("MAIL = @MAIL AND ");
            }
            if (avatar != null)
            {
                sb.Append("AVATAR = @AVATAR AND ");
            }
            if (chatid != null)
            {
                sb.Append("CHATID = @CHATID AND ");
            }
            if (chatdomain != null)
            {
                sb.Append("CHATDOMAIN = @CHATDOMAIN AND ");
            }
            if (groups != null)
            {
                sb.Append("GROUPS = @GROUPS AND ");
            }
            if (employee != null)
            {
                sb.Append("EMPLOYEE = @EMPLOYEE AND ");
            }
            if (companynumber != null)
            {
                sb.Append("COMPANYNUMBER = @COMPANYNUMBER AND ");
            }
            if (companyname != null)
            {
                sb.Append("COMPANYNAME = @COMPANYNAME AND ");
            }
            if (favorite != null)
            {
                sb.Append("FAVORITE = @FAVORITE AND ");
            }
            // A byte array filter compares the whole AVATARIMAGE value for equality, not a part of
            // it.
            if (avatarimage != null)
            {
                sb.Append("AVATARIMAGE = @AVATARIMAGE AND ");
            }
            if (mobilenumber != null)
            {
                sb.Append("MOBILENUMBER = @MOBILENUMBER AND ");
            }
            if (location != null)
            {
                sb.Append("LOCATION = @LOCATION AND ");
            }
            if (teamview_groupid != null)
            {
                sb.Append("TEAMVIEW_GROUPID = @TEAMVIEW_GROUPID AND ");
            }
            if (groupname != null)
            {
                sb.Append("GROUPNAME = @GROUPNAME AND ");
            }
            if (visible != null)
            {
                sb.Append("VISIBLE = @VISIBLE AND ");
            }
            // VALID has no trailing AND, so when it is present the condition already ends cleanly
            // and the trim below does nothing.
            if (valid != null)
            {
                sb.Append("VALID = @VALID");
            }

            // Removes the dangling separator left when valid is null. Example: accountid = 3 with
            // valid = null gives "ACCOUNTID = @ACCOUNTID AND "; the five characters of " AND " are
            // cut, leaving "ACCOUNTID = @ACCOUNTID". With teamviewid = 5 and the default valid = 1
            // the text is "TEAMVIEWID = @TEAMVIEWID AND VALID = @VALID" and nothing is cut.
            if (sb.ToString().EndsWith(" AND "))
            {
                sb.Length -= 5;
            }

            // The condition text goes in with Where.NoneOrCustom; if every argument is null it is
            // an empty string. The parameter list is flat triples of name, DbType and value. It
            // always holds all 28 parameters, including those for null arguments that the
            // condition never references. SuccessOrThrow turns a failed query into an exception
            // before the rows are mapped to VW_TEAMVIEW objects.
            return
                database.SqlSelect<VW_TEAMVIEW>
                (
                    Where.NoneOrCustom,
                    sb.ToString(),
                    database.GetParameters(new object[] {  "@TEAMVIEWID", DbType.Int32, teamviewid 
                                                            , "@ACCOUNTID", DbType.Int32, accountid 
                                                            , "@PERSONID", DbType.Int32, personid 
                                                            , "@GENDER", DbType.String, gender 
                                                            , "@TITLE", DbType.String, title 
                                                            , "@ABBREVIATION", DbType.String, abbreviation 
                                                            , "@FIRSTNAME", DbType.String, firstname 
                                                            , "@LASTNAME", DbType.String, lastname 
                                                            , "@BIRTHDAY", DbType.Int64, birthday 
                                                            , "@INTERNALNUMBER", DbType.String, internalnumber 
                                                            , "@EXTERNALNUMBER", DbType.String, externalnumber 
                                                            , "@FAXNUMBER", DbType.String, faxnumber 
                                                            , "@MAIL", DbType.String, mail 
                                                            , "@AVATAR", DbType.String, avatar 
                                                            , "@CHATID", DbType.String, chatid 
                                                            , "@CHATDOMAIN", DbType.String, chatdomain 
                                                            , "@GROUPS", DbType.String, groups 
                                                            , "@EMPLOYEE", DbType.Int32, employee 
                                                            , "@COMPANYNUMBER", DbType.String, companynumber 
                                                            , "@COMPANYNAME", DbType.String, companyname 
                                                            , "@FAVORITE", DbType.Int32, favorite 
                                                            , "@AVATARIMAGE", DbType.Binary, avatarimage 
                                                            , "@MOBILENUMBER", DbType.String, mobilenumber 
                                                            , "@LOCATION", DbType.String, location 
                                                            , "@TEAMVIEW_GROUPID", DbType.Int32, teamview_groupid 
                                                            , "@GROUPNAME", DbType.String, groupname 
                                                            , "@VISIBLE", DbType.Int32, visible 
                                                            , "@VALID", DbType.Int32, valid 
                                                            }), "" 
                )
                .Execute(null, transaction).SuccessOrThrow()
                .MappedData<VW_TEAMVIEW>();
        }
        public VW_TEAMVIEW() {}
    }
    #endregion

    #region custom queries
    /// <summary>
    /// Groups raw maintenance statements by table family. None of them return data; each runs its
    /// statements inside the transaction it is given.
    /// </summary>
    public static class CustomQueries
    {
        #region TEAMVIEW-Table
        public static class TEAMVIEW
        {
            /// <summary>
            /// Empties the team view tables in three statements. The transaction is used with
            /// AppDb.Instance.DB, so it must belong to that database's connection. The link table
            /// TEAMVIEW__TEAMVIEW_GROUP goes first, then the groups, then the entries, so no link
            /// rows are left pointing at deleted rows.
            /// </summary>
            public static void DeleteTeamview(IDbTransaction dbTransaction)
            {
                Validate.IsNotNull(nameof(dbTransaction), dbTransaction, nameof(DeleteTeamview));

                // On failure the exception is logged and rethrown, so the remaining deletes do not
                // run. Whatever earlier statements did stays pending in the caller's transaction.
                QueryResult result = AppDb.Instance.DB.Execute("DELETE FROM TEAMVIEW__TEAMVIEW_GROUP", null, dbTransaction);
                if (!result.Success)
                {
                    Log.Error("Error erasing TEAMVIEW__TEAMVIEW_GROUP.", exception: result.Exception!, tag: Tag.APP, method: nameof(DeleteTeamview));
                    throw result.Exception!;
                }

                // Runs only after the link rows are gone, so no remaining link row refers to a
                // deleted group.
                result = AppDb.Instance.DB.Execute("DELETE FROM TEAMVIEW_GROUP", null, dbTransaction);
                if (!result.Success)
                {
                    Log.Error("Error erasing TEAMVIEW_GROUP.", exception: result.Exception!, tag: Tag.APP, method: nameof(DeleteTeamview));
                    throw result.Exception!;
                }

                result = AppDb.Instance.DB.Execute("DELETE FROM TEAMVIEW", null, dbTransaction);
                if (!result.Success)
                {
                    Log.Error("Error erasing TEAMVIEW.", exception: result.Exception!, tag: Tag.APP, method: nameof(DeleteTeamview));
                    throw result.Exception!;
                }
            }
        }
        #endregion

        #region CALLHISTORY-Table
        public static class CALLHISTORY
        {
            /// <summary>
            /// Clears all call history. CALLCONTACT rows, which carry a CALLHISTORYID, are removed
            /// before the CALLHISTORY rows they point to.
            /// </summary>
            public static void DeleteCallHistory(IDbTransaction dbTransaction)
            {
                Validate.IsNotNull(nameof(dbTransaction), dbTransaction, nameof(DeleteCallHistory));

                QueryResult result = AppDb.Instance.DB.Execute("DELETE FROM CALLCONTACT", null, dbTransaction);
                if (!result.Success)
                {
                    Log.Error("Error erasing CallContact.", exception: result.Exception!, tag: Tag.APP, method: nameof(DeleteCallHistory));
                    throw result.Exception!;
                }

                result = AppDb.Instance.DB.Execute("DELETE FROM CALLHISTORY", null, dbTransaction);
                if (!result.Success)
                {
                    Log.Error("Error erasing CallHistory.", exception: result.Exception!, tag: Tag.APP, method: nameof(DeleteCallHistory));
                    throw result.Exception!;
                }
            }

            /// <summary>
            /// Removes calls whose STARTTIME_TS is strictly earlier than olderThan, compared as
            /// DateTime ticks in an Int64. Example: with olderThan at tick 1000, a call starting at
            /// tick 999 is deleted and one starting at exactly 1000 is kept. Only the raw tick
            /// count is compared; the Kind of olderThan is not looked at.
            /// </summary>
            public static void DeleteOldEntries(IDbTransaction dbTransaction, DateTime olderThan)
            {
                Validate.IsNotNull(nameof(dbTransaction), dbTransaction, nameof(DeleteOldEntries));

                var parameters = AppDb.Instance.DB.GetParameters(new object[] {  "@oldestTimestamp", DbType.Int64 , olderThan.Ticks });

                // Must run before the CALLHISTORY delete. It finds its rows through a subquery on
                // CALLHISTORY, which would no longer return the old IDs once those rows were gone,
                // leaving their contacts behind.
                QueryResult result = AppDb.Instance.DB.Execute("DELETE FROM CALLCONTACT WHERE CALLHISTORYID IN (SELECT CALLHISTORYID FROM CALLHISTORY where STARTTIME_TS < @oldestTimestamp)", parameters, dbTransaction);
                if (!result.Success)
                {
                    Log.Error("Error deleting CALLCONTACT.", exception: result.Exception!, tag: Tag.APP, method: nameof(DeleteOldEntries));
                    throw result.Exception!;
                }

                // Reuses the same parameter set, so both statements apply the same cutoff and act
                // on the same calls.
                result = AppDb.Instance.DB.Execute("DELETE FROM CALLHISTORY where STARTTIME_TS < @oldestTimestamp", parameters, dbTransaction);
                if (!result.Success)
                {
                    Log.Error("Error deleting CALLHISTORY.", exception: result.Exception!, tag: Tag.APP, method: nameof(DeleteOldEntries));
                    throw result.Exception!;
                }
            }
        }
        #endregion

        #region SETTING-Table
        public static class SETTING
        {
            /// <summary>
            /// Resets settings while always keeping the row named by the lowered CROWNAPI_CONFIG64
            /// constant. deleteAll chooses between removing every other row and a softer reset that
            /// keeps rows the server supplies. Because the kept name is lowered, it matches a NAME
            /// stored in lowercase, or one in any case only if the database compares
            /// case-insensitively.
            /// </summary>
            public static void DeleteSettings(IDbTransaction dbTransaction, bool deleteAll)
            {
                Validate.IsNotNull(nameof(dbTransaction), dbTransaction, nameof(DeleteSettings));

                // The NOT IN list has a single parameter, so exactly one name is protected from
                // the deletes.
                var parameters = AppDb.Instance.DB.GetParameters(new object[] { "@keepName", DbType.String, SettingNames.CrownAPI.CROWNAPI_CONFIG64.ToLower() });

                if (deleteAll)
                {
                    // alles bis auf die nötigen einstellungen löschen (CROWN etc. soll gleich bleiben)
                    QueryResult result = AppDb.Instance.DB.Execute("DELETE FROM SETTING WHERE NAME NOT IN (@keepName)", parameters, dbTransaction);
                    if (!result.Success)
                    {
                        Log.Error("Error erasing Setting.", exception: result.Exception!, tag: Tag.APP, method: nameof(DeleteSettings));
                        throw result.Exception!;
                    }
                }
                else
                {
                    // hier: alle löschen, die keinen server-wert haben, bei den übrigen mit server-default den lokalen wert auf NULL setzen
                    QueryResult result = AppDb.Instance.DB.Execute("DELETE FROM SETTING WHERE SERVERVALUE IS NULL AND SERVERDEFAULT IS NULL AND NAME NOT IN (@keepName)", parameters, dbTransaction);
                    if (!result.Success)
                    {
                        Log.Error("Error erasing Setting.", exception: result.Exception!, tag: Tag.APP, method: nameof(DeleteSettings));
                        throw result.Exception!;
                    }
                    // Runs after the delete. Rows still present that have a SERVERDEFAULT lose
                    // their local VALUE. Example: a row with SERVERVALUE set and no SERVERDEFAULT
                    // survives the delete and keeps its VALUE. A row with SERVERDEFAULT set
                    // survives and has VALUE set to NULL. A row with neither is deleted unless it
                    // is the kept name.
                    result = AppDb.Instance.DB.Execute("UPDATE SETTING SET VALUE=NULL WHERE SERVERDEFAULT IS NOT NULL", null, dbTransaction);
                    if (!result.Success)
                    {
                        Log.Error("Error restoring serverdefaults.", exception: result.Exception!, tag: Tag.APP, method: nameof(DeleteSettings));
                        throw result.Exception!;
                    }
                }
            }

            /// <summary>
            /// Deletes every setting whose NAME ends in .x, .y, .w or .h. In LIKE the dot is
            /// literal and % matches any prefix, so any setting with one of these endings is
            /// removed, whatever it stores. The rest of the SETTING table is untouched.
            /// </summary>
            public static void ResetWindowPositions(IDbTransaction dbTransaction)
            {
                Validate.IsNotNull(nameof(dbTransaction), dbTransaction, nameof(ResetWindowPositions));

                //delete window position entries, all following name patterns are used: *.x, *.y, *.w, *.h
                QueryResult result = AppDb.Instance.DB.Execute("DELETE FROM SETTING WHERE NAME LIKE '%.x' OR NAME LIKE '%.y' OR NAME LIKE '%.w' OR NAME LIKE '%.h'", null, dbTransaction);
                if (!result.Success)
                {
                    Log.Error("Error erasing Setting.", exception: result.Exception!, tag: Tag.APP, method: nameof(ResetWindowPositions));
                    throw result.Exception!;
                }
            }
        }
        #endregion

        #region OUTLOOKCACHE-Table
        public static class OUTLOOKCACHE
        {
            /// <summary>
            /// Clears OUTLOOKCACHE_NUMBER before OUTLOOKCACHE, the same child-first order as the
            /// other wipes, so no number rows are left without their cache entry.
            /// </summary>
            public static void DeleteOutlookCache(IDbTransaction dbTransaction)
            {
                Validate.IsNotNull(nameof(dbTransaction), dbTransaction, nameof(DeleteOutlookCache));

                QueryResult result = AppDb.Instance.DB.Execute("DELETE FROM OUTLOOKCACHE_NUMBER", null, dbTransaction);
                if (!result.Success)
                {
                    Log.Error("Error erasing outlookcache_number.", exception: result.Exception!, tag: Tag.APP, method: nameof(DeleteOutlookCache));
                    throw result.Exception!;
                }

                result = AppDb.Instance.DB.Execute("DELETE FROM OUTLOOKCACHE", null, dbTransaction);
                if (!result.Success)
                {
                    Log.Error("Error erasing outlookcache.", exception: result.Exception!, tag: Tag.APP, method: nameof(DeleteOutlookCache));
                    throw result.Exception!;
                }
            }
        }
        #endregion

        #region PROVISIONING-Table
        public static class PROVISIONING
        {
            /// <summary>
            /// Deletes all ACCOUNT rows and then all PROVISIONING rows in the caller's transaction.
            /// If the ACCOUNT delete fails, the method throws before PROVISIONING is touched.
            /// </summary>
            public static void DeleteProvisioning(IDbTransaction dbTransaction)
            {
                Validate.IsNotNull(nameof(dbTransaction), dbTransaction, nameof(DeleteProvisioning));

                QueryResult result = AppDb.Instance.DB.Execute("DELETE FROM ACCOUNT", null, dbTransaction);
                if (!result.Success)
                {
                    Log.Error("Error erasing ACCOUNT-table;", exception: result.Exception!, tag: Tag.APP, method: nameof(DeleteProvisioning));
                    throw result.Exception!;
                }
                result = AppDb.Instance.DB.Execute("DELETE FROM PROVISIONING", null, dbTransaction);
                if (!result.Success)
                {
                    Log.Error("Error erasing PROVISIONING-table;", exception: result.Exception!, tag: Tag.APP, method: nameof(DeleteProvisioning));
                    throw result.Exception!;
                }
            }
        }
        #endregion
    }
    #endregion
}
