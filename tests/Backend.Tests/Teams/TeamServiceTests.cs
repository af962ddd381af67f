using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Velrovo.Net.Services.TeamServices;
using Velrovo.Net.Services.TeamServices.CsvFetcher;
using Xunit;

namespace Backend.Tests.Teams
{
    public class TeamServiceTests : IDisposable
    {
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "team-" + Guid.NewGuid().ToString("N"))).FullName;
        private string DbFile => Path.Combine(dir, "team.db");

        private static async Task<T> WaitFor<T>(Func<T> read, Func<T, bool> done)
        {
            for (var i = 0; i < 100 && !done(read()); i++)
                await Task.Delay(100);
            return read();
        }

        [Fact]
        public async Task CsvTeamWithAvatarsFavouritesAndExpandedStatesSurviveARestart()
        {
            var avatar = new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 };
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            using var http = new HttpListener();
            http.Prefixes.Add($"http://127.0.0.1:{port}/");
            http.Start();
            _ = Task.Run(async () =>
            {
                while (http.IsListening)
                {
                    var ctx = await http.GetContextAsync();
                    ctx.Response.StatusCode = ctx.Request.Url!.AbsolutePath == "/avatars/1.png" ? 200 : 404;
                    if (ctx.Response.StatusCode == 200) ctx.Response.OutputStream.Write(avatar);
                    ctx.Response.Close();
                }
            });

            var csv = Path.Combine(dir, "team.csv");
            File.WriteAllLines(csv, new[]
            {
                "PersonId;Salutation;Title;Abbreviation;FirstName;LastName;Birthday;InternalNumber;ExternalNumber;FaxNumber;Mail;Avatar;ChatId;ChatDomain;Groups;Valid;Employee;CompanyNumber;CompanyName;MobileNumber;Location",
                $"1;Frau;Dr.;AM;Anna;Meier;1980-01-01;101;+4930101;;anna@example.test;http://127.0.0.1:{port}/avatars/1.png;anna;chat.example.test;\"Sales,Board\";1;1;;ACME;+49171;Berlin",
                "2;Herr;;BS;Bernd;Schulz;;102;;;;;;;Sales;1;1;;ACME;;Hamburg",
                "3;Herr;;XX;Gone;Member;;103;;;;;;;Sales;0;1;;ACME;;Hamburg",
                "4;Herr;;EX;Extern;Person;;104;;;;;;;Sales;1;0;;ACME;;Hamburg",
                "broken;row",
            });

            using (var service = new TeamService(new CsvTeamFetcher(csv), new AvatarDownloader(), DbFile))
            {
                Assert.Empty((await service.LoadTeamAsync()).TeamMembers);
                await service.FetchTeamAsync(true);
                var team = await WaitFor(service.GetCurrentTeam, t => t.FindByPersonId(1)?.Avatar != null);
                Assert.Equal(new long?[] { 1, 2 }, team.TeamMembers.Select(m => m.PersonId).OrderBy(p => p));
                Assert.Equal(avatar, team.FindByPersonId(1)!.Avatar);
                Assert.Equal(2, team.GetGroupMembers("Sales")!.Count());
                Assert.Equal("anna@chat.example.test", team.FindByPersonId(1)!.Jid);

                await service.SetFavoriteStateAsync(team.FindByPersonId(2)!, true);
                await service.SaveManualFavourite("Max", "Manual", "0301234", null!, null!);
                await service.SetExpandedStatesAsync(new Dictionary<string, ExpandedState> { ["Sales"] = ExpandedState.Collapsed, ["Board"] = ExpandedState.Expanded });
            }

            using (var service = new TeamService(new CsvTeamFetcher(csv), new AvatarDownloader(), DbFile))
            {
                var team = await service.LoadTeamAsync();
                Assert.Equal(3, team.TeamMembers.Count());
                var manual = team.TeamMembers.Single(m => m.PersonId == null);
                Assert.Equal("Manual", manual.LastName);
                var favourites = service.GetFavoriteStates();
                Assert.True(favourites[team.FindByPersonId(2)!.TeamMemberId]);
                Assert.True(favourites[manual.TeamMemberId]);
                Assert.False(favourites[team.FindByPersonId(1)!.TeamMemberId]);
                Assert.Equal(ExpandedState.Collapsed, service.GetExpandedStates()["Sales"]);
                Assert.Equal(ExpandedState.Expanded, service.GetExpandedStates()["Board"]);
                Assert.Equal(avatar, team.FindByPersonId(1)!.Avatar);

                // a member that left the export is removed; the manual favourite stays
                File.WriteAllLines(csv, File.ReadAllLines(csv).Where(l => !l.StartsWith("2;")));
                await service.FetchTeamAsync();
                team = service.GetCurrentTeam();
                Assert.Null(team.FindByPersonId(2));
                Assert.Contains(team.TeamMembers, m => m.PersonId == null);
                Assert.Equal(new[] { "Sales", "Board" }.OrderBy(g => g), service.GetExpandedStates().Keys.OrderBy(g => g));
            }
            http.Stop();
        }

        [Fact]
        public async Task DatabaseKeyedByPersonIdIsMigratedWithItsFavouritesAvatarsAndGroups()
        {
            var contextType = typeof(TeamService).Assembly.GetType("Velrovo.Net.Services.TeamServices.Database.TeamDbContext")!;
            using (var old = (DbContext)Activator.CreateInstance(contextType, DbFile)!)
                old.GetService<IMigrator>().Migrate("20200116085531_ExpandedState");
            using (var connection = new SqliteConnection($"Data Source={DbFile}"))
            {
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = @"INSERT INTO TeamMember (PersonId, FirstName, LastName, Valid) VALUES (5, 'Olga', 'Old', 1), (6, 'Paul', 'Plain', 1);
                    INSERT INTO TeamGroup (Id, Name, Expanded) VALUES (1, 'Sales', 2);
                    INSERT INTO TeamGroupTeamMember (TeamGroupId, TeamMemberId) VALUES (1, 5);
                    INSERT INTO TeamMemberAvatar (PersonId, Image) VALUES (5, x'0102');
                    INSERT INTO TeamMemberVisibility (PersonId, Favorite, Visible) VALUES (5, 1, 1);";
                command.ExecuteNonQuery();
            }
            SqliteConnection.ClearAllPools();

            using var service = new TeamService(new CsvTeamFetcher(Path.Combine(dir, "none.csv")), new AvatarDownloader(), DbFile);
            var team = await service.LoadTeamAsync();
            var olga = team.FindByPersonId(5)!;
            Assert.Equal(new byte[] { 1, 2 }, olga.Avatar);
            Assert.True(olga.Visible);
            Assert.Equal(new[] { "Sales" }, olga.GroupNames);
            Assert.True(service.GetFavoriteStates()[olga.TeamMemberId]);
            Assert.False(service.GetFavoriteStates()[team.FindByPersonId(6)!.TeamMemberId]);
            Assert.Equal(ExpandedState.Expanded, service.GetExpandedStates()["Sales"]);

            // a fetch that cannot read its source reports the error and keeps the saved team
            Exception? error = null;
            service.ErrorOccurred += (s, e) => error = e.Exception;
            await service.FetchTeamAsync();
            Assert.IsType<FileNotFoundException>(error);
            Assert.Equal(2, service.GetCurrentTeam().TeamMembers.Count());
        }

        public void Dispose()
        {
            SqliteConnection.ClearAllPools();
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }
    }
}
