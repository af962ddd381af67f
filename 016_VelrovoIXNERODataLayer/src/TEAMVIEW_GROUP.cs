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
    /// Maps this class to the TEAMVIEW_GROUP table; each DataMap property below is a column, and
    /// the shared members read and write the whole row through that mapping.
    /// </summary>
    [DataMappedClass("TEAMVIEW_GROUP")]
    public class TEAMVIEW_GROUP : IDataHolder
    {
        /// <summary>
        /// <para>Selects a TEAMVIEW_GROUP object by the primary key specified.</para>
        /// </summary>
        /// <param name="teamview_groupid">Primary key (int).</param>
        /// <param name="transaction">A Transaction to enlist onto if inside existing transaction (optional).</param>
        /// 
        /// <returns>Instance of TEAMVIEW_GROUP or null if not found.</returns>
        /// <exception cref="ArgumentNullException">Any parameter is null.</exception>
        /// <exception cref="ArgumentException">Invalid teamview_groupid (&ge;1).</exception>
        /// <exception cref="DataLayerException">Database error.</exception>
        public static TEAMVIEW_GROUP SelectPrimary(IDatabase database, int teamview_groupid, IDbTransaction transaction = null)
        {
            Validate.IsNotNull(nameof(database), database, nameof(SelectPrimary));
            // Keys start at 1, so zero or a negative id is rejected here rather than sent to the
            // database as a query that could never match.
            Validate.IsGreaterThanZero(nameof(teamview_groupid), teamview_groupid, nameof(SelectPrimary));
            // Only the key is filled in; the generated select takes its WHERE values from this
            // holder, so the other columns keep their defaults and are not used for matching.
            var holder = new TEAMVIEW_GROUP { TEAMVIEW_GROUPID=teamview_groupid };
            var query = database.SqlSelect<TEAMVIEW_GROUP>(Where.Primary);
            // SuccessOrThrow turns a failed query into an exception, so callers never get back a
            // half-failed result.
            var qr = query.Execute(holder, transaction).SuccessOrThrow();
            // FirstOrDefault gives null when no row has this key, which matches the documented
            // "null if not found" contract.
            return qr.MappedData<TEAMVIEW_GROUP>().FirstOrDefault();
        }

        /// <summary>
        /// <para>Selects one or more TEAMVIEW_GROUP objects by values specified.</para>
        /// </summary>
        /// <param name="accountid">Column ACCOUNTID (int) or null.</param>
        /// <param name="name">Column NAME (string) or null.</param>
        /// <param name="viewstate">Column VIEWSTATE (int) or null.</param>
        /// <param name="valid">Column VALID (int) or null.</param>
        /// <param name="transaction">A Transaction to enlist onto if inside existing transaction (optional).</param>
        /// 
        /// <returns>IEnumerable with zero or more TEAMVIEW_GROUP objects.</returns>
        /// <exception cref="ArgumentNullException">Query is null.</exception>
        /// <exception cref="DataLayerException">Database error.</exception>
        public static IEnumerable<TEAMVIEW_GROUP> SelectBy(IDatabase database, int? accountid = null, string name = null, int? viewstate = null, int? valid = 1, IDbTransaction transaction = null)
        {
            Validate.IsNotNull(nameof(database), database, nameof(SelectBy));
            var sql=new StringBuilder();
            // Every present filter except VALID ends in " AND " so the next clause can follow it
            // directly.
            if(accountid != null) sql.Append("ACCOUNTID = @ACCOUNTID AND ");
            if(name != null) sql.Append("NAME = @NAME AND ");
            if(viewstate != null) sql.Append("VIEWSTATE = @VIEWSTATE AND ");
            // VALID is appended last and carries no trailing " AND ", and it defaults to 1, so a
            // plain call returns only active rows; pass null to include flag-deleted ones.
            if(valid != null) sql.Append("VALID = @VALID");
            // This strips a dangling " AND " left when VALID is null; for example "ACCOUNTID =
            // @ACCOUNTID AND " becomes "ACCOUNTID = @ACCOUNTID". With every filter null the clause
            // is empty.
            if(sql.ToString().EndsWith(" AND ")) sql.Length-=5;
            // All four parameters are always passed, even ones whose clause was skipped, so the
            // names in the clause text and in this list must stay in step.
            var query=database.SqlSelect<TEAMVIEW_GROUP>(Where.NoneOrCustom,sql.ToString(),
                database.GetParameters(
                    "@ACCOUNTID",DbType.Int32,accountid,
                    "@NAME",DbType.String,name,
                    "@VIEWSTATE",DbType.Int32,viewstate,
                    "@VALID",DbType.Int32,valid));
            // The holder is null because the filter values travel in the custom parameters, not in
            // an instance.
            var qr=query.Execute(null, transaction).SuccessOrThrow();
            return qr.MappedData<TEAMVIEW_GROUP>();
        }

        /// <summary>
        /// <para>Inserts this TEAMVIEW_GROUP into the database.</para>
        /// <para>The TEAMVIEW_GROUP will be updated with any database generated fields after execution, see DataMapAttribute positioning.</para>
        /// </summary>
        /// <para>Primary key TEAMVIEW_GROUPID will be set..</para>
        /// <param name="transaction">A Transaction to enlist onto if inside existing transaction (optional).</param>
        /// 
        /// <returns>QueryResult containing result of operation.</returns>
        /// <exception cref="ArgumentNullException">Any parameter is null.</exception>
        /// <exception cref="DataLayerException">Database error.</exception>
        public QueryResult Insert(IDatabase database, IDbTransaction transaction = null)
        {
            Validate.IsNotNull(nameof(database), database, nameof(Insert));
            var query = database.SqlInsert<TEAMVIEW_GROUP>();
            return query.Execute(this, transaction);
        }

        /// <summary>
        /// <para>Updates this TEAMVIEW_GROUP to the database.</para>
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
            var query = database.SqlUpdate<TEAMVIEW_GROUP>(Where.Primary);
            return query.Execute(this, transaction);
        }

        /// <summary>
        /// <para>Physical Erases this TEAMVIEW_GROUP from the database.</para>
        /// </summary>
        /// <exception cref="ArgumentNullException">Any parameter is null.</exception>
        /// <param name="transaction">A Transaction to enlist onto if inside existing transaction (optional).</param>
        /// 
        /// <returns>QueryResult containing result of operation.</returns>
        /// <exception cref="DataLayerException">Database error.</exception>
        public QueryResult Erase(IDatabase database, IDbTransaction transaction = null)
        {
            Validate.IsNotNull(nameof(database), database, nameof(Erase));
            var query = database.SqlDelete<TEAMVIEW_GROUP>(Where.Primary);
            return query.Execute(this, transaction);
        }

        /// <summary>
        /// <para>Flag-erases this TEAMVIEW_GROUP by setting its valid flag to 0.</para>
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
            // VALID is changed on this instance before the update, so the object keeps showing 0
            // even if the update fails. Every other mapped column is written back from this
            // instance as well.
            VALID=0;
            var query = database.SqlUpdate<TEAMVIEW_GROUP>(Where.Primary);
            return query.Execute(this, transaction);
        }

        /// <summary>
        /// <para>Restores this TEAMVIEW_GROUP to Active by setting its valid flag back to 1.</para>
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
            // As with Delete, the flag is set in memory first and the update then writes the whole
            // row, including any other unsaved edits on this instance.
            VALID=1;
            var query = database.SqlUpdate<TEAMVIEW_GROUP>(Where.Primary);
            return query.Execute(this, transaction);
        }

        #region Column properties

        /// <summary>
        /// The key uses a custom sequence, so Insert relies on the data layer, not this class, to
        /// assign TEAMVIEW_GROUPID.
        /// </summary>
        [DataMap(DbType.Int32)]
        [DataMapPK(SequenceType = SequenceType.ReturnInsertedId)]
        public int TEAMVIEW_GROUPID { get; set; }
        
        [DataMap(DbType.Int32)]
        [DataMapFK("TEAMVIEW_GROUP", "ACCOUNTID")]
        public int ACCOUNTID { get; set; }
        
        [DataMap(DbType.String)]
        public string NAME { get; set; } = "";
        
        [DataMap(DbType.Int32)]
        public int VIEWSTATE { get; set; }
        
        [DataMap(DbType.DateTime)]
        public DateTime CREATED { get; set; } = DateTime.MinValue;
        
        [DataMap(DbType.DateTime)]
        public DateTime MODIFIED { get; set; } = DateTime.MinValue;
        
        /// <summary>
        /// New rows start active (1). The SelectBy default filters on this same value, and Delete
        /// and Undelete switch it between 0 and 1.
        /// </summary>
        [DataMap(DbType.Int32)]
        public int VALID { get; set; } = 1;
        #endregion
    }
}
