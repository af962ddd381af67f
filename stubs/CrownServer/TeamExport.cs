// Stand-in for the phone system server's team export: the CSV that 020's CsvTeamFetcher reads
// (';'-separated, a header line, the columns in CsvTeamMapping's order), one row per person of
// the data file, handed out for a POST whose form field "token" is a valid API authentication
// token.
using System.Text;

namespace CrownServer;

public sealed partial class CrownServer
{
    public const string TeamExportPath = "/teamexport.csv";

    private HttpReply TeamExport(string body)
    {
        var field = body.Split('&').Select(p => p.Split('=', 2)).FirstOrDefault(p => p[0] == "token");
        var text = field?.Length == 2 ? Uri.UnescapeDataString(field[1].Replace('+', ' ')) : "";
        Token token;
        lock (tokens) tokens.TryGetValue(text, out token);
        if (token == null || token.ValidUntil < DateTime.UtcNow) return new HttpReply(401, "text/plain", Encoding.UTF8.GetBytes("Unauthorized"));
        return new HttpReply(200, "text/csv; charset=utf-8", Encoding.UTF8.GetBytes(State.TeamCsv()));
    }
}

public sealed partial class PbxState
{
    private const string TeamCsvHeader = "PersonId;Salutation;Title;Abbreviation;FirstName;LastName;Birthday;InternalNumber;ExternalNumber;FaxNumber;Mail;Avatar;ChatId;ChatDomain;Groups;Valid;Employee;CompanyNumber;CompanyName;MobileNumber;Location";

    /// <summary>The chat domain of the persons with a user (their chat id is the login name).</summary>
    public string ChatDomain { get; set; } = "localhost";

    /// <summary>The team export: every person, with the names of its groups and its company.</summary>
    public string TeamCsv()
    {
        lock (locker)
        {
            var csv = new StringBuilder(TeamCsvHeader).Append('\n');
            foreach (var person in Persons)
            {
                var address = person.Element("personAddress");
                var company = lists["companyList"].FirstOrDefault(c => S(c, "ID") == S(person, "companyId"));
                var groups = LongIds(person, "groupIds").Select(id => S(lists["groupList"].FirstOrDefault(g => L(g, "ID") == id), "name")).Where(n => n != null);
                var login = S(person.Element("user"), "loginName");
                string[] row =
                {
                    S(person, "ID"), S(person, "salutation"), S(person, "title"), "", S(person, "firstName"), S(person, "lastName"), "",
                    S(address, "internalNumber"), S(address, "phone1"), S(address, "fax"), S(address, "email"), "",
                    login, login == null ? "" : ChatDomain, string.Join(",", groups), "1", "1",
                    S(company, "companyNumber"), S(company, "name"), S(address, "mobile1"), S(address, "location"),
                };
                csv.Append(string.Join(";", row.Select(Field))).Append('\n');
            }
            return csv.ToString();
        }
    }

    private static string Field(string value) =>
        value == null ? "" : value.IndexOfAny(new[] { ';', ',', '"', '\n' }) >= 0 ? "\"" + value.Replace("\"", "\"\"") + "\"" : value;
}
