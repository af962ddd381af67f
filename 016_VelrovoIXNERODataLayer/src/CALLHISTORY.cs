/*
 * Reads and writes CALLHISTORY rows with the same pattern as the other table classes: a static key
 * lookup, a static filter query, and instance methods that save the object's own values.
 * CALLCONTACT carries a CALLHISTORYID column marked as a foreign key to this table's key. VALID
 * works as a soft-delete flag that Delete and Undelete set before saving, whereas Erase deletes
 * the row outright. Select failures throw, while write failures come back only in the returned
 * QueryResult.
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
   [DataMappedClass("CALLHISTORY")]   
   public class CALLHISTORY : IDataHolder
   {
      /// <summary>
      /// Ids of zero or below are rejected. The row is then loaded by the CALLHISTORYID placed in a
      /// fresh instance, and null is returned when nothing matches.
      /// </summary>
      public static CALLHISTORY SelectPrimary (IDatabase database, int callhistoryid, IDbTransaction transaction = null)
      {
         Validate.IsNotNull("database", database, "SelectPrimary");
         Validate.IsGreaterThanZero("callhistoryid", callhistoryid, "SelectPrimary");
         
         return database.SqlSelect<CALLHISTORY>(Where.Primary, "").Execute(new CALLHISTORY {CALLHISTORYID = callhistoryid}, transaction).SuccessOrThrow().MappedData<CALLHISTORY>().FirstOrDefault();
      }
      
      public static IEnumerable<CALLHISTORY> SelectBy (IDatabase database, string callid = null, string othercallids = null, int? durationseconds = null, string endstatus = null, string routename = null, int? hasnotes = null, long? deviceid = null, long? voiceboxmessageid = null, string voicemessagedisklocation = null, int? voicemessageplayed = null, int? valid = 1, IDbTransaction transaction = null)
      {
         Validate.IsNotNull("database", database, "SelectBy");
         
         StringBuilder whereClause = new StringBuilder();
         if (callid != null)
         {
            whereClause.Append("CALLID = @CALLID AND ");
         }
         if (othercallids != null)
         {
            whereClause.Append("OTHERCALLIDS = @OTHERCALLIDS AND ");
         }
         if (durationseconds.HasValue)
         {
            whereClause.Append("DURATIONSECONDS = @DURATIONSECONDS AND ");
         }
         if (endstatus != null)
         {
            whereClause.Append("ENDSTATUS = @ENDSTATUS AND ");
         }
         if (routename != null)
         {
            whereClause.Append("ROUTENAME = @ROUTENAME AND ");
         }
         if (hasnotes.HasValue)
         {
            whereClause.Append("HASNOTES = @HASNOTES AND ");
         }
         if (deviceid.HasValue)
         {
            whereClause.Append("DEVICEID = @DEVICEID AND ");
         }
         if (voiceboxmessageid.HasValue)
         {
            whereClause.Append("VOICEBOXMESSAGEID = @VOICEBOXMESSAGEID AND ");
         }
         if (voicemessagedisklocation != null)
         {
            whereClause.Append("VOICEMESSAGEDISKLOCATION = @VOICEMESSAGEDISKLOCATION AND ");
         }
         if (voicemessageplayed.HasValue)
         {
            whereClause.Append("VOICEMESSAGEPLAYED = @VOICEMESSAGEPLAYED AND ");
         }
         // When present, the VALID test closes the clause. Pass valid: null to include rows marked
         // deleted.
         if (valid.HasValue)
         {
            whereClause.Append("VALID = @VALID");
         }
         
         // When valid is null, the last filter leaves " AND " at the end. That suffix is five
         // characters, so shortening the builder by 5 drops exactly it, and an empty builder is
         // left as it is.
         if (whereClause.ToString().EndsWith(" AND "))
         {
            whereClause.Length -= 5;
         }

         // Each value is paired with its @ name and DbType. Filters left out of the clause still
         // receive a parameter holding null.
         var parameters = database.GetParameters("@CALLID", DbType.String, callid, "@OTHERCALLIDS", DbType.String, othercallids, "@DURATIONSECONDS", DbType.Int32, durationseconds, "@ENDSTATUS", DbType.String, endstatus, "@ROUTENAME", DbType.String, routename, "@HASNOTES", DbType.Int32, hasnotes, "@DEVICEID", DbType.Int64, deviceid, "@VOICEBOXMESSAGEID", DbType.Int64, voiceboxmessageid, "@VOICEMESSAGEDISKLOCATION", DbType.String, voicemessagedisklocation, "@VOICEMESSAGEPLAYED", DbType.Int32, voicemessageplayed, "@VALID", DbType.Int32, valid);
         
         return database.SqlSelect<CALLHISTORY>(Where.NoneOrCustom, whereClause.ToString(), parameters).Execute(null, transaction).SuccessOrThrow().MappedData<CALLHISTORY>();
      }
      
      [DataMap(DbType.Int32), DataMapPK(SequenceType = SequenceType.ReturnInsertedId)]
      public int CALLHISTORYID { get; set; }

      [DataMap(DbType.String)]
      public string CALLID { get; set; } = "";

      [DataMap(DbType.DateTime)]
      public DateTime STARTTIME_TS { get; set; } = DateTime.MinValue;

      [DataMap(DbType.DateTime)]
      public DateTime ENDTIME_TS { get; set; } = DateTime.MinValue;

      [DataMap(DbType.String)]
      public string ENDSTATUS { get; set; } = "";

      [DataMap(DbType.String)]
      public string OTHERCALLIDS { get; set; }

      [DataMap(DbType.String)]
      public string ROUTENAME { get; set; } = "";

      [DataMap(DbType.Int32)]
      public int DURATIONSECONDS { get; set; }

      [DataMap(DbType.DateTime)]
      public DateTime CREATED { get; set; } = DateTime.MinValue;

      [DataMap(DbType.DateTime)]
      public DateTime MODIFIED { get; set; } = DateTime.MinValue;

      [DataMap(DbType.Int32)]
      public int VALID { get; set; } = 1;

      [DataMap(DbType.Int32)]
      public int HASNOTES { get; set; } = 0;

      [DataMap(DbType.Int64)]
      public Int64? DEVICEID { get; set; }

      [DataMap(DbType.Int64)]
      public Int64? VOICEBOXMESSAGEID { get; set; }

      [DataMap(DbType.String)]
      public string VOICEMESSAGEDISKLOCATION { get; set; }

      [DataMap(DbType.Int32)]
      public int VOICEMESSAGEPLAYED { get; set; }

      [DataMap(DbType.Int32)]
      public int ISOWNROUTE { get; set; }

      public QueryResult Insert(IDatabase database, IDbTransaction transaction = null)
      {
         Validate.IsNotNull("database", database, "Insert");
         
         return database.SqlInsert<CALLHISTORY>().Execute(this, transaction);
      }
      
      public QueryResult Update(IDatabase database, IDbTransaction transaction = null)
      {
         Validate.IsNotNull("database", database, "Update");

         return database.SqlUpdate<CALLHISTORY>(Where.Primary).Execute(this, transaction);
      }
      
      /// <summary>
      /// Physically removes the row keyed by CALLHISTORYID. Use Delete instead to keep the row
      /// restorable with Undelete.
      /// </summary>
      public QueryResult Erase(IDatabase database, IDbTransaction transaction = null)
      {
         Validate.IsNotNull("database", database, "Erase");

         return database.SqlDelete<CALLHISTORY>(Where.Primary).Execute(this, transaction);
      }
      
      /// <summary>
      /// Runs the same update as Update after setting VALID to 0, so other unsaved property changes
      /// on this instance go out in the same statement.
      /// </summary>
      public QueryResult Delete(IDatabase database, IDbTransaction transaction = null)
      {
         Validate.IsNotNull("database", database, "Delete");

         VALID = 0;
         return database.SqlUpdate<CALLHISTORY>(Where.Primary).Execute(this, transaction);
      }
      
      public QueryResult Undelete(IDatabase database, IDbTransaction transaction = null)
      {
         Validate.IsNotNull("database", database, "Undelete");

         VALID = 1;
         return database.SqlUpdate<CALLHISTORY>(Where.Primary).Execute(this, transaction);
      }
   }
}
