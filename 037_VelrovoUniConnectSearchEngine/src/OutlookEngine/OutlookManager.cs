/*
 * Keeps an in-memory list of Outlook contact cache entries, answers phone-number, picture and name
 * lookups from it, and mirrors it to the database. Initialize works on its own thread. It seeds
 * the list from valid database rows, then starts a background thread that rebuilds the list from
 * Outlook over COM: once at start, then on a timed loop. Each rebuild builds a new list, writes it
 * to the database, swaps it in under cacheLock, erases rows that are gone and raises
 * CacheRefreshCompleted. Stop and Dispose clear outlookManagerRunning, which every folder and
 * contact loop checks so that a walk in progress ends early.
 */
namespace Velrovo.UniConnect.SearchEngine.OutlookEngine
{
    #region

    using Logging;
    using Platform.Data;
    using Platform.Logging;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading;
    using Microsoft.Office.Interop.Outlook;
    using Data;
    using DateTime = System.DateTime;
    using Exception = System.Exception;
    using IDataReader = System.Data.IDataReader;
    using TimeSpan = System.TimeSpan;

    #endregion

    /// <summary>
    /// Expected lifecycle: construct, call Initialize once, run lookups while the cache is filled,
    /// then call Stop or Dispose to end the refresh thread and empty the cache.
    /// </summary>
    internal class OutlookManager:IDisposable
    {
        /// <summary>
        /// Only stores settings; no thread, COM object or file work starts until Initialize is
        /// called.
        /// </summary>
        internal OutlookManager(IDatabase db, bool searchOnlyLocal, string roamingFolder)
        {
            SearchOnlyLocal = searchOnlyLocal;
            this.db = db;
            this.roamingFolder = roamingFolder;
        }

        private readonly IDatabase db;
        /// <summary>
        /// Read at the start of every RefreshCache, so changing it takes effect on the next rebuild
        /// without restarting the manager.
        /// </summary>
        internal bool SearchOnlyLocal { get;set; }
        /// <summary>
        /// Becomes true only when RefreshThread starts, not in Initialize. It drops back to false
        /// on Stop or when the refresh thread ends.
        /// </summary>
        internal bool IsOutlookManagerRunning => outlookManagerRunning;

        /// <summary>
        /// Directory that holds contact pictures exported as image_&lt;EntryID&gt;.jpg and the
        /// temporary picture used by CreateContact.
        /// </summary>
        private readonly string roamingFolder;
        /// <summary>
        /// Polled by every Outlook walking loop; setting it to false makes those loops return the
        /// entries collected so far.
        /// </summary>
        private bool outlookManagerRunning;
        /// <summary>
        /// Static, so the check-and-set of isInitialized is serialized across all instances, not
        /// just within one.
        /// </summary>
        private static readonly object lockobject = new object();
        /// <summary>
        /// Guards against a second Initialize starting a second refresh thread. It is reset by
        /// Dispose and by a failed initialization, which makes Initialize callable again.
        /// </summary>
        private bool isInitialized;
        private Thread refresher;
        /// <summary>
        /// Wakes the refresh thread out of its timed wait early. Stop signals it so shutdown does
        /// not have to wait up to ten minutes.
        /// </summary>
        private AutoResetEvent refreshTimer;
        /// <summary>
        /// Guards both the cache reference and its contents. RefreshCache replaces the reference
        /// and Stop clears the list in place, so readers must take this lock too.
        /// </summary>
        private readonly object cacheLock = new object();
        private List<OutlookCacheEntry> cache = new List<OutlookCacheEntry>();

        /// <summary>
        /// These counters are reset at the start of each RefreshCache, raised while folders are
        /// walked, and used only in the summary log line.
        /// </summary>
        private int folderCount;
        private int totalContactCount;

        /// <summary>
        ///     This event shows that the loading of the cache was completed
        /// </summary>
        public event EventHandler CacheRefreshCompleted;

        /// <summary>
        ///     Eventhandler for CacheRefreshCompleted
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnCacheRefreshCompleted(EventArgs e)
        {
            Log.Debug("Raising event \"CacheRefreshCompleted\".", 
                logTag: Tag.EngOutlook);

            // The null-conditional call makes raising safe when nobody has subscribed. Handlers
            // run on whichever thread finished the load, which is the init thread or the refresh
            // thread.
            CacheRefreshCompleted?.Invoke(this, e);
        }

        /// <summary>
        ///     Prepare new outlook namespace and start initial caching of contacts
        /// </summary>
        public void Initialize()
        {
            // The whole initialization runs on a separate thread, so Initialize returns at once
            // and callers must wait for CacheRefreshCompleted to know data is available.
            new Thread(() =>
            {
                lock (lockobject)
                {
                    if (isInitialized)
                    {
                        Log.Debug("OutlookManager already initialized. Aborting initialize.", 
                            logTag: Tag.EngOutlook);

                        return;
                    }

                    // The flag is set before any work, inside the lock, so a second concurrent
                    // Initialize sees it and aborts even while this one is still loading.
                    isInitialized = true;
                }

                Log.Debug("SearchOutlook entering Initialize.", 
                    logTag: Tag.EngOutlook);

                try
                {
                    // delete picture cache-files in roaming folder if they exist
                    if (Directory.Exists(roamingFolder))
                    {
                        // Exported pictures are deleted on each start, so MatchEntry writes every
                        // contact picture again during the first refresh of this run. Later
                        // refreshes reuse the file already on disk.
                        foreach (var file in Directory.EnumerateFiles(roamingFolder, "*.jpg"))
                        {
                            try
                            {
                                File.Delete(file);
                            }
                            catch(Exception ex)
                            {
                                Log.Error("Error deleting file. Filename=" + file + ";", 
                                    logTag: Tag.EngOutlook, exception: ex);
                            }
                        }
                    }
                    else
                    {
                        // Creates the directory when it is missing so that later SaveAsFile and
                        // Avatar.Save calls have a target to write into.
                        Directory.CreateDirectory(roamingFolder); // create roamingFolder if it does not exist
                    }

                    // Only rows flagged valid are preloaded. Their phone numbers are fetched in
                    // one query and grouped by cache id, so rows are not matched one at a time.
                    var entries = OUTLOOKCACHE.SelectBy(db, valid: 1);
                    // Indexing an ILookup with a key it lacks yields an empty sequence, so a cache
                    // row without numbers still gets an entry with no numbers rather than an
                    // error.
                    var numbers = OUTLOOKCACHE_NUMBER.SelectBy(db, valid: 1)
                        .ToLookup(o => o.OUTLOOKCACHEID);

                    var hasCachedEntries = false;

                    // preload cached entries
                    lock (cacheLock)
                    {
                        foreach (var entry in entries)
                        {
                            // Entries are appended to the existing list. That is acceptable
                            // because the isInitialized flag lets this run only once per
                            // initialization.
                            cache.Add(new OutlookCacheEntry(entry, numbers[entry.OUTLOOKCACHEID], db));
                        }

                        hasCachedEntries = cache.Count > 0;
                    }

                    if (hasCachedEntries)
                    {
                        Log.Debug("Using existing outlook cache until new cache finished.", 
                            logTag: Tag.EngOutlook);

                        // Raising the event here lets consumers resolve numbers from the database
                        // copy right away. Otherwise they would wait for Outlook, which may be
                        // slow or closed; RefreshCache raises the event again when it finishes.
                        OnCacheRefreshCompleted(EventArgs.Empty);
                    }

                    // The wake-up event is created before the thread starts, because RefreshThread
                    // waits on it right after its first refresh.
                    refreshTimer = new AutoResetEvent(false);
                    refresher = new Thread(RefreshThread) { Name = "OutlookManager_CacheRefresh" };
                    refresher.Start();
                }
                catch (Exception ex)
                {
                    Log.Error("Error initializing Outlook resolver.", 
                        logTag: Tag.EngOutlook, exception: ex);
                    // Clearing the flag lets a later Initialize call try again after a failure
                    // such as a database or file-system error.
                    isInitialized = false;

                    // The event is raised even on failure so that code waiting for the first load
                    // is released.
                    OnCacheRefreshCompleted(EventArgs.Empty);
                }
            })
            { Name = "OutlookManager_Init" }.Start();
        }

        /// <summary>
        ///     Stop refreshing cache
        /// </summary>
        public void Stop()
        {
            Log.Debug("Stopping OutlookManager.", logTag: Tag.EngOutlook);
            // Cleared first so that any folder or contact loop that is running stops at its next
            // check, before the cache is emptied.
            outlookManagerRunning = false;
            if (refreshTimer != null)
            {
                try
                {
                    // Wakes the refresh thread if it is in WaitOne. Any failure to signal is
                    // ignored so that the handle is still disposed and the cache still cleared.
                    refreshTimer.Set();
                }
                catch { }
                refreshTimer.Dispose();
            }

            // clear cache
            lock (cacheLock)
            {
                // The list is cleared in place under the lock, so after Stop, GetCachedContact
                // returns null and SearchByName returns an empty list.
                cache.Clear();
            }
        }

        /// <summary>
        ///     Periodically reload contacts from Outlook into the cache
        /// </summary>
        private void RefreshThread()
        {
            // Marks the start of the interval that the twelve-hour check below measures. It is
            // updated only when a refresh actually runs.
            var lastRefresh = DateTime.Now;

            // Set here rather than in Initialize, so IsOutlookManagerRunning turns true only once
            // the refresh loop owns the Outlook work.
            outlookManagerRunning = true;

            try
            {
                // The first rebuild runs at once, without waiting, so the database-seeded cache is
                // replaced as soon as Outlook answers.
                var lastRefreshSucceeded = RefreshCache();

                while (outlookManagerRunning)
                {
                    if (disposedValue)
                        return; // abort regular refresh

                    // WaitOne returns early when Stop signals the event, so a shutdown is noticed
                    // without waiting out the full interval.
                    if (lastRefreshSucceeded)
                        refreshTimer.WaitOne(new TimeSpan(0, 10, 0)); // 10 minutes after a successful refresh
                    else
                        refreshTimer.WaitOne(new TimeSpan(0, 0, 10)); // 10 seconds after a failed refresh

                    // This tests the Hours component of the elapsed TimeSpan, not TotalHours.
                    // After a successful refresh the loop wakes every 10 minutes but only reloads
                    // once that component reaches 12. For example, 11h50m gives Hours 11, so it
                    // skips; 12h00m gives Hours 12, so it reloads. After a failed refresh,
                    // lastRefreshSucceeded is false, so every wake-up reloads.
                    if (!outlookManagerRunning || (DateTime.Now - lastRefresh).Hours <= 11)
                    {
                        // After a successful refresh that is not yet due, or after Stop, the loop
                        // goes back to the while test. If the manager was stopped, that test ends
                        // the loop.
                        if (lastRefreshSucceeded)
                            continue;
                    }

                    lastRefresh = DateTime.Now;
                    lastRefreshSucceeded = RefreshCache();
                }
            }
            catch
            {

            }
            finally
            {
                // Whatever way the loop ends, including an exception swallowed by the empty catch,
                // the manager is reported as not running from then on.
                outlookManagerRunning = false;
            }

            Log.Debug("OutlookManager RefreshThread stopped.", logTag: Tag.EngOutlook);
        }

        /// <summary>
        ///     Reload contacts from Outlook folders into the cache and the database
        /// </summary>
        private bool RefreshCache()
        {
            Log.Debug("SearchOutlook entering RefreshCache.",
                logTag: Tag.EngOutlook);

            // The counters start from zero each time, so the summary log reports only this
            // rebuild. The new list is kept separate so lookups keep using the old cache until the
            // swap below.
            folderCount = 0;
            totalContactCount = 0;
            var success = true;

            var regStart = DateTime.Now;
            var newCache = new List<OutlookCacheEntry>();

            Microsoft.Office.Interop.Outlook.Application outlook = null;
            Microsoft.Office.Interop.Outlook.NameSpace session = null;
            try
            {
                // Creating the Application object starts Outlook or attaches to a running
                // instance. Getting the MAPI namespace gives access to the profile's folder tree.
                outlook = new Microsoft.Office.Interop.Outlook.Application();
                session = outlook.GetNamespace("MAPI");
            }
            catch (Exception ex)
            {
                Log.Error("Error getting Outlook namespace.",
                    logTag: Tag.EngOutlook, exception: ex);

                // The event is raised before returning so listeners waiting for a refresh are not
                // left hanging when Outlook cannot be reached.
                OnCacheRefreshCompleted(EventArgs.Empty);
                // Returning false makes RefreshThread retry after ten seconds instead of ten
                // minutes.
                return false;
            }
            finally
            {
                if (outlook != null && Marshal.IsComObject(outlook))
                    Marshal.ReleaseComObject(outlook);
            }

            try
            {
                // Local mode reads the default Contacts folder's own items and then its
                // subfolders. The other branch reads only subfolders of each top-level store
                // folder.
                if (SearchOnlyLocal)
                {
                    Log.Debug("SearchOutlook - only search in default contacts folder and its subfolders",
                        logTag: Tag.EngOutlook);

                    var folder =
                        session.GetDefaultFolder(OlDefaultFolders.olFolderContacts);

                    try
                    {
                        try
                        {
                            // Contacts of the default folder come first, followed by its
                            // subfolders depth-first.
                            newCache.AddRange(ReadContactsFromFolder(folder));
                            newCache.AddRange(ReadSubfolder(folder));
                            // An early return skips the database write, the cache swap and the
                            // stale-row cleanup, so the previous cache stays in place. The outer
                            // finally still logs off and raises the completion event.
                            if (!outlookManagerRunning)
                                return success;
                        }
                        catch (Exception ex)
                        {
                            Log.Error("RefreshCache/Local: Exception caught looping through Outlook folders.",
                                logTag: Tag.EngOutlook, exception: ex);
                            success = false;
                        }
                    }
                    finally
                    {
                        // Release object
                        try
                        {
                            if (Marshal.IsComObject(folder))
                                Marshal.ReleaseComObject(folder);
                        }
                        catch (Exception ex)
                        {
                            Log.Error("RefreshCache/Local: Error releasing outlook object.",
                                logTag: Tag.EngOutlook, exception: ex);
                        }
                    }
                }
                else
                {
                    Log.Debug("SearchOutlook - search every folder recursively",
                            logTag: Tag.EngOutlook);

                    // session is non-null here because a failure to get it returned above. Each
                    // top-level folder is passed to ReadSubfolder, so only the contacts in its
                    // subfolders are read, not its own items.
                    foreach (Microsoft.Office.Interop.Outlook.MAPIFolder childFolder in session!.Folders)
                    {
                        try
                        {
                            try
                            {
                                // A failure in one store is logged and marks the refresh as
                                // failed, but the other stores are still read. That gives a
                                // partial list and a ten-second retry.
                                newCache.AddRange(ReadSubfolder(childFolder));
                            }
                            catch (Exception ex)
                            {
                                Log.Error("RefreshCache/Recursive: Exception caught looping through Outlook folders.",
                                    logTag: Tag.EngOutlook, exception: ex);
                                success = false;
                            }
                        }
                        finally
                        {
                            // Release object
                            try
                            {
                                if (Marshal.IsComObject(childFolder))
                                    Marshal.ReleaseComObject(childFolder);
                            }
                            catch (Exception ex)
                            {
                                Log.Error("RefreshCache/Recursive: Error releasing outlook object.",
                                    logTag: Tag.EngOutlook, exception: ex);
                            }
                        }

                        // Checked after each store, so a Stop between stores abandons the rebuild
                        // before anything is written or swapped.
                        if (!outlookManagerRunning)
                            return success;
                    }
                }

                Log.Debug("Updating outlook-chache-db.",
                    logTag: Tag.EngOutlook);

                // store new cached contacts in database
                using (var connection = db.CreateConnection())
                {
                    foreach (var entry in newCache)
                    {
                        entry.InsertOrUpdate(connection);
                    }
                }

                Log.Debug($"Switching to new cache: totalContacts={newCache.Count};",
                    logTag: Tag.EngOutlook);

                // switch to new cached contacts
                lock (cacheLock)
                {
                    // Swapping the reference under the lock is atomic for readers: a lookup sees
                    // either the whole old list or the whole new one.
                    cache = newCache;
                }

                // delete entries from db that are not in the new cache
                foreach (var entry in OUTLOOKCACHE.SelectBy(db, valid: 1))
                {
                    // A database row is erased when no new entry has its EntryId. For example, a
                    // contact deleted in Outlook since the last refresh leaves a row with that
                    // ENTRYID but no match, so the row is removed.
                    if (!newCache.Any(n => n.EntryId == entry.ENTRYID))
                        entry.Erase(db);
                }
            }
            catch (Exception ex)
            {
                Log.Error("RefreshCache/Outer: Error refreshing cache.",
                    logTag: Tag.EngOutlook, exception: ex);
            }
            finally
            {
                try
                {
                    if (session != null)
                    {
                        // The session is logged off and released on every path after the namespace
                        // was obtained, including early returns and errors.
                        session.Session.Logoff();
                        if (Marshal.IsComObject(session))
                            Marshal.ReleaseComObject(session);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("RefreshCache/Outer: Error logging off Outlook-Session.",
                        logTag: Tag.EngOutlook, exception: ex);
                }

                var regEnd = DateTime.Now;
                var refreshTime = regEnd - regStart;

                Log.Debug($"SearchOutlook leaving RefreshCache: Found [{totalContactCount}] contacts in [{folderCount}] folders. elapsedTime={refreshTime.TotalSeconds:n2}s;",
                    logTag: Tag.EngOutlook);

                // Raised after every rebuild that got a session, whether it was complete, partial
                // or aborted by Stop, so listeners cannot tell these cases apart from the event
                // alone.
                OnCacheRefreshCompleted(EventArgs.Empty);
            }
            // The return value only sets the retry interval in RefreshThread: ten minutes on true,
            // ten seconds on false.
            return success;
        }

        /// <summary>
        /// Find cached entry with given entry id
        /// </summary>
        /// <param name="entryId"></param>
        /// <returns>null if no cache entry with given entry id exists; Otherwise: cached entry</returns>
        private OutlookCacheEntry FindByEntryId(string entryId)
        {
            lock (cacheLock)
            {
                // A linear scan under the lock; it returns the first entry with an equal EntryId,
                // or null.
                return cache.FirstOrDefault(c => c.EntryId == entryId);
            }
        }

        /// <summary>
        ///     match or create new cache entry for given outlook contact item
        /// </summary>
        /// <param name="item"></param>
        /// <param name="folderPath"></param>
        /// <returns>Same cache entry if one with entryId does exist; Otherwise: new OutlookCacheEntry</returns>
        private OutlookCacheEntry MatchEntry(ContactItem item, string folderPath)
        {
            // The callers pass items from OfType<ContactItem>, which drops nulls. This check
            // matters only for other callers.
            if (item == null)
            {
                Log.Debug($"Trying to match a null-item. returning",
                    logTag: Tag.EngOutlook);
                return null;
            }

            // An entry already cached for the same EntryID is updated and reused, so state kept on
            // the existing object carries into the new list instead of being rebuilt.
            var entry = FindByEntryId(item.EntryID);
            if (entry != null)
            {
                entry.UpdateWith(item, folderPath);
            }
            else
            {
                entry = new OutlookCacheEntry(item, folderPath, db);
            }

            // The picture is exported once per EntryID under the roaming folder. If the file
            // already exists, as on later refreshes in the same run, it is used as it is and not
            // written again.
            if (item.HasPicture)
            {
                var filename = Path.Combine(roamingFolder, "image_" + item.EntryID + ".jpg");
                if (!File.Exists(filename))
                    item.Attachments["ContactPicture.jpg"].SaveAsFile(filename);
                // The avatar is set only if the file exists after the save attempt, so a failed
                // export leaves the entry without a picture rather than pointing it at a missing
                // file.
                if (File.Exists(filename))
                    entry.SetAvatarFromFile(filename);
            }

            return entry;
        }

        /// <summary>
        /// Reads contact items of folder, returns their cached entries
        /// </summary>
        /// <param name="folder">Read entries from this folder</param>
        /// <returns>Cached entries for contact items in folder</returns>
        private IEnumerable<OutlookCacheEntry> ReadContactsFromFolder(MAPIFolder folder)
        {
            var regList = new List<OutlookCacheEntry>();

            Log.Debug("Processing folder. folder.Name = " + folder.Name + ";",
                logTag: Tag.EngOutlook);            

            // Enumerate the Contacts folder
            var filteredList = folder.Items.OfType<ContactItem>();

            // filteredList is a deferred LINQ query over folder.Items, so each Count() call and
            // the foreach below walk the folder's items again.
            Log.Debug($"Found [{filteredList.Count()}] entries. folder.Name=\"{folder.Name}\";",
                 logTag: Tag.EngOutlook);
            // Counts every contact found, including ones that later fail in MatchEntry, so the
            // logged total can exceed the number of cached entries.
            totalContactCount += filteredList.Count();

            // iterate list of contact items
            foreach (var item in filteredList)
            {
                try
                {
                    // Checked before each contact. The finally below still closes and releases the
                    // current item when this returns early.
                    if (!outlookManagerRunning)
                    {
                        Log.Debug("Shutting down OutlookManager. Aborting ReadContactsFromFolder. folder = \""
                            + folder.FolderPath +"\"; ", 
                            logTag: Tag.EngOutlook);
                        return regList;
                    }

                    // An exception for one contact is logged and skipped; the rest of the folder
                    // is still read.
                    regList.Add(MatchEntry(item, folder.FolderPath));

                }
                catch (Exception ex)
                {
                    Log.Error("ReadContactsFromFolder: Exception caught looping through Outlook contacts.",
                        logTag: Tag.EngOutlook, exception: ex);
                }
                finally
                {
                    // Release object
                    try
                    {
                        // Every contact is closed with olDiscard, so no changes are saved, and its
                        // COM reference is released even when MatchEntry failed. This keeps
                        // Outlook from holding on to item references.
                        item.Close(OlInspectorClose.olDiscard);
                        if (Marshal.IsComObject(item))
                            Marshal.ReleaseComObject(item);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("ReadContactsFromFolder: Error releasing outlook object.",
                            logTag: Tag.EngOutlook, exception: ex);
                    }
                }
            }

            return regList;
        }

        /// <summary>
        /// Reads list of subfolders of folder, returns their cached entries
        /// </summary>
        /// <param name="folder">Start entries from this folder</param>
        /// <returns>Cached entries for contact items in Outlook folders starting with folder</returns>
        private IEnumerable<OutlookCacheEntry> ReadSubfolder(MAPIFolder folder)
        {
            // The folder passed in is counted, but only its subfolders' items are read. The
            // recursion goes first, so a subfolder's descendants are collected before its own
            // contacts.
            var regList = new List<OutlookCacheEntry>();

            var subFolders = folder.Folders;
            // Example: a folder with two child folders that have no children of their own adds 1
            // here, plus 1 for each child's recursive call, for 3 in total.
            folderCount++;

            try
            {
                foreach (MAPIFolder subFolder in subFolders)
                {
                    try
                    {
                        // The stop checks before and after the recursion let a shutdown end the
                        // whole tree walk within one folder of the request.
                        if (!outlookManagerRunning)
                        {
                            Log.Debug("Shutting down OutlookManager before reading subfolders.",
                                logTag: Tag.EngOutlook);
                            return regList;
                        }

                        // Recursively walk through each sub folder to find contact entries
                        if (subFolder.Name == "Recipient Cache")
                        {
                            // Skipping a folder by this exact name also skips its whole subtree;
                            // neither its contacts nor any folder below it is read.
                            continue;
                        }
                        
                        regList.AddRange(ReadSubfolder(subFolder));
                        if (!outlookManagerRunning)
                        {
                            Log.Debug("Shutting down OutlookManager after reading subfolders",
                                logTag: Tag.EngOutlook);
                            return regList;
                        }

                        Log.Debug("Processing Outlook folder [\""
                                  + (subFolder.Name) + "\"].", 
                                  logTag: Tag.EngOutlook);

                        // Only folders whose default item type is contacts have their items read;
                        // other folders are still walked for contact subfolders below them.
                        if (subFolder.DefaultItemType == OlItemType.olContactItem)
                        {
                            // Enumerate the contact folder.

                            var filteredList = subFolder.Items.OfType<ContactItem>();

                            Log.Debug($"Found [{filteredList.Count()}] entries in folder [\"{subFolder.Name}\"].",
                                logTag: Tag.EngOutlook);
                            // Same counting as in ReadContactsFromFolder: found items are added
                            // before they are processed.
                            totalContactCount += filteredList.Count();

                            // iterate list of contact items
                            foreach (var item in filteredList)
                            {
                                try
                                {
                                    if (!outlookManagerRunning)
                                    {
                                        Log.Debug("Shutting down OutlookManager. Aborting refreshCache. folder = \"" +
                                                  folder.FolderPath + "\"; ",
                                            logTag: Tag.EngOutlook);
                                        return regList;
                                    }

                                    // Each entry is tagged with the path of the subfolder it came
                                    // from, not the path of the folder where the walk started.
                                    regList.Add(MatchEntry(item, subFolder.FolderPath));
                                }
                                catch (Exception ex)
                                {
                                    Log.Error("ReadsubFolder/Inner: Exception caught looping through Outlook contacts.",
                                        logTag: Tag.EngOutlook, exception: ex);
                                }
                                finally
                                {
                                    // Release object
                                    try
                                    {
                                        // Closed with olDiscard and released for every item, even
                                        // one whose processing threw, so that Outlook does not
                                        // keep the item open.
                                        item.Close(OlInspectorClose.olDiscard);
                                        if (Marshal.IsComObject(item))
                                            Marshal.ReleaseComObject(item);
                                    }
                                    catch (Exception ex)
                                    {
                                        Log.Error("ReadsubFolder/Inner: Error releasing outlook object.",
                                            logTag: Tag.EngOutlook, exception: ex);
                                    }
                                }
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        Log.Error("ReadsubFolder/Outer: Exception caught looping through Outlook folders.",
                            logTag: Tag.EngOutlook, exception: ex);
                    }
                    finally
                    {
                        // Release object
                        try
                        {
                            if (Marshal.IsComObject(subFolder))
                                Marshal.ReleaseComObject(subFolder);
                        }
                        catch (Exception ex)
                        {
                            Log.Error("ReadsubFolder/Outer: Error releasing outlook object.",
                                logTag: Tag.EngOutlook, exception: ex);
                        }
                    }
                }
            }
            finally
            {
                // The Folders collection is released after the loop even when a stop check
                // returned early, because the return passes through this finally.
                if (subFolders != null && Marshal.IsComObject(subFolders))
                    Marshal.ReleaseComObject(subFolders);
            }

            Log.Debug("Outlook folder processing finished.",
                logTag: Tag.EngOutlook);

            return regList;
        }

        /// <summary>
        /// Search for cached entry with given number in cached outlook contacts
        /// </summary>
        /// <param name="number">Phone number in intl format: +491234567</param>
        /// <returns>Cached entry found for given number; Null otherwise</returns>
        public OutlookCacheEntry GetCachedContact(string number)
        {
            // After Dispose this returns null at once, without touching the cache or the number
            // converter.
            if (disposedValue)
                return null;

            // search for available image
            var parsedNumber =
                PhoneNumberConverter.Instance.FormatNumberForCaching(number, true);

            lock (cacheLock)
            {
                // The number is normalized first, and a blank result returns null without
                // scanning. Otherwise the first entry whose HasNumber accepts the normalized form
                // is returned, in cache order.
                return !string.IsNullOrWhiteSpace(parsedNumber)
                    ? cache.FirstOrDefault(x => x.HasNumber(parsedNumber))
                    : null;
            }
        }

        /// <summary>
        /// Search for image in cached outlook contacts with given number
        /// </summary>
        /// <param name="number">Phone number in intl format: +491234567</param>
        /// <returns>Image found for given number; Null otherwise</returns>
        public Image GetImage(string number)
        {
            if (disposedValue)
                return null;

            // Null when the manager is disposed, no entry matches or the matching entry has no
            // avatar.
            return GetCachedContact(number)?.Avatar;
        }

        /// <summary>
        /// Federated search by name
        /// </summary>
        /// <param name="name">SearchQuery.Name</param>
        /// <returns>IEnumerable with matched cached outlook entries</returns>
        public IEnumerable<OutlookCacheEntry> SearchByName(string name)
        {
            lock (cacheLock)
            {
                // Each entry is tested on its first name, last name and company name joined by
                // spaces. ToList runs the test inside the lock, so the caller gets a snapshot that
                // Stop or a cache swap cannot change.
                return cache.Where(x =>
                    $"{x.FirstName} {x.LastName} {x.CompanyName}".FindParts(name)).ToList();
            }
        }

        #region Create new contact

        /// <summary>
        /// Get folder with given path-Name from currently opened Outlook profile beginning with startfolder
        /// </summary>
        /// <param name="startFolder">Begin search at this startfolder</param>
        /// <param name="folderName">Folder-Path.</param>
        /// <returns>Folder with given path-Name</returns>
        private Microsoft.Office.Interop.Outlook.MAPIFolder GetFolderByName(Microsoft.Office.Interop.Outlook.MAPIFolder startFolder, string folderName)
        {
            // Returns null at once when the manager is not running, and also stops the search
            // part-way through when Stop is called.
            if (!outlookManagerRunning)
                return null;

            var lastFolderName = "Error reading startfolder";

            try
            {
                lastFolderName = startFolder.FolderPath;

                Log.Debug($"GetFolderByName running: startFolder=\"{lastFolderName}\"; folderName=\"{folderName}\";",
                    logTag: Tag.EngOutlook);
            
                // The whole FolderPath must equal folderName as an exact string; a bare folder
                // name matches only if it is the full path.
                if (startFolder.FolderPath == folderName)
                {
                    return startFolder;
                }

                // Tracks whether the subfolder at this level is itself the object being returned.
                // It is set only on a hit and the loop returns at once, so it never affects a
                // later subfolder.
                var subreleased = false;
                foreach (Microsoft.Office.Interop.Outlook.Folder subfolder in startFolder.Folders)
                {
                    if (!outlookManagerRunning)
                        return null;

                    try
                    {
                        try
                        {
                            var search = GetFolderByName(subfolder, folderName);
                            if (search != null)
                            {
                                // If the hit is this subfolder, it must not be released because
                                // the caller receives it. If the hit is deeper, this intermediate
                                // folder is released and the deeper object is returned.
                                subreleased = ((Microsoft.Office.Interop.Outlook.MAPIFolder)subfolder).FolderPath == search.FolderPath;
                                return search;
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Error("GetFolderByName/Inner: Exception caught looping through Outlook folders.",
                                logTag: Tag.EngOutlook, exception: ex);
                        }
                    }
                    finally
                    {
                        // Release object
                        try
                        {
                            if (!subreleased && Marshal.IsComObject(subfolder))
                                Marshal.ReleaseComObject(subfolder);
                        }
                        catch (Exception ex)
                        {
                            Log.Error("GetFolderByName/Inner: Error releasing outlook object.",
                                logTag: Tag.EngOutlook, exception: ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("GetFolderByName/Outer: Error reading Subfolders of folder \"" + lastFolderName + "\".",
                    logTag: Tag.EngOutlook, exception: ex);
            }

            // Reached when nothing matched or an error was logged; callers cannot tell the two
            // cases apart.
            return null;
        }

        /// <summary>
        /// Create a new contact in outlook and store it in normalized Contact format
        /// </summary>
        /// <param name="contact">Contact to write to outlook</param>
        internal void CreateContact(SearchResult contact)
        {
            Microsoft.Office.Interop.Outlook.Application outlook = null;
            try
            {
                // A separate Application object is created for each call and released in the
                // finally, so this does not depend on the refresh thread's session.
                outlook = new Microsoft.Office.Interop.Outlook.Application();

                var create =
                    outlook.CreateItem(OlItemType.olContactItem) as ContactItem;
                
                // Phone and fax go to the business fields and the address goes to the first e-mail
                // slot; other SearchResult data is not copied.
                create.FirstName = contact.FirstName;
                create.LastName = contact.LastName;
                create.BusinessTelephoneNumber = contact.PhoneNumber;
                create.BusinessFaxNumber = contact.FaxNumber;
                create.CompanyName = contact.CompanyName;
                create.Email1Address = contact.MailAddress;

                // save avatar image for contact
                if (contact.Avatar != null)
                {
                    // One fixed temporary file name is reused: it is deleted first so Save writes
                    // a fresh image, and the picture is attached only if the file was actually
                    // written.
                    var filename = Path.Combine(roamingFolder, "image_temp.jpg");
                    if (File.Exists(filename))
                        File.Delete(filename);

                    contact.Avatar.Save(filename);
                    if (File.Exists(filename))
                        create.AddPicture(filename);
                }

                if (create != null)
                {
                    create.Save();
                    // Display(true) opens the contact modally, so this call blocks until the user
                    // closes the window. After that, if the manager is running, RefreshCache runs
                    // on this thread so the new contact enters the cache and the event fires.
                    create.Display(true);
                    if (Marshal.IsComObject(create))
                        Marshal.ReleaseComObject(create);
                }

                // update cache
                if (outlookManagerRunning)
                    RefreshCache();
            }
            catch (Exception ex)
            {
                Log.Error("Error saving contact.",
                    logTag: Tag.EngOutlook, exception: ex);
                // The error is logged and then rethrown, so the caller still sees the failure; the
                // finally still releases the Application object.
                throw;
            }
            finally
            {
                if (outlook != null && Marshal.IsComObject(outlook))
                    Marshal.ReleaseComObject(outlook);
            }
        }

        #endregion

        #region IDisposable Support

        /// <summary>
        /// Once set, GetCachedContact and GetImage return null and RefreshThread leaves its loop at
        /// the next pass.
        /// </summary>
        private bool disposedValue;

        protected virtual void Dispose(bool disposing)
        {
            // The check makes repeated Dispose calls harmless; only the first runs Stop.
            if (!disposedValue)
            {
                if (disposing)
                {
                    Log.Debug("Disposing OutlookManager.",
                        logTag: Tag.MetaData);
                    // Stop ends the refresh loop and empties the cache before the instance is
                    // marked disposed.
                    Stop();

                    // Taken under the same static lock as Initialize, so a concurrent Initialize
                    // sees either the old flag or the reset one, never a half-updated state.
                    lock (lockobject)
                    {
                        isInitialized = false;
                    }
                }

                disposedValue = true;
            }
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
        }

        #endregion

    }
}
