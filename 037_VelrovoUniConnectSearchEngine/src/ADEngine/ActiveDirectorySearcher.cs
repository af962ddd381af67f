/*
 * Queries Active Directory for user contacts, either by free text or by an exact phone number, and
 * maps the hits into ActiveDirectoryEntry objects. Every public method opens its own
 * DirectoryEntry on the root path given at construction, with no user name or password and secure
 * authentication, and disposes it before returning, so no connection is shared between calls.
 * Search builds its LDAP filter through CreateFilter and EscapeFilterValue, then reads each
 * attribute with GetPropertyValue. Failures are logged and turned into false, an empty or partial
 * list, or null.
 */
using System.DirectoryServices;
using System.Text;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;

namespace Velrovo.UniConnect.SearchEngine.ADEngine;

/// <summary>
/// AD-Searcher. Little helper class to access Active Directory.
/// </summary>
public class ActiveDirectorySearcher
{
    /// <summary>
    /// Format template in which {0} is one escaped word matched as a substring of o, sn, givenName
    /// or gn, limited to objectClass=user; entries that match the negated UserAccountControl clause
    /// are left out.
    /// </summary>
    private const string CONTACT_SEARCH_FILTER = "(&(|(o=*{0}*)(sn=*{0}*)(givenName=*{0}*)(gn=*{0}*))(objectClass=user)(!(UserAccountControl:1.2.840.113556.1.4.803:=2)))";
    /// <summary>
    /// Matches {0} exactly, with no wildcards, against mobile or telephoneNumber, so the number
    /// must be stored in the same form in the directory.
    /// </summary>
    private const string CONTACT_SEARCH_NUMBER_FILTER = "(|(mobile={0})(telephoneNumber={0}))";
    private readonly string rootPath;

    /// <summary>
    /// Construtor. Constructor for AD usage.
    /// </summary>
    /// <param name="rootPath">AD-Rootpath. AD-Rootpath to use.</param>
    public ActiveDirectorySearcher(string rootPath = "")
    {
        Log.Debug($"Setting AD-Search rootPath. rootPath=\"{rootPath}\";", tag: Tag.SearchEngine);
        this.rootPath = rootPath;
    }

    /// <summary>
    /// ADs the available. Are there AD available.
    /// </summary>
    /// <returns>bool</returns>
    public bool ADAvailable()
    {
        try
        {
            using var entry = new DirectoryEntry(rootPath, null, null, AuthenticationTypes.Secure);
            using var searcher = new DirectorySearcher(entry);
            // Reading the Guid makes the entry bind to the directory. A bad path, an unreachable
            // server or a failed authentication throws here and is reported as false.
            _ = searcher.SearchRoot.Guid;
            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Performs a search on the AD for the given search-string.
    /// </summary>
    /// <param name="searchText">string</param>
    /// <returns>IEnumerable{ActiveDirectoryEntry}</returns>
    public IEnumerable<ActiveDirectoryEntry> Search(string searchText)
    {
        List<ActiveDirectoryEntry> activeDirectoryEntries = new();

        try
        {
            using var entry = new DirectoryEntry(rootPath, null, null, AuthenticationTypes.Secure);
            using var searcher = new DirectorySearcher(entry);
            // Only the attributes listed here come back from the server. Reading an attribute
            // below that is not listed would give null from GetPropertyValue.
            searcher.PropertiesToLoad.Add("objectClass");
            searcher.PropertiesToLoad.Add("sn");
            searcher.PropertiesToLoad.Add("gn");
            searcher.PropertiesToLoad.Add("givenName");
            searcher.PropertiesToLoad.Add("telephoneNumber");
            searcher.PropertiesToLoad.Add("facsimileTelephoneNumber");
            searcher.PropertiesToLoad.Add("physicalDeliveryOfficeName");
            searcher.PropertiesToLoad.Add("company");
            searcher.PropertiesToLoad.Add("department");
            searcher.PropertiesToLoad.Add("mail");
            searcher.PropertiesToLoad.Add("mobile");
            searcher.PropertiesToLoad.Add("o");
            searcher.PropertiesToLoad.Add("homePostalAddress");
            searcher.PropertiesToLoad.Add("street");
            searcher.PropertiesToLoad.Add("postalCode");
            searcher.PropertiesToLoad.Add("l");
            searcher.Filter = CreateFilter(searchText);
            Log.Debug($"Initiating Search in AD. filter=\"{searcher.Filter}\";", tag: Tag.SearchEngine);
            // The result collection is disposed with the searcher when the try block ends, so the
            // entries must be copied out inside the loop.
            using var searchResult = searcher.FindAll();
            Log.Debug($"AD search finished. searchResult.Count={searchResult.Count};", tag: Tag.SearchEngine);
            foreach (System.DirectoryServices.SearchResult result in searchResult)
            {
                ActiveDirectoryEntry activeDirectoryEntry = new();
                activeDirectoryEntry.ObjectClass = GetPropertyValue(result, "objectClass");
                activeDirectoryEntry.Surname = GetPropertyValue(result, "sn");
                // gn is tried first. GetPropertyValue returns null when gn has no value, which
                // lets givenName fill in.
                activeDirectoryEntry.GivenName = GetPropertyValue(result, "gn") ?? GetPropertyValue(result, "givenName");
                activeDirectoryEntry.TelephoneNumber = GetPropertyValue(result, "telephoneNumber");
                activeDirectoryEntry.FacsimileTelephoneNumber = GetPropertyValue(result, "facsimileTelephoneNumber");
                activeDirectoryEntry.Mail = GetPropertyValue(result, "mail");
                activeDirectoryEntry.Mobile = GetPropertyValue(result, "mobile");
                activeDirectoryEntry.PhysicalDeliveryOfficeName = GetPropertyValue(result, "physicalDeliveryOfficeName");
                activeDirectoryEntry.Company = GetPropertyValue(result, "company");
                activeDirectoryEntry.Department = GetPropertyValue(result, "department");
                activeDirectoryEntry.Organization = GetPropertyValue(result, "o");
                activeDirectoryEntry.HomePostalAddress = GetPropertyValue(result, "homePostalAddress");
                activeDirectoryEntry.Street = GetPropertyValue(result, "street");
                activeDirectoryEntry.PostalCode = GetPropertyValue(result, "postalCode");
                activeDirectoryEntry.Location = GetPropertyValue(result, "l");
                activeDirectoryEntries.Add(activeDirectoryEntry);
            }
        } catch (Exception ex)
        {
            // Any exception is logged, including the one a null searchText raises in CreateFilter.
            // The entries gathered before the failure are still returned.
            Log.Error($"Error searching. searchText=\"{searchText}\";", null, Tag.SearchEngine, null, ex);
        }

        return activeDirectoryEntries;
    }

    /// <summary>
    /// Searches the name by number.
    /// </summary>
    /// <param name="number">The number.</param>
    /// <returns>SearchResult</returns>
    public System.DirectoryServices.SearchResult SearchNameByNumber(string number)
    {
        try
        {
            using var entry = new DirectoryEntry(rootPath, null, null, AuthenticationTypes.Secure);
            using var searcher = new DirectorySearcher(entry);
            searcher.PropertiesToLoad.Add("objectClass");
            searcher.PropertiesToLoad.Add("sn");
            searcher.PropertiesToLoad.Add("gn");
            searcher.PropertiesToLoad.Add("givenName");
            searcher.PropertiesToLoad.Add("displayName");
            searcher.PropertiesToLoad.Add("telephoneNumber");
            searcher.PropertiesToLoad.Add("physicalDeliveryOfficeName");
            searcher.PropertiesToLoad.Add("company");
            searcher.PropertiesToLoad.Add("department");
            searcher.PropertiesToLoad.Add("mobile");
            searcher.PropertiesToLoad.Add("o");
            searcher.PropertiesToLoad.Add("homePostalAddress");
            searcher.PropertiesToLoad.Add("street");
            searcher.PropertiesToLoad.Add("postalCode");
            searcher.PropertiesToLoad.Add("l");
            // The number is escaped but neither split nor wildcarded. FindOne yields the first
            // matching entry, or null when nothing matches.
            searcher.Filter = string.Format(CONTACT_SEARCH_NUMBER_FILTER, EscapeFilterValue(number));
            return searcher.FindOne();
        } catch (Exception ex)
        {
            Log.Error("Error searching AD.", null, Tag.SearchEngine, null, ex);
            return null;
        }
    }

    /// <summary>
    /// Runs a search in the background.
    /// </summary>
    /// <param name="searchText">string</param>
    public void SearchAsync(string searchText)
    {
        // Search runs on the thread pool and this method returns at once. Neither the task nor the
        // entries it produces are kept.
        _ = Task.Run(() =>
        {
            return Search(searchText);
        });
    }
    internal string GetPropertyValue(System.DirectoryServices.SearchResult result, string propertyName)
    {
        // Only the first value of a multi-valued attribute is used. An attribute with no values
        // gives null rather than an empty string.
        var propertyValueCollection = result.Properties[propertyName];
        if (propertyValueCollection.Count != 0)
        {
            return propertyValueCollection[0].ToString();
        } else
        {
            return null;
        }
    }

    private string CreateFilter(string searchText)
    {
        // Splitting on spaces and dropping empty entries turns "  anna  smith " into ["anna",
        // "smith"].
        string[] search = searchText.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (search.Length == 0)
        {
            // Input that is empty or only spaces yields an empty filter string, not an "(&)"
            // clause.
            return "";
        }
        // "(&" wraps one clause per word, so every word must match somewhere. For "anna smith" the
        // filter becomes "(&" + clause(anna) + clause(smith) + ")".
        StringBuilder builder = new("(&");
        foreach (string searchPart in search)
        {
            builder.Append(string.Format(CONTACT_SEARCH_FILTER, EscapeFilterValue(searchPart.Trim())));
        }

        return builder.Append(')').ToString();
    }

    /// <summary>
    /// Characters with meaning in an LDAP filter are replaced by their backslash hex codes, so
    /// typed input matches literally instead of reshaping the filter. For example, "a*(b" becomes
    /// "a\2a\28b". A null value stays null.
    /// </summary>
    private static string EscapeFilterValue(string value)
    {
        if (value == null)
        {
            return null;
        }
        StringBuilder builder = new();
        foreach (char character in value)
        {
            switch (character)
            {
                case '\\': builder.Append("\\5c"); break;
                case '*': builder.Append("\\2a"); break;
                case '(': builder.Append("\\28"); break;
                case ')': builder.Append("\\29"); break;
                case '\0': builder.Append("\\00"); break;
                default: builder.Append(character); break;
            }
        }

        return builder.ToString();
    }
}
