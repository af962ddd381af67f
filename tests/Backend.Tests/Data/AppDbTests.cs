using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using Velrovo.IXNERO.DataLayer;
using Velrovo.Platform.Data;
using Velrovo.Platform.Data.Sqlite;
using Xunit;
using static Velrovo.IXNERO.Resources.Const;

namespace Backend.Tests.Data
{
    /// <summary>
    /// AppDb is one instance per process, rooted in ApplicationData (a temp folder, see
    /// TestConfigHome): the test prepares an older app.db there before AppDb opens it.
    /// </summary>
    [Collection("AppDb")]
    public class AppDbTests
    {
        private static readonly IDatabase db;

        static AppDbTests()
        {
            _ = TestConfigHome.Folder;
            Directory.CreateDirectory(FilesAndFolders.ROAMING_APP_ROOT_FOLDER_NAME);
            var file = Path.Combine(FilesAndFolders.ROAMING_APP_ROOT_FOLDER_NAME, FilesAndFolders.APPDB_FILENAME);
            if (!File.Exists(file))
            {
                // an app.db of version 25 (before SETTING got its server columns), by the program's own updater
                var script = (string[])typeof(AppDb).GetField("UPDATE_SCRIPT", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!;
                var old = new SqliteDb(file, true);
                typeof(AppDb).Assembly.GetType("Velrovo.IXNERO.DataLayer.DbUpdater")!.GetMethod("UpdateToCurrentVersion")!
                    .Invoke(null, new object[] { old, script.Take(25).ToArray() });
                old.Execute("INSERT INTO SETTING (NAME, VALUE) VALUES (@N, @V)", old.GetParameters("@N", DbType.String, "OldSetting", "@V", DbType.String, "kept")).SuccessOrThrow();
            }
            db = AppDb.Instance.DB;
        }

        [Fact]
        public void OlderDatabaseIsBroughtToTheLastVersion()
        {
            Assert.Equal(33, Convert.ToInt32(db.ExecuteScalar("SELECT VERSION FROM DB_VERSION").SingleFieldResult));
            var old = SETTING.SelectBy(db, name: "oldsetting").Single();
            Assert.Equal("kept", old.VALUE);
            Assert.Null(old.SERVERVALUE);
            Assert.Empty(DNDMESSAGE.SelectBy(db, text: "none"));
        }

        [Fact]
        public void SettingsAccountsAndProvisioningRoundTrip()
        {
            var prov = new PROVISIONING { UUID = "u1", SERVER = "pbx", LASTXML = "<x/>", ALIAS = "a", PEPPER = "p", SALT = "s", PERSONID = 7 };
            prov.Insert(db).SuccessOrThrow();
            Assert.True(prov.PROVISIONINGID > 0);

            var account = new ACCOUNT { ACCOUNT_TYPEID = 1, PROVISIONINGID = prov.PROVISIONINGID, ALIAS = "sip", USERNAME = "100", SERVER = "pbx", TRANSPORT_TYPEID = 3, PORT = 5061 };
            account.Insert(db).SuccessOrThrow();
            var found = ACCOUNT.SelectBy(db, accountTypeId: 1, provisioningId: prov.PROVISIONINGID).Single();
            Assert.Equal("100", found.USERNAME);
            Assert.Equal("SIP", ACCOUNT_TYPE.SelectPrimary(db, found.ACCOUNT_TYPEID).NAME);

            found.Delete(db).SuccessOrThrow();
            Assert.Empty(ACCOUNT.SelectBy(db, provisioningId: prov.PROVISIONINGID));
            Assert.Single(ACCOUNT.SelectBy(db, provisioningId: prov.PROVISIONINGID, activeData: null));
            Assert.Equal(7, PROVISIONING.SelectBy(db, uuid: "u1").Single().PERSONID);

            var setting = new SETTING { PROVISIONINGID = prov.PROVISIONINGID, NAME = "volume", VALUE = "3", SERVERVALUE = "5" };
            setting.Insert(db).SuccessOrThrow();
            setting.VALUE = "4";
            setting.Update(db).SuccessOrThrow();
            Assert.Equal("4", SETTING.SelectPrimary(db, setting.SETTINGID).VALUE);
            setting.Erase(db).SuccessOrThrow();
            Assert.Null(SETTING.SelectPrimary(db, setting.SETTINGID));
        }

        [Fact]
        public void DndMessagesAndCallHistoryWithContacts()
        {
            var first = new DNDMESSAGE { TEXT = "in a meeting", CREATED = DateTime.UtcNow, MODIFIED = DateTime.UtcNow };
            var second = new DNDMESSAGE { TEXT = "at lunch", CREATED = DateTime.UtcNow, MODIFIED = DateTime.UtcNow };
            first.Insert(db).SuccessOrThrow();
            second.Insert(db).SuccessOrThrow();
            DNDMESSAGE.SelectBy(db, dndMessageId: first.DNDMESSAGEID).Single().Erase(db).SuccessOrThrow();
            Assert.Empty(DNDMESSAGE.SelectBy(db, text: "in a meeting"));
            Assert.Single(DNDMESSAGE.SelectBy(db, text: "at lunch"));

            var start = new DateTime(2026, 3, 1, 9, 0, 0, DateTimeKind.Utc);
            var call = new CALLHISTORY { CALLID = "c-1", STARTTIME_TS = start, ENDTIME_TS = start.AddMinutes(2), DURATIONSECONDS = 120, ENDSTATUS = "ok" };
            call.Insert(db).SuccessOrThrow();
            new CALLCONTACT { CALLHISTORYID = call.CALLHISTORYID, PHONENUMBER = "+4930123", NAME = "Muster", ISINCOMING = 1 }.Insert(db).SuccessOrThrow();
            call.HASNOTES = 1;
            call.Update(db).SuccessOrThrow();

            var read = CALLHISTORY.SelectBy(db, callid: "c-1").Single();
            Assert.Equal(1, read.HASNOTES);
            Assert.Equal(start, read.STARTTIME_TS.ToUniversalTime());
            Assert.Equal("Muster", CALLCONTACT.SelectBy(db, callhistoryid: call.CALLHISTORYID).Single().NAME);
        }

        [Fact]
        public void TeamViewAndUsedLinksChangeOneRowOnly()
        {
            var group = new TEAMVIEW_GROUP { ACCOUNTID = 1, NAME = "Sales" };
            var other = new TEAMVIEW_GROUP { ACCOUNTID = 1, NAME = "Support" };
            group.Insert(db).SuccessOrThrow();
            other.Insert(db).SuccessOrThrow();
            var member = new TEAMVIEW { ACCOUNTID = 1, PERSONID = 42, FIRSTNAME = "Eva", LASTNAME = "Lang", EXTERNALNUMBER = "+49301", EMPLOYEE = 1, VISIBLE = 1 };
            member.Insert(db).SuccessOrThrow();
            new TEAMVIEW__TEAMVIEW_GROUP { TEAMVIEWID = member.TEAMVIEWID, TEAMVIEW_GROUPID = group.TEAMVIEW_GROUPID }.Insert(db).SuccessOrThrow();

            Assert.Equal("Sales", VW_TEAMVIEW.SelectBy(db, personid: 42).Single().GROUPNAME);

            group.NAME = "Sales EU";
            group.Update(db).SuccessOrThrow();
            Assert.Equal("Support", TEAMVIEW_GROUP.SelectPrimary(db, other.TEAMVIEW_GROUPID).NAME);
            Assert.Equal("Sales EU", TEAMVIEW_GROUP.SelectPrimary(db, group.TEAMVIEW_GROUPID).NAME);

            var a = new USEDLINKS { LINK = "link://a" };
            var b = new USEDLINKS { LINK = "link://b" };
            a.Insert(db).SuccessOrThrow();
            b.Insert(db).SuccessOrThrow();
            Assert.Equal("link://b", USEDLINKS.SelectPrimary(db, b.USEDLINKSID).LINK);
            a.Erase(db).SuccessOrThrow();
            Assert.Empty(USEDLINKS.SelectBy(db, link: "link://a"));
            Assert.Single(USEDLINKS.SelectBy(db, link: "link://b"));
        }
    }
}
