using System;
using Microsoft.Win32;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Principal;
using System.Runtime.InteropServices;

namespace Velrovo.Platform.Toolbox
{
    /// <summary>
    /// Static helper class to handle the currently running application.
    /// </summary>
    public static class App
    {
        /// <summary>
        /// Parses the commandline arguments array and returns an <see cref="ArgumentList"/> object.
        /// </summary>
        /// <param name="args">The commandline arguments array you got by void Main(string[] args)</param>
        /// <param name="switchIdentifiers">The allowed argument identifiers, default are '/', '-' and '+'</param>
        /// <param name="keyValueSeparators">The key/value separators, default is '='</param>
        /// <returns>An <see cref="ArgumentList"/> object with all found arguments</returns>
        public static ArgumentList ParseCommandline(string[] args, string switchIdentifiers = "/-+", string keyValueSeparators = "=")
        {
            // A null args array is treated as an empty one, so the parser always receives a
            // non-null array.
            return new ArgumentList(CommandlineParser.Parse(args ?? new string[0], switchIdentifiers, keyValueSeparators));
        }

        /// <summary>
        /// Guards StartAppFrame against re-entry; it is a plain static flag with no locking, so it
        /// only stops nested calls on one thread reliably.
        /// </summary>
        private static bool appFrameRunning = false;

        /// <summary>
        /// Occurs just before the AppFrame is exiting
        /// </summary>
        public static event EventHandler AppFrameExiting;
        private static void OnAppFrameExiting(EventArgs e)
        {
            // The event is raised with a null sender because the class is static; a null EventArgs
            // is replaced by EventArgs.Empty so handlers never see null.
            if (AppFrameExiting != null) AppFrameExiting(null, e ?? EventArgs.Empty);
        }

        /// <summary>
        /// Starts the AppFrame so you can do something in between (e.g. initialization, message loop, cleanup).
        /// </summary>
        /// <param name="entryPoint">The method to run in AppFrame</param>
        public static void StartAppFrame(Action entryPoint)
        {
            // A nested or second concurrent call is rejected before the flag is touched, so the
            // running frame keeps its state.
            if (appFrameRunning) { throw new ApplicationException("The AppFrame is already running."); }
            try
            {
                appFrameRunning = true;
                entryPoint();
            }
            finally
            {
                // Runs in finally so exit handlers fire even when the entry point throws; the flag
                // is cleared afterwards, so a handler that calls StartAppFrame would still be
                // rejected.
                OnAppFrameExiting(EventArgs.Empty);
                appFrameRunning = false;
            }
        }

        /// <summary>
        /// Gets the name of the method or the caller parameter if set.
        /// </summary>
        /// <param name="caller">The name to output if no method was detected. Do not set this unless you are calling from a thread or anonymous method.</param>
        /// <returns>The method name</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetCurrentMethod([CallerMemberName] string caller = "")
        {
            try
            {
                // CallerMemberName fills caller at compile time, so the stack walk only runs when
                // a caller explicitly passes an empty string.
                if (!string.IsNullOrEmpty(caller)) { return caller; }
                // Frame 1 is the method that called this one; NoInlining keeps this method as its
                // own frame so the index stays correct. Any failure yields an empty string.
                return new StackTrace().GetFrame(1).GetMethod().Name;
            }
            catch { return ""; }
        }

        /// <summary>
        /// Gets the name of the class of the current method.
        /// </summary>
        /// <returns>The class name</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetCurrentClass()
        {
            try
            {
                // Frame 1 is the caller; NoInlining keeps this frame in place. A frame without a
                // declaring type, or any other failure, yields an empty string.
                return new StackTrace().GetFrame(1).GetMethod().DeclaringType.Name;
            }
            catch { return ""; }
        }

        private static RegistryKey GetStartWithWindowsKey()
        {
            // Opens the per-user Run key writable; both callers below use it directly and would
            // throw if it came back null.
            return Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
        }

        /// <summary>
        /// Sets the App to start with Windows or removes that.
        /// </summary>
        /// <param name="startWithWindows"></param>
        public static void SetStartWithWindows(bool startWithWindows)
        {
            // Entries are keyed by process name, so two executables with the same process name
            // share one Run entry.
            RegistryKey startWithWindowsKey = GetStartWithWindowsKey();

            if (startWithWindows)
            {
                // Stores the entry assembly's full path; IsStartWithWindows compares against
                // exactly this string.
                startWithWindowsKey.SetValue(AppProcess.Name, Assemblies.Exe.FullPath);
            }
            else
            {
                // Passing false means a missing value is not an error, so disabling twice is
                // harmless.
                startWithWindowsKey.DeleteValue(AppProcess.Name, false);
            }

            startWithWindowsKey.Close();
        }

        /// <summary>
        /// Determines whether the App is starting with Windows.
        /// </summary>
        /// <returns></returns>
        public static bool IsStartWithWindows()
        {
            RegistryKey startWithWindowsKey = GetStartWithWindowsKey();

            // Only an exact, case-sensitive match with the current path counts; an entry pointing
            // at a moved or renamed copy reads as false.
            bool isStarting = startWithWindowsKey.GetValue(AppProcess.Name, "").ToString() == Assemblies.Exe.FullPath;
            startWithWindowsKey.Close();
            return isStarting;
        }

        #region Assemblies

        /// <summary>
        /// All application assemblies related stuff is here.
        /// </summary>
        public static class Assemblies
        {
            private static AppAssembly exe;

            /// <summary>
            /// Gets the running executables assembly object
            /// </summary>
            public static AppAssembly Exe => exe ??= new AppAssembly(Assembly.GetEntryAssembly());

            /// <summary>
            /// Gets the calling (current) assembly where this is called.<br/>
            /// It has to be a normal (non-linq, non-anonymous) method though to be detected correctly!
            /// </summary>
            public static AppAssembly Current => new AppAssembly(Assembly.GetCallingAssembly());

            /// <summary>
            /// Determines whether the specified assembly file is loaded. Only works with loaded (referenced) assemblies. Use <see cref="LoadAssemblyOrGetLoaded"/> to load the assembly yourself.
            /// </summary>
            /// <param name="fileName">Full filename or just the name only (name must be unique in both cases)</param>
            /// <returns></returns>
            public static bool IsAssemblyLoaded(string fileName)
            {
                // A name with no directory part is matched against file names only, otherwise
                // against full paths, case-insensitively. Dynamic assemblies are skipped because
                // they have no file location.
                bool fullpath = Path.GetDirectoryName(fileName) != "";

                return AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).Any(a => string.Equals(fullpath ? ((AppAssembly)a).FullPath : ((AppAssembly)a).Filename, fileName, StringComparison.OrdinalIgnoreCase));
            }

            /// <summary>
            /// Loads the specified assembly file if not already loaded.<br/>
            /// Otherwise returns the previously loaded assembly with LoadFile().
            /// </summary>
            /// <param name="fileName">Full filename</param>
            /// <returns></returns>
            public static AppAssembly LoadAssemblyOrGetLoaded(string fileName)
            {
                // Matches by full path, so only an assembly loaded from this very file is reused.
                return (AppAssembly)(AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).FirstOrDefault(a => string.Equals(((AppAssembly)a).FullPath, Path.GetFullPath(fileName), StringComparison.OrdinalIgnoreCase)) ??
                    Assembly.LoadFile(fileName));
            }

            /// <summary>
            /// Gets all possible assembly files
            /// </summary>
            /// <param name="fileNameOrMask">A filename with wildcards, a full path or just a path (ends with '\' or '/' or is empty)</param>
            /// <param name="caller">The reflected calling assembly</param>
            /// <returns>An enumerable of filenames (full path) collected from disk if existing</returns>
            private static IEnumerable<string> GetFiles(string fileNameOrMask, AppAssembly caller)
            {
                // Only .dll and .exe files count as candidates, compared case-insensitively.
                Func<string, bool> IsDllOrExe = fileName => (fileName.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) || fileName.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)) == true;

                string folder = caller.Folder;

                // nur den ordner(pfad) -> *.*
                if (fileNameOrMask == "")
                {
                    // An empty mask becomes the caller's own file name with its extension replaced
                    // by ".*"; for example "Tools.dll" becomes "Tools.*".
                    fileNameOrMask = caller.Filename;
                    if (IsDllOrExe(fileNameOrMask)) { fileNameOrMask = fileNameOrMask.Substring(0, fileNameOrMask.Length - 4); }
                    fileNameOrMask += ".*";
                }
                else
                {
                    // dateinamen mit / oder mit \ -> original
                    // dateinamen ohne / oder \ -> im exe-ordner
                    string path = Path.GetDirectoryName(fileNameOrMask);
                    // A mask with a directory part searches that directory; a bare name searches
                    // the caller's folder.
                    if (path != "") { folder = path; }
                    fileNameOrMask = Path.GetFileName(fileNameOrMask);
                    if (fileNameOrMask == "") { fileNameOrMask = "*.*"; }

                    // A name with no wildcard and no .dll/.exe extension is widened to any
                    // extension, e.g. "plugin" becomes "plugin.*".
                    if (!fileNameOrMask.Contains("*") && !IsDllOrExe(fileNameOrMask)) { fileNameOrMask += ".*"; }
                }

                // ausschließen: diese DLL (die hier aufgerufen wird)
                return Directory.GetFiles(folder, fileNameOrMask).Where(s => (s != caller.FullPath) && IsDllOrExe(s));
            }

            private static IEnumerable<ReflectedAssembly> Find(string fileNameOrMask, AppAssembly caller, Predicate<Type> constraint)
            {
                // Results are collected eagerly, so every candidate file is loaded and scanned
                // before the method returns.
                List<ReflectedAssembly> rv = new List<ReflectedAssembly>();

                // assemblydateien
                GetFiles(fileNameOrMask, caller).ForEach(s =>
                {
                    try
                    {
                        // The loaded assembly is wrapped as a new ReflectedAssembly on each call,
                        // so MatchingTypes belongs to this search only.
                        ReflectedAssembly tmpAssembly = (ReflectedAssembly)LoadAssemblyOrGetLoaded(s).Asm;
                        // GetTypes throws when some types cannot be loaded; the catch below then
                        // drops the whole file rather than returning a partial list.
                        tmpAssembly.MatchingTypes = tmpAssembly.Asm.GetTypes().Where(t => constraint(t)).ToList();
                        // Assemblies with no matching type are left out, so every returned entry
                        // has at least one type.
                        if (tmpAssembly.MatchingTypes.Any()) { rv.Add(tmpAssembly); }
                    }
                    catch { } // uninteressante assemblydateien ohne Fehler überspringen
                        });

                return rv;
            }

            /// <summary>
            /// Possible search folders for assemblies
            /// </summary>
            public enum FindLocation
            {
                AssemblyFolder,
                AssemblyCodeBase
            }

            private static string GetLocationFolder(AppAssembly caller, FindLocation findLocation)
            {
                switch (findLocation)
                {
                    case FindLocation.AssemblyFolder: return caller.Folder;
                    case FindLocation.AssemblyCodeBase: return caller.CodeBaseFolder;
                    // Unknown enum values give an empty folder, so the search path becomes just
                    // the separator plus the mask.
                    default: return "";
                }
            }

            /// <summary>
            /// Finds and reflects assemblies which implement a certain interface where caller is at the specified location
            /// </summary>
            /// <param name="interfaceName">The interface name. The correct full name with namespace.Class is needed.</param>
            /// <param name="fileMask">A filename (ex. "database_*.dll") or a full path if not in the same folder as the caller (after the location)</param>
            /// <param name="findLocation">The searchfolder</param>
            /// <returns>All assemblies and their types that were found</returns>
            public static IEnumerable<ReflectedAssembly> FindByInterface(string interfaceName, FindLocation findLocation, string fileMask = "")
            {
                // GetCallingAssembly is read in the public method itself so the assembly that
                // called FindByInterface is recorded, not this library.
                AppAssembly caller = (AppAssembly)Assembly.GetCallingAssembly();
                // Folder already ends with a separator, so the joined path holds a doubled
                // backslash, which the file system tolerates.
                return Find(GetLocationFolder(caller, findLocation) + "\\" + fileMask, caller, type => type.GetInterface(interfaceName) != null);
            }

            /// <summary>
            /// Finds and reflects assemblies which implement a certain interface where caller is in the same folder or a single file or a filemask with absolute path is known
            /// </summary>
            /// <param name="interfaceName">The interface name. The correct full name with namespace.Class is needed.</param>
            /// <param name="fileNameOrMask">A filename (ex. "database_*.dll") or full path name. Can be empty to only search for *.dll or *.exe files in the same folder as the calling assembly.</param>
            /// <returns>All assemblies and their types that were found</returns>
            public static IEnumerable<ReflectedAssembly> FindByInterface(string interfaceName, string fileNameOrMask = "")
            {
                // The constraint matches any type that implements the named interface;
                // GetInterface needs the interface's full name to find it.
                return Find(fileNameOrMask, (AppAssembly)Assembly.GetCallingAssembly(), type => type.GetInterface(interfaceName) != null);
            }

            /// <summary>
            /// Finds and reflects assemblies which contain a type with a certain base (the type that is sub classed) where caller is at the specified location
            /// </summary>
            /// <param name="baseType">The base of the type</param>
            /// <param name="findLocation">The searchfolder</param>
            /// <param name="fileMask">A filename (ex. "database_*.dll") or a full path if not in the same folder as the caller (after the location)</param>
            /// <returns>All assemblies and their types that were found</returns>
            public static IEnumerable<ReflectedAssembly> FindByType(Type baseType, FindLocation findLocation, string fileMask = "")
            {
                AppAssembly caller = (AppAssembly)Assembly.GetCallingAssembly();
                // IsSubclassOf matches derived types only, so baseType itself is never a match.
                return Find(GetLocationFolder(caller, findLocation) + "\\" + fileMask, caller, type => type.IsSubclassOf(baseType));
            }

            /// <summary>
            /// Finds and reflects assemblies which contains a type with a certain base (the type that is subclassed) where caller is in the same folder or a single file or a filemask with absolute path is known
            /// </summary>
            /// <param name="baseType">The base of the type</param>
            /// <param name="fileNameOrMask">A filename (ex. "database_*.dll") or full path name. Can be empty to only search for *.dll or *.exe files in the same folder as the calling assembly.</param>
            /// <returns>All assemblies and their types that were found</returns>
            public static IEnumerable<ReflectedAssembly> FindByType(Type baseType, string fileNameOrMask = "")
            {
                // The caller's own file is excluded by GetFiles, so types in the calling assembly
                // are not found.
                return Find(fileNameOrMask, (AppAssembly)Assembly.GetCallingAssembly(), type => type.IsSubclassOf(baseType));
            }

            /// <summary>
            /// Finds and reflects assemblies which contain a type by name where caller is at the specified location
            /// </summary>
            /// <param name="fullTypeName">The full name of the type (namespace.Type)</param>
            /// <param name="findLocation">The searchfolder</param>
            /// <param name="fileMask">A filename (ex. "database_*.dll") or a full path if not in the same folder as the caller (after the location)</param>
            /// <returns></returns>
            public static IEnumerable<ReflectedAssembly> FindByType(string fullTypeName, FindLocation findLocation, string fileMask = "")
            {
                AppAssembly caller = (AppAssembly)Assembly.GetCallingAssembly();
                // Matches on exact, case-sensitive full type names.
                return Find(GetLocationFolder(caller, findLocation) + "\\" + fileMask, caller, type => type.FullName == fullTypeName);
            }

            /// <summary>
            /// Finds and reflects assemblies which contains a type with a certain base (the type that is subclassed) where caller is in the same folder or a single file or a filemask with absolute path is known
            /// </summary>
            /// <param name="fullTypeName">The full name of the type (namespace.Type)</param>
            /// <param name="fileNameOrMask">A filename (ex. "database_*.dll") or full path name. Can be empty to only search for *.dll or *.exe files in the same folder as the calling assembly.</param>
            /// <returns>All assemblies and their types that were found</returns>
            public static IEnumerable<ReflectedAssembly> FindByType(string fullTypeName, string fileNameOrMask = "")
            {
                return Find(fileNameOrMask, (AppAssembly)Assembly.GetCallingAssembly(), type => type.FullName == fullTypeName);
            }
        }

        #endregion

        #region Computer

        /// <summary>
        /// Retrieves information about the current computer
        /// </summary>
        public static class Computer
        {
            #region Member

            /// <summary>
            /// Not cached: every property that uses HostEntry performs a fresh DNS lookup.
            /// </summary>
            private static IPHostEntry HostEntry => Dns.GetHostEntry(Name);

            /// <summary>
            /// Gets the hostname of the computer.
            /// </summary>
            public static string Name => Dns.GetHostName();

            /// <summary>
            /// Gets the DnsName, retrieved from active directory on domain, otherwise returns from <see cref="App.Computer.Name"/>
            /// </summary>
            public static string FullName => HostEntry.HostName;

            /// <summary>
            /// Gets the local IPv4 addresses.
            /// </summary>
            public static IPAddress[] LocalIPv4Addresses => HostEntry.AddressList.Where(a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork).ToArray();

            /// <summary>
            /// Gets the local IPv6 addresses.
            /// </summary>
            public static IPAddress[] LocalIPv6Addresses => HostEntry.AddressList.Where(a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6).ToArray();

            #endregion

            #region OS Member

            /// <summary>
            /// Operating system (Windows) member class
            /// </summary>
            public static class OS
            {
                #region Member

                /// <summary>
                /// An empty string marks "not yet read"; a registry value that is itself empty is
                /// therefore re-read on every access.
                /// </summary>
                private static string productName = "";
                private static string releaseName = "";

                /// <summary>
                /// Gets the name of the operating system running on this computer.
                /// </summary>
                public static string ProductName
                {
                    get
                    {
                        if (productName == "")
                        {
                            try
                            {
                                // A missing key yields null here, which the null check then hands
                                // back as a null product name.
                                productName = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName", "")?.ToString();
                            }
                            catch { productName = "unknown"; }
                        }
                        return productName;
                    }
                }

                /// <summary>
                /// Gets the release version of the operating system (e.g. 2009)
                /// </summary>
                public static string Release
                {
                    get
                    {
                        if (releaseName == "")
                        {
                            try
                            {
                                // Unlike ProductName there is no null check, so a missing key
                                // throws and the catch stores "unknown".
                                releaseName = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ReleaseId", "").ToString();
                            }
                            catch { releaseName = "unknown"; }
                        }
                        return releaseName;
                    }
                }

                /// <summary>
                /// Gets the product name and release version of the operating system.
                /// </summary>
                public static string VersionString => ProductName + " (" + Release + ")";

                #endregion
            }

            #endregion
        }

        #endregion

        #region User

        /// <summary>
        /// User related informations
        /// </summary>
        public static class User
        {
            #region Member

            /// <summary>
            /// Gets the username for the current logged on thread
            /// </summary>
            public static string Name => Environment.UserName;

            /// <summary>
            /// Gets the name of the associated domain name of the current user of the operating system
            /// </summary>
            public static string Domain => Environment.UserDomainName;

            /// <summary>
            /// The SID is resolved once and cached; after a failed lookup sidAvailable stays false
            /// and later calls return null without retrying.
            /// </summary>
            private static SecurityIdentifier sid = null;
            private static bool sidAvailable = true;

            /// <summary>
            /// Gets the Security ID (SID) for the current user.
            /// </summary>
            public static SecurityIdentifier Sid
            {
                get
                {
                    if (sidAvailable)
                    {
                        if (sid == null)
                        {
                            try
                            {
                                // Translates the plain user name, without its domain, to a SID.
                                sid = (SecurityIdentifier)new NTAccount(Name).Translate(typeof(SecurityIdentifier));
                            }
                            catch { sidAvailable = false; }
                        }

                        return sid;
                    }
                    else
                        return null;
                }
            }

            /// <summary>
            /// Gets the Security ID (SID) for the current user.
            /// </summary>
            public static string SidString => Sid?.ToString() ?? "";

            #endregion
        }

        #endregion

        #region Locale

        /// <summary>
        /// Settings for the current locale
        /// </summary>
        public static class Locale
        {
            #region Member

            /// <summary>
            /// Gets the decimal point string for decimal numbers.
            /// </summary>
            public static string DecimalPoint => CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

            /// <summary>
            /// Gets the grouping string for large decimal numbers.
            /// </summary>
            public static string DecimalGroupSeperator => CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;

            /// <summary>
            /// Gets the currency symbol. (language specific)
            /// </summary>
            public static string CurrencySymbol => CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol;

            /// <summary>
            /// Gets the separator string for dates.
            /// </summary>
            public static string DateSeperator => CultureInfo.CurrentCulture.DateTimeFormat.DateSeparator;

            /// <summary>
            /// Gets the separator string for times.
            /// </summary>
            public static string TimeSeperator => CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;

            #endregion
        }

        #endregion

        #region AppProcess

        /// <summary>
        /// Methods for the process (instance) of the application.
        /// </summary>
        public static class AppProcess
        {
            /// <summary>
            /// Gets the application name (ProcessName)
            /// </summary>
            public static string Name => Process.GetCurrentProcess().ProcessName;

            /// <summary>
            /// Checks and returns whether the application is already running in another instance.
            /// </summary>
            /// <param name="currentUserOnly">Only check if other instances are running by the same user the application is running by</param>
            /// <returns></returns>
            public static bool IsAlreadyRunning(bool currentUserOnly = false)
            {
                // The current process is one of the instances, so more than one means another copy
                // is running.
                return GetRunningInstances(currentUserOnly).Length > 1;
            }

            /// <summary>
            /// Gets the running instances of the application
            /// </summary>
            /// <param name="currentUserOnly">Only get running instances started by the current user</param>
            /// <returns></returns>
            public static Process[] GetRunningInstances(bool currentUserOnly = false)
            {
                if (currentUserOnly)
                {
                    // Compares session IDs, so "current user" means the same logon session, not
                    // the same account.
                    int mySession = Process.GetCurrentProcess().SessionId;
                    // Process objects from GetProcesses are not disposed here.
                    return Process.GetProcesses().Where(p => (p.SessionId == mySession) && (p.ProcessName == Process.GetCurrentProcess().ProcessName)).ToArray();
                }
                else
                {
                    return Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
                }
            }

            /// <summary>
            /// Brings the last window of the application to the front.
            /// </summary>
            /// <param name="processName">The name of the application to get the window to front. If empty, the current application.</param>
            public static void BringToFront(string processName = "")
            {
                // An empty name means the current application.
                if (processName == "") { processName = Process.GetCurrentProcess().ProcessName; }

                Process[] instance = Process.GetProcessesByName(processName);
                // Only windows in the caller's session are considered, since other sessions'
                // windows cannot be brought forward here.
                int mySession = Process.GetCurrentProcess().SessionId;

                foreach (Process thatInstance in instance)
                {
                    // Skips the current process unless it is the only instance, so a second copy
                    // activates the first one.
                    if ((instance.Length == 1) || (thatInstance.Id != Process.GetCurrentProcess().Id))
                    {
                        if (thatInstance.SessionId == mySession)
                        {
                            // A process without a main window gives a zero handle.
                            nint windowHandle = thatInstance.MainWindowHandle;

                            // wiederherstellen wenn minimiert (icon)
                            if (NativeMethods.IsIconic(windowHandle) != 0)
                            {
                                // A minimised window is restored before activation; failure to
                                // restore throws.
                                if (NativeMethods.OpenIcon(windowHandle) == 0) { throw new Exception("Error restoring window from icon - OpenIcon() returned false (zero)."); }
                            }

                            // vordergrund holen
                            if (NativeMethods.SetForegroundWindow(windowHandle) == 0) { throw new Exception("Error restoring window from icon - SetForegroundWindow() returned false (zero)."); }
                            // Stops after the first matching instance; when none matches, nothing
                            // happens.
                            return;
                        }
                    }
                }
            }

            /// <summary>
            /// Exits the application immediately
            /// </summary>
            public static void Suicide() { Process.GetCurrentProcess().Kill(); }
        }

        #endregion

        #region Console

        /// <summary>
        /// Enhanced console methods
        /// </summary>
        public static class Console
        {
            /// <summary>
            /// Writes a text to the console in the specified color
            /// </summary>
            /// <param name="color">The foreground color to use</param>
            /// <param name="text">The text to write</param>
            public static void WriteIn(ConsoleColor color, string text)
            {
                // The previous colour is restored afterwards; an exception thrown by Write would
                // leave the new colour set.
                ConsoleColor storedColor = System.Console.ForegroundColor;
                System.Console.ForegroundColor = color;
                System.Console.Write(text);
                System.Console.ForegroundColor = storedColor;
            }

            /// <summary>
            /// Writes a text to the console in the specified color, appending a new line on the end
            /// </summary>
            /// <param name="color">The foreground color to use</param>
            /// <param name="text">The text to write</param>
            public static void WriteLineIn(ConsoleColor color, string text)
            {
                ConsoleColor storedColor = System.Console.ForegroundColor;
                System.Console.ForegroundColor = color;
                System.Console.WriteLine(text);
                System.Console.ForegroundColor = storedColor;
            }
        }

        #endregion

        /// <summary>
        /// All three user32 functions return a Win32 BOOL, so zero means false or failure.
        /// </summary>
        private static class NativeMethods
        {
            [DllImport("user32")]
            public static extern int SetForegroundWindow(nint hwnd);

            [DllImport("user32")]
            public static extern int IsIconic(nint hwnd);

            [DllImport("user32")]
            public static extern int OpenIcon(nint hwnd);
        }
    }
}
