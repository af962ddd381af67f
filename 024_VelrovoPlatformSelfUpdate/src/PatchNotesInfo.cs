namespace Velrovo.Platform.SelfUpdate
{
    /// <summary>
    /// Holds information about available Patch notes
    /// </summary>
    public class PatchNotesInfo
    {
        /// <summary>
        /// Url to download the html document for patch notes.
        /// </summary>
        public string PatchNotesUrl { get; internal set; } = "";
        /// <summary>
        /// Version of latest available version (typically the patch notes version).
        /// </summary>
        public string Version { get; internal set; } = "";
        /// <summary>
        /// Whether the file with patch notes is available.
        /// </summary>
        public bool PatchNotesAvailable { get; internal set; }
        /// <summary>
        /// Url to download the html document for welcome page up to this patch.
        /// </summary>
        public string WelcomePageUrl { get; internal set; } = "";
        /// <summary>
        /// Whether the file with the welcome page is available.
        /// </summary>
        public bool WelcomePageAvailable { get; internal set; }

        /// <summary>
        /// Create a new PatchNotesInfo object.
        /// </summary>
        internal PatchNotesInfo() 
        { 
        }

        /// <summary>
        /// String representation.
        /// </summary>
        public override string ToString()
        {
            // Used for logging only; nothing here is validated. URLs and the version are wrapped
            // in quotes so blank or space-padded values stay visible.
            return $"{GetType().Name}: patchNotesAvailable={this.PatchNotesAvailable}; latestVersion=\"{this.Version}\"; patchNotesUrl=\"{this.PatchNotesUrl}\"; welcomeAvailable={this.WelcomePageAvailable}; welcomePageUrl=\"{this.WelcomePageUrl}\";";
        }
    }
}
