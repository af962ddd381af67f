/*
 * Maps rows of the ACCOUNT table to objects and wraps the database calls for them. The static
 * SelectPrimary and SelectBy methods read rows, either from an instance carrying only the key or
 * from a parameterised WHERE clause, and throw through SuccessOrThrow when the query fails. The
 * instance methods Insert, Update, Erase, Delete and Undelete write the current object back, and
 * every one except Insert targets the row by ACCOUNTID. Delete and Undelete only change VALID and
 * update the row, while Erase removes it. Each method checks that a database is given and accepts
 * an optional transaction to run inside.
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
   [DataMappedClass(DB.TableName.ACCOUNT)]
   public class ACCOUNT : IDataHolder
   {
      /// <summary>
      /// Returns the single row whose ACCOUNTID equals accountid, or null when there is no such
      /// row; a failed query throws instead of returning null.
      /// </summary>
      public static ACCOUNT SelectPrimary(IDatabase database, int accountid,
         IDbTransaction transaction = null)
      {
         Validate.IsNotNull(nameof(database), database, nameof(SelectPrimary));
         // Zero or negative ids are rejected before any query runs.
         Validate.IsGreaterThanZero(nameof(accountid), accountid, nameof(SelectPrimary));
         // A fresh instance holding only the key supplies the value for the primary-key WHERE, and
         // FirstOrDefault turns an empty result into null.
         return database.SqlSelect<ACCOUNT>(Where.Primary).Execute(new ACCOUNT
            {
               ACCOUNTID = accountid
            }, transaction
         ).SuccessOrThrow().MappedData<ACCOUNT>().FirstOrDefault();
      }

      /// <summary>
      /// Filters on every argument that is not null, combined with AND. By default only rows with
      /// VALID = 1 are returned. Pass activeData: null to include soft-deleted rows as well.
      /// </summary>
      public static IEnumerable<ACCOUNT> SelectBy(IDatabase database,
         int? accountTypeId = null, int? provisioningId = null, string alias = null,
         string username = null, string password = null, string server = null, string realm = null, int? port = null,
         int? sslport = null, int? transport_typeid = null, string phonenumber = null,
         string voiceboxnumber = null, int? autoconnect = null,
         int? provisioned = null, string voiceboxdeflect = null, int? defaultout = null, string mobilenumber = null,
         int? activeData = 1,
         IDbTransaction transaction = null
      )
      {
         Validate.IsNotNull(nameof(database), database, nameof(SelectBy));

         // Each non-null filter adds "COLUMN = @COLUMN AND ", and the VALID test, when present,
         // comes last with no trailing AND. The placeholders come from nameof, but the parameter
         // names passed below are string literals, so renaming a property means changing both
         // places to keep them matching.
         StringBuilder whereClause = new StringBuilder();

         if (accountTypeId != null)
         {
            whereClause.Append($"{nameof(ACCOUNT_TYPEID)} = @{nameof(ACCOUNT_TYPEID)} AND ");
         }

         if (provisioningId != null)
         {
            whereClause.Append($"{nameof(PROVISIONINGID)} = @{nameof(PROVISIONINGID)} AND ");
         }

         if (alias != null)
         {
            whereClause.Append($"{nameof(ALIAS)} = @{nameof(ALIAS)} AND ");
         }

         if (username != null)
         {
            whereClause.Append($"{nameof(USERNAME)} = @{nameof(USERNAME)} AND ");
         }

         if (password != null)
         {
            whereClause.Append($"{nameof(PASSWORD)} = @{nameof(PASSWORD)} AND ");
         }

         if (server != null)
         {
            whereClause.Append($"{nameof(SERVER)} = @{nameof(SERVER)} AND ");
         }

         if (realm != null)
         {
            whereClause.Append($"{nameof(REALM)} = @{nameof(REALM)} AND ");
         }

         if (port != null)
         {
            whereClause.Append($"{nameof(PORT)} = @{nameof(PORT)} AND ");
         }

         if (sslport != null)
         {
            whereClause.Append($"{nameof(SSLPORT)} = @{nameof(SSLPORT)} AND ");
         }

         if (transport_typeid != null)
         {
            whereClause.Append($"{nameof(TRANSPORT_TYPEID)} = @{nameof(TRANSPORT_TYPEID)} AND ");
         }

         if (phonenumber != null)
         {
            whereClause.Append($"{nameof(PHONENUMBER)} = @{nameof(PHONENUMBER)} AND ");
         }

         if (voiceboxnumber != null)
         {
            whereClause.Append($"{nameof(VOICEBOXNUMBER)} = @{nameof(VOICEBOXNUMBER)} AND ");
         }

         if (autoconnect != null)
         {
            whereClause.Append($"{nameof(AUTOCONNECT)} = @{nameof(AUTOCONNECT)} AND ");
         }

         if (provisioned != null)
         {
            whereClause.Append($"{nameof(PROVISIONED)} = @{nameof(PROVISIONED)} AND ");
         }

         if (voiceboxdeflect != null)
         {
            whereClause.Append($"{nameof(VOICEBOXDEFLECT)} = @{nameof(VOICEBOXDEFLECT)} AND ");
         }

         if (defaultout != null)
         {
            whereClause.Append($"{nameof(DEFAULTOUT)} = @{nameof(DEFAULTOUT)} AND ");
         }

         if (mobilenumber != null)
         {
            whereClause.Append($"{nameof(MOBILENUMBER)} = @{nameof(MOBILENUMBER)} AND ");
         }

         if (activeData != null)
         {
            whereClause.Append($"{nameof(VALID)} = @{nameof(VALID)}");
         }

         // Cuts the five characters of " AND " when the VALID test was skipped. For example,
         // accountTypeId 3 with activeData null gives "ACCOUNT_TYPEID = @ACCOUNT_TYPEID AND ",
         // which is cut to "ACCOUNT_TYPEID = @ACCOUNT_TYPEID". With every argument null the clause
         // stays empty.
         if (whereClause.ToString().EndsWith(" AND "))
         {
            whereClause.Length -= 5;
         }

         // All eighteen parameters are passed on every call, including ones the clause does not
         // reference, and only the clause decides which of them filter. A null argument means no
         // filter on that column, so this method cannot select rows where a column is NULL.
         return database.SqlSelect<ACCOUNT>(Where.NoneOrCustom, whereClause.ToString(),
            database.GetParameters(
               "@ACCOUNT_TYPEID", DbType.Int32, accountTypeId,
               "@PROVISIONINGID", DbType.Int32, provisioningId,
               "@ALIAS", DbType.String, alias,
               "@USERNAME", DbType.String, username,
               "@PASSWORD", DbType.String, password,
               "@SERVER", DbType.String, server,
               "@REALM", DbType.String, realm,
               "@PORT", DbType.Int32, port,
               "@SSLPORT", DbType.Int32, sslport,
               "@TRANSPORT_TYPEID", DbType.Int32, transport_typeid,
               "@PHONENUMBER", DbType.String, phonenumber,
               "@VOICEBOXNUMBER", DbType.String, voiceboxnumber,
               "@AUTOCONNECT", DbType.Int32, autoconnect,
               "@PROVISIONED", DbType.Int32, provisioned,
               "@VOICEBOXDEFLECT", DbType.String, voiceboxdeflect,
               "@DEFAULTOUT", DbType.Int32, defaultout,
               "@MOBILENUMBER", DbType.String, mobilenumber,
               "@VALID", DbType.Int32, activeData)
            ).Execute(transaction: transaction).SuccessOrThrow().MappedData<ACCOUNT>();
      }

      /// <summary>
      /// Primary key; SelectPrimary and every write except Insert find the row by this value.
      /// </summary>
      [DataMap(DbType.Int32)]
      [DataMapPK(SequenceType = SequenceType.ReturnInsertedId)]
      public int ACCOUNTID { get; set; }

      [DataMap(DbType.Int32)]
      [DataMapFK(DB.TableName.ACCOUNT, "ACCOUNT_TYPEID")]
      public int ACCOUNT_TYPEID { get; set; }

      [DataMap(DbType.Int32)]
      [DataMapFK(DB.TableName.ACCOUNT, "PROVISIONINGID")]
      public int PROVISIONINGID { get; set; }

      /// <summary>
      /// String columns start as empty strings, not null, on a new instance.
      /// </summary>
      [DataMap(DbType.String)] public string ALIAS { get; set; } = "";

      [DataMap(DbType.String)] public string USERNAME { get; set; } = "";

      [DataMap(DbType.String)] public string PASSWORD { get; set; } = "";

      [DataMap(DbType.String)] public string SERVER { get; set; } = "";

      [DataMap(DbType.String)] public string REALM { get; set; } = "";

      [DataMap(DbType.Int32)] public int PORT { get; set; }

      [DataMap(DbType.Int32)] public int SSLPORT { get; set; }

      [DataMap(DbType.Int32)]
      [DataMapFK(DB.TableName.ACCOUNT, "TRANSPORT_TYPEID")]
      public int TRANSPORT_TYPEID { get; set; }

      [DataMap(DbType.String)] public string PHONENUMBER { get; set; } = "";

      [DataMap(DbType.String)] public string VOICEBOXNUMBER { get; set; } = "";

      [DataMap(DbType.Int32)] public int AUTOCONNECT { get; set; }

      [DataMap(DbType.Int32)] public int PROVISIONED { get; set; }

      [DataMap(DbType.String)] public string VOICEBOXDEFLECT { get; set; } = "";

      [DataMap(DbType.Int32)] public int DEFAULTOUT { get; set; }

      [DataMap(DbType.String)] public string MOBILENUMBER { get; set; } = "";

      /// <summary>
      /// Both timestamps start at DateTime.MinValue on a new instance, and nothing in this class
      /// sets them.
      /// </summary>
      [DataMap(DbType.DateTime)] public DateTime CREATED { get; set; } = DateTime.MinValue;

      [DataMap(DbType.DateTime)] public DateTime MODIFIED { get; set; } = DateTime.MinValue;

      /// <summary>
      /// New instances start as Yes, the value Undelete restores and Delete replaces with No.
      /// </summary>
      [DataMap(DbType.Int32)] public int VALID { get; set; } = (int)DB.YesNo.Yes;

      /// <summary>
      /// Writes this instance as a new row and returns the QueryResult without SuccessOrThrow, so
      /// the caller must check it.
      /// </summary>
      public QueryResult Insert(IDatabase database, IDbTransaction transaction = null)
      {
         Validate.IsNotNull(nameof(database), database, nameof(Insert));
         return database.SqlInsert<ACCOUNT>()
            .Execute(this, transaction);
      }

      /// <summary>
      /// Writes this instance's values over the row with the same ACCOUNTID.
      /// </summary>
      public QueryResult Update(IDatabase database, IDbTransaction transaction = null)
      {
         Validate.IsNotNull(nameof(database), database, nameof(Update));
         return database.SqlUpdate<ACCOUNT>(Where.Primary)
            .Execute(this, transaction);
      }

      /// <summary>
      /// Removes the row with this ACCOUNTID from the table, whereas Delete keeps the row and only
      /// marks it.
      /// </summary>
      public QueryResult Erase(IDatabase database, IDbTransaction transaction = null)
      {
         Validate.IsNotNull(nameof(database), database, nameof(Erase));
         return database.SqlDelete<ACCOUNT>(Where.Primary)
            .Execute(this, transaction);
      }

      /// <summary>
      /// Soft delete: VALID is set on this instance before the update runs, so the instance holds
      /// No whatever the returned QueryResult reports.
      /// </summary>
      public QueryResult Delete(IDatabase database, IDbTransaction transaction = null)
      {
         Validate.IsNotNull(nameof(database), database, nameof(Delete));
         VALID = (int)DB.YesNo.No;
         return database.SqlUpdate<ACCOUNT>(Where.Primary)
            .Execute(this, transaction);
      }

      /// <summary>
      /// Reverses Delete the same way, setting VALID back to Yes on the instance and then updating
      /// the row by ACCOUNTID.
      /// </summary>
      public QueryResult Undelete(IDatabase database, IDbTransaction transaction = null)
      {
         Validate.IsNotNull(nameof(database), database, nameof(Undelete));
         VALID = (int)DB.YesNo.Yes;
         return database.SqlUpdate<ACCOUNT>(Where.Primary)
            .Execute(this, transaction);
      }
   }
}
