using System.Data;
using Velrovo.Platform.Data;
using Velrovo.Platform.Data.Sqlite;
using Xunit;

namespace Backend.Tests.Platform;

[DataMappedClass("PERSON")]
public class PersonRow : IDataHolder
{
    [DataMap(DbType.Int64), DataMapPK] public long PERSONID { get; set; }
    [DataMap(DbType.String)] public string NAME { get; set; } = "";
    [DataMap(DbType.DateTime)] public DateTime BORN { get; set; }
}

public class SqliteDataTests
{
    [Fact]
    public void RowsAreInsertedSelectedUpdatedDeletedAndSnapshotted()
    {
        string dir = Directory.CreateTempSubdirectory("sqlitetest").FullName;
        var db = new SqliteDb(Path.Combine(dir, "test.db"), createIfNotExists: true);
        db.Execute("CREATE TABLE PERSON (PERSONID INTEGER PRIMARY KEY AUTOINCREMENT, NAME TEXT, BORN INTEGER)").SuccessOrThrow();

        var ada = new PersonRow { NAME = "Ada", BORN = new DateTime(1815, 12, 10) };
        var bob = new PersonRow { NAME = "Bob", BORN = new DateTime(1990, 1, 2) };
        DbQuery insert = db.SqlInsert<PersonRow>();
        Assert.True(insert.Execute(ada).Success);
        Assert.True(insert.Execute(bob).Success);
        Assert.Equal(1, ada.PERSONID);
        Assert.Equal(2, bob.PERSONID);

        var found = db.SqlSelect<PersonRow>(Where.Primary).Execute(bob).MappedData<PersonRow>()!.Single();
        Assert.Equal("Bob", found.NAME);
        Assert.Equal(new DateTime(1990, 1, 2), found.BORN);

        bob.NAME = "Robert";
        Assert.Equal(1, db.SqlUpdate<PersonRow>(Where.Primary).Execute(bob).RowsAffected);
        Assert.Equal(1, db.SqlDelete<PersonRow>(Where.Primary).Execute(ada).RowsAffected);

        var all = db.SqlSelect<PersonRow>(orderBy: "NAME").Execute().MappedData<PersonRow>()!.ToList();
        Assert.Equal("Robert", Assert.Single(all).NAME);

        db.Snapshot(Path.Combine(dir, "snap"));
        var copy = new SqliteDb(Path.Combine(dir, "snap", "test.db"));
        Assert.Equal(1L, Convert.ToInt64(copy.ExecuteScalar("SELECT COUNT(*) FROM PERSON").SingleFieldResult));
    }

    [Fact]
    public void FailingStatementIsReportedInTheResult()
    {
        string dir = Directory.CreateTempSubdirectory("sqlitetest").FullName;
        var db = new SqliteDb(Path.Combine(dir, "test.db"), createIfNotExists: true);
        QueryResult result = db.SqlInsert<PersonRow>().Execute(new PersonRow { NAME = "x" });
        Assert.False(result.Success);
        Assert.NotNull(result.Exception);
        Assert.Throws<FileNotFoundException>(() => new SqliteDb(Path.Combine(dir, "missing.db")));
    }
}
