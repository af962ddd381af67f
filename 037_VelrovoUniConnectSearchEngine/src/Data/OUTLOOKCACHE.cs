using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Velrovo.Platform.Data;
using Velrovo.Platform.Toolbox;

namespace Velrovo.UniConnect.SearchEngine.Data;
/// <summary>
/// One cached Outlook contact; its numbers are rows of OUTLOOKCACHE_NUMBER.
/// </summary>
[DataMappedClass("OUTLOOKCACHE")]
public class OUTLOOKCACHE: IDataHolder
{
	/// <summary>
	/// The default valid of 1 returns only rows not marked deleted; pass null to include them.
	/// </summary>
	public static IEnumerable<OUTLOOKCACHE> SelectBy(IDatabase database, int? valid = 1, IDbTransaction transaction = null)
	{
		Validate.IsNotNull(nameof(database), database, "SelectBy");

		return
			database.SqlSelect<OUTLOOKCACHE>(Where.NoneOrCustom, valid is not null ? "VALID = @VALID" : "",
				database.GetParameters("@VALID", DbType.Int32, valid))
				.Execute(null, transaction)
				.SuccessOrThrow()
				.MappedData<OUTLOOKCACHE>();
	}

	[DataMap(DbType.Int32)]
	[DataMapPK(SequenceType = SequenceType.ReturnInsertedId)]
	public int OUTLOOKCACHEID { get; set; }

	[DataMap(DbType.String)]
	public string ENTRYID { get; set; } = "";

	[DataMap(DbType.String)]
	public string FIRSTNAME { get; set; } = "";

	[DataMap(DbType.String)]
	public string LASTNAME { get; set; } = "";

	[DataMap(DbType.String)]
	public string FULLNAME { get; set; } = "";

	[DataMap(DbType.String)]
	public string COMPANYNAME { get; set; } = "";

	[DataMap(DbType.String)]
	public string EMAIL { get; set; } = "";

	[DataMap(DbType.String)]
	public string CITY { get; set; } = "";

	[DataMap(DbType.String)]
	public string STREET { get; set; } = "";

	[DataMap(DbType.String)]
	public string ZIP { get; set; } = "";

	[DataMap(DbType.String)]
	public string FOLDERNAME { get; set; } = "";

	[DataMap(DbType.Binary)]
	public byte[] IMAGE { get; set; }

	[DataMap(DbType.DateTime)]
	public DateTime CREATED { get; set; } = DateTime.MinValue;

	[DataMap(DbType.DateTime)]
	public DateTime MODIFIED { get; set; } = DateTime.MinValue;

	[DataMap(DbType.Int32)]
	public int VALID { get; set; } = 1;

	public QueryResult Insert(IDatabase database, IDbTransaction transaction = null)
	{
		Validate.IsNotNull(nameof(database), database, "Insert");

		return database.SqlInsert<OUTLOOKCACHE>().Execute(this, transaction);
	}

	public QueryResult Update(IDatabase database, IDbTransaction transaction = null)
	{
		Validate.IsNotNull(nameof(database), database, "Update");

		return database.SqlUpdate<OUTLOOKCACHE>(Where.Primary).Execute(this, transaction);
	}

	/// <summary>
	/// Removes the row for good.
	/// </summary>
	public QueryResult Erase(IDatabase database, IDbTransaction transaction = null)
	{
		Validate.IsNotNull("database", database, "Erase");

		return database.SqlDelete<OUTLOOKCACHE>(Where.Primary).Execute(this, transaction);
	}
}
