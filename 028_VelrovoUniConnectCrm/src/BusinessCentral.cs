/*
 * Keeps an in-memory cache of Business Central customers, vendors and employees and answers name
 * and phone-number lookups from it. A background loop fetches the three lists over HTTP with the
 * client from GetClient. It keeps only entries that have a phone or mobile number, normalizes
 * those numbers with FormatNumberForCaching, and swaps the whole set into indexCache under
 * cacheLock. SearchByName and SearchByNumber read the cache under the same lock and build
 * SearchResult objects that carry a link to the record from CreateUrl. Between passes the loop
 * waits on refreshWaiter under DisposeLock, which Dispose also takes before releasing the wait
 * handles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using System.Web;
using PhoneNumbers;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;
using Velrovo.UniConnect.SearchEngine;
using static Velrovo.UniConnect.SearchEngine.ExtensionMethods;
using System.Collections.Concurrent;

namespace Velrovo.UniConnect.Crm
{
    internal class BusinessCentral : Index
    {
        private bool LoginRequiredRaised;
        /// <summary>
        /// Flat list mixing all three entity types; every read and write goes through cacheLock
        /// because the refresh thread replaces its contents while searches run.
        /// </summary>
        private readonly List<ValueBC> indexCache = new List<ValueBC>();

        private readonly object cacheLock = new object();

        private bool disposedValue;
        /// <summary>
        /// Guards disposedValue and is held by the refresh loop while it waits, so the wait handle
        /// is not disposed between the check and the wait.
        /// </summary>
        private readonly object DisposeLock = new object();

        public override string IndexName => "BusinessCentral";

        public BusinessCentral(CrmCredentials crmCredentials) : base(crmCredentials)
        {
            // The Business Central API default scope plus offline_access, so the token request can
            // also return a refresh token.
            Scope = @"https://api.businesscentral.dynamics.com/.default offline_access";
        }

        public override List<SearchResult> SearchByName(string term, Type resultType)
        {
            List<ValueBC> accountsToSearchIn = new List<ValueBC>();
            List<SearchResult> result = new List<SearchResult>();

            lock (cacheLock)
            {
                // FindParts is matched against given name, surname and display name joined by
                // spaces; ToList takes a snapshot so the result-building loop below runs without
                // holding cacheLock.
                accountsToSearchIn = indexCache.Where(x => $"{x.GivenName} {x.Surname} {x.DisplayName}".FindParts(term)).ToList();
            }

            try
            {
                foreach (ValueBC account in accountsToSearchIn)
                {
                    // resultType must be a SearchResult type with a parameterless constructor; if
                    // creation or the cast fails, the catch below logs it and the results built so
                    // far are still returned.
                    SearchResult searchResult = resultType != null ? (SearchResult)Activator.CreateInstance(resultType) : new SearchResult();
                    // GetFromSource blanks DisplayName whenever either name part is present, so
                    // DisplayName only reaches the result for records that have no name at all.
                    if (string.IsNullOrEmpty(account.GivenName) && string.IsNullOrEmpty(account.Surname))
                    {
                        // will never be null or empty thanks to filter in GetFromSource()
                        searchResult.LastName = account.DisplayName;
                        searchResult.FirstName = "";
                    }
                    else
                    {
                        searchResult.FirstName = account.GivenName;
                        searchResult.LastName = account.Surname;
                    }

                    // company seems to be empty (room for future improvement)
                    searchResult.CompanyName = string.IsNullOrEmpty(account.Surname) ? account.DisplayName : account.JobTitle;

                    // at least one has value, see GetFromSource() filter
                    searchResult.PhoneNumber = string.IsNullOrWhiteSpace(account.PhoneNumber) ? account.MobilePhone : account.PhoneNumber;

                    // CRM-API has no way of delivering avatars
                    searchResult.Avatar = null;

                    // build a list of all available telephone numbers and email addresses, including the URL
                    List<string> sources = new List<string>();
                    if (!string.IsNullOrWhiteSpace(account.PhoneNumber))
                    {
                        sources.Add($"<phone>: {account.PhoneNumber}");
                    }
                    if (!string.IsNullOrWhiteSpace(account.MobilePhone))
                    {
                        sources.Add($"<mobile>: {account.MobilePhone}");
                    }
                    if (!string.IsNullOrWhiteSpace(account.Email))
                    {
                        sources.Add($"<mail>: {account.Email}");
                    }
                    if (!string.IsNullOrWhiteSpace(account.PersonalEmail))
                    {
                        sources.Add($"<mail>: {account.PersonalEmail}");
                    }
                    // The record link is always the last source and starts with the 7-character
                    // prefix "<crm>: ", which CrmConnector.OpenRecord strips off.
                    sources.Add($"{CreateUrl(account)}");

                    searchResult.AddContactSources(sources);
                    searchResult.SearchEngineName = IndexName;

                    result.Add(searchResult);
                }
            }
            catch (Exception e)
            {
                // Any failure ends the loop early, but the partial list is returned rather than
                // discarded.
                Log.Error("Error searching in CRM.", null, Tag.Crm | Tag.Error, exception: e);
            }

            return result;
        }

        public override SearchResult SearchByNumber(string number, SearchResult result)
        {
            // Null or empty input returns null without touching the cache.
            if (string.IsNullOrEmpty(number))
            {
                return null;
            }

            ValueBC contact = null;
            lock (cacheLock)
            {
                // The input is normalized the same way as the cached numbers so plain equality can
                // match; only the first matching record is used.
                string formattedNumber = FormatNumberForCaching(number);
                // first try to find the whole number in normal and mobile numbers
                contact = indexCache
                .FirstOrDefault(x => x.PhoneNumber == formattedNumber || x.MobilePhone == formattedNumber);
            }

            if (contact != null)
            {
                Log.Debug("Number found in CRM.", null, Tag.Crm);
                // creating a useful display name
                string lastName = contact.Surname;
                if (string.IsNullOrEmpty(contact.GivenName) && string.IsNullOrEmpty(contact.Surname))
                {
                    lastName = contact.DisplayName;
                }
                // With no result passed in, a new one is built with a single contact source;
                // otherwise the caller's object is overwritten and the link is appended. In both
                // cases PhoneNumber keeps the raw input rather than the normalized form.
                if (result == null)
                {
                    return new SearchResult
                    {
                        FirstName = contact.GivenName ?? "",
                        LastName = lastName,
                        CompanyName = contact.JobTitle ?? "",
                        PhoneNumber = number,
                        Avatar = null,
                        SearchEngineName = IndexName,
                        ContactSources = new List<string>() { CreateUrl(contact) },
                    };
                }
                result.FirstName = contact.GivenName ?? "";
                result.LastName = lastName;
                result.CompanyName = contact.JobTitle ?? "";
                result.PhoneNumber = number;
                result.Avatar = null;
                result.SearchEngineName = IndexName;
                result.AddContactSources(new List<string>() { CreateUrl(contact) });
                return result;
            }
            return null;
        }

        private string CreateUrl(ValueBC value)
        {
            string url = $"https://businesscentral.dynamics.com/{crmCredentials.TenantId}/{crmCredentials.Environment}?company={crmCredentials.CompanyName}&page={value.Page}&filter='No.' IS '{value.Number}'";
            return $"<crm>: {url}";
        }


        #region background refresh of the index
        /// <summary>
        /// Page numbers written into record links, keyed by the entity set name that GetPage reads
        /// from the OData context.
        /// </summary>
        enum PageNames
        {
            customers = 21,
            vendors = 26,
            employees = 5200
        }

        protected override void CacheRefreshThread()
        {
            while (refreshThreadRunning)
            {
                lock (refreshLock)
                {
                    // Re-checked under refreshLock so that a stop requested while waiting for the
                    // lock skips the fetch.
                    if (refreshThreadRunning)
                    {
                        HttpClient client = GetClient();
                        if (client != null)
                        {
                            try
                            {
                                // All three lists are fetched before the cache is touched, so a
                                // failure in any of them leaves the previous cache intact.
                                List<ValueBC> customers = GetFromSource(client, "customers");
                                List<ValueBC> vendors = GetFromSource(client, "vendors");
                                List<ValueBC> employees = GetFromSource(client, "employees");
                                lock (cacheLock)
                                {
                                    indexCache.Clear();
                                    indexCache.AddRange(customers);
                                    indexCache.AddRange(vendors);
                                    indexCache.AddRange(employees);
                                }
                            }
                            catch (Exception e)
                            {
                                Log.Error("Failed to build crm index.", null, Tag.Error, exception: e);
                                // Reached on any failure, including a non-success HTTP status
                                // thrown by GetFromSource; LoginRequiredRaised is never set here,
                                // so this check does not suppress later raises.
                                if (!LoginRequiredRaised)
                                {
                                    OnLoginRequired(EventArgs.Empty);
                                }
                            }
                        }
                        else
                        {
                            Log.Warn("Client not created. No crm available.", null, Tag.Crm | Tag.Error);
                        }
                    }
                }

                // Raised after every pass, including failed or client-less ones; CrmConnector
                // reacts only to the first.
                OnCacheCreated(EventArgs.Empty);
                // Waits up to CACHE_REFRESH_FREQUENCY. Signalling refreshWaiter starts the next
                // pass early. Checked under DisposeLock so a disposed refreshWaiter is not waited on.
                lock (DisposeLock)
                    if (!disposedValue)
                        refreshWaiter.WaitOne(CACHE_REFRESH_FREQUENCY);
            }
        }



        /// <summary>
        /// Blocks on .Result for the request and the body. A success status is deserialized into
        /// ResponseBC, and an error object in it is logged, giving an empty list. Any other status
        /// throws with the status code name, which CacheRefreshThread catches.
        /// </summary>
        private List<ValueBC> GetFromSource(HttpClient client, string source)
        {
            List<ValueBC> result = new List<ValueBC>();

            // The company name goes into the query string, so it is URL-encoded here.
            string encodedCompanyName = HttpUtility.UrlEncode(crmCredentials.CompanyName);

            var httpResult = client.GetAsync($@"https://api.businesscentral.dynamics.com/v2.0/{crmCredentials.Environment}/api/v2.0/{source}?company={encodedCompanyName}");

            if (httpResult.Result.IsSuccessStatusCode)
            {
                ResponseBC contactsResult = JsonConvert.DeserializeObject<ResponseBC>(httpResult.Result.Content.ReadAsStringAsync().Result);
                if (contactsResult.Error != null)
                {
                    Log.Error("Error reading crm-data.", null, Tag.Crm | Tag.Error, exception: new InvalidOperationException(contactsResult.Error.Code + "\r\n" + contactsResult.Error.Message));
                }
                else
                {
                    foreach (ValueBC item in contactsResult.Value)
                    {
                        // Save page for later URL creation ( https://businesscentral.dynamics.com/${aadTenantId}/${environment}?company=${company}&page=${page}&filter='No.' IS '${accountNumber}')
                        item.Page = GetPage(contactsResult.OdataContext);

                        // Entries with neither a phone nor a mobile number are dropped, so every
                        // cached record has at least one normalized number for SearchByNumber to
                        // compare.
                        bool add = false;
                        if (!string.IsNullOrEmpty(item.PhoneNumber))
                        {
                            add = true;
                            item.PhoneNumber = FormatNumberForCaching(item.PhoneNumber);
                        }
                        if (!string.IsNullOrEmpty(item.MobilePhone))
                        {
                            add = true;
                            item.MobilePhone = FormatNumberForCaching(item.MobilePhone);
                        }
                        if (add)
                        {
                            if (!string.IsNullOrEmpty(item.Surname) || !string.IsNullOrEmpty(item.GivenName))
                            {
                                item.DisplayName = "";
                            }
                            result.Add(item);
                        }
                    }
                }
            }
            else
            {
                throw new InvalidOperationException(httpResult.Result.StatusCode.ToString());
            }
            return result;
        }

        /// <summary>
        /// Takes the text after the first '#' and parses it as a PageNames name. For example,
        /// "x#vendors" gives "26". A context with no '#', or with a name Enum.Parse does not
        /// accept, is logged and yields "".
        /// </summary>
        private string GetPage(string oDataContext)
        {
            try
            {
                string[] contextSplit = oDataContext.Split(new char[] { '#' });
                int x = (int)Enum.Parse(typeof(PageNames), contextSplit[1]);
                return x.ToString();
            }
            catch (Exception e)
            {
                Log.Error($"Error getting page from name. oDataContext={oDataContext};", null, Tag.Crm | Tag.Error, exception: e);
                return "";
            }
        }
        #endregion 

        /// <summary>
        /// Idempotent because the first call under DisposeLock sets disposedValue; the wait handles
        /// are released only when disposing is true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            lock (DisposeLock)
            {
                if (!disposedValue)
                {
                    if (disposing)
                    {
                        if (refreshWaiter != null)
                        {
                            refreshWaiter.Dispose();
                        }
                        if (waitForResponse != null)
                        {
                            waitForResponse.Dispose();
                        }
                    }
                    disposedValue = true;
                }
            }
        }
        public override void Dispose()
        {
            // Verändern Sie diesen Code nicht. Fügen Sie Bereinigungscode in der Methode "Dispose(bool disposing)" oben ein.
            Dispose(disposing: true);
            // Nothing is left for a finalizer once Dispose has run.
            GC.SuppressFinalize(this);
        }
    }
}
