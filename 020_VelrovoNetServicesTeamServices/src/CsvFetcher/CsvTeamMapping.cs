/*
 * Maps each CSV column, by zero-based position, onto a property of CsvTeamEntry so TinyCsvParser
 * can turn each parsed row into an entry. The mapping uses column positions rather than header
 * names, so the source data must keep this exact order of 21 columns.
 */
using TinyCsvParser.Mapping;

namespace Velrovo.Net.Services.TeamServices.CsvFetcher;
    
internal class CsvTeamMapping :CsvMapping<CsvTeamEntry>
{
    public CsvTeamMapping()
    {
        // The index alone picks the column, so moving any column in the source file would shift
        // its values into a different property.
        MapProperty(0, x => x.PersonId);
        MapProperty(1, x => x.Salutation);
        MapProperty(2, x => x.Title);
        MapProperty(3, x => x.Abbreviation);
        MapProperty(4, x => x.FirstName);
        MapProperty(5, x => x.LastName);
        MapProperty(6, x => x.Birthday);
        MapProperty(7, x => x.InternalNumber);
        MapProperty(8, x => x.ExternalNumber);
        MapProperty(9, x => x.FaxNumber);
        MapProperty(10, x => x.Mail);
        MapProperty(11, x => x.Avatar);
        MapProperty(12, x => x.ChatId);
        MapProperty(13, x => x.ChatDomain);
        MapProperty(14, x => x.Groups);
        MapProperty(15, x => x.Valid);
        MapProperty(16, x => x.Employee);
        MapProperty(17, x => x.CompanyNumber);
        MapProperty(18, x => x.CompanyName);
        MapProperty(19, x => x.MobileNumber);
        MapProperty(20, x => x.Location);
    }
}
