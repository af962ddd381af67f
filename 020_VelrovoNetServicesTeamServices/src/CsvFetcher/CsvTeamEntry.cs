namespace Velrovo.Net.Services.TeamServices.CsvFetcher;

/// <summary>
/// One row of the team CSV export, in the column order of <see cref="CsvTeamMapping"/>.
/// </summary>
internal class CsvTeamEntry
{
    public long PersonId { get; set; }
    public string Salutation { get; set; }
    public string Title { get; set; }
    public string Abbreviation { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Birthday { get; set; }
    public string InternalNumber { get; set; }
    public string ExternalNumber { get; set; }
    public string FaxNumber { get; set; }
    public string Mail { get; set; }
    public string Avatar { get; set; }
    public string ChatId { get; set; }
    public string ChatDomain { get; set; }
    /// <summary>Group names separated by commas.</summary>
    public string Groups { get; set; }
    public int Valid { get; set; }
    public int Employee { get; set; }
    public string CompanyNumber { get; set; }
    public string CompanyName { get; set; }
    public string MobileNumber { get; set; }
    public string Location { get; set; }
}
