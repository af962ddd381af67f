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
    /// Maps the TRANSPORT_TYPE table, which holds named transport types with a VALID flag for soft
    /// deletion.
    /// </summary>
    [DataMappedClass("TRANSPORT_TYPE")]
    public class TRANSPORT_TYPE : IDataHolder
    {
        /// <summary>
        /// <para>Selects a TRANSPORT_TYPE object by the primary key specified.</para>
        /// </summary>
        /// <param name="transport_typeid">Primary key (int).</param>
        /// <param name="transaction">A Transaction to enlist onto if inside existing transaction (optional).</param>
        /// 
        /// <returns>Instance of TRANSPORT_TYPE or null if not found.</returns>
        /// <exception cref="ArgumentNullException">Any parameter is null.</exception>
        /// <exception cref="ArgumentException">Invalid transport_typeid (&ge;1).</exception>
        /// <exception cref="DataLayerException">Database error.</exception>
        public static TRANSPORT_TYPE SelectPrimary(IDatabase database, int transport_typeid, IDbTransaction transaction = null)
        {
            Validate.IsNotNull(nameof(database), database, nameof(SelectPrimary));
            // Ids below 1 are rejected, since keys start at 1.
            Validate.IsGreaterThanZero(nameof(transport_typeid), transport_typeid, nameof(SelectPrimary));
            // The holder carries only the key for the generated select to match on.
            var holder = new TRANSPORT_TYPE { TRANSPORT_TYPEID=transport_typeid };
            var query = database.SqlSelect<TRANSPORT_TYPE>(Where.Primary);
            // A failed query raises an exception here.
            var qr = query.Execute(holder, transaction).SuccessOrThrow();
            // Returns null when no row has this key.
            return qr.MappedData<TRANSPORT_TYPE>().FirstOrDefault();
        }

        /// <summary>
        /// <para>Selects one or more TRANSPORT_TYPE objects by values specified.</para>
        /// </summary>
        /// <param name="name">Column NAME (string) or null.</param>
        /// <param name="valid">Column VALID (int) or null.</param>
        /// <param name="transaction">A Transaction to enlist onto if inside existing transaction (optional).</param>
        /// 
        /// <returns>IEnumerable with zero or more TRANSPORT_TYPE objects.</returns>
        /// <exception cref="ArgumentNullException">Query is null.</exception>
        /// <exception cref="DataLayerException">Database error.</exception>
        public static IEnumerable<TRANSPORT_TYPE> SelectBy(IDatabase database, string name = null, int? valid = 1, IDbTransaction transaction = null)
        {
            Validate.IsNotNull(nameof(database), database, nameof(SelectBy));
            var sql=new StringBuilder();
            // A NAME filter is an exact equality match, not a pattern match.
            if(name != null) sql.Append("NAME = @NAME AND ");
            // VALID defaults to 1, so only active types come back unless the caller passes null.
            if(valid != null) sql.Append("VALID = @VALID");
            // This trims " AND " when VALID is null; for example "NAME = @NAME AND " becomes "NAME
            // = @NAME". With both filters null the clause is empty.
            if(sql.ToString().EndsWith(" AND ")) sql.Length-=5;
            // Both parameters are always supplied; their names must match the clause text.
            var query=database.SqlSelect<TRANSPORT_TYPE>(Where.NoneOrCustom,sql.ToString(),
                database.GetParameters(
                    "@NAME",DbType.String,name,
                    "@VALID",DbType.Int32,valid));
            var qr=query.Execute(null, transaction).SuccessOrThrow();
            return qr.MappedData<TRANSPORT_TYPE>();
        }

        /// <summary>
        /// <para>Inserts this TRANSPORT_TYPE into the database.</para>
        /// <para>The TRANSPORT_TYPE will be updated with any database generated fields after execution, see DataMapAttribute positioning.</para>
        /// </summary>
        /// <para>Primary key TRANSPORT_TYPEID will be set..</para>
        /// <param name="transaction">A Transaction to enlist onto if inside existing transaction (optional).</param>
        /// 
        /// <returns>QueryResult containing result of operation.</returns>
        /// <exception cref="ArgumentNullException">Any parameter is null.</exception>
        /// <exception cref="DataLayerException">Database error.</exception>
        public QueryResult Insert(IDatabase database, IDbTransaction transaction = null)
        {
            Validate.IsNotNull(nameof(database), database, nameof(Insert));
            var query = database.SqlInsert<TRANSPORT_TYPE>();
            return query.Execute(this, transaction);
        }

        /// <summary>
        /// <para>Updates this TRANSPORT_TYPE to the database.</para>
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
            var query = database.SqlUpdate<TRANSPORT_TYPE>(Where.Primary);
            return query.Execute(this, transaction);
        }

        /// <summary>
        /// <para>Physical Erases this TRANSPORT_TYPE from the database.</para>
        /// </summary>
        /// <exception cref="ArgumentNullException">Any parameter is null.</exception>
        /// <param name="transaction">A Transaction to enlist onto if inside existing transaction (optional).</param>
        /// 
        /// <returns>QueryResult containing result of operation.</returns>
        /// <exception cref="DataLayerException">Database error.</exception>
        public QueryResult Erase(IDatabase database, IDbTransaction transaction = null)
        {
            Validate.IsNotNull(nameof(database), database, nameof(Erase));
            var query = database.SqlDelete<TRANSPORT_TYPE>(Where.Primary);
            return query.Execute(this, transaction);
        }

        /// <summary>
        /// <para>Flag-erases this TRANSPORT_TYPE by setting its valid flag to 0.</para>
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
            // VALID is set on the instance first, then all mapped columns are written back.
            VALID=0;
            var query = database.SqlUpdate<TRANSPORT_TYPE>(Where.Primary);
            return query.Execute(this, transaction);
        }

        /// <summary>
        /// <para>Restores this TRANSPORT_TYPE to Active by setting its valid flag back to 1.</para>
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
            // Sets VALID back to 1 and writes the full row, including any other unsaved changes.
            VALID=1;
            var query = database.SqlUpdate<TRANSPORT_TYPE>(Where.Primary);
            return query.Execute(this, transaction);
        }

        #region Column properties

        /// <summary>
        /// The key uses a custom sequence and is assigned during Insert.
        /// </summary>
        [DataMap(DbType.Int32)]
        [DataMapPK(SequenceType = SequenceType.ReturnInsertedId)]
        public int TRANSPORT_TYPEID { get; set; }
        
        [DataMap(DbType.String)]
        public string NAME { get; set; } = "";
        
        [DataMap(DbType.DateTime)]
        public DateTime CREATED { get; set; } = DateTime.MinValue;
        
        [DataMap(DbType.DateTime)]
        public DateTime MODIFIED { get; set; } = DateTime.MinValue;
        
        /// <summary>
        /// New types are active by default, which matches the SelectBy default filter.
        /// </summary>
        [DataMap(DbType.Int32)]
        public int VALID { get; set; } = 1;
        #endregion
    }
}
