/*
 * Works out, from the local config, launcher config and remote version file, which version this
 * installation should move to and where to download it. The constructor does all the work. It
 * reads the installed version and picks the alpha or production latest version, applying a
 * per-domain override to production. It then walks the server's version list to find how far the
 * user can go without a newer MSI and builds the download path for that version. The results are
 * exposed as read-only strings, with flags derived from them.
 */
using System.Linq;
using Velrovo.Platform.Logging;
using Velrovo.Platform.SelfUpdate.ConfigFiles;

namespace Velrovo.Platform.SelfUpdate
{
    internal class VersionComparer
    {
        private LauncherConfigFile launcherConfig;
        private LocalConfigFile localConfig;
        private RemoteVersionFile remoteConfig;
        private FileSystemManager fm;

        /// <summary>
        /// Empty when no download is needed; UpdateAvailable is derived from this.
        /// </summary>
        public string PatchFilename { get; private set; } = "";
        public string LocalVersion { get; private set; } = "";
        public string LatestVersion { get; private set; } = "";
        public string LatestUsableVersion { get; private set; } = "";
        public string MsiFilename { get; private set; } = "";

        public VersionComparer(LocalConfigFile localConfig, LauncherConfigFile launcherConfig, RemoteVersionFile remoteConfig)
        {
            this.localConfig = localConfig;
            this.launcherConfig = launcherConfig;
            this.remoteConfig = remoteConfig;

            this.fm = new FileSystemManager(launcherConfig);

            PerformVersionCompare();
        }

        public bool UpdateAvailable
        {
            // True whenever PerformVersionCompare built a download path, which happens when the
            // usable version differs from the local one or the executable to launch is missing.
            get { return this.PatchFilename != ""; }
        }

        /// <summary>
        /// True when the server's latest version is out of reach because an intermediate version
        /// needs an MSI newer than the installed launcher.
        /// </summary>
        public bool UserHasMissedMsiUpdate
        {
            get { return this.LatestUsableVersion != this.LatestVersion; }
        }

        public bool IsAlphaInformationComplete
        {
            // Alpha checks need both the last known user and the last known domain;
            // whitespace-only values count as missing.
            get { return !(string.IsNullOrWhiteSpace(this.localConfig.LastKnownUser) || string.IsNullOrWhiteSpace(this.localConfig.LastKnownDomain)); }
        }

        public bool IsEligibleForAlpha
        {
            get
            {
                if (IsAlphaInformationComplete)
                {
                    // Server alpha user names are lowercased before the membership test. A null
                    // remote config yields false.
                    return remoteConfig?.AlphaUsers.Select(s => s.ToLower()).Contains(localConfig.AlphaUsername) ?? false;
                }
                else
                {
                    return false;
                }
            }
        }


        /// <summary>
        /// Returns the version pinned for the user's domain, or latestVersion when no rule applies.
        /// The last known domain is tried first, then the launcher config's domain.
        /// </summary>
        string GetLatestDomainVersionForUser(string latestVersion)
        {
            // find domain

            string domainToTest;
            if (localConfig.LastKnownDomain != "")
            {
                domainToTest = localConfig.LastKnownDomain;
            }
            else
            {
                domainToTest = launcherConfig.Domain;
            }


            if (domainToTest != "")
            {

                // Takes the first Domains entry that begins with the lowercased domain. For
                // example, with domain "Corp" the entry "corp = 2.1.0" matches and yields "2.1.0".
                // An entry without '=' changes nothing.
                var domainRules = remoteConfig.Domains.FirstOrDefault(s => s.StartsWith(domainToTest.ToLower())) ?? "";
                if (domainRules != "")
                {
                    if (domainRules.Contains("="))
                    {
                        var domainOverride = domainRules.Split('=')[1].Trim();
                        return domainOverride;
                    }
                }
            }

            return latestVersion;

        }

        void PerformVersionCompare()
        {

            // Reads the version installed for the executable named in the remote file, and
            // compares it with the server versions below.
            this.LocalVersion = fm.GetInstalledLocalVersion(remoteConfig.ExeName);
            Log.Info("Local version is \"" + LocalVersion + "\".");

            // Alpha applies only if the user opted in locally and is also listed by the server.
            bool alpha = this.localConfig.IsUsingAlpha && this.IsEligibleForAlpha;

            var lastKnownUser = localConfig.LastKnownUser + "@" + localConfig.LastKnownDomain;
            if (lastKnownUser.Trim() == "@")
            {
                lastKnownUser = "";
            }
            if (lastKnownUser == "")
            {
                Log.Info("No last known user in local config. Assuming first start.");
            }
            else
            {
                Log.Info("Last known user is \"" + lastKnownUser + "\".");
            }

            var domainToTest = this.localConfig.LastKnownDomain != "" ? this.localConfig.LastKnownDomain : this.launcherConfig.Domain;
            Log.Info("Testing for alpha eligibility on domain \"" + domainToTest + "\".");
            Log.Info("User is " + (alpha ? "" : "not") + " participating in the alpha program.");

            // This value may be replaced by a domain override below and then capped by
            // FindLatestUsableVersion.
            this.LatestVersion = alpha ? remoteConfig.AlphaVersion : remoteConfig.ProductionVersion;
            
            Log.Info("Latest version from server is \"" + LatestVersion + "\".");

            // get version specific to user's domain (only for production releases)
            if (!alpha)
            {
                string usersVersion = GetLatestDomainVersionForUser(this.LatestVersion);
                if (usersVersion != this.LatestVersion)
                {
                    Log.Info($"Domain restrictions apply. Domain \"{localConfig.LastKnownDomain}\" gets version \"{usersVersion}\".");
                    this.LatestVersion = usersVersion;
                }
            }

            this.LatestUsableVersion = FindLatestUsableVersion(!alpha);

            if (this.LatestUsableVersion != this.LatestVersion)
            {
                Log.Warn($"User missed at least one .msi update. Latest verison on server is \"{LatestVersion}\", but user can only upgrade to \"{LatestUsableVersion}\".");
            }

            // No download when the local version already equals the usable version and its
            // executable exists. Otherwise the path for the usable version is built, so a missing
            // executable forces a re-download of the current version.
            this.PatchFilename = this.LocalVersion == this.LatestUsableVersion && (fm.LocalExeToLaunchExists(remoteConfig.ExeName)) ? "" : this.BuildFullDownloadFilename(alpha, this.LatestUsableVersion);

        }


        /// <summary>
        /// Walks the server versions in ascending order, limited to the chosen channel and to
        /// versions up to LatestVersion. Versions below the local one are skipped. From the local
        /// version on, each version without an MSI requirement is taken. An MSI version is taken
        /// only if the launcher version is at least that version; otherwise the walk stops there.
        /// For example, with local 1.2, launcher 1.3 and versions 1.1, 1.3, 1.4 (MSI) and 1.5, the
        /// result is 1.3.
        /// </summary>
        string FindLatestUsableVersion(bool releaseChannel)
        {

            string launcherVersion = this.launcherConfig.LauncherVersion;

            bool currentVersionFound = false;
            string latestUsableVersion = this.LocalVersion;
            // releaseChannel is true for production; alpha passes false, so only non-release
            // entries are considered.
            foreach (var v in remoteConfig.ServerVersions.Where(v => v.Release == releaseChannel && v.IsLessThanOrEqualTo(this.LatestVersion)).OrderBy(v => v))
            {
                if (!currentVersionFound)
                {
                    currentVersionFound = v.IsGreaterThanOrEqualTo(LocalVersion);
                }

                if (currentVersionFound)
                {

                    if (!v.RequiresMsi)
                    {
                        // we always take versions not requiring MSI updates.
                        latestUsableVersion = v.Version;
                    }
                    else
                    {

                        if (v.IsLessThanOrEqualTo(launcherVersion))
                        {
                            // if we do need an msi update, we can only take this version if its msi version is also installed.
                            latestUsableVersion = v.Version;
                        }
                        else
                        {
                            // finally stop if we found a version that we cannot upgrade to.
                            break;
                        }
                    }
                }
            }

            // If no listed version is at or above the local one, the list cannot bound the
            // upgrade, so the latest version is used as is.
            if (!currentVersionFound)
            {
                latestUsableVersion = this.LatestVersion;
            }

            return latestUsableVersion;
        }

        string BuildFullDownloadFilename(bool alpha, string version)
        {

            // UNC sources are joined with backslashes and others with forward slashes; each part
            // gets a trailing separator only if it lacks one.
            string slash = launcherConfig.IsUNCSource ? @"\" : @"/";

            string downloadSource = launcherConfig.DownloadSource;
            if (!downloadSource.EndsWith(slash))
            {
                downloadSource += slash;
            }

            string downloadFolder = alpha ? remoteConfig.AlphaDownloadRoot : remoteConfig.ProductionDownloadRoot;
            if (!downloadFolder.EndsWith(slash))
            {
                downloadFolder += slash;
            }

            string artifactPattern = alpha ? remoteConfig.AlphaArtifactPattern : remoteConfig.ProductionArtifactPattern;
            // "$V$" in the artifact pattern is replaced by the version. For example, source "src",
            // root "prod" and pattern "app-$V$.zip" with version 1.3 give "src/prod/app-1.3.zip".
            artifactPattern = artifactPattern.Replace("$V$", version);

            return downloadSource + downloadFolder + artifactPattern;
        }
    }
}
