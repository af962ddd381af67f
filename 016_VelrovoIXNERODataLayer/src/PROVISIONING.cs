/*
 * Reads and writes rows of the PROVISIONING table through the IDatabase statement builders.
 * SelectPrimary fetches one row by its key, and SelectBy builds an AND-joined equality filter from
 * whichever arguments are non-null. Both selects pass their result through SuccessOrThrow, while
 * the write methods return the QueryResult as it comes. Every write method uses the instance
 * itself as the value source, and all of them except Insert find the row through Where.Primary.
 * Delete and Undelete are the same update as Update, run after VALID is set to 0 or 1, which is
 * the column SelectBy filters on by default.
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
    /// Maps this class onto the PROVISIONING table. Each mapped property below is one column, and
    /// PROVISIONINGID is the key used by every Where.Primary statement.
    /// </summary>
    [DataMappedClass("PROVISIONING")]
    public class PROVISIONING : IDataHolder
    {
        /// <summary>
        /// The key travels to the query on a fresh instance whose other properties keep their
        /// defaults. FirstOrDefault yields null when no row has that key, so callers must check for
        /// null.
        /// </summary>
        public static PROVISIONING SelectPrimary(IDatabase database, int provisioningid, IDbTransaction transaction = null)
        {
            Validate.IsNotNull(nameof(database), database, nameof(SelectPrimary));
            Validate.IsGreaterThanZero(nameof(provisioningid), provisioningid, nameof(SelectPrimary));

            return database.SqlSelect<PROVISIONING>(Where.Primary, ""
            ).Execute(new PROVISIONING()
            {
                PROVISIONINGID = provisioningid,
            }, transaction).SuccessOrThrow().MappedData<PROVISIONING>().FirstOrDefault();
        }

        /// <summary>
        /// Every non-null argument adds an equality test, and the tests are joined with AND. By
        /// default activeData is 1, so soft-deleted rows are left out unless the caller passes null or
        /// 0.
        /// </summary>
        public static IEnumerable<PROVISIONING> SelectBy(IDatabase database, string uuid = null, string server = null, string lastxml = null, long? checksum = null, string alias = null, string pepper = null, string salt = null, string hotdeskingid = null, int? autoconnect = null, int? personid = null, int? activeData = 1, IDbTransaction transaction = null)
        {
            Validate.IsNotNull(nameof(database), database, nameof(SelectBy));

            // Clauses are appended in a fixed order, and each ends in " AND " except the VALID
            // clause, which always comes last. Because a null argument adds no test, SelectBy
            // cannot pick rows whose column holds NULL, such as an unset HOTDESKINGID or PERSONID.
            StringBuilder where = new StringBuilder();
            if (uuid != null) { where.Append("UUID = @UUID AND "); }
            if (server != null) { where.Append("SERVER = @SERVER AND "); }
            if (lastxml != null) { where.Append("LASTXML = @LASTXML AND "); }
            if (checksum != null) { where.Append("CHECKSUM = @CHECKSUM AND "); }
            if (alias != null) { where.Append("ALIAS = @ALIAS AND "); }
            if (pepper != null) { where.Append("PEPPER = @PEPPER AND "); }
            if (salt != null) { where.Append("SALT = @SALT AND "); }
            if (hotdeskingid != null) { where.Append("HOTDESKINGID = @HOTDESKINGID AND "); }
            if (autoconnect != null) { where.Append("AUTOCONNECT = @AUTOCONNECT AND "); }
            if (personid != null) { where.Append("PERSONID = @PERSONID AND "); }
            // With the default activeData of 1 and a uuid of "a", the filter reads "UUID = @UUID
            // AND VALID = @VALID". It ends in "@VALID", so the trim below leaves it alone.
            if (activeData != null) { where.Append("VALID = @VALID"); }

            // When activeData is null, the last clause still ends in " AND ", and cutting 5 characters
            // removes it. For example, "UUID = @UUID AND " becomes "UUID = @UUID". With every
            // argument null the filter stays empty.
            if (where.ToString().EndsWith(" AND "))
            {
                where.Length -= 5;
            }

            // All eleven parameters are sent on every call, including those whose clause was
            // skipped, so each placeholder name above must match its entry here. CHECKSUM goes as
            // Int64 to fit the long property.
            return
                database.SqlSelect<PROVISIONING>(
                  Where.NoneOrCustom
                , where.ToString()
                , database.GetParameters(
                  "@UUID", DbType.String, uuid
                , "@SERVER", DbType.String, server
                , "@LASTXML", DbType.String, lastxml
                , "@CHECKSUM", DbType.Int64, checksum
                , "@ALIAS", DbType.String, alias
                , "@PEPPER", DbType.String, pepper
                , "@SALT", DbType.String, salt
                , "@HOTDESKINGID", DbType.String, hotdeskingid
                , "@AUTOCONNECT", DbType.Int32, autoconnect
                , "@PERSONID", DbType.Int32, personid
                , "@VALID", DbType.Int32, activeData
                )
                ).Execute(transaction:transaction).SuccessOrThrow().MappedData<PROVISIONING>();
        }

        /// <summary>
        /// Where.Primary finds the row by this value in Update, Erase, Delete and Undelete, so it
        /// must hold an existing row's key before any of them is called. A new instance starts at
        /// 0.
        /// </summary>
        [DataMap(DbType.Int32)]
        [DataMapPK(SequenceType = SequenceType.ReturnInsertedId)]
        public int PROVISIONINGID { get; set; }
        [DataMap(DbType.String)]
        public string UUID { get; set; } = "";
        [DataMap(DbType.String)]
        public string SERVER { get; set; } = "";
        [DataMap(DbType.String)]
        public string LASTXML { get; set; } = "";
        [DataMap(DbType.Int64)]
        public long CHECKSUM { get; set; }
        [DataMap(DbType.String)]
        public string ALIAS { get; set; } = "";
        [DataMap(DbType.String)]
        public string PEPPER { get; set; } = "";
        [DataMap(DbType.String)]
        public string SALT { get; set; } = "";
        /// <summary>
        /// Unlike the other strings, HOTDESKINGID has no "" default and stays null on a new
        /// instance. PERSONID below is nullable as well.
        /// </summary>
        [DataMap(DbType.String)]
        public string HOTDESKINGID { get; set; }
        [DataMap(DbType.Int32)]
        public int AUTOCONNECT { get; set; } = 1;
        [DataMap(DbType.Int32)]
        public int? PERSONID { get; set; }
        [DataMap(DbType.DateTime)]
        public DateTime CREATED { get; set; } = DateTime.MinValue;
        [DataMap(DbType.DateTime)]
        public DateTime MODIFIED { get; set; } = DateTime.MinValue;
        /// <summary>
        /// A value of 1 marks an active row and 0 a soft-deleted one. Delete and Undelete change
        /// only this value before their update.
        /// </summary>
        [DataMap(DbType.Int32)]
        public int VALID { get; set; } = 1;

        /// <summary>
        /// Unlike the selects, the result does not pass through SuccessOrThrow, so a failed insert
        /// shows only in the returned QueryResult.
        /// </summary>
        public QueryResult Insert(IDatabase database, IDbTransaction transaction = null)
        {
            Validate.IsNotNull(nameof(database), database, nameof(Insert));

            return
                database.SqlInsert<PROVISIONING>(
                ).Execute(
                    this
                  , transaction
                );
        }

        /// <summary>
        /// Delete and Undelete run this same update after setting VALID, so Update also writes
        /// whatever VALID the instance holds. An instance read before a Delete still holds 1.
        /// </summary>
        public QueryResult Update(IDatabase database, IDbTransaction transaction = null)
        {
            Validate.IsNotNull(nameof(database), database, nameof(Update));

            return
                database.SqlUpdate<PROVISIONING>(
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

            return
                database.SqlDelete<PROVISIONING>(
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

            // VALID changes on the instance before the update and is not reset if the QueryResult
            // reports failure, so the object can then differ from its row.
            this.VALID = 0;

            return
                database.SqlUpdate<PROVISIONING>(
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

            this.VALID = 1;

            return
                database.SqlUpdate<PROVISIONING>(
                  Where.Primary
                , ""
                ).Execute(
                    this
                  , transaction
                );
        }

    }
}
