/*
 * Maps CALLCONTACT rows to objects and back through the data mapper. Reads go through two static
 * queries: one looks a row up by key and one filters on any mix of columns. Writes are instance
 * methods that hand the object itself to an insert, update or delete command. Delete and Undelete
 * keep the row and only flip VALID between 0 and 1, while Erase removes it. Every method checks
 * the database argument first and passes its optional transaction on to Execute.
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
   [DataMappedClass("CALLCONTACT")]   
   public class CALLCONTACT : IDataHolder
   {
      /// <summary>
      /// Ids of zero or below are rejected before any query. The key travels in a throwaway
      /// CALLCONTACT that has only CALLCONTACTID set. FirstOrDefault returns null when no row
      /// matches, and a failed query throws from SuccessOrThrow instead.
      /// </summary>
      public static CALLCONTACT SelectPrimary (IDatabase database, int callcontactid, IDbTransaction transaction = null)
      {
         Validate.IsNotNull("database", database, "SelectPrimary");
         Validate.IsGreaterThanZero("callcontactid", callcontactid, "SelectPrimary");
         
         return database.SqlSelect<CALLCONTACT>(Where.Primary, "").Execute(new CALLCONTACT {CALLCONTACTID = callcontactid}, transaction).SuccessOrThrow().MappedData<CALLCONTACT>().FirstOrDefault();
      }
      
      public static IEnumerable<CALLCONTACT> SelectBy (IDatabase database, int? callhistoryid = null, string phonenumber = null, string name = null, string firstname = null, string company = null, byte[] avatar = null, int? isincoming = null, long? crownid = null, string jid = null, string crmuri = null, int? valid = 1, IDbTransaction transaction = null)
      {
         Validate.IsNotNull("database", database, "SelectBy");
         
         StringBuilder whereClause = new StringBuilder();
         if (callhistoryid.HasValue)
         {
            whereClause.Append("CALLHISTORYID = @CALLHISTORYID AND ");
         }
         if (phonenumber != null)
         {
            whereClause.Append("PHONENUMBER = @PHONENUMBER AND ");
         }
         if (name != null)
         {
            whereClause.Append("NAME = @NAME AND ");
         }
         if (firstname != null)
         {
            whereClause.Append("FIRSTNAME = @FIRSTNAME AND ");
         }
         if (company != null)
         {
            whereClause.Append("COMPANY = @COMPANY AND ");
         }
         if (avatar != null)
         {
            whereClause.Append("AVATAR = @AVATAR AND ");
         }
         if (isincoming.HasValue)
         {
            whereClause.Append("ISINCOMING = @ISINCOMING AND ");
         }
         if (crownid.HasValue)
         {
            whereClause.Append("CROWNID = @CROWNID AND ");
         }
         if (jid != null)
         {
            whereClause.Append("JID = @JID AND ");
         }
         if (crmuri != null)
         {
            whereClause.Append("CRMURI = @CRMURI AND ");
         }
         // VALID is appended last and with no trailing AND, so when it is present nothing needs
         // trimming.
         if (valid.HasValue)
         {
            whereClause.Append("VALID = @VALID");
         }
         
         // A dangling AND is left only when valid is null. For example, name "Ann" alone gives
         // "NAME = @NAME AND ", and cutting five characters leaves "NAME = @NAME".
         if (whereClause.ToString().EndsWith(" AND "))
         {
            whereClause.Length -= 5;
         }

         // All eleven parameters are built on every call, including null values for filters the
         // clause does not mention.
         var parameters = database.GetParameters("@CALLHISTORYID", DbType.Int32, callhistoryid, "@PHONENUMBER", DbType.String, phonenumber, "@NAME", DbType.String, name, "@FIRSTNAME", DbType.String, firstname, "@COMPANY", DbType.String, company, "@AVATAR", DbType.Binary, avatar, "@ISINCOMING", DbType.Int32, isincoming, "@CROWNID", DbType.Int64, crownid, "@JID", DbType.String, jid, "@CRMURI", DbType.String, crmuri, "@VALID", DbType.Int32, valid);
         
         return database.SqlSelect<CALLCONTACT>(Where.NoneOrCustom, whereClause.ToString(), parameters).Execute(null, transaction).SuccessOrThrow().MappedData<CALLCONTACT>();
      }
      
      [DataMap(DbType.Int32), DataMapPK(SequenceType = SequenceType.ReturnInsertedId)]
      public int CALLCONTACTID { get; set; }

      [DataMap(DbType.Int32), DataMapFK("CALLCONTACT", "CALLHISTORYID")]
      public int CALLHISTORYID { get; set; }

      [DataMap(DbType.String)]
      public string PHONENUMBER { get; set; } = "";

      [DataMap(DbType.String)]
      public string NAME { get; set; }

      [DataMap(DbType.String)]
      public string FIRSTNAME { get; set; }

      [DataMap(DbType.String)]
      public string COMPANY { get; set; }

      [DataMap(DbType.Binary)]
      public byte[] AVATAR { get; set; }

      [DataMap(DbType.Int32)]
      public int ISINCOMING { get; set; }

      [DataMap(DbType.Int64)]
      public long? CROWNID { get; set; }

      [DataMap(DbType.String)]
      public string JID { get; set; }

      [DataMap(DbType.String)]
      public string CRMURI { get; set; }

      [DataMap(DbType.DateTime)]
      public DateTime CREATED { get; set; } = DateTime.MinValue;

      [DataMap(DbType.DateTime)]
      public DateTime MODIFIED { get; set; } = DateTime.MinValue;

      [DataMap(DbType.Int32)]
      public int VALID { get; set; } = 1;
      
      public QueryResult Insert(IDatabase database, IDbTransaction transaction = null)
      {
         Validate.IsNotNull("database", database, "Insert");
         
         return database.SqlInsert<CALLCONTACT>().Execute(this, transaction);
      }
      
      public QueryResult Update(IDatabase database, IDbTransaction transaction = null)
      {
         Validate.IsNotNull("database", database, "Update");

         return database.SqlUpdate<CALLCONTACT>(Where.Primary).Execute(this, transaction);
      }
      
      /// <summary>
      /// Removes the row through the delete command, unlike Delete, which keeps the row and only
      /// sets VALID to 0.
      /// </summary>
      public QueryResult Erase(IDatabase database, IDbTransaction transaction = null)
      {
         Validate.IsNotNull("database", database, "Erase");

         return database.SqlDelete<CALLCONTACT>(Where.Primary).Execute(this, transaction);
      }
      
      /// <summary>
      /// VALID is changed on this instance before the update runs, so the object keeps VALID 0
      /// whatever the result says. Unlike the selects, the writers return the QueryResult without
      /// SuccessOrThrow, so callers must check Success themselves.
      /// </summary>
      public QueryResult Delete(IDatabase database, IDbTransaction transaction = null)
      {
         Validate.IsNotNull("database", database, "Delete");

         VALID = 0;
         return database.SqlUpdate<CALLCONTACT>(Where.Primary).Execute(this, transaction);
      }
      
      public QueryResult Undelete(IDatabase database, IDbTransaction transaction = null)
      {
         Validate.IsNotNull("database", database, "Undelete");

         VALID = 1;
         return database.SqlUpdate<CALLCONTACT>(Where.Primary).Execute(this, transaction);
      }
   }
}
