/*
 * Maps rows of the ACCOUNT_TYPE table, a key with a NAME, to objects, following the same pattern
 * as ACCOUNT. The static selects throw when the query fails, and the instance writes target the
 * row by ACCOUNT_TYPEID except Insert. Delete and Undelete change VALID through an update, while
 * Erase removes the row.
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
   [DataMappedClass(DB.TableName.ACCOUNT_TYPE)]
   public class ACCOUNT_TYPE : IDataHolder
   {
      /// <summary>
      /// Returns null when no row has this id; ids of zero or below fail validation before any
      /// query runs.
      /// </summary>
      public static ACCOUNT_TYPE SelectPrimary(IDatabase database, int account_typeid, IDbTransaction transaction = null)
      {
         Validate.IsNotNull(nameof(database), database, nameof(SelectPrimary));
         Validate.IsGreaterThanZero(nameof(account_typeid), account_typeid, nameof(SelectPrimary));
         return database.SqlSelect<ACCOUNT_TYPE>(Where.Primary).Execute(new ACCOUNT_TYPE
         {
            ACCOUNT_TYPEID = account_typeid
         }, transaction).SuccessOrThrow().MappedData<ACCOUNT_TYPE>().FirstOrDefault();
      }

      /// <summary>
      /// Filters on NAME when it is given and, by default, on VALID = Yes; pass valid: null to
      /// include soft-deleted rows as well. With both arguments null the WHERE clause is empty.
      /// </summary>
      public static IEnumerable<ACCOUNT_TYPE> SelectBy(IDatabase database,
         string name = null,
         int? valid = (int)DB.YesNo.Yes,
         IDbTransaction transaction = null)
      {
         Validate.IsNotNull(nameof(database), database, nameof(SelectBy));

         StringBuilder whereClause = new StringBuilder();

         if (name != null)
         {
            whereClause.Append($"{nameof(NAME)} = @{nameof(NAME)} AND ");
         }

         if (valid != null)
         {
            whereClause.Append($"{nameof(VALID)} = @{nameof(VALID)}");
         }

         // For example, name "X" with valid null gives "NAME = @NAME AND ", which is trimmed to
         // "NAME = @NAME".
         if (whereClause.ToString().EndsWith(" AND "))
         {
            whereClause.Length -= 5;
         }

         // Both parameters are always supplied, and their literal names must match the nameof
         // placeholders built above.
         return database.SqlSelect<ACCOUNT_TYPE>(Where.NoneOrCustom, whereClause.ToString(),
            database.GetParameters(
               "@NAME", DbType.String, name,
               "@VALID", DbType.Int32, valid)
            ).Execute(transaction: transaction).SuccessOrThrow().MappedData<ACCOUNT_TYPE>();
      }

      [DataMap(DbType.Int32)]
      [DataMapPK(SequenceType = SequenceType.ReturnInsertedId)]
      public int ACCOUNT_TYPEID { get; set; }

      [DataMap(DbType.String)] public string NAME { get; set; } = "";

      [DataMap(DbType.DateTime)] public DateTime CREATED { get; set; } = DateTime.MinValue;

      [DataMap(DbType.DateTime)] public DateTime MODIFIED { get; set; } = DateTime.MinValue;

      /// <summary>
      /// New instances start as Yes; Delete sets No and Undelete sets Yes again, each then updating
      /// the row by ACCOUNT_TYPEID.
      /// </summary>
      [DataMap(DbType.Int32)] public int VALID { get; set; } = (int)DB.YesNo.Yes;

      /// <summary>
      /// Returns the QueryResult unchecked, unlike the selects, which call SuccessOrThrow.
      /// </summary>
      public QueryResult Insert(IDatabase database, IDbTransaction transaction = null)
      {
         Validate.IsNotNull(nameof(database), database, nameof(Insert));
         return database.SqlInsert<ACCOUNT_TYPE>()
            .Execute(this, transaction);
      }

      public QueryResult Update(IDatabase database, IDbTransaction transaction = null)
      {
         Validate.IsNotNull(nameof(database), database, nameof(Update));
         return database.SqlUpdate<ACCOUNT_TYPE>(Where.Primary)
            .Execute(this, transaction);
      }

      /// <summary>
      /// Removes the row by key, whereas Delete keeps the row and marks it invalid.
      /// </summary>
      public QueryResult Erase(IDatabase database, IDbTransaction transaction = null)
      {
         Validate.IsNotNull(nameof(database), database, nameof(Erase));
         return database.SqlDelete<ACCOUNT_TYPE>(Where.Primary)
            .Execute(this, transaction);
      }

      /// <summary>
      /// VALID changes on the instance before the update, so the instance holds No even if the
      /// QueryResult reports failure.
      /// </summary>
      public QueryResult Delete(IDatabase database, IDbTransaction transaction = null)
      {
         Validate.IsNotNull(nameof(database), database, nameof(Delete));
         VALID = (int)DB.YesNo.No;
         return database.SqlUpdate<ACCOUNT_TYPE>(Where.Primary)
            .Execute(this, transaction);
      }

      public QueryResult Undelete(IDatabase database, IDbTransaction transaction = null)
      {
         Validate.IsNotNull(nameof(database), database, nameof(Undelete));
         VALID = (int)DB.YesNo.Yes;
         return database.SqlUpdate<ACCOUNT_TYPE>(Where.Primary)
            .Execute(this, transaction);
      }
   }
}
