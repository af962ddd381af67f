/*
 * Reads and writes rows of the TEAMVIEW contact table, keyed by TEAMVIEWID through Where.Primary.
 * SelectPrimary loads one contact, and SelectBy joins an equality test for each non-null argument
 * with AND, 24 possible clauses in all. Both selects pass their result through SuccessOrThrow.
 * Insert and Update send this instance's property values. Erase removes the row, while Delete and
 * Undelete only set VALID to 0 or 1 and then run the same update as Update. With its default valid
 * of 1, SelectBy leaves out soft-deleted contacts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Velrovo.Platform.Data;
using Velrovo.Platform.Toolbox;

namespace Velrovo.IXNERO.DataLayer
{
    /// <summary>
    /// Maps this class onto the TEAMVIEW contact table. TEAMVIEWID is the key for all Where.Primary
    /// statements.
    /// </summary>
    [DataMappedClass("TEAMVIEW")]
    public class TEAMVIEW : IDataHolder
    {
        /// <summary>
        /// Only TEAMVIEWID is set on the fresh instance used for the query. The method returns null
        /// when no contact has that key.
        /// </summary>
        public static TEAMVIEW SelectPrimary(IDatabase database, int teamviewid, IDbTransaction transaction = null)
        {
            Validate.IsNotNull(nameof(database), database, nameof(SelectPrimary));
            Validate.IsGreaterThanZero(nameof(teamviewid), teamviewid, nameof(SelectPrimary));

            return database.SqlSelect<TEAMVIEW>(Where.Primary, ""
            ).Execute(new TEAMVIEW()
            {
                TEAMVIEWID = teamviewid,
            }, transaction).SuccessOrThrow().MappedData<TEAMVIEW>().FirstOrDefault();
        }

        public static IEnumerable<TEAMVIEW> SelectBy(IDatabase database, int? accountid = null, int? personid = null, string gender = null, string title = null, string abbreviation = null, string firstname = null, string lastname = null, string internalnumber = null, string externalnumber = null, string faxnumber = null, string mail = null, string avatar = null, string chatid = null, string chatdomain = null, string groups = null, int? employee = null, string companynumber = null, string companyname = null, int? favorite = null, byte[] avatarimage = null, string mobilenumber = null, string location = null, int? visible = null, int? valid = 1, IDbTransaction transaction = null)
        {
            Validate.IsNotNull(nameof(database), database, nameof(SelectBy));

            // Clauses follow the argument order, and each ends in " AND " except the VALID clause,
            // which is always last. A null argument means no test on that column, so columns that
            // hold NULL cannot be matched through SelectBy.
            StringBuilder where = new StringBuilder();
            if (accountid != null) { where.Append("ACCOUNTID = @ACCOUNTID AND "); }
            if (personid != null) { where.Append("PERSONID = @PERSONID AND "); }
            if (gender != null) { where.Append("GENDER = @GENDER AND "); }
            if (title != null) { where.Append("TITLE = @TITLE AND "); }
            if (abbreviation != null) { where.Append("ABBREVIATION = @ABBREVIATION AND "); }
            if (firstname != null) { where.Append("FIRSTNAME = @FIRSTNAME AND "); }
            if (lastname != null) { where.Append("LASTNAME = @LASTNAME AND "); }
            if (internalnumber != null) { where.Append("INTERNALNUMBER = @INTERNALNUMBER AND "); }
            if (externalnumber != null) { where.Append("EXTERNALNUMBER = @EXTERNALNUMBER AND "); }
            if (faxnumber != null) { where.Append("FAXNUMBER = @FAXNUMBER AND "); }
            if (mail != null) { where.Append("MAIL = @MAIL AND "); }
            if (avatar != null) { where.Append("AVATAR = @AVATAR AND "); }
            if (chatid != null) { where.Append("CHATID = @CHATID AND "); }
            if (chatdomain != null) { where.Append("CHATDOMAIN = @CHATDOMAIN AND "); }
            if (groups != null) { where.Append("GROUPS = @GROUPS AND "); }
            if (employee != null) { where.Append("EMPLOYEE = @EMPLOYEE AND "); }
            if (companynumber != null) { where.Append("COMPANYNUMBER = @COMPANYNUMBER AND "); }
            if (companyname != null) { where.Append("COMPANYNAME = @COMPANYNAME AND "); }
            if (favorite != null) { where.Append("FAVORITE = @FAVORITE AND "); }
            // The binary parameter is tested with plain equality, so a row matches only if its
            // stored bytes are identical to the array passed in.
            if (avatarimage != null) { where.Append("AVATARIMAGE = @AVATARIMAGE AND "); }
            if (mobilenumber != null) { where.Append("MOBILENUMBER = @MOBILENUMBER AND "); }
            if (location != null) { where.Append("LOCATION = @LOCATION AND "); }
            // Unlike valid, visible defaults to null, so hidden and shown contacts are both
            // returned unless the caller passes a value.
            if (visible != null) { where.Append("VISIBLE = @VISIBLE AND "); }
            // With lastname "b" and valid left at 1, the filter reads "LASTNAME = @LASTNAME AND
            // VALID = @VALID" and needs no trim. With valid set to null, the trailing " AND "
            // after the lastname clause is cut off below.
            if (valid != null) { where.Append("VALID = @VALID"); }

            if (where.ToString().EndsWith(" AND "))
            {
                where.Length -= 5;
            }

            // All 24 parameters are sent on every call, including those whose clause was skipped,
            // so each placeholder above needs a matching name here. AVATARIMAGE is the only one
            // sent as Binary.
            return
                database.SqlSelect<TEAMVIEW>(
                  Where.NoneOrCustom
                , where.ToString()
                , database.GetParameters(
                  "@ACCOUNTID", DbType.Int32, accountid
                , "@PERSONID", DbType.Int32, personid
                , "@GENDER", DbType.String, gender
                , "@TITLE", DbType.String, title
                , "@ABBREVIATION", DbType.String, abbreviation
                , "@FIRSTNAME", DbType.String, firstname
                , "@LASTNAME", DbType.String, lastname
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
                , "@VISIBLE", DbType.Int32, visible
                , "@VALID", DbType.Int32, valid
                )
                ).Execute(transaction:transaction).SuccessOrThrow().MappedData<TEAMVIEW>();
        }

        /// <summary>
        /// Update, Erase, Delete and Undelete find their row only through this key via
        /// Where.Primary. A new instance holds 0.
        /// </summary>
        [DataMap(DbType.Int32)]
        [DataMapPK(SequenceType = SequenceType.ReturnInsertedId)]
        public int TEAMVIEWID { get; set; }
        [DataMap(DbType.Int32)]
        [DataMapFK(nameof(TEAMVIEW), nameof(TEAMVIEW.ACCOUNTID))]
        public int ACCOUNTID { get; set; }
        /// <summary>
        /// PERSONID, EMPLOYEE, FAVORITE and VISIBLE are non-nullable ints that default to 0, so a
        /// contact inserted without setting them is matched by a filter of 0.
        /// </summary>
        [DataMap(DbType.Int32)]
        public int PERSONID { get; set; }
        [DataMap(DbType.Int32)]
        public int EMPLOYEE { get; set; }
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
        /// <summary>
        /// BIRTHDAY is written and read like the other columns but has no filter in SelectBy.
        /// </summary>
        [DataMap(DbType.DateTime)]
        public DateTime BIRTHDAY { get; set; } = DateTime.MinValue;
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
        [DataMap(DbType.String)]
        public string COMPANYNUMBER { get; set; } = "";
        [DataMap(DbType.String)]
        public string COMPANYNAME { get; set; } = "";
        [DataMap(DbType.Int32)]
        public int FAVORITE { get; set; }
        /// <summary>
        /// AVATARIMAGE has no default, so it stays null on a new instance until an image is
        /// assigned.
        /// </summary>
        [DataMap(DbType.Binary)]
        public byte[] AVATARIMAGE { get; set; }
        [DataMap(DbType.String)]
        public string MOBILENUMBER { get; set; } = "";
        [DataMap(DbType.String)]
        public string LOCATION { get; set; } = "";
        [DataMap(DbType.Int32)]
        public int VISIBLE { get; set; }
        [DataMap(DbType.DateTime)]
        public DateTime CREATED { get; set; } = DateTime.MinValue;
        [DataMap(DbType.DateTime)]
        public DateTime MODIFIED { get; set; } = DateTime.MinValue;
        [DataMap(DbType.Int32)]
        public int VALID { get; set; } = 1;

        /// <summary>
        /// The QueryResult comes back without SuccessOrThrow, so a failed insert shows only in the
        /// returned value.
        /// </summary>
        public QueryResult Insert(IDatabase database, IDbTransaction transaction = null)
        {
            Validate.IsNotNull(nameof(database), database, nameof(Insert));

            return
                database.SqlInsert<TEAMVIEW>(
                ).Execute(
                    this
                  , transaction
                );
        }

        /// <summary>
        /// Delete and Undelete send this same update after changing VALID, so Update writes
        /// whatever VALID the instance holds.
        /// </summary>
        public QueryResult Update(IDatabase database, IDbTransaction transaction = null)
        {
            Validate.IsNotNull(nameof(database), database, nameof(Update));

            return
                database.SqlUpdate<TEAMVIEW>(
                  Where.Primary
                , ""
                ).Execute(
                    this
                  , transaction
                );
        }

        // removes the entire row, no undelete possible!
        public QueryResult Erase(IDatabase database, IDbTransaction transaction = null)
        {
            Validate.IsNotNull(nameof(database), database, nameof(Erase));

            // Unlike Delete, this does not touch VALID. The instance keeps all its values after
            // the row is gone.
            return
                database.SqlDelete<TEAMVIEW>(
                  Where.Primary
                , ""
                ).Execute(
                    this
                  , transaction
                );
        }

        // mark as deleted, undelete possible through below method
        public QueryResult Delete(IDatabase database, IDbTransaction transaction = null)
        {
            Validate.IsNotNull(nameof(database), database, nameof(Delete));

            // VALID is set on the instance before the update runs and stays 0 even if the
            // QueryResult reports failure.
            this.VALID = 0;

            return
                database.SqlUpdate<TEAMVIEW>(
                  Where.Primary
                , ""
                ).Execute(
                    this
                  , transaction
                );
        }

        // revert removal of above method
        public QueryResult Undelete(IDatabase database, IDbTransaction transaction = null)
        {
            Validate.IsNotNull(nameof(database), database, nameof(Undelete));

            // Once this update succeeds, the contact appears again in SelectBy results that use
            // the default valid of 1.
            this.VALID = 1;

            return
                database.SqlUpdate<TEAMVIEW>(
                  Where.Primary
                , ""
                ).Execute(
                    this
                  , transaction
                );
        }

    }
}
