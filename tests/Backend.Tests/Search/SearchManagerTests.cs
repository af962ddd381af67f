using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using Backend.Tests.Connectors;
using Backend.Tests.Data;
using BackendContactService;
using Velrovo.Platform.Data;
using Velrovo.Platform.Data.Sqlite;
using Velrovo.UniConnect.SearchEngine;
using Velrovo.UniConnect.SearchEngine.Backend;
using Velrovo.UniConnect.SearchEngine.OutlookEngine;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Backend.Tests.Search
{
    // Shares the Connectors collection: it swaps the process-wide proxy for a while, and both use SearchManager.Instance.
    [Collection("Connectors")]
    public class SearchManagerTests
    {
        [Fact]
        public void FindsByNameAndResolvesNumbersThroughTheRegisteredEngines()
        {
            _ = TestConfigHome.Folder;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            var contacts = Path.Combine(TestConfigHome.Folder, "contacts.json");
            File.WriteAllText(contacts, @"[
                {""id"":""3"",""externalId"":"""",""origin"":""Local"",""firstName"":""Annabel"",""lastName"":""Roth"",""phone"":""+49 89 1111111"",""customer"":""Roth""},
                {""id"":""1"",""externalId"":""Z-17"",""origin"":""Zoho"",""firstName"":""Anna"",""lastName"":""Meier"",""email"":""anna@example.test"",""phone"":""+49 30 1234567"",""phone2"":""+49 171 2345678"",""customer"":""ACME""},
                {""id"":""2"",""externalId"":"""",""origin"":""Local"",""firstName"":""Bernd"",""lastName"":""Schulz"",""phone"":""+49 40 7654321"",""customer"":""Other""}]");
            // no token is known at start: the engine's own token request must fetch one; the fixed
            // token host (auth.backend.example) reaches the same stand-in through the default proxy
            using var server = new BackendContactServer(contacts);
            server.Start();
            var port = server.Port;
            RootStore.Trust(server.Authority);
            var proxy = HttpClient.DefaultProxy;
            HttpClient.DefaultProxy = new WebProxy($"http://127.0.0.1:{port}", true);

            var olga = (Outlook.ContactItem)new Outlook.Application().CreateItem(Outlook.OlItemType.olContactItem);
            (olga.FirstName, olga.LastName, olga.CompanyName, olga.Email1Address) = ("Olga", "Kowalski", "Kowa KG", "olga@example.test");
            (olga.BusinessTelephoneNumber, olga.MobileTelephoneNumber) = ("+49 221 987654", "+49 172 1112223");
            olga.Save();

            var backend = new BackendEngine();
            backend.SetCredentials($"http://127.0.0.1:{port}/", "", "user-1");
            backend.SetZohoLinks("https://crm.example.test/contacts/{id}", "https://crm.example.test/search?n={number}", "https://crm.example.test/new");
            var manager = SearchManager.Instance;
            manager.SetCountryCode("DE");
            var ready = new ManualResetEventSlim();
            manager.ReadyToSearch += (s, e) => ready.Set();
            manager.AddEngine(backend);
            manager.AddEngine(new OutlookEngine());
            manager.InitializeEngines();
            try
            {
                Assert.True(ready.Wait(20000));
                // Outlook's contact: one result per number, each listing all numbers and the mail
                var found = manager.Search("kowalski olga").ToList();
                Assert.Equal(new[] { "+49 172 1112223", "+49 221 987654" }, found.Select(r => r.PhoneNumber).OrderBy(n => n));
                Assert.All(found, r => Assert.Equal(("Olga", "Kowa KG", "Outlook"), (r.FirstName, r.CompanyName, r.SearchEngineName)));
                Assert.Equal(new[] { "Mobile: +49 172 1112223", "Business: +49 221 987654", "<mail>: olga@example.test" }, found[0].ContactSources);
                // the backend does not know the number and names its "new contact" link; Outlook's cache resolves it
                var olgaCall = manager.ResolveNumber("0221 987654", "call-0");
                Assert.Equal(("Olga", "Kowalski", "+49 221 987654", "Outlook"), (olgaCall.FirstName, olgaCall.LastName, olgaCall.PhoneNumber, olgaCall.SearchEngineName));
                Assert.Equal(new[] { "<Zoho>: https://crm.example.test/new" }, olgaCall.ContactSources);

                // one result per number of the contact
                var anna = manager.Search("meier anna").ToList();
                Assert.Equal(new[] { "+49 171 2345678", "+49 30 1234567" }, anna.Select(r => r.PhoneNumber).OrderBy(n => n));
                Assert.All(anna, r => Assert.Equal(("Anna", "Meier", "ACME"), (r.FirstName, r.LastName, r.CompanyName)));
                Assert.Contains("<phone>: +49 171 2345678", anna[0].ContactSources);
                Assert.Equal(3, manager.Search("er").Count());
                // each name part must be found on its own: "an an" needs two "an"s
                Assert.Empty(manager.Search("an an"));
                // the exact name comes before a partial one: grouped by engine, and in the default order
                var byEngine = manager.Search("anna", groupedByEngine: true).Cast<SearchResult>().ToList();
                Assert.Equal(new[] { "Anna", "Anna", "Annabel" }, byEngine.Select(r => r.FirstName));
                byEngine.Reverse();
                byEngine.Sort();
                Assert.Equal(new[] { "Anna", "Anna", "Annabel" }, byEngine.Select(r => r.FirstName));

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
                Assert.Equal("Kowalski", new SqliteDb(cacheDb).ExecuteScalar("SELECT LASTNAME FROM OUTLOOKCACHE").SingleFieldResult);
            }
            finally
            {
                manager.UnloadEngines();
                HttpClient.DefaultProxy = proxy;
                RootStore.Trust(server.Authority, false);
            }
        }
    }
}
