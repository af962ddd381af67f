/*
 * Looks up people in Active Directory by phone number or by free text and turns matches into
 * SearchResult objects. Initialize probes directory access once, stores it in isADAvailable and
 * raises EngineReady; that flag then gates both lookups, so Initialize must run before any search
 * returns data. ResolveNumber checks a per-instance cache before asking the searcher, then fills
 * either a new result or the caller's result. Search makes one result per telephone or mobile
 * number of each matching entry, up to a fixed number of entries. Both paths build the company
 * label from department and company, falling back to office name and then organization.
 */
using System;
using System.Collections.Generic;
using log = Velrovo.Platform.Logging.Log;
using System.DirectoryServices;
using System.Drawing;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;

namespace Velrovo.UniConnect.SearchEngine.ADEngine
{
    public class ADEngine : ISearchEngine, IDisposable
    {
        public string EngineName => "Active Directory";
        public bool IsRemoteSearch => false;
        public event EventHandler EngineReady;
        protected virtual void OnEngineReady(EventArgs e)
        {
            EngineReady?.Invoke(this, e);
        }
        private readonly ActiveDirectorySearcher adSearcher;
        private readonly SearchCache<System.DirectoryServices.SearchResult> adCache;
        /// <summary>
        /// Stays false until Initialize runs, so ResolveNumber returns null and Search returns an
        /// empty list before that.
        /// </summary>
        private bool isADAvailable;

        /// <param name="rootPath">
        /// Specifies the active directory server root path. Specify an rootpath like LDAP://rootpath. 
        /// This parameter can be empty if the local directory on the computer connected to a Windows domain or to an Active Directory domain controller.
        /// </param>
        public ADEngine(string rootPath = "")
        {
            adSearcher = new ActiveDirectorySearcher(rootPath);
            adCache = new SearchCache<System.DirectoryServices.SearchResult>();
        }

        /// <summary>
        /// Always returns null, so this engine never supplies an avatar.
        /// </summary>
        public Image GetAvatar(string number, SearchResult result = null)
        {
            return null;
        }

        public void Initialize()
        {
            // Checked only here, so a directory that becomes reachable later stays unused until
            // Initialize is called again.
            isADAvailable = adSearcher.ADAvailable();

            if (isADAvailable)
            {
                log.Debug("ADEngine ready.", tag: Tag.RUNTIME);
            }
            else
            {
                log.Info("AD-Engine disabled because of no access to active directory.", tag: Tag.RUNTIME);
            }

            // Raised whether or not the directory is reachable, so subscribers learn that startup
            // finished, not that searches will find anything.
            OnEngineReady(EventArgs.Empty);
        }

        public SearchResult ResolveNumber(string number, string callId, SearchResult result, ref List<string> specialTags)
        {
            if (!isADAvailable)
            {
                return null;
            }

            var adResult = adCache.GetCached(number);
            if (adResult == null)
            {
                // The number is marked pending only while the directory query runs and is cleared
                // right after its result has been cached.
                adCache.AddPendingNew(number);
                adResult = adSearcher.SearchNameByNumber(number);
                // Whatever the search returned, null included, is handed to the cache under the
                // number.
                adCache.AddCache(number, adResult);
                adCache.RemovePending(number);
            }
            if (adResult != null)
            {
                var department = adSearcher.GetPropertyValue(adResult, "department");
                var company = adSearcher.GetPropertyValue(adResult, "company");
                // Department "Sales" and company "Acme" give "Sales - Acme". With both null,
                // string concatenation yields "", which the next check treats as blank and
                // replaces with the office name.
                department += (department != null && company != null ? " - " : "") + company;
                if (string.IsNullOrWhiteSpace(department))
                {
                    department = adSearcher.GetPropertyValue(adResult, "physicalDeliveryOfficeName");
                }
                if (string.IsNullOrWhiteSpace(department))
                {
                    department = adSearcher.GetPropertyValue(adResult, "o");
                }
                var firstname = adSearcher.GetPropertyValue(adResult, "givenname");
                var lastname = adSearcher.GetPropertyValue(adResult, "sn");
                log.Debug("Number found in active directory.", tag: Tag.RUNTIME);

                // Only numbers longer than six characters are reformatted for display; shorter
                // ones are copied as given.
                if (number.Length > 6)
                {
                    number = PhoneNumberConverter.Instance.FormatNumberForDisplay(number);
                }
                // A result passed in by the caller is overwritten in place and the same object is
                // returned, so earlier field values are lost.
                if (result == null)
                {
                    return new SearchResult
                    {
                        FirstName = firstname ?? "",
                        LastName = lastname ?? "",
                        CompanyName = department ?? "",
                        PhoneNumber = number,
                        SearchEngineName = EngineName
                    };
                }
                else
                {
                    result.FirstName = firstname ?? "";
                    result.LastName = lastname ?? "";
                    result.CompanyName = department ?? "";
                    result.PhoneNumber = number;
                    result.SearchEngineName = EngineName;
                    return result;
                }
            }

            return null;
        }

        public IEnumerable<SearchResult> Search(string searchStrings, Type resultType)
        {
            log.Debug($"Searching for [\"{searchStrings}\"] in active directory.", tag: Tag.RUNTIME);
            var entries = new List<SearchResult>();

            if (!isADAvailable)
            {
                return entries;
            }

            int count = 0;

            foreach (var item in adSearcher.Search(searchStrings))
            {
                // Entries with neither number set are skipped and do not count toward the entry
                // limit.
                if (item.TelephoneNumber != null || item.Mobile != null)
                {
                    // The postfix increment compares before counting, so the 51st qualifying entry
                    // stops the loop. At most 50 entries are used, which can give up to 100
                    // results, because each entry can add two.
                    if (count++ >= 50)
                    {
                        break;
                    }
                    // The separator appears only when both parts are non-blank. Department "" and
                    // company "Acme" give "Acme".
                    string dataSource = item.Department + (!string.IsNullOrWhiteSpace(item.Department) && !string.IsNullOrWhiteSpace(item.Company) ? " - " : "") + item.Company;

                    if (string.IsNullOrWhiteSpace(dataSource))
                    {
                        dataSource = !string.IsNullOrWhiteSpace(item.PhysicalDeliveryOfficeName) ? item.PhysicalDeliveryOfficeName : item.Organization;
                    }
                    // An entry whose numbers are only whitespace passed the null check above and
                    // counted toward the limit, but adds no result here.
                    if (!string.IsNullOrWhiteSpace(item.TelephoneNumber))
                    {
                        // resultType must be SearchResult or a subtype with a parameterless
                        // constructor, otherwise CreateInstance or the cast throws.
                        var result = resultType != null ? (SearchResult)Activator.CreateInstance(resultType) : new SearchResult();
                        result.FirstName = item.GivenName ?? "";
                        result.LastName = item.Surname ?? "";
                        result.CompanyName = dataSource ?? "";
                        result.PhoneNumber = PhoneNumberConverter.Instance.FormatNumberForDisplay(item.TelephoneNumber);
                        // Each result gets its own newly built list with all of the entry's
                        // contact lines, not only the number it represents.
                        result.ContactSources = GetNumbers(item);
                        result.SearchEngineName = EngineName;
                        entries.Add(result);
                    }
                    if (!string.IsNullOrWhiteSpace(item.Mobile))
                    {
                        var result = resultType != null ? (SearchResult)Activator.CreateInstance(resultType) : new SearchResult();
                        result.FirstName = item.GivenName ?? "";
                        result.LastName = item.Surname ?? "";
                        result.CompanyName = dataSource ?? "";
                        result.PhoneNumber = PhoneNumberConverter.Instance.FormatNumberForDisplay(item.Mobile);
                        result.ContactSources = GetNumbers(item);
                        result.SearchEngineName = EngineName;
                        entries.Add(result);
                    }
                }
            }

            log.Debug($"AD searchByName found [{entries.Count}] entries. SearchString=\"{searchStrings}\";", tag: Tag.RUNTIME);
            return entries;
        }

        /// <summary>
        /// Builds labelled lines in the order phone, mobile, mail, fax and skips blank fields; only
        /// mail is added without display formatting.
        /// </summary>
        private List<string> GetNumbers(ActiveDirectoryEntry entry)
        {
            var res = new List<string>();
            if (!string.IsNullOrWhiteSpace(entry.TelephoneNumber))
            {
                res.Add($"<phone>: {PhoneNumberConverter.Instance.FormatNumberForDisplay(entry.TelephoneNumber)}");
            }
            if (!string.IsNullOrWhiteSpace(entry.Mobile))
            {
                res.Add($"<mobile>: {PhoneNumberConverter.Instance.FormatNumberForDisplay(entry.Mobile)}");
            }
            if (!string.IsNullOrWhiteSpace(entry.Mail))
            {
                res.Add($"<mail>: {entry.Mail}");
            }
            if (!string.IsNullOrWhiteSpace(entry.FacsimileTelephoneNumber))
            {
                res.Add($"<fax>: {PhoneNumberConverter.Instance.FormatNumberForDisplay(entry.FacsimileTelephoneNumber)}");
            }
            return res;
        }

        /// <summary>
        /// Has no work to do, so disposing the engine only logs.
        /// </summary>
        public void Shutdown()
        {
        }

        #region IDisposable Support
        private bool disposedValue = false;

        /// <summary>
        /// disposedValue turns repeated calls into no-ops. With disposing false, only the flag is
        /// set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    log.Debug($"Disposing ADEngine.", tag: Tag.RESOURCE);

                    Shutdown();
                }

                disposedValue = true;
            }
        }
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
