/*
 * Exposes the Outlook contact cache as an ISearchEngine by forwarding to an OutlookManager. The
 * manager exists only between Initialize and Shutdown; outside that span lookups return null or an
 * empty list and CreateContact does nothing. Initialize fills a missing roaming folder and
 * database from SearchManager, subscribes to the manager's cache refresh and starts it, and the
 * first completed refresh raises EngineReady. ResolveNumber maps one cached contact to a
 * SearchResult, while Search turns each matching contact into one result per phone number.
 */
using System.Drawing;
using Velrovo.Platform.Data;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Logging;

namespace Velrovo.UniConnect.SearchEngine.OutlookEngine;

public class OutlookEngine : ISearchEngine, IDisposable
{
    public string EngineName => "Outlook";

    public bool IsRemoteSearch => false;

    public event EventHandler? EngineReady;

    /// <summary>
    /// The value is kept in the field so Initialize can pass it on; once a manager exists it is
    /// forwarded there too.
    /// </summary>
    public bool SearchOnlyLocal
    {
        get => searchOnlyLocal;
        set
        {
            searchOnlyLocal = value;
            if (outlookManager != null)
            {
                outlookManager.SearchOnlyLocal = value;
            }
        }
    }

    protected virtual void OnEngineReady(EventArgs e)
    {
        Log.Debug("Raising event \"CacheRefreshCompleted\".", null, Tags.UnhandledExceptions);
        EngineReady?.Invoke(this, e);
    }

    private bool cacheCreated = false;
    private bool searchOnlyLocal = true;
    private OutlookManager? outlookManager;
    private IDatabase? db;
    private string? roamingFolder;

    public OutlookEngine(string? roamingFolder = null, IDatabase? db = null, bool searchOnlyLocal = true)
    {
        this.roamingFolder = roamingFolder;
        // Goes through the property, but outlookManager is still null here, so only the field is
        // set.
        SearchOnlyLocal = searchOnlyLocal;
        this.db = db;
    }

    public void Initialize()
    {
        if (string.IsNullOrWhiteSpace(roamingFolder))
        {
            roamingFolder = SearchManager.Instance.DiscreteRoamingFolder;
        }

        // A database passed to the constructor is kept; SearchManager's is used only when none was
        // given.
        db ??= SearchManager.Instance.DiscreteDatabase;

        outlookManager = new OutlookManager(db, SearchOnlyLocal, roamingFolder);
        outlookManager.CacheRefreshCompleted += OutlookManager_CacheRefreshCompleted;
        outlookManager.Initialize();

        Log.Debug("OutlookEngine ready.", null, Tags.UnhandledExceptions);
    }

    public void Shutdown()
    {
        if (outlookManager != null)
        {
            outlookManager.CacheRefreshCompleted -= OutlookManager_CacheRefreshCompleted;
            // Resetting cacheCreated lets EngineReady fire again after a later Initialize.
            cacheCreated = false;
            outlookManager.Dispose();
        }

        outlookManager = null;
    }

    public SearchResult? ResolveNumber(string number, string callId, SearchResult result,
        ref List<string> specialTags)
    {
        if (outlookManager?.IsOutlookManagerRunning ?? false)
        {
            OutlookCacheEntry? cachedContact = outlookManager.GetCachedContact(number);
            if (cachedContact != null)
            {
                // Numbers of up to 6 characters, such as a 4-digit one, keep the form they were
                // passed in; longer ones are formatted for display.
                if (number.Length > 6)
                {
                    number = PhoneNumberConverter.Instance.FormatNumberForDisplay(number);
                }

                // Without a caller-supplied result a new one is built; otherwise the given object
                // is filled and returned.
                if (result == null)
                {
                    return new SearchResult
                    {
                        FirstName = cachedContact.FirstName ?? "",
                        LastName = cachedContact.LastName ?? "",
                        CompanyName = cachedContact.CompanyName ?? "",
                        PhoneNumber = number,
                        Avatar = cachedContact.Avatar,
                        SearchEngineName = EngineName
                    };
                }

                result.FirstName = cachedContact.FirstName ?? "";
                result.LastName = cachedContact.LastName ?? "";
                result.CompanyName = cachedContact.CompanyName ?? "";
                result.PhoneNumber = number;
                result.Avatar = cachedContact.Avatar;
                result.SearchEngineName = EngineName;
                return result;
            }
        }

        return null;
    }

    public IEnumerable<SearchResult> Search(string? searchStrings, Type? resultType)
    {
        Log.Debug($"Searching for [\"{searchStrings}\"] in outlook.", null, Tags.UnhandledExceptions);
        List<SearchResult> returnList = [];
        if (outlookManager?.IsOutlookManagerRunning != true)
        {
            return returnList;
        }

        //apply limit to results
        int curResults = 0;
        // The limit counts contacts, not results: contacts 1 to 50 are processed and the 51st
        // breaks the loop, but each contact adds one result per non-empty number, so 50 contacts
        // with 3 numbers each give 150 results.
        int maxResults = 50;
        IEnumerable<OutlookCacheEntry> foundContacts = outlookManager.SearchByName(searchStrings);
        foreach (OutlookCacheEntry outlookEntry in foundContacts)
        {
            if (curResults++ >= maxResults)
            {
                break;
            }

            foreach (var detail in outlookEntry.AllNumbers)
            {
                string number = detail.DISPLAYNUMBER;
                // resultType must be SearchResult or a subclass with a public parameterless
                // constructor, otherwise creation or the cast throws.
                SearchResult curResult = resultType != null ? (SearchResult)Activator.CreateInstance(resultType)! : new SearchResult();
                curResult.FirstName = outlookEntry.FirstName;
                curResult.LastName = outlookEntry.LastName;
                curResult.CompanyName = outlookEntry.CompanyName;
                curResult.PhoneNumber = number;
                curResult.SearchEngineName = EngineName;
                curResult.Avatar = outlookEntry.Avatar;
                curResult.ContactSources = [];
                // Every result of a contact carries the same list of all its numbers as
                // label-and-number pairs, followed by its email.
                outlookEntry.AllNumbers.ForEach(n => curResult.ContactSources.Add($"{n.DISPLAYNAME}: {n.DISPLAYNUMBER}"));
                curResult.ContactSources.Add($"<mail>: {outlookEntry.Email}");

                returnList.Add(curResult);
            }
        }

        Log.Debug(
            $"Outlook searchByName found [{returnList.Count}] entries. SearchString=\"{searchStrings}\";",
            null, Tags.UnhandledExceptions);
        return returnList;
    }

    public void CreateContact(SearchResult contact)
    {
        outlookManager?.CreateContact(contact);
    }

    public Image? GetAvatar(string number, SearchResult? result = null)
    {
        var image = outlookManager?.GetImage(number);
        // result.Avatar is overwritten even when no image is found or no manager exists, leaving
        // it null then.
        if (result != null)
        {
            result.Avatar = image;
        }

        return image;
    }

    private void OutlookManager_CacheRefreshCompleted(object? sender, EventArgs e)
    {
        // Only the first completed refresh after Initialize raises EngineReady; later refreshes
        // are ignored.
        if (!cacheCreated)
        {
            cacheCreated = true;
            OnEngineReady(e);
        }
    }

    #region IDisposable Support

    // ReSharper disable once BadBracesSpacing
    protected virtual void Dispose(bool disposing)
    {
        // disposedValue makes every Dispose call after the first do nothing.
        if (!disposedValue)
        {
            if (disposing)
            {
                Log.Debug("Disposing Outlookengine.", null, Tags.Startup);
                Shutdown();
            }

            disposedValue = true;
        }
    }

    // Dieser Code wird hinzugefügt, um das Dispose-Muster richtig zu implementieren.
    public void Dispose()
    {
        // Ändern Sie diesen Code nicht. Fügen Sie Bereinigungscode in Dispose(bool disposing) weiter oben ein.
        Dispose(true);
    }

    private bool disposedValue;

    #endregion
}
