/*
 * Keeps an in-memory copy of a Dynamics 365 organization's accounts and contacts and answers name
 * and phone-number lookups from it, with no CRM call per query. A background loop in
 * CacheRefreshThread starts ReadCompanies and ReadContacts in parallel. Each pages through the Web
 * API and rebuilds its own list. When both have finished, FinishedReading copies company names
 * onto contacts and raises the cache-created event. SearchByName and SearchByNumber only read the
 * lists, under the same two locks the readers hold while writing, and build SearchResult entries
 * carrying phone, mail and CRM record links.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;
using SR = Velrovo.UniConnect.SearchEngine.SearchResult;
using ER = Velrovo.UniConnect.SearchEngine.ExtensionMethods;
using Velrovo.UniConnect.SearchEngine;
using System.Reflection;

namespace Velrovo.UniConnect.Crm
{
    /// <summary>
    /// Members used here but not declared, such as crmCredentials, refreshWaiter, refreshLock and
    /// FormatNumberForCaching, come from Index.
    /// </summary>
    class Dynamics : Index, IDisposable
    {
        public override string IndexName => "Dynamics365";

        /// <summary>
        /// Holds only contacts that had at least one non-blank phone field when read. Their phone
        /// fields are stored in FormatNumberForCaching form, so SearchByNumber can compare them
        /// with plain equality. Guarded by ContactCacheLock.
        /// </summary>
        readonly List<ValueDyn> ContactCache = new List<ValueDyn>();
        /// <summary>
        /// Holds every company returned by the API, with its telephone fields normalized the same
        /// way. Guarded by CompanyCacheLock.
        /// </summary>
        readonly List<CompanyDyn> CompanyCache = new List<CompanyDyn>();

        readonly object ContactCacheLock = new object();
        readonly object CompanyCacheLock = new object();
        readonly object DisposeLock = new object();
        /// <summary>
        /// Each flag is set when its read chain ends, after success or failure, and both are reset
        /// at the start of each refresh round. FinishedReading does its work only when both are
        /// true.
        /// </summary>
        bool gotCompanies = false;
        bool gotContacts = false;
        /// <summary>
        /// Read and written only under DisposeLock, which the refresh loop's wait shares.
        /// </summary>
        bool disposedValue;

        public Dynamics(CrmCredentials crmCredentials) : base(crmCredentials)
        {
            // Two space-separated OAuth scopes on the organization URL. In standard OAuth,
            // offline_access asks for a refresh token.
            this.Scope = crmCredentials.DynamicsUrl + "/user_impersonation offline_access";
        }

        #region Search
        /// <summary>
        /// Company matches come first, then contact matches. A contact and its company can both
        /// appear when both match the term.
        /// </summary>
        public override List<SR> SearchByName(string term, Type resultType = null)
        {
            var results = GetCompaniesByName(term, resultType);
            results.AddRange(GetContactsByName(term, resultType));
            return results;
        }

        /// <summary>
        /// Filters under the lock into a new list, so results are built without holding the lock. A
        /// refresh that clears and refills the cache meanwhile does not change the snapshot list.
        /// </summary>
        List<SR> GetCompaniesByName(string term, Type resultType)
        {
            var companies = new List<CompanyDyn>();
            List<SR> results = new List<SR>();

            lock (CompanyCacheLock)
            {
                companies = CompanyCache.Where(c => c.Name.FindParts(term)).ToList();
            }

            try
            {

                foreach (var company in companies)
                {
                    // resultType must be SearchResult or a subclass with a public parameterless
                    // constructor. Otherwise CreateInstance or the cast throws, the catch logs it,
                    // and the results built so far are returned.
                    var result = (resultType != null) ? (SR)Activator.CreateInstance(resultType) : new SR();
                    result.FirstName = "";
                    result.LastName = "";
                    result.CompanyName = company.Name;
                    result.PhoneNumber = GetFirstNumber(company);
                    result.Avatar = null;
                    // The result's sources are the company's phone and mail entries, followed by
                    // one CRM record link.
                    result.ContactSources = GetAllSources(company);
                    result.ContactSources.Add(CreateCompanyUrl(company));
                    result.SearchEngineName = IndexName;
                    results.Add(result);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error searching companies by name.", null, Tag.Crm, null, ex);
            }
            return results;
        }

        List<SR> GetContactsByName(string term, Type resultType)
        {
            var contacts = new List<ValueDyn>();
            List<SR> results = new List<SR>();

            lock (ContactCacheLock)
            {
                // The term is matched against one string built from first, middle, nick, last and
                // company name. CompanyName on a contact is set by FinishedReading, so before the
                // first full round finishes it has not yet been joined from the company list.
                contacts = ContactCache.Where(x => $"{x.FirstName} {x.MiddleName} {x.NickName} {x.LastName} {x.CompanyName}".FindParts(term)).ToList();
            }

            try
            {

                foreach (var value in contacts)
                {
                    var result = (resultType != null) ? (SR)Activator.CreateInstance(resultType) : new SR();
                    CompanyDyn company = null;
                    // The company lock is taken only after the contact lock has been released, so
                    // this path never holds both. FinishedReading is the only place that nests
                    // them, company lock first.
                    lock (CompanyCacheLock)
                    {
                        company = CompanyCache.FirstOrDefault(c => c.AccountId == value.CompanyId);
                    }
                    result.LastName = value.LastName ?? "";
                    // For example, first "Ann", middle "Lee" and no nickname give "Ann Lee "
                    // before Trim and "Ann Lee" after. A nickname "Annie" gives Ann Lee "Annie".
                    result.FirstName = $"{value.FirstName} {value.MiddleName} {(string.IsNullOrEmpty(value.NickName) ? "" : "\"" + value.NickName + "\"")}".Trim();
                    result.CompanyName = value.CompanyName;
                    result.PhoneNumber = GetFirstNumber(value);
                    result.Avatar = null;
                    result.ContactSources = GetAllSources(value);
                    // The linked company's phone and mail entries follow the contact's own, and
                    // the contact's CRM link comes last.
                    if (company != null)
                        result.ContactSources.AddRange(GetAllSources(company));

                    result.ContactSources.Add(CreateContactUrl(value));
                    result.SearchEngineName = IndexName;
                    results.Add(result);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error searching in CRM.", null, Tag.Crm, null, ex);
            }
            return results;
        }

        /// <summary>
        /// Builds labelled entries in a fixed order: the nine telephone fields, then mobile, then
        /// the three mail addresses. Null or whitespace-only values are skipped. An entity with
        /// none gives an empty list, to which callers then add the CRM link.
        /// </summary>
        private List<string> GetAllSources(IDynamicsNumbers value)
        {
            var result = new List<string>();
            if (!string.IsNullOrWhiteSpace(value.Telephone1))
                result.Add("<phone>: " + value.Telephone1);
            if (!string.IsNullOrWhiteSpace(value.Telephone2))
                result.Add("<phone>: " + value.Telephone2);
            if (!string.IsNullOrWhiteSpace(value.Telephone3))
                result.Add("<phone>: " + value.Telephone3);
            if (!string.IsNullOrWhiteSpace(value.Address1_Telephone1))
                result.Add("<phone>: " + value.Address1_Telephone1);
            if (!string.IsNullOrWhiteSpace(value.Address1_Telephone2))
                result.Add("<phone>: " + value.Address1_Telephone2);
            if (!string.IsNullOrWhiteSpace(value.Address1_Telephone3))
                result.Add("<phone>: " + value.Address1_Telephone3);
            if (!string.IsNullOrWhiteSpace(value.Address2_Telephone1))
                result.Add("<phone>: " + value.Address2_Telephone1);
            if (!string.IsNullOrWhiteSpace(value.Address2_Telephone2))
                result.Add("<phone>: " + value.Address2_Telephone2);
            if (!string.IsNullOrWhiteSpace(value.Address2_Telephone3))
                result.Add("<phone>: " + value.Address2_Telephone3);
            if (!string.IsNullOrWhiteSpace(value.MobilePhone))
                result.Add("<mobile>: " + value.MobilePhone);
            if (!string.IsNullOrWhiteSpace(value.EmailAddress1))
                result.Add("<mail>: " + value.EmailAddress1);
            if (!string.IsNullOrWhiteSpace(value.EmailAddress2))
                result.Add("<mail>: " + value.EmailAddress2);
            if (!string.IsNullOrWhiteSpace(value.EmailAddress3))
                result.Add("<mail>: " + value.EmailAddress3);
            return result;
        }

        /// <summary>
        /// Picks one display number by priority: Telephone1, then MobilePhone, then the remaining
        /// telephone fields in the order below. It returns "" when all are null or empty. The
        /// values come from the cached entity, so they are in the form stored there, not as typed
        /// in the CRM.
        /// </summary>
        private string GetFirstNumber(IDynamicsNumbers value)
        {
            if (!string.IsNullOrEmpty(value.Telephone1))
                return value.Telephone1;
            if (!string.IsNullOrEmpty(value.MobilePhone))
                return value.MobilePhone;
            if (!string.IsNullOrEmpty(value.Telephone2))
                return value.Telephone2;
            if (!string.IsNullOrEmpty(value.Telephone3))
                return value.Telephone3;
            if (!string.IsNullOrEmpty(value.Address1_Telephone1))
                return value.Address1_Telephone1;
            if (!string.IsNullOrEmpty(value.Address1_Telephone2))
                return value.Address1_Telephone2;
            if (!string.IsNullOrEmpty(value.Address1_Telephone3))
                return value.Address1_Telephone3;
            if (!string.IsNullOrEmpty(value.Address2_Telephone1))
                return value.Address2_Telephone1;
            if (!string.IsNullOrEmpty(value.Address2_Telephone2))
                return value.Address2_Telephone2;
            if (!string.IsNullOrEmpty(value.Address2_Telephone3))
                return value.Address2_Telephone3;

            return "";
        }

        /// <summary>
        /// Does an exact lookup. The incoming number is normalized with
        /// FormatNumberForCaching(number, false) and compared by string equality against ten stored
        /// phone fields, first of each contact and then of each company. The first match wins, and
        /// any contact match takes precedence over companies.
        /// </summary>
        public override SR SearchByNumber(string number, SR result)
        {
            // A null or empty number returns null and leaves result untouched.
            if (string.IsNullOrEmpty(number))
                return null;

            string formattedNumber = FormatNumberForCaching(number, false);
            ValueDyn contact = null;
            CompanyDyn company = null;
            lock (ContactCacheLock)
            {
                contact = ContactCache.FirstOrDefault(x => x.Telephone1 == formattedNumber ||
                                                     x.Telephone2 == formattedNumber ||
                                                     x.Telephone3 == formattedNumber ||
                                                     x.Address1_Telephone1 == formattedNumber ||
                                                     x.Address1_Telephone2 == formattedNumber ||
                                                     x.Address1_Telephone3 == formattedNumber ||
                                                     x.Address2_Telephone1 == formattedNumber ||
                                                     x.Address2_Telephone2 == formattedNumber ||
                                                     x.Address2_Telephone3 == formattedNumber ||
                                                     x.MobilePhone == formattedNumber);
            }
            if (contact != null)
            {
                Log.Debug("Number found in dynamics contacts.", null, Tag.Cache);

                string name = $"{contact.FirstName} {contact.MiddleName} {(string.IsNullOrEmpty(contact.NickName) ? "" : "\"" + contact.NickName + "\"")}".Trim();

                // When no result is supplied, a new SearchResult is returned whose only source is
                // the CRM link. Its PhoneNumber is the caller's original number, not the
                // normalized one.
                if (result == null)
                {
                    return new SR
                    {
                        FirstName = name,
                        LastName = contact.LastName ?? "",
                        CompanyName = contact.CompanyName,
                        PhoneNumber = number,
                        Avatar = null,
                        SearchEngineName = IndexName,
                        ContactSources = new List<string> { CreateContactUrl(contact) }
                    };
                }
                // Otherwise the caller's result is overwritten field by field. The link is handed
                // to AddContactSources instead of being assigned, so earlier sources are handled
                // by that method.
                result.FirstName = name;
                result.LastName = contact.LastName ?? "";
                result.CompanyName = contact.CompanyName;
                result.PhoneNumber = number;
                result.Avatar = null;
                result.SearchEngineName = IndexName;
                result.AddContactSources(new List<string> { CreateContactUrl(contact) });
                return result;
            }
            lock (CompanyCacheLock)
            {
                company = CompanyCache.FirstOrDefault(x => x.Telephone1 == formattedNumber ||
                                                      x.Telephone2 == formattedNumber ||
                                                      x.Telephone3 == formattedNumber ||
                                                      x.Address1_Telephone1 == formattedNumber ||
                                                      x.Address1_Telephone2 == formattedNumber ||
                                                      x.Address1_Telephone3 == formattedNumber ||
                                                      x.Address2_Telephone1 == formattedNumber ||
                                                      x.Address2_Telephone2 == formattedNumber ||
                                                      x.Address2_Telephone3 == formattedNumber ||
                                                      x.MobilePhone == formattedNumber);
            }
            // Reached only when no contact matched. The person names are blanked, so a passed-in
            // result never keeps a first or last name with a company hit.
            if (company != null)
            {
                Log.Debug("Number found in dynamics companies.", null, Tag.Cache);
                if (result == null)
                {
                    return new SR
                    {
                        FirstName = "",
                        LastName = "",
                        CompanyName = company.Name,
                        PhoneNumber = number,
                        Avatar = null,
                        SearchEngineName = IndexName,
                        ContactSources = new List<string> { CreateCompanyUrl(company) }
                    };
                }
                result.FirstName = "";
                result.LastName = "";
                result.CompanyName = company.Name;
                result.PhoneNumber = number;
                result.Avatar = null;
                result.SearchEngineName = IndexName;
                result.AddContactSources(new List<string> { CreateCompanyUrl(company) });
                return result;
            }

            // When nothing matched, null is returned even if a result was passed, and that result
            // is left unchanged.
            return null;
        }
        #endregion

        /// <summary>
        /// Builds a labelled link to the record's form page in the Dynamics web client. etn names
        /// the entity type and id carries the record's id.
        /// </summary>
        private string CreateContactUrl(ValueDyn value)
        {
            return $"<crm>: {crmCredentials.DynamicsUrl}/main.aspx?pagetype=entityrecord&etn=contact&id={value.ContactId}";
        }

        /// <summary>
        /// Same format as CreateContactUrl, with the account entity type and AccountId.
        /// </summary>
        private string CreateCompanyUrl(CompanyDyn company)
        {
            return $"<crm>: {crmCredentials.DynamicsUrl}/main.aspx?pagetype=entityrecord&etn=account&id={company.AccountId}";
        }

        #region Caching
        /// <summary>
        /// Each round starts both reads, then waits CACHE_REFRESH_FREQUENCY or until refreshWaiter
        /// is signalled, and repeats while refreshThreadRunning stays true.
        /// </summary>
        protected override void CacheRefreshThread()
        {
            while (refreshThreadRunning)
            {
                lock (refreshLock)
                {
                    // Checked again inside the lock, because refreshThreadRunning may have been
                    // cleared while this thread waited for refreshLock.
                    if (!refreshThreadRunning)
                        break;

                    gotCompanies = false;
                    gotContacts = false;
                    // When no client can be built, the error is logged, the caches keep their
                    // previous contents, and the loop waits for the next round.
                    var client = GetClient();
                    if (client != null)
                    {
                        // The reads are started without awaiting, so refreshLock is released at
                        // once and both reads run in the background while this loop waits.
                        Task.Run(() => ReadCompanies(client));
                        Task.Run(() => ReadContacts(client));
                    }
                    else
                    {
                        Log.Error("Client not created. No crm available.", null, Tag.Crm);
                    }
                }
                // The check and the wait share DisposeLock so that Dispose cannot dispose
                // refreshWaiter between the disposedValue check and WaitOne.
                lock (DisposeLock)
                    if (!disposedValue)
                        refreshWaiter.WaitOne(CACHE_REFRESH_FREQUENCY);
            }
        }

        /// <summary>
        /// Reads one page per call and recurses with the next-page link until none is left. The
        /// first call passes "", so the URL is built from the organization URL and the JSON
        /// property names of CompanyDyn.
        /// </summary>
        void ReadCompanies(HttpClient client, string nextLink = "")
        {
            try
            {
                string url = string.IsNullOrEmpty(nextLink) ? crmCredentials.DynamicsUrl + "/api/data/v9.0/accounts?$select=" + GetFields(typeof(CompanyDyn)) : nextLink;

                // Blocking on Result makes this call synchronous on its task thread. A failure
                // inside GetAsync surfaces as an AggregateException that the catch below logs.
                var response = client.GetAsync(url);

                if (response.Result.IsSuccessStatusCode)
                {
                    var jsonContent = response.Result.Content.ReadAsStringAsync().Result;

                    var results = JsonConvert.DeserializeObject<ResponseCompanyDyn>(jsonContent);
                    // An error object in the response body is turned into an exception. It is then
                    // logged and ends paging the same way a transport failure does.
                    if (results.Error != null)
                        throw new InvalidOperationException(results.Error.Code + "\r\n" + results.Error.Message);

                    lock (CompanyCacheLock)
                    {
                        // The cache is cleared only for the first page, and only after a
                        // successful response. A failed first request leaves the previous round's
                        // companies in place, while a failure on a later page leaves only the
                        // pages read so far.
                        if (string.IsNullOrEmpty(nextLink))
                        {
                            CompanyCache.Clear();
                        }
                        // Taken from the response, so a null or empty link here makes this the
                        // last page.
                        nextLink = results.NextLink;
                        foreach (var value in results.Value)
                        {
                            if (!string.IsNullOrWhiteSpace(value.Telephone1))
                                value.Telephone1 = FormatNumberForCaching(value.Telephone1);
                            if (!string.IsNullOrWhiteSpace(value.Telephone2))
                                value.Telephone2 = FormatNumberForCaching(value.Telephone2);
                            if (!string.IsNullOrWhiteSpace(value.Telephone3))
                                value.Telephone3 = FormatNumberForCaching(value.Telephone3);
                            if (!string.IsNullOrWhiteSpace(value.Address1_Telephone1))
                                value.Address1_Telephone1 = FormatNumberForCaching(value.Address1_Telephone1);
                            if (!string.IsNullOrWhiteSpace(value.Address1_Telephone2))
                                value.Address1_Telephone2 = FormatNumberForCaching(value.Address1_Telephone2);
                            if (!string.IsNullOrWhiteSpace(value.Address1_Telephone3))
                                value.Address1_Telephone3 = FormatNumberForCaching(value.Address1_Telephone3);
                            if (!string.IsNullOrWhiteSpace(value.Address2_Telephone1))
                                value.Address2_Telephone1 = FormatNumberForCaching(value.Address2_Telephone1);
                            if (!string.IsNullOrWhiteSpace(value.Address2_Telephone2))
                                value.Address2_Telephone2 = FormatNumberForCaching(value.Address2_Telephone2);
                            if (!string.IsNullOrWhiteSpace(value.Address2_Telephone3))
                                value.Address2_Telephone3 = FormatNumberForCaching(value.Address2_Telephone3);

                            // Companies are kept whether or not they have any phone, so name
                            // search can still find them.
                            CompanyCache.Add(value);
                        }
                    }
                }
                else
                {
                    Log.Error($"Error getting companies. StatusCode={response.Result.StatusCode};", null, Tag.Crm);
                    nextLink = null;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Exception caught getting companies.", null, Tag.Crm, null, ex);
                nextLink = null;
            }
            // Each further page is read by a nested call on the same thread, and the done flag is
            // set only at the end of the chain.
            if (!string.IsNullOrEmpty(nextLink))
                ReadCompanies(client, nextLink);
            else
            {
                // Set even after an error, so a failed read never keeps FinishedReading from
                // running.
                gotCompanies = true;
                FinishedReading();
            }
        }

        /// <summary>
        /// Same paging, clearing and error handling as ReadCompanies, for contacts. Here the mobile
        /// number is normalized too, and contacts without any phone are dropped.
        /// </summary>
        void ReadContacts(HttpClient client, string nextLink = "")
        {
            try
            {
                string url = string.IsNullOrEmpty(nextLink) ? crmCredentials.DynamicsUrl + "/api/data/v9.0/contacts?$select=" + GetFields(typeof(ValueDyn)) : nextLink;

                var response = client.GetAsync(url);

                if (response.Result.IsSuccessStatusCode)
                {
                    var jsonContent = response.Result.Content.ReadAsStringAsync().Result;

                    var results = JsonConvert.DeserializeObject<ResponseContactsDyn>(jsonContent);
                    if (results.Error != null)
                        throw new InvalidOperationException(results.Error.Code + "\r\n" + results.Error.Message);

                    lock (ContactCacheLock)
                    {
                        if (string.IsNullOrEmpty(nextLink))
                        {
                            ContactCache.Clear();
                        }
                        nextLink = results.NextLink;
                        foreach (var value in results.Value)
                        {
                            // Becomes true when any of the ten phone fields is non-blank. Without
                            // it the contact is not cached, so it cannot be found by name either.
                            bool hasAny = false;

                            if (!string.IsNullOrWhiteSpace(value.Telephone1))
                            {
                                hasAny = true;
                                value.Telephone1 = FormatNumberForCaching(value.Telephone1);
                            }
                            if (!string.IsNullOrWhiteSpace(value.Telephone2))
                            {
                                hasAny = true;
                                value.Telephone2 = FormatNumberForCaching(value.Telephone2);
                            }
                            if (!string.IsNullOrWhiteSpace(value.Telephone3))
                            {
                                hasAny = true;
                                value.Telephone3 = FormatNumberForCaching(value.Telephone3);
                            }
                            if (!string.IsNullOrWhiteSpace(value.Address1_Telephone1))
                            {
                                hasAny = true;
                                value.Address1_Telephone1 = FormatNumberForCaching(value.Address1_Telephone1);
                            }
                            if (!string.IsNullOrWhiteSpace(value.Address1_Telephone2))
                            {
                                hasAny = true;
                                value.Address1_Telephone2 = FormatNumberForCaching(value.Address1_Telephone2);
                            }
                            if (!string.IsNullOrWhiteSpace(value.Address1_Telephone3))
                            {
                                hasAny = true;
                                value.Address1_Telephone3 = FormatNumberForCaching(value.Address1_Telephone3);
                            }
                            if (!string.IsNullOrWhiteSpace(value.Address2_Telephone1))
                            {
                                hasAny = true;
                                value.Address2_Telephone1 = FormatNumberForCaching(value.Address2_Telephone1);
                            }
                            if (!string.IsNullOrWhiteSpace(value.Address2_Telephone2))
                            {
                                hasAny = true;
                                value.Address2_Telephone2 = FormatNumberForCaching(value.Address2_Telephone2);
                            }
                            if (!string.IsNullOrWhiteSpace(value.Address2_Telephone3))
                            {
                                hasAny = true;
                                value.Address2_Telephone3 = FormatNumberForCaching(value.Address2_Telephone3);
                            }
                            if (!string.IsNullOrWhiteSpace(value.MobilePhone))
                            {
                                hasAny = true;
                                value.MobilePhone = FormatNumberForCaching(value.MobilePhone);
                            }

                            if (hasAny)
                                ContactCache.Add(value);
                        }
                    }
                }
                else
                {
                    Log.Error($"Error getting contacts. StatusCode={response.Result.StatusCode};", null, Tag.Crm);
                    nextLink = null;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Exception caught getting contacts.", null, Tag.Crm, null, ex);
                nextLink = null;
            }
            // A null, empty or whitespace-only link ends the chain for contacts.
            if (!string.IsNullOrWhiteSpace(nextLink))
                ReadContacts(client, nextLink);
            else
            {
                gotContacts = true;
                FinishedReading();
            }
        }

        /// <summary>
        /// Runs at the end of each read chain. Only the call that sees both flags set does the join
        /// and raises the event. For example, a contact whose CompanyId equals an account's
        /// AccountId gets that account's Name, and a contact with no matching account gets "".
        /// </summary>
        void FinishedReading()
        {
            if (gotCompanies && gotContacts)
            {
                // Nested in the order company then contact. Any other code that holds both locks
                // must take them in this order to avoid a deadlock with this block.
                lock (CompanyCacheLock)
                    lock (ContactCacheLock)
                    {
                        foreach (var contact in ContactCache)
                        {
                            contact.CompanyName = CompanyCache.FirstOrDefault(c => c.AccountId == contact.CompanyId)?.Name ?? "";
                        }
                    }
                // Raised after both locks are released, so handlers can search the cache without
                // blocking on this thread.
                OnCacheCreated(EventArgs.Empty);
            }
        }
        #endregion

        /// <summary>
        /// Collects the JsonProperty names of the type's public properties, comma-separated, for
        /// the OData $select list. Properties without the attribute are left out. For example,
        /// attributes naming "x" and "y" give "x,y", and a type with none gives "".
        /// </summary>
        string GetFields(Type modelType)
        {
            var props = modelType.GetProperties();
            var jsonAttributes = props.Select(p => p.GetCustomAttribute<JsonPropertyAttribute>());
            var validProps = jsonAttributes.Where(jp => jp != null);
            var names = validProps.Select(jp => jp.PropertyName);
            return string.Join(",", names);
        }

        /// <summary>
        /// Sets disposedValue under DisposeLock, so CacheRefreshThread stops waiting on the
        /// disposed refreshWaiter.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // CacheRefreshThread holds DisposeLock across its WaitOne, so this lock is acquired
            // only once that wait returns, either by signal or after CACHE_REFRESH_FREQUENCY.
            lock (DisposeLock)
                if (!disposedValue)
                {
                    // The two wait handles are disposed only when disposing is true. disposedValue
                    // is set either way, so repeated calls do nothing.
                    if (disposing)
                    {
                        // dispose managed state (managed objects)
                        if (refreshWaiter != null)
                            refreshWaiter.Dispose();
                        if (waitForResponse != null)
                            waitForResponse.Dispose();
                    }
                    disposedValue = true;
                }
        }

        /// <summary>
        /// Calls Dispose(true), which runs under DisposeLock, so a second call returns without
        /// disposing anything again.
        /// </summary>
        public override void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
