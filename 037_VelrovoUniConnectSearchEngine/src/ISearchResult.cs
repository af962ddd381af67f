/*
 * Declares the contact fields a search result exposes, each readable and writable, including an
 * avatar image, a list of contact sources and the name of the engine that produced it.
 */
using System.Drawing;

namespace Velrovo.UniConnect.SearchEngine;

/// <summary>
/// I-SearchResult. Interface describing a search result.
/// </summary>
public interface ISearchResult
{
    Image Avatar { get; set; }
    string CompanyName { get; set; }
    List<string> ContactSources { get; set; }
    string FaxNumber { get; set; }
    string FirstName { get; set; }
    long Id { get; set; }
    string JID { get; set; }
    string LastName { get; set; }
    string MailAddress { get; set; }
    SearchResult.ContactSaver PersistContact { get; set; }
    string PhoneNumber { get; set; }
    string SearchEngineName { get; set; }
    string AdditionalInformation { get; set; }
}
