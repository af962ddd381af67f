/*
 * Maps DNDMESSAGE rows, each made of a key, a TEXT, timestamps and a VALID flag. There is one
 * filter query, plus insert, update, erase and the VALID-based Delete and Undelete. With no key
 * lookup method, a single row is found by passing dndMessageId to SelectBy.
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
   [DataMappedClass("DNDMESSAGE")]   
   public class DNDMESSAGE : IDataHolder
   {
      /// <summary>
      /// The WHERE clause is built from the optional filters in the order id, text, valid, and text
      /// must match exactly. With the defaults it returns rows with VALID 1. With all three filters
      /// null, the clause is empty.
      /// </summary>
      public static IEnumerable<DNDMESSAGE> SelectBy (IDatabase database, int? dndMessageId = null, string text = null, int? valid = 1, IDbTransaction transaction = null)
      {
         Validate.IsNotNull("database", database, "SelectBy");
         
         StringBuilder whereClause = new StringBuilder();
         if (dndMessageId.HasValue)
         {
            whereClause.Append("DNDMESSAGEID = @DNDMESSAGEID AND ");
         }
         if (text != null)
         {
            whereClause.Append("TEXT = @TEXT AND ");
         }
         if (valid.HasValue)
         {
            whereClause.Append("VALID = @VALID");
         }
         
         // Reached only when valid is null. For example, text "Busy" alone first gives "TEXT =
         // @TEXT AND ", and the cut leaves "TEXT = @TEXT".
         if (whereClause.ToString().EndsWith(" AND "))
         {
            whereClause.Length -= 5;
         }

         var parameters = database.GetParameters("@DNDMESSAGEID", DbType.Int32, dndMessageId, "@TEXT", DbType.String, text, "@VALID", DbType.Int32, valid);
         
         return database.SqlSelect<DNDMESSAGE>(Where.NoneOrCustom, whereClause.ToString(), parameters).Execute(null, transaction).SuccessOrThrow().MappedData<DNDMESSAGE>();
      }
      
      [DataMap(DbType.Int32), DataMapPK(SequenceType = SequenceType.ReturnInsertedId)]
      public int DNDMESSAGEID { get; set; }

      [DataMap(DbType.String)]
      public string TEXT { get; set; } = "";

      [DataMap(DbType.DateTime)]
      public DateTime CREATED { get; set; } = DateTime.MinValue;

      [DataMap(DbType.DateTime)]
      public DateTime MODIFIED { get; set; } = DateTime.MinValue;

      [DataMap(DbType.Int32)]
      public int VALID { get; set; } = 1;
      
      public QueryResult Insert(IDatabase database, IDbTransaction transaction = null)
      {
         Validate.IsNotNull("database", database, "Insert");
         
         return database.SqlInsert<DNDMESSAGE>().Execute(this, transaction);
      }
      
      public QueryResult Update(IDatabase database, IDbTransaction transaction = null)
      {
         Validate.IsNotNull("database", database, "Update");

         return database.SqlUpdate<DNDMESSAGE>(Where.Primary).Execute(this, transaction);
      }
      
      public QueryResult Erase(IDatabase database, IDbTransaction transaction = null)
      {
         Validate.IsNotNull("database", database, "Erase");

         return database.SqlDelete<DNDMESSAGE>(Where.Primary).Execute(this, transaction);
      }
      
      /// <summary>
      /// The row stays in the table with VALID 0. SelectBy skips it unless valid is passed as 0 or
      /// null.
      /// </summary>
      public QueryResult Delete(IDatabase database, IDbTransaction transaction = null)
      {
         Validate.IsNotNull("database", database, "Delete");

         VALID = 0;
         return database.SqlUpdate<DNDMESSAGE>(Where.Primary).Execute(this, transaction);
      }
      
      public QueryResult Undelete(IDatabase database, IDbTransaction transaction = null)
      {
         Validate.IsNotNull("database", database, "Undelete");

         VALID = 1;
         return database.SqlUpdate<DNDMESSAGE>(Where.Primary).Execute(this, transaction);
      }
   }
}
