/*
 * Runs contact searches, phone-number look-ups and avatar requests across a set of registered
 * search engines, all through one lazily created shared instance, and owns a local SQLite cache
 * database whose schema it upgrades on first access. Callers register engines, start their
 * initialisation, and receive ReadyToSearch once every engine has reported ready. Search runs
 * synchronously, while EnqueueSearch flags any running search to abort and queues a request for a
 * background worker that calls Search. Results are filtered by the typed name parts, capped per
 * engine, optionally sorted, and also delivered through SearchFinished. ResolveNumber and
 * GetAvatar ask the engines in turn and stop at the first one that answers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Velrovo.Platform.Data;
using Velrovo.Platform.Data.Sqlite;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Logging;
using Velrovo.UniConnect.SearchEngine.Data;
using Velrovo.IXNERO.DataLayer;
using PhoneNumbers;
using System.Diagnostics;

namespace Velrovo.UniConnect.SearchEngine
{
    public class SearchManager : IDisposable, ISearchManager
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the instance once even under concurrent first
        /// access, and the private constructor keeps other code from creating a second manager.
        /// </summary>
        private static Lazy<SearchManager> instance = new Lazy<SearchManager>(() => new SearchManager());

        /// <summary>
        /// Keys are the registered engines and each value turns true once that engine raises
        /// EngineReady. The dictionary is also the lock for every pass over the engines, so
        /// searches, number resolves, avatar look-ups and loading or unloading never overlap.
        /// </summary>
        private Dictionary<ISearchEngine, bool> searchEngines = new Dictionary<ISearchEngine, bool>();

        private IDatabase database = null;
        private static object dbCreationLock = new object();
        private static object searchLock = new object();
        private static object searchAbortLock = new object();
        /// <summary>
        /// Holds the normalised string last passed to EnqueueSearch. While it is still empty,
        /// Search accepts any string.
        /// </summary>
        private string cachedSearchString = "";

        WorkerQueue<SearchResolverEntry> searchQueue = null;
        /// <summary>
        /// Set by AbortCurrentSearch and EnqueueSearch and cleared at the start of each Search. It
        /// is read without a lock between engines and again before results are published.
        /// </summary>
        private bool abortSearch = false;
        private bool resolveRunning = false;

        public event ItemEventHandler<SearchFinishedEventArgs> SearchFinished;

        protected virtual void OnSearchFinished(ItemEventArgs<SearchFinishedEventArgs> e)
        {
            Log.Debug($"Raising event \"SearchFinished\". Engine=\"{e.Item.Engine.Name}\"; Count={e.Item.Resultlist?.Count().ToString() ?? "null"};");

            SearchFinished?.Invoke(this, e);
        }

        public event EventHandler ReadyToSearch;

        protected virtual void OnReadyToSearch(EventArgs e)
        {
            ReadyToSearch?.Invoke(this, e);
        }

        /// <summary>
        /// Each entry is one schema step, and entry i takes the database from version i to i+1.
        /// DB_VERSION stores how many entries have been applied, so new changes must be appended at
        /// the end and existing entries left as they are.
        /// </summary>
        private readonly string[] script =
        {
            @"CREATE TABLE OUTLOOKCACHE (
				OUTLOOKCACHEID INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
				ENTRYID        TEXT    NOT NULL,
				FIRSTNAME      TEXT    NOT NULL,
				LASTNAME       TEXT    NOT NULL,
				FULLNAME       TEXT    NOT NULL,
				COMPANYNAME    TEXT    NOT NULL,
				EMAIL          TEXT    NOT NULL,
				CITY           TEXT    NOT NULL,
				STREET         TEXT    NOT NULL,
				ZIP            TEXT    NOT NULL,
				FOLDERNAME     TEXT    NOT NULL,
				IMAGE          BLOB,
				CREATED        BIGINT  NOT NULL DEFAULT (0),
				MODIFIED       BIGINT  NOT NULL DEFAULT (0),
				VALID          INTEGER NOT NULL DEFAULT (1) 
			);",

            @"CREATE TABLE OUTLOOKCACHE_NUMBER (
				OUTLOOKCACHE_NUMBERID INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
				OUTLOOKCACHEID        INTEGER REFERENCES OUTLOOKCACHE (OUTLOOKCACHEID) NOT NULL,
				DISPLAYNAME           TEXT    NOT NULL,
				NUMBER                TEXT    NOT NULL,
				CREATED               BIGINT  NOT NULL DEFAULT (0),
				MODIFIED              BIGINT  DEFAULT (0) NOT NULL,
				VALID                 INTEGER DEFAULT (1) NOT NULL
			);",

            @"ALTER TABLE OUTLOOKCACHE_NUMBER ADD COLUMN DISPLAYNUMBER NOT NULL DEFAULT '';
               DELETE FROM OUTLOOKCACHE_NUMBER;"
        };

        internal IDatabase DiscreteDatabase
        {
            get
            {
                lock (dbCreationLock)
                {
                    // The first access creates the folder and file and runs pending upgrades. If
                    // InitDatabase throws, the field stays null and the next access tries again.
                    database ??= InitDatabase();
                }

                return database;
            }
        }

        internal string DiscreteRoamingFolder
        {
            get
            {
                return Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "Velrovo",
                    "SearchEngine"
                );
            }
        }

        public static SearchManager Instance
        {
            get
            {
                return instance.Value;
            }
        }

        private SearchManager()
        {
            // The worker queue hands every enqueued entry to SearchInBackground, which runs a
            // normal Search with the stored arguments.
            searchQueue = new WorkerQueue<SearchResolverEntry>(SearchInBackground, ".ctor");
        }

        public void AddEngine(ISearchEngine engine)
        {
            lock (searchEngines)
            {
                // A repeated registration is ignored, so the ready handler is never attached twice
                // to one engine.
                if (!searchEngines.ContainsKey(engine))
                {
                    searchEngines.Add(engine, false);
                    engine.EngineReady += Engine_EngineReady;
                }
            }
        }

        /// <summary>
        /// The sender must be an engine registered through AddEngine; ReadyToSearch is raised once
        /// every registered engine has reported ready, and again on any later report once all are
        /// ready. The report is taken off the engine's thread, as a running look-up holding the
        /// engines may wait on that thread; an engine unloaded meanwhile is not added back.
        /// </summary>
        private void Engine_EngineReady(object? sender, EventArgs e)
        {
            Task.Run(() =>
            {
                lock (searchEngines)
                {
                    if (!searchEngines.ContainsKey((ISearchEngine)sender))
                    {
                        return;
                    }
                    searchEngines[(ISearchEngine)sender] = true;

                    if (searchEngines.All(s => s.Value))
                    {
                        OnReadyToSearch(EventArgs.Empty);
                    }
                }
            });
        }

        public void SetCountryCode(string twoLetterCountryCode)
        {
            // The region set here is used by the shared converter when ResolveNumber formats
            // numbers longer than six characters.
            PhoneNumberConverter.Instance.RegionCode = twoLetterCountryCode;
        }

        public void InitializeEngines()
        {
            lock (searchEngines)
            {
                // Each Initialize is started on the thread pool and not awaited. Completion is
                // only seen through the engines' EngineReady events.
                searchEngines.Keys.ForEach(e => Task.Run(() => e.Initialize()));
            }
        }

        public void UnloadEngines()
        {
            lock (searchEngines)
            {
                // The ready handler is detached before each engine is disposed, and the cleared
                // dictionary means a later ReadyToSearch needs engines to be added and initialised
                // again.
                searchEngines.Keys.ForEach(e => { e.EngineReady -= Engine_EngineReady; e.Dispose(); });
                searchEngines.Clear();
            }
        }

        /// <summary>
        /// Returns null when the search was aborted midway, an empty list when a different
        /// non-empty string was enqueued since, and otherwise the matching results. Calls are
        /// serialised by searchLock.
        /// </summary>
        public IEnumerable<ISearchResult> Search(string searchStrings, bool includeRemoteSearches = true, IEnumerable<Type> specificEngines = null, bool sorted = true, IEnumerable<ResultField> orderBy = null, bool descending = false, bool groupedByEngine = false, Type resultType = null)
        {
            // EnqueueSearch normalises the same way, so the comparison with cachedSearchString
            // below matches equal input.
            searchStrings = searchStrings.Trim().ToLower();

            lock (searchLock)
            {
                void prepareResult(SearchResult r) => r.PrepareSort(searchStrings, orderBy);

                lock (searchAbortLock)
                {
                    // Queued entries for strings that were superseded by a later EnqueueSearch end
                    // here with an empty list and never reach the engines.
                    if (cachedSearchString != searchStrings && !string.IsNullOrWhiteSpace(cachedSearchString))
                    {
                        return new List<SearchResult>();
                    }
                    abortSearch = false;
                }

                orderBy ??= new List<ResultField>() { ResultField.FirstName, ResultField.LastName, ResultField.Company };

                int enginecount = 0;
                var watch = new Stopwatch();
                watch.Start();

                Log.Debug($"Starting Search. Searchstrings=\"{searchStrings}\";");

                if (resultType != null && !resultType.IsSubclassOf(typeof(SearchResult)))
                {
                    throw new InvalidCastException($@"[""{resultType.Name}""] is not derived from ""{nameof(SearchResult)}"".");
                }

                var result = new List<SearchResult>();
                // The comparer is one shared object, so its OrderBy and Descending are set again
                // before every sort. searchLock stops two searches from reconfiguring it at once.
                var comparer = SearchResult.ResultComparer;
                // Longest parts come first so that CheckResult consumes them before shorter parts
                // can claim the same letters. Repeated spaces yield empty parts, which match any
                // result.
                var nameparts = searchStrings.Split(' ').OrderByDescending(n => n.Length).ToList();
                Log.Debug($"Trying to take up lock. Resolve running={resolveRunning}");
                lock (searchEngines)
                {
                    searchEngines.Keys.ForEach(e => {

                        Log.Debug($"Initiating search in engine [\"{e.EngineName}\"]");

                        void handleSortingAndInformListener(List<SearchResult> partialResult)
                        {
                            if (!abortSearch)
                            {
                                OnSearchFinished(new SearchFinishedEventArgs(e.GetType(), partialResult));
                            }
                        }

                        if (!abortSearch)
                        {
                            // Because && binds tighter than ||, a null specificEngines means every
                            // engine, minus remote ones when includeRemoteSearches is false. A
                            // given list selects exactly those engine types, whether remote or
                            // not.
                            if (specificEngines == null && (includeRemoteSearches || !e.IsRemoteSearch) ||
                                specificEngines != null && specificEngines.Contains(e.GetType()))
                            {
                                // Counts only the engines actually queried, and is used solely in
                                // the final log line.
                                enginecount++;
                                List<SearchResult> partialResult = new List<SearchResult>();
                                foreach (var res in e.Search(searchStrings, resultType))
                                {

                                    // Engines may return broader matches than the typed words, so
                                    // each hit is kept only if every name part is found in its
                                    // first, last or company name.
                                    if (CheckResult(res, nameparts))
                                    {
                                        partialResult.Add(res);
                                    }

                                }
                                if (!abortSearch)
                                {
                                    // The cap keeps the first 20 matches in the engine's own
                                    // order, before any sorting, so the combined list holds at
                                    // most 20 results per queried engine.
                                    partialResult = partialResult.Take(20).ToList();
                                    if (groupedByEngine)
                                    {
                                        if (sorted)
                                        {
                                            partialResult.ForEach(prepareResult);
                                            comparer.OrderBy = orderBy;
                                            comparer.Descending = descending;

                                            partialResult.Sort(comparer);
                                        }

                                        // The per-engine event carries the engine's type, and the
                                        // abort flag is checked again when the event is about to
                                        // be raised.
                                        Delayed.RunParallel(() => handleSortingAndInformListener(partialResult));
                                    }
                                    result.AddRange(partialResult);
                                }
                            }
                        }

                    });
                }

                if (abortSearch)
                {
                    // An abort seen after the engine loop discards everything collected so far,
                    // and no final SearchFinished event is raised.
                    result = null;
                }
                else
                {
                    if (sorted && !groupedByEngine)
                    {
                        result.ForEach(prepareResult);
                        comparer.OrderBy = orderBy;
                        comparer.Descending = descending;

                        result.Sort(comparer);
                    }

                    watch.Stop();

                    // The final event is tagged with the manager's own type and carries the whole
                    // combined list, even when per-engine events were already raised.
                    Delayed.RunParallel(() =>
                    {
                        if (!abortSearch)
                        {
                            OnSearchFinished(new SearchFinishedEventArgs(GetType(), result));
                        }
                    });
                }

                Log.Debug($"Search finished. {(result == null ? "Search aborted." : $"Found [{result.Count}] results in [{enginecount}] engines")}. Time elapsed={watch.ElapsedMilliseconds}ms.");
                return result;
            }
        }

        public void EnqueueSearch(string searchStrings, Type resultType, bool includeRemoteSearches = true, IEnumerable<Type> specificEngines = null, bool sorted = true, IEnumerable<ResultField> orderBy = null, bool descending = false, bool groupedByEngine = false)
        {
            lock (searchAbortLock)
            {
                searchStrings = searchStrings.Trim().ToLower();
                cachedSearchString = searchStrings;
                AbortCurrentSearch();
                searchQueue.Enqueue(new SearchResolverEntry(searchStrings, includeRemoteSearches, specificEngines, sorted, orderBy, descending, groupedByEngine, resultType));
            }
        }

        public void AbortCurrentSearch()
        {
            abortSearch = true;
        }

        private class SearchResolverEntry
        {
            public string SearchStrings { get; private set; }
            public bool IncludeRemoteSearches { get; private set; }
            public IEnumerable<Type> SpecificEngines { get; private set; }
            public bool Sorted { get; private set; }
            public IEnumerable<ResultField> OrderBy { get; private set; }
            public bool Descending { get; private set; }
            public Type ResultType { get; private set; }
            public bool GroupedByEngine { get; private set; }

            public SearchResolverEntry(string searchStrings, bool includeRemoteSearches = true, IEnumerable<Type> specificEngines = null, bool sorted = true, IEnumerable<ResultField> orderBy = null, bool descending = false, bool groupedByEngine = false, Type resultType = null)
            {
                SearchStrings = searchStrings;
                IncludeRemoteSearches = includeRemoteSearches;
                SpecificEngines = specificEngines;
                Sorted = sorted;
                OrderBy = orderBy;
                Descending = descending;
                GroupedByEngine = groupedByEngine;
                ResultType = resultType;
            }
        }

        private void SearchInBackground(object sender, ItemEventArgs<SearchResolverEntry> e)
        {
            Search(e.Item.SearchStrings, e.Item.IncludeRemoteSearches, e.Item.SpecificEngines, e.Item.Sorted, e.Item.OrderBy, e.Item.Descending, e.Item.GroupedByEngine, e.Item.ResultType);
        }

        /// <summary>
        /// Each part is looked for in first name, then last name, then company, and the matched
        /// text is cut out so it cannot satisfy a second part. For example, parts ["ann", "an"]
        /// against first name "anna" with empty last and company names: "ann" leaves " a", then
        /// "an" is found nowhere, so the result is rejected.
        /// </summary>
        private bool CheckResult(SearchResult res, List<string> nameparts)
        {
            // A copy is used because Remove deletes only one occurrence, so a part typed twice
            // must be matched twice.
            var unmatchedParts = new List<string>(nameparts);
            var firstname = res.FirstName?.ToLower() ?? "";
            var lastname = res.LastName?.ToLower() ?? "";
            var companyname = res.CompanyName?.ToLower() ?? "";

            foreach (var name in nameparts)
            {
                if (firstname.Contains(name))
                {
                    firstname = RemoveString(firstname, name);
                    unmatchedParts.Remove(name);
                }
                else if (lastname.Contains(name))
                {
                    lastname = RemoveString(lastname, name);

                    unmatchedParts.Remove(name);
                }
                else if (companyname.Contains(name))
                {
                    companyname = RemoveString(companyname, name);
                    unmatchedParts.Remove(name);
                }
            }


            return unmatchedParts.Count == 0;
        }

        private string RemoveString(string fullString, string removeString)
        {
            // IndexOf finds the first occurrence only. An empty removeString matches at position
            // 0, which just prefixes a space.
            int removeStartPos = fullString.ToLower().IndexOf(removeString.ToLower());
            int removeEndPos = removeStartPos + removeString.Length;
            if (removeStartPos < 0)
            {
                return fullString;
            }
            // The match is replaced by a space rather than dropped, so the letters on either side
            // cannot join into a new match. For example, removing "anna" from "annabelle" gives "
            // belle".
            return fullString.Substring(0, removeStartPos) + " " + (removeEndPos < fullString.Length ? fullString.Substring(removeEndPos) : "");
        }

        public SearchResult ResolveNumber(string number, string callId, SearchResult result = null)
        {
            List<string> contactSources = new List<string>();

            // Empty numbers and numbers containing "*" skip the engines and return null, because
            // contactSources stays empty.
            if (!string.IsNullOrWhiteSpace(number) && !number.Contains("*"))
            {
                lock (searchEngines)
                {
                    resolveRunning = true;

                    foreach (var engine in searchEngines.Keys)
                    {
                        try
                        {
                            string rawNumber = number;

                            // Numbers of up to six characters go to the engines unchanged, while
                            // longer ones are normalised by the shared converter with the region
                            // from SetCountryCode.
                            if (rawNumber.Length > 6)
                            {
                                rawNumber = PhoneNumberConverter.Instance.FormatNumberForCaching(number, true);
                                if (string.IsNullOrEmpty(rawNumber))
                                {
                                    // An empty normalised number ends the whole resolve at once,
                                    // so no further engine is asked and any contact sources
                                    // gathered so far are not returned.
                                    return null;
                                }
                            }

                            Log.Debug($"Searching for number. number=\"{number}\"; rawNumber=\"{rawNumber}\"; callId=\"{callId}\"; engine=\"{engine.EngineName}\";");

                            // contactSources is passed by ref to every engine in turn, so sources
                            // reported by earlier engines that did not resolve the number are kept
                            // and attached to the first hit.
                            var resolved = engine.ResolveNumber(rawNumber, callId, result, ref contactSources);
                            if (resolved != null)
                            {
                                Log.Debug($"Number resolved. number=\"{rawNumber}\"; callId=\"{callId}\"; engine=\"{engine.EngineName}\";");

                                if (contactSources.Any())
                                {
                                    resolved.AddContactSources(contactSources);
                                }

                                // The avatar is fetched only from the engine that resolved the
                                // number. GetAvatar needs the searchEngines lock, so it cannot run
                                // before this method has left its lock.
                                new Task(() => GetAvatar(rawNumber, resolved, engine.GetType())).Start();

                                resolved.PersistContact?.Invoke();

                                return resolved;
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Error($"Error resolving number [\"{number}\"] in engine [\"{engine.EngineName}\"].", ex: ex);
                        }
                    }
                }
                Log.Debug($"Number not resolved by SearchEngine. number=\"{number}\";");

                resolveRunning = false;
            }

            // If no engine resolved the number but some reported contact sources, those sources
            // are returned on the caller's result or on a new empty SearchResult.
            if (contactSources.Any())
            {
                if (result == null)
                {
                    result = new SearchResult();
                }
                result.AddContactSources(contactSources);

                return result;
            }

            return null;
        }

        /// <summary>
        /// With a null engineType, engines are tried in dictionary order and the first non-null
        /// image wins. An engine that throws is logged and the next one is tried.
        /// </summary>
        public Image GetAvatar(string number, SearchResult result = null, Type engineType = null)
        {
            if (!string.IsNullOrWhiteSpace(number))
            {
                lock (searchEngines)
                {
                    foreach (var engine in searchEngines.Keys)
                    {
                        if (engineType == null || engine.GetType() == engineType)
                        {
                            try
                            {
                                var avatar = engine.GetAvatar(number, result);
                                if (avatar != null)
                                {

                                    // A found avatar triggers the result's persist callback, when
                                    // one is set, so the image is saved with the contact.
                                    result?.PersistContact?.Invoke();

                                    return avatar;
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.Error($"Error getting avatar number [\"{number}\"] in engine [\"{engine.EngineName}\"].", ex: ex);
                            }
                        }
                    }
                }
            }
            return null;
        }

        private IDatabase InitDatabase()
        {
            if (!Directory.Exists(DiscreteRoamingFolder))
            {
                Directory.CreateDirectory(DiscreteRoamingFolder);
            }
            var db = new SqliteDb(
                Path.Combine(DiscreteRoamingFolder, "Cache.db"),
                true,
                30
            );
            db.Synchronous = "NORMAL";
            db.JournalMode = "WAL";

            QueryResult result = null;

            // ermittle versionsnummer
            int startVersion = 0;
            // The count is 0 or 1, and 0 means a fresh database that gets a DB_VERSION table with
            // a single row at version 0.
            result = db.ExecuteScalar("select count(*) from sqlite_master where name=\"DB_VERSION\"");
            if (!result.Success)
            {
                throw new VersionNotFoundException("Could not determine existence of DB_VERSION. Exception = "
                    + result.Exception?.Message + "; Stacktrace = " + result.Exception?.StackTrace);
            }
            else if (Convert.ToInt32(result.SingleFieldResult) == 0)
            {
                result = db.Execute(@"Create table DB_VERSION(VERSION integer);");
                if (result.Success)
                {
                    var v = new DB_VERSION() { Version = 0 };
                    result = db.SqlInsert<DB_VERSION>().Execute(v);
                }
                else
                {
                    throw new InvalidOperationException("Cannot create table DB_VERSION.", result.Exception);
                }
            }
            else
            {
                result = db.SqlSelect<DB_VERSION>().Execute();
                // DB_VERSION holds one row, and its Version is the number of script entries
                // already applied.
                startVersion = result.MappedData<DB_VERSION>().First().Version;
            }

            var newVersion = startVersion;
            // Starting at the stored version runs only the newer entries. For example, a stored
            // version of 1 runs script[1] and script[2] and ends at version 3.
            for (var i = startVersion; i < script.Length; i++)  // iterate all updates that are not already inserted in DB
            {
                int statementCounter = 0;
                // Any stops at the first statement that fails, and at that point statementCounter
                // holds its 1-based position within the entry.
                if(GetUpdateScript(script[i], ";\r\n").Where(s => !string.IsNullOrEmpty(s)).Any(s =>
                    {
                        statementCounter++;
                        result = db.Execute(s);
                        return !result.Success;
                    }))
                {
                    // Versions are written after each completed entry, so entries that finished
                    // before the failure stay recorded and a later start resumes at the failing
                    // entry.
                    throw new DataException($"Error updating Database to Version [{i}] in statement [{statementCounter}]", result.Exception);
                }

                var version = new DB_VERSION() { Version = i + 1 };
                newVersion = version.Version;
                result = db.SqlUpdate<DB_VERSION>().Execute(version);
            }

            Log.Info($"Database upgrade succeeded: startedWithVersion={startVersion}; newVersion={newVersion};",
                tag: (Tag)Info.Database);

            return db;
        }

        private IEnumerable<string> GetUpdateScript(string script, string seperator)
        {
            // Splitting on the separator and dropping pieces that are blank once trimmed lets one
            // entry hold several statements, as the third entry does.
            return script.Split(new[] { seperator }, StringSplitOptions.RemoveEmptyEntries).Where(s => !string.IsNullOrWhiteSpace(s.Trim())).Select(s => s.Trim());
        }

        #region IDisposable Support

        private bool disposedValue = false;

        /// <summary>
        /// Follows the dispose pattern. Engines and the worker queue are released only on an
        /// explicit Dispose, and a second call does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    Log.Debug($"Disposing SearchManager.", tag: (Tag)Debugging.Dispose);

                    UnloadEngines();

                    searchQueue?.Dispose();
                    searchQueue = null;
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
