/*
 * Event data built from a VersionComparer that tells listeners whether and to what version they
 * can update. UpdateAvailable is also true when an MSI update was missed. LatestVersionOnServer
 * can then be newer than LatestUsableVersion, the highest version reachable without installing a
 * newer MSI. Values are copied at construction and are read-only afterwards.
 */
using System;

namespace Velrovo.Platform.SelfUpdate
{
    public class UpdateInformationEventArgs : EventArgs
    {
        internal UpdateInformationEventArgs(VersionComparer comparer, bool interactive = false)
        {
            // For example, when the local and usable versions are equal but the server lists a
            // newer version that needs an MSI, UserHasMissedMsiUpdate still makes this true.
            this.UpdateAvailable = comparer.UpdateAvailable || comparer.UserHasMissedMsiUpdate;
            this.LatestUsableVersion = comparer.LatestUsableVersion;
            this.LatestVersionOnServer = comparer.LatestVersion;
            this.Interactive = interactive;
            this.IsEligibleForAlpha = comparer.IsEligibleForAlpha;
            this.MsiUpdateRequired = comparer.UserHasMissedMsiUpdate;
        }

        public bool Interactive { get; private set; }
        public bool UpdateAvailable { get; private set; }
        public bool MsiUpdateRequired { get; private set; }
        public string LatestVersionOnServer { get; private set; }
        public string LatestUsableVersion { get; private set; }
        public bool IsEligibleForAlpha { get; private set; }

        public override string ToString()
        {
            return $"{this.GetType().Name}: interactive={this.Interactive}; updateAvailable={this.UpdateAvailable}; latestVersion=\"{this.LatestVersionOnServer}\"; latestUsableVersion=\"{this.LatestUsableVersion}\"; eligibleForAlpha={this.IsEligibleForAlpha};";
        }
    }
}
