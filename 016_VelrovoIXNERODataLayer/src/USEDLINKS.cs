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
    /// Maps the USEDLINKS table, which records links already used. Each row holds one LINK string
    /// and a VALID flag.
    /// </summary>
    [DataMappedClass("USEDLINKS")]
    public class USEDLINKS : IDataHolder
    {
        /// <summary>
        /// <para>Selects a USEDLINKS object by the primary key specified.</para>
        /// </summary>
        /// <param name="usedlinksid">Primary key (int).</param>
        /// <param name="transaction">A Transaction to enlist onto if inside existing transaction (optional).</param>
        /// 
        /// <returns>Instance of USEDLINKS or null if not found.</returns>
        /// <exception cref="ArgumentNullException">Any parameter is null.</exception>
        /// <exception cref="ArgumentException">Invalid usedlinksid (&ge;1).</exception>
        /// <exception cref="DataLayerException">Database error.</exception>
        public static USEDLINKS SelectPrimary(IDatabase database, int usedlinksid, IDbTransaction transaction = null)
        {
            Validate.IsNotNull(nameof(database), database, nameof(SelectPrimary));
            // Ids below 1 are rejected, since keys start at 1.
            Validate.IsGreaterThanZero(nameof(usedlinksid), usedlinksid, nameof(SelectPrimary));
            // The holder carries only the key; the other fields keep their defaults and are not
            // matched.
            var holder = new USEDLINKS { USEDLINKSID=usedlinksid };
            var query = database.SqlSelect<USEDLINKS>(Where.Primary);
            // A failed query throws instead of returning an unsuccessful result.
            var qr = query.Execute(holder, transaction).SuccessOrThrow();
            // Returns null when no row has this key.
            return qr.MappedData<USEDLINKS>().FirstOrDefault();
        }

        /// <summary>
        /// <para>Selects one or more USEDLINKS objects by values specified.</para>
        /// </summary>
        /// <param name="link">Column LINK (string) or null.</param>
        /// <param name="valid">Column VALID (int) or null.</param>
        /// <param name="transaction">A Transaction to enlist onto if inside existing transaction (optional).</param>
        /// 
        /// <returns>IEnumerable with zero or more USEDLINKS objects.</returns>
        /// <exception cref="ArgumentNullException">Query is null.</exception>
        /// <exception cref="DataLayerException">Database error.</exception>
        public static IEnumerable<USEDLINKS> SelectBy(IDatabase database, string link = null, int? valid = 1, IDbTransaction transaction = null)
        {
            Validate.IsNotNull(nameof(database), database, nameof(SelectBy));
            var sql=new StringBuilder();
            // A LINK filter is an exact string equality, so a link with different text or case can
            // miss.
            if(link != null) sql.Append("LINK = @LINK AND ");
            // VALID defaults to 1, so rows that are flag-deleted do not count unless the caller
            // passes null.
            if(valid != null) sql.Append("VALID = @VALID");
            // This trims the trailing " AND " when VALID is null; for example "LINK = @LINK AND "
            // becomes "LINK = @LINK". With both filters null the clause is empty.
            if(sql.ToString().EndsWith(" AND ")) sql.Length-=5;
            // Both parameters are always passed; their names must match the clause text above.
            var query=database.SqlSelect<USEDLINKS>(Where.NoneOrCustom,sql.ToString(),
                database.GetParameters(
                    "@LINK",DbType.String,link,
                    "@VALID",DbType.Int32,valid));
            var qr=query.Execute(null, transaction).SuccessOrThrow();
            return qr.MappedData<USEDLINKS>();
        }

        /// <summary>
        /// <para>Inserts this USEDLINKS into the database.</para>
        /// <para>The USEDLINKS will be updated with any database generated fields after execution, see DataMapAttribute positioning.</para>
        /// </summary>
        /// <para>Primary key USEDLINKSID will be set..</para>
        /// <param name="transaction">A Transaction to enlist onto if inside existing transaction (optional).</param>
        /// 
        /// <returns>QueryResult containing result of operation.</returns>
        /// <exception cref="ArgumentNullException">Any parameter is null.</exception>
        /// <exception cref="DataLayerException">Database error.</exception>
        public QueryResult Insert(IDatabase database, IDbTransaction transaction = null)
        {
            Validate.IsNotNull(nameof(database), database, nameof(Insert));
            var query = database.SqlInsert<USEDLINKS>();
            return query.Execute(this, transaction);
        }

        /// <summary>
        /// <para>Updates this USEDLINKS to the database.</para>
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
            var query = database.SqlUpdate<USEDLINKS>(Where.Primary);
            return query.Execute(this, transaction);
        }

        /// <summary>
        /// <para>Physical Erases this USEDLINKS from the database.</para>
        /// </summary>
        /// <exception cref="ArgumentNullException">Any parameter is null.</exception>
        /// <param name="transaction">A Transaction to enlist onto if inside existing transaction (optional).</param>
        /// 
        /// <returns>QueryResult containing result of operation.</returns>
        /// <exception cref="DataLayerException">Database error.</exception>
        public QueryResult Erase(IDatabase database, IDbTransaction transaction = null)
        {
            Validate.IsNotNull(nameof(database), database, nameof(Erase));
            var query = database.SqlDelete<USEDLINKS>(Where.Primary);
            return query.Execute(this, transaction);
        }

        /// <summary>
        /// <para>Flag-erases this USEDLINKS by setting its valid flag to 0.</para>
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
            // VALID is set in memory first, then a full-row update writes it along with any other
            // edits.
            VALID=0;
            var query = database.SqlUpdate<USEDLINKS>(Where.Primary);
            return query.Execute(this, transaction);
        }

        /// <summary>
        /// <para>Restores this USEDLINKS to Active by setting its valid flag back to 1.</para>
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
            // Restores the row by setting VALID to 1 and writing every mapped column.
            VALID=1;
            var query = database.SqlUpdate<USEDLINKS>(Where.Primary);
            return query.Execute(this, transaction);
        }

        #region Column properties

        /// <summary>
        /// The key uses a custom sequence and is assigned by the data layer on Insert.
        /// </summary>
        [DataMap(DbType.Int32)]
        [DataMapPK(SequenceType = SequenceType.ReturnInsertedId)]
        public int USEDLINKSID { get; set; }
        
        [DataMap(DbType.String)]
        public string LINK { get; set; } = "";
        
        [DataMap(DbType.DateTime)]
        public DateTime CREATED { get; set; } = DateTime.MinValue;
        
        [DataMap(DbType.DateTime)]
        public DateTime MODIFIED { get; set; } = DateTime.MinValue;
        
        /// <summary>
        /// Rows start active; Delete and Undelete toggle this flag between 0 and 1.
        /// </summary>
        [DataMap(DbType.Int32)]
        public int VALID { get; set; } = 1;
        #endregion
    }
}
