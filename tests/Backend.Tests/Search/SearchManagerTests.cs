using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Backend.Tests.Data;
using BackendContactService;
using Velrovo.Platform.Data;
using Velrovo.Platform.Data.Sqlite;
using Velrovo.UniConnect.SearchEngine;
using Velrovo.UniConnect.SearchEngine.Backend;
using Velrovo.UniConnect.SearchEngine.OutlookEngine;
using Xunit;

namespace Backend.Tests.Search
{
    public class SearchManagerTests
    {
        [Fact]
        public void FindsByNameAndResolvesNumbersThroughTheRegisteredEngines()
        {
            _ = TestConfigHome.Folder;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            var contacts = Path.Combine(TestConfigHome.Folder, "contacts.json");
            File.WriteAllText(contacts, @"[
                {""id"":""1"",""externalId"":""Z-17"",""origin"":""Zoho"",""firstName"":""Anna"",""lastName"":""Meier"",""email"":""anna@example.test"",""phone"":""+49 30 1234567"",""phone2"":""+49 171 2345678"",""customer"":""ACME""},
                {""id"":""2"",""externalId"":"""",""origin"":""Local"",""firstName"":""Bernd"",""lastName"":""Schulz"",""phone"":""+49 40 7654321"",""customer"":""Other""}]");
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            using var server = new BackendContactServer(contacts, "token-1");
            server.Start(port);

            var backend = new BackendEngine();
            backend.SetCredentials($"http://127.0.0.1:{port}/", "token-1", "user-1");
            backend.SetZohoLinks("https://crm.example.test/contacts/{id}", "https://crm.example.test/search?n={number}", "https://crm.example.test/new");
            var manager = SearchManager.Instance;
            manager.SetCountryCode("DE");
            manager.AddEngine(new OutlookEngine());
            manager.InitializeEngines();
            // the backend engine has its token already (SetCredentials), so it is registered
            // without Initialize, which would first ask the fixed token host for a new one
            manager.AddEngine(backend);
            try
            {
                // one result per number of the contact
                var anna = manager.Search("meier anna").ToList();
                Assert.Equal(new[] { "+49 171 2345678", "+49 30 1234567" }, anna.Select(r => r.PhoneNumber).OrderBy(n => n));
                Assert.All(anna, r => Assert.Equal(("Anna", "Meier", "ACME"), (r.FirstName, r.LastName, r.CompanyName)));
                Assert.Contains("<phone>: +49 171 2345678", anna[0].ContactSources);
                Assert.Equal(3, manager.Search("er").Count());
                // each name part must be found on its own: "an an" needs two "an"s
                Assert.Empty(manager.Search("an an"));

                var caller = manager.ResolveNumber("030 1234567", "call-1");
                Assert.Equal(("Anna", "Meier", "BackendEngine"), (caller.FirstName, caller.LastName, caller.SearchEngineName));
                Assert.Equal("+49 30 1234567", caller.PhoneNumber);
                Assert.Contains("<Zoho>: https://crm.example.test/contacts/Z-17", caller.ContactSources);
                Assert.Null(manager.GetAvatar("+49301234567"));

                var unknown = manager.ResolveNumber("+49 89 5555555", "call-2");
                Assert.Equal("", unknown.FirstName);
                Assert.Equal(new[] { "<Zoho>: https://crm.example.test/new" }, unknown.ContactSources);
                backend.SetZohoLinks("", "", "");
                Assert.Null(manager.ResolveNumber("+49 89 5555555", "call-3"));
                Assert.Null(manager.ResolveNumber("**21#", "call-4"));

                // the Outlook engine keeps its cache in Cache.db, created at its last version
                var cacheDb = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Velrovo", "SearchEngine", "Cache.db");
                for (var i = 0; i < 50 && !File.Exists(cacheDb); i++) Thread.Sleep(100);
                Assert.Equal(3, Convert.ToInt32(new SqliteDb(cacheDb).ExecuteScalar("SELECT VERSION FROM DB_VERSION").SingleFieldResult));
            }
            finally
            {
                manager.UnloadEngines();
            }
        }
    }
}
