/*
 * Maps rows of the OUTLOOKCACHE_NUMBER table onto instances through the platform data layer's
 * attributes, and wraps the queries on that table. The static SelectPrimary and SelectBy read
 * rows; SelectBy builds an optional filtered where clause. The instance methods write the current
 * object back, keyed by its primary key. Delete and Undelete do not remove rows: they flip VALID
 * and issue an update, whereas Erase deletes the row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Velrovo.Platform.Data;
using Velrovo.Platform.Toolbox;

namespace Velrovo.UniConnect.SearchEngine.Data;
[DataMappedClass("OUTLOOKCACHE_NUMBER")]
public class OUTLOOKCACHE_NUMBER: IDataHolder
{
	/// <summary>
	/// Looks the row up through a probe instance that carries only the id. It returns null when no
	/// row matches and throws through SuccessOrThrow when the query fails.
	/// </summary>
	public static OUTLOOKCACHE_NUMBER SelectPrimary(IDatabase database, int outlookcache_numberid, IDbTransaction transaction = null)
	{
		Validate.IsNotNull(nameof(database), database, "SelectPrimary");
		Validate.IsGreaterThanZero(nameof(outlookcache_numberid), outlookcache_numberid, "SelectPrimary");

		return
			database.SqlSelect<OUTLOOKCACHE_NUMBER>(Where.Primary)
				.Execute(new OUTLOOKCACHE_NUMBER {OUTLOOKCACHE_NUMBERID = outlookcache_numberid}, transaction)
				.SuccessOrThrow()
				.MappedData<OUTLOOKCACHE_NUMBER>()
				.FirstOrDefault();
	}

	/// <summary>
	/// Each non-null argument adds an equality condition joined with AND. Because valid defaults to
	/// 1, callers get only rows marked valid unless they pass null explicitly.
	/// </summary>
	public static IEnumerable<OUTLOOKCACHE_NUMBER> SelectBy(
			IDatabase database,
			int? outlookcacheid = null,
			string displayname = null,
			string number = null,
			string displaynumber = null,
			int? valid = 1,
			IDbTransaction transaction = null)
	{
		Validate.IsNotNull(nameof(database), database, "SelectBy");

		StringBuilder whereBuilder = new StringBuilder();

		if(outlookcacheid is not null)
		{
			whereBuilder.Append("OUTLOOKCACHEID = @OUTLOOKCACHEID AND ");
		}
		if (displayname is not null)
		{
			whereBuilder.Append("DISPLAYNAME = @DISPLAYNAME AND ");
		}
		if (number is not null)
		{
			whereBuilder.Append("NUMBER = @NUMBER AND ");
		}
		if (displaynumber is not null)
		{
			whereBuilder.Append("DISPLAYNUMBER = @DISPLAYNUMBER AND ");
		}
		if (valid is not null)
		{
			whereBuilder.Append("VALID = @VALID");
		}

		// Trims the connector left dangling when valid is null. For example, outlookcacheid 5
		// alone yields "OUTLOOKCACHEID = @OUTLOOKCACHEID AND ", and cutting 5 characters leaves
		// only the bare condition.
		if(whereBuilder.ToString().EndsWith(" AND "))
		{
			whereBuilder.Length -= 5;
		}

		// All five parameters are passed even when their filter was skipped, so the where text may
		// reference only some of them.
		return
			database.SqlSelect<OUTLOOKCACHE_NUMBER>(Where.NoneOrCustom, whereBuilder.ToString(),
				database.GetParameters(
					"@OUTLOOKCACHEID",
					DbType.Int32,
					outlookcacheid,
					"@DISPLAYNAME",
					DbType.String,
					displayname,
					"@NUMBER",
					DbType.String,
					number,
					"@DISPLAYNUMBER",
					DbType.String,
					displaynumber,
					"@VALID",
					DbType.Int32,
					valid))
				.Execute(null, transaction)
				.SuccessOrThrow()
				.MappedData<OUTLOOKCACHE_NUMBER>();
	}


	[DataMap(DbType.Int32)]
	[DataMapPK(SequenceType = SequenceType.ReturnInsertedId)]
	public int OUTLOOKCACHE_NUMBERID { get; set; }
	
	[DataMap(DbType.Int32)]
	[DataMapFK(referencedTable: nameof(OUTLOOKCACHE_NUMBER), referencedField: "OUTLOOKCACHEID")]
	public int OUTLOOKCACHEID { get; set; }
	
	[DataMap(DbType.String)]
	public string DISPLAYNAME { get; set; } = "";

	[DataMap(DbType.String)]
	public string NUMBER { get; set; } = "";

	[DataMap(DbType.String)]
	public string DISPLAYNUMBER { get; set; } = "";

  [DataMap(DbType.DateTime)]
  public DateTime CREATED { get; set; } = DateTime.MinValue;

  [DataMap(DbType.DateTime)]
  public DateTime MODIFIED { get; set; } = DateTime.MinValue;

  [DataMap(DbType.Int32)]
  public int VALID { get; set; } = 1;

  public QueryResult Insert(IDatabase database, IDbTransaction transaction = null)
	{
		Validate.IsNotNull(nameof(database), database, "Insert");

		return database.SqlInsert<OUTLOOKCACHE_NUMBER>().Execute(this, transaction);
	}


	public QueryResult Update(IDatabase database, IDbTransaction transaction = null)
	{
		Validate.IsNotNull(nameof(database), database, "Update");

		return database.SqlUpdate<OUTLOOKCACHE_NUMBER>(Where.Primary).Execute(this, transaction);
	}


	public QueryResult Erase(IDatabase database, IDbTransaction transaction = null)
	{
		Validate.IsNotNull("database", database, "Erase");

		return database.SqlDelete<OUTLOOKCACHE_NUMBER>(Where.Primary).Execute(this, transaction);
	}


	public QueryResult Delete(IDatabase database, IDbTransaction transaction = null)
	{
		Validate.IsNotNull("database", database, "Delete");

		// VALID is changed on this instance before the update runs, so the object keeps the value
		// 0 even if the update fails.
		this.VALID = 0;
		return database.SqlUpdate<OUTLOOKCACHE_NUMBER>(Where.Primary).Execute(this, transaction);
	}


	public QueryResult Undelete(IDatabase database, IDbTransaction transaction = null)
	{
		Validate.IsNotNull("database", database, "Undelete");

		this.VALID = 1;
		return database.SqlUpdate<OUTLOOKCACHE_NUMBER>(Where.Primary).Execute(this, transaction);
	}
}
