/*
 * Reads and writes rows of the SETTING table, where each row is tied to a provisioning profile
 * through PROVISIONINGID. The selects and the write methods follow the same pattern as
 * PROVISIONING: the key comes from SETTINGID through Where.Primary, SelectBy builds a filter from
 * the non-null arguments, and soft deletion flips VALID before a normal update.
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
    /// Maps this class onto the SETTING table. Each row is one named value, and PROVISIONINGID
    /// links it to a profile. SETTINGID is the key for all Where.Primary statements.
    /// </summary>
    [DataMappedClass("SETTING")]
    public class SETTING : IDataHolder
    {
        /// <summary>
        /// A fresh instance carries only SETTINGID into the query. The method returns null when no
        /// row matches.
        /// </summary>
        public static SETTING SelectPrimary(IDatabase database, int settingid, IDbTransaction transaction = null)
        {
            Validate.IsNotNull(nameof(database), database, nameof(SelectPrimary));
            Validate.IsGreaterThanZero(nameof(settingid), settingid, nameof(SelectPrimary));

            return database.SqlSelect<SETTING>(Where.Primary, ""
            ).Execute(new SETTING()
            {
                SETTINGID = settingid,
            }, transaction).SuccessOrThrow().MappedData<SETTING>().FirstOrDefault();
        }

        public static IEnumerable<SETTING> SelectBy(IDatabase database, int? provisioningid = null, string name = null, string value = null, string servervalue = null, string serverdefault = null, int? valid = 1, IDbTransaction transaction = null)
        {
            Validate.IsNotNull(nameof(database), database, nameof(SelectBy));

            // Each non-null argument adds a clause ending in " AND ", and the VALID clause comes
            // last without one. For example, SelectBy(db, name: "x", valid: null) builds "NAME =
            // @NAME AND ", and the trim below cuts it to "NAME = @NAME". When every argument is
            // null, the filter is an empty string.
            StringBuilder where = new StringBuilder();
            if (provisioningid != null) { where.Append("PROVISIONINGID = @PROVISIONINGID AND "); }
            if (name != null) { where.Append("NAME = @NAME AND "); }
            if (value != null) { where.Append("VALUE = @VALUE AND "); }
            if (servervalue != null) { where.Append("SERVERVALUE = @SERVERVALUE AND "); }
            if (serverdefault != null) { where.Append("SERVERDEFAULT = @SERVERDEFAULT AND "); }
            if (valid != null) { where.Append("VALID = @VALID"); }

            if (where.ToString().EndsWith(" AND "))
            {
                where.Length -= 5;
            }

            // All six parameters are sent whether or not their clause was added, so each
            // placeholder must match its name here.
            return
                database.SqlSelect<SETTING>(
                  Where.NoneOrCustom
                , where.ToString()
                , database.GetParameters(
                  "@PROVISIONINGID", DbType.Int32, provisioningid
                , "@NAME", DbType.String, name
                , "@VALUE", DbType.String, value
                , "@SERVERVALUE", DbType.String, servervalue
                , "@SERVERDEFAULT", DbType.String, serverdefault
                , "@VALID", DbType.Int32, valid
                )
                ).Execute(transaction:transaction).SuccessOrThrow().MappedData<SETTING>();
        }

        [DataMap(DbType.Int32)]
        [DataMapPK(SequenceType = SequenceType.ReturnInsertedId)]
        public int SETTINGID { get; set; }
        /// <summary>
        /// This property is nullable, and a null provisioningid argument adds no test. SelectBy
        /// therefore cannot list only the settings that have no profile.
        /// </summary>
        [DataMap(DbType.Int32)]
        public int? PROVISIONINGID { get; set; }
        [DataMap(DbType.String)]
        public string NAME { get; set; } = "";
        [DataMap(DbType.String)]
        public string VALUE { get; set; } = "";
        /// <summary>
        /// SERVERVALUE and SERVERDEFAULT have no "" default, unlike NAME and VALUE, so they stay
        /// null on a new instance.
        /// </summary>
        [DataMap(DbType.String)]
        public string SERVERVALUE { get; set; }
        [DataMap(DbType.String)]
        public string SERVERDEFAULT { get; set; }
        [DataMap(DbType.DateTime)]
        public DateTime CREATED { get; set; } = DateTime.MinValue;
        [DataMap(DbType.DateTime)]
        public DateTime MODIFIED { get; set; } = DateTime.MinValue;
        [DataMap(DbType.Int32)]
        public int VALID { get; set; } = 1;

        /// <summary>
        /// The QueryResult comes back without SuccessOrThrow, so the caller must check it for
        /// failure.
        /// </summary>
        public QueryResult Insert(IDatabase database, IDbTransaction transaction = null)
        {
            Validate.IsNotNull(nameof(database), database, nameof(Insert));

            return
                database.SqlInsert<SETTING>(
                ).Execute(
                    this
                  , transaction
                );
        }

        /// <summary>
        /// Delete and Undelete reuse this update after setting VALID, so Update writes the VALID
        /// this instance currently holds.
        /// </summary>
        public QueryResult Update(IDatabase database, IDbTransaction transaction = null)
        {
            Validate.IsNotNull(nameof(database), database, nameof(Update));

            return
                database.SqlUpdate<SETTING>(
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
                database.SqlDelete<SETTING>(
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

            // The instance keeps VALID = 0 even if the returned QueryResult reports failure.
            this.VALID = 0;

            return
                database.SqlUpdate<SETTING>(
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
                database.SqlUpdate<SETTING>(
                  Where.Primary
                , ""
                ).Execute(
                    this
                  , transaction
                );
        }

    }
}
