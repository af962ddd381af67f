using Velrovo.Platform.Data;
using Velrovo.Platform.Toolbox;
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using Velrovo.Platform.Logging;
using System.Text;
using Velrovo.IXNERO.Resources;

namespace Velrovo.IXNERO.DataLayer
{
    /// <summary>
    /// Maps the TEAMVIEW__TEAMVIEW_GROUP table, which links team views to groups. Each row pairs
    /// one TEAMVIEWID with one TEAMVIEW_GROUPID.
    /// </summary>
    [DataMappedClass("TEAMVIEW__TEAMVIEW_GROUP")]
    public class TEAMVIEW__TEAMVIEW_GROUP : IDataHolder
    {
        /// <summary>
        /// <para>Selects a TEAMVIEW__TEAMVIEW_GROUP object by the primary key specified.</para>
        /// </summary>
        /// <param name="teamview__teamview_groupid">Primary key (int).</param>
        /// <param name="transaction">A Transaction to enlist onto if inside existing transaction (optional).</param>
        /// 
        /// <returns>Instance of TEAMVIEW__TEAMVIEW_GROUP or null if not found.</returns>
        /// <exception cref="ArgumentNullException">Any parameter is null.</exception>
        /// <exception cref="ArgumentException">Invalid teamview__teamview_groupid (&ge;1).</exception>
        /// <exception cref="DataLayerException">Database error.</exception>
        public static TEAMVIEW__TEAMVIEW_GROUP SelectPrimary(IDatabase database, int teamview__teamview_groupid, IDbTransaction transaction = null)
        {
            Validate.IsNotNull(nameof(database), database, nameof(SelectPrimary));
            // Ids below 1 are rejected before any query is built, because keys start at 1.
            Validate.IsGreaterThanZero(nameof(teamview__teamview_groupid), teamview__teamview_groupid, nameof(SelectPrimary));
            // Only the key is set; the generated select matches on it, and the other fields keep
            // their defaults.
            var holder = new TEAMVIEW__TEAMVIEW_GROUP { TEAMVIEW__TEAMVIEW_GROUPID=teamview__teamview_groupid };
            var query = database.SqlSelect<TEAMVIEW__TEAMVIEW_GROUP>(Where.Primary);
            // A failed query throws here instead of returning an unsuccessful result.
            var qr = query.Execute(holder, transaction).SuccessOrThrow();
            // Returns null when no link row has this key.
            return qr.MappedData<TEAMVIEW__TEAMVIEW_GROUP>().FirstOrDefault();
        }

        /// <summary>
        /// <para>Selects one or more TEAMVIEW__TEAMVIEW_GROUP objects by values specified.</para>
        /// </summary>
        /// <param name="teamviewid">Column TEAMVIEWID (int) or null.</param>
        /// <param name="teamview_groupid">Column TEAMVIEW_GROUPID (int) or null.</param>
        /// <param name="valid">Column VALID (int) or null.</param>
        /// <param name="transaction">A Transaction to enlist onto if inside existing transaction (optional).</param>
        /// 
        /// <returns>IEnumerable with zero or more TEAMVIEW__TEAMVIEW_GROUP objects.</returns>
        /// <exception cref="ArgumentNullException">Query is null.</exception>
        /// <exception cref="DataLayerException">Database error.</exception>
        public static IEnumerable<TEAMVIEW__TEAMVIEW_GROUP> SelectBy(IDatabase database, int? teamviewid = null, int? teamview_groupid = null, int? valid = 1, IDbTransaction transaction = null)
        {
            Validate.IsNotNull(nameof(database), database, nameof(SelectBy));
            var sql=new StringBuilder();
            // Clauses are chained with a trailing " AND "; VALID closes the chain without one.
            if(teamviewid != null) sql.Append("TEAMVIEWID = @TEAMVIEWID AND ");
            if(teamview_groupid != null) sql.Append("TEAMVIEW_GROUPID = @TEAMVIEW_GROUPID AND ");
            // VALID defaults to 1, so links that are flag-deleted are hidden unless the caller
            // passes null.
            if(valid != null) sql.Append("VALID = @VALID");
            // This drops the trailing " AND " when VALID is null; for example "TEAMVIEWID =
            // @TEAMVIEWID AND " becomes "TEAMVIEWID = @TEAMVIEWID". With every filter null the
            // WHERE text is empty.
            if(sql.ToString().EndsWith(" AND ")) sql.Length-=5;
            // Parameters are listed for every filter, even skipped ones, so their names must match
            // the clause text above.
            var query=database.SqlSelect<TEAMVIEW__TEAMVIEW_GROUP>(Where.NoneOrCustom,sql.ToString(),
                database.GetParameters(
                    "@TEAMVIEWID",DbType.Int32,teamviewid,
                    "@TEAMVIEW_GROUPID",DbType.Int32,teamview_groupid,
                    "@VALID",DbType.Int32,valid));
            // No holder is needed here, since all filter values come from the parameter list.
            var qr=query.Execute(null, transaction).SuccessOrThrow();
            return qr.MappedData<TEAMVIEW__TEAMVIEW_GROUP>();
        }

        /// <summary>
        /// <para>Inserts this TEAMVIEW__TEAMVIEW_GROUP into the database.</para>
        /// <para>The TEAMVIEW__TEAMVIEW_GROUP will be updated with any database generated fields after execution, see DataMapAttribute positioning.</para>
        /// </summary>
        /// <para>Primary key TEAMVIEW__TEAMVIEW_GROUPID will be set..</para>
        /// <param name="transaction">A Transaction to enlist onto if inside existing transaction (optional).</param>
        /// 
        /// <returns>QueryResult containing result of operation.</returns>
        /// <exception cref="ArgumentNullException">Any parameter is null.</exception>
        /// <exception cref="DataLayerException">Database error.</exception>
        public QueryResult Insert(IDatabase database, IDbTransaction transaction = null)
        {
            Validate.IsNotNull(nameof(database), database, nameof(Insert));
            var query = database.SqlInsert<TEAMVIEW__TEAMVIEW_GROUP>();
            return query.Execute(this, transaction);
        }

        /// <summary>
        /// <para>Updates this TEAMVIEW__TEAMVIEW_GROUP to the database.</para>
        /// </summary>
        /// <param name="transaction">A Transaction to enlist onto if inside existing transaction (optional).</param>
        /// <remarks>Does not set ModifiedBy here!</remarks>
        /// 
        /// <returns>QueryResult containing result of operation.</returns>
        /// <exception cref="ArgumentNullException">Any parameter is null.</exception>
        /// <exception cref="DataLayerException">Database error.</exception>
        public QueryResult Update(IDatabase database, IDbTransaction transaction = null)
        {
            Validate.IsNotNull(nameof(database), database, nameof(Update));
            var query = database.SqlUpdate<TEAMVIEW__TEAMVIEW_GROUP>(Where.Primary);
            return query.Execute(this, transaction);
        }

        /// <summary>
        /// <para>Physical Erases this TEAMVIEW__TEAMVIEW_GROUP from the database.</para>
        /// </summary>
        /// <exception cref="ArgumentNullException">Any parameter is null.</exception>
        /// <param name="transaction">A Transaction to enlist onto if inside existing transaction (optional).</param>
        /// 
        /// <returns>QueryResult containing result of operation.</returns>
        /// <exception cref="DataLayerException">Database error.</exception>
        public QueryResult Erase(IDatabase database, IDbTransaction transaction = null)
        {
            Validate.IsNotNull(nameof(database), database, nameof(Erase));
            var query = database.SqlDelete<TEAMVIEW__TEAMVIEW_GROUP>(Where.Primary);
            return query.Execute(this, transaction);
        }

        /// <summary>
        /// <para>Flag-erases this TEAMVIEW__TEAMVIEW_GROUP by setting its valid flag to 0.</para>
        /// <remarks>Updates VALID in the database.</remarks>
        /// </summary>
        /// <exception cref="ArgumentNullException">Any parameter is null.</exception>
        /// <param name="transaction">A Transaction to enlist onto if inside existing transaction (optional).</param>
        /// 
        /// <returns>QueryResult containing result of operation.</returns>
        /// <exception cref="DataLayerException">Database error.</exception>
        public QueryResult Delete(IDatabase database, IDbTransaction transaction = null)
        {
            Validate.IsNotNull(nameof(database), database, nameof(Delete));
            // The flag is changed in memory before the write, and a full-row update follows, so
            // any other pending edits on this instance are saved too.
            VALID=0;
            var query = database.SqlUpdate<TEAMVIEW__TEAMVIEW_GROUP>(Where.Primary);
            return query.Execute(this, transaction);
        }

        /// <summary>
        /// <para>Restores this TEAMVIEW__TEAMVIEW_GROUP to Active by setting its valid flag back to 1.</para>
        /// <remarks>Updates VALID in the database.</remarks>
        /// </summary>
        /// <exception cref="ArgumentNullException">Any parameter is null.</exception>
        /// <param name="transaction">A Transaction to enlist onto if inside existing transaction (optional).</param>
        /// 
        /// <returns>QueryResult containing result of operation.</returns>
        /// <exception cref="DataLayerException">Database error.</exception>
        public QueryResult Undelete(IDatabase database, IDbTransaction transaction = null)
        {
            Validate.IsNotNull(nameof(database), database, nameof(Undelete));
            // Restoring works the same way: VALID is set to 1, then the whole row is written back.
            VALID=1;
            var query = database.SqlUpdate<TEAMVIEW__TEAMVIEW_GROUP>(Where.Primary);
            return query.Execute(this, transaction);
        }

        #region Column properties

        /// <summary>
        /// The key uses a custom sequence; the data layer fills it in on Insert.
        /// </summary>
        [DataMap(DbType.Int32)]
        [DataMapPK(SequenceType = SequenceType.ReturnInsertedId)]
        public int TEAMVIEW__TEAMVIEW_GROUPID { get; set; }
        
        [DataMap(DbType.Int32)]
        [DataMapFK("TEAMVIEW__TEAMVIEW_GROUP", "TEAMVIEWID")]
        public int TEAMVIEWID { get; set; }
        
        /// <summary>
        /// The group side of the link; SelectBy on teamview_groupid lists the views in one group.
        /// </summary>
        [DataMap(DbType.Int32)]
        [DataMapFK("TEAMVIEW__TEAMVIEW_GROUP", "TEAMVIEW_GROUPID")]
        public int TEAMVIEW_GROUPID { get; set; }
        
        [DataMap(DbType.DateTime)]
        public DateTime CREATED { get; set; } = DateTime.MinValue;
        
        [DataMap(DbType.DateTime)]
        public DateTime MODIFIED { get; set; } = DateTime.MinValue;
        
        /// <summary>
        /// Link rows are created active and are toggled between 0 and 1 by Delete and Undelete.
        /// </summary>
        [DataMap(DbType.Int32)]
        public int VALID { get; set; } = 1;
        #endregion
    }
}
