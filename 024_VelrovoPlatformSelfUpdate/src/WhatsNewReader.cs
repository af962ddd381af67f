/*
 * Checks whether a patch notes page and a welcome page exist on a server and reports both in one
 * event. LookupPatchnotes sends two requests at once, each with a language parameter. Each
 * Finished handler records its result in the shared lookupResult and sets its own flag.
 * CheckIfCompleted raises WhatsNewCheckDone once both flags are set. If starting the requests
 * throws, the event is raised at once with whatever lookupResult holds.
 */
using System;
using Velrovo.Platform.Web;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using System.Globalization;

namespace Velrovo.Platform.SelfUpdate
{
    internal class WhatsNewReader
    {
        /// <summary>
        /// Uses the language of the installed operating system UI, lowercased, for example
        /// "lang=de".
        /// </summary>
        internal static readonly string PHP_LANG_PARAM = "lang=" + CultureInfo.InstalledUICulture.TwoLetterISOLanguageName.ToLower();
        internal static readonly string WELCOME_PAGE_NAME = "welcome";
        internal static readonly string WELCOME_PAGE_FILE_NAME = WELCOME_PAGE_NAME + ".php?" + PHP_LANG_PARAM;

        private string baseUrl;
        public string Patchnotes { get; private set; } = "";
        private string versionToRetrieve;

        /// <summary>
        /// One instance per reader, filled in by both request handlers and passed to listeners.
        /// </summary>
        WhatsNewEventArgs lookupResult = new WhatsNewEventArgs();
        bool patchNotesReturned;
        bool welcomeReturned;


        public WhatsNewReader(string baseUrl, string versionToRetrieve)
        {
            this.baseUrl = baseUrl;
            this.versionToRetrieve = versionToRetrieve;
        }

        public bool WhatsNewExists { get; private set; }

        public event WhatsNewEventHandler WhatsNewCheckDone;
        protected virtual void OnWhatsNewCheckDone(WhatsNewEventArgs e)
        {
            Log.Debug("Patch notes information received: " + e.ToString() + ".");
            this.WhatsNewCheckDone?.Invoke(this, e);
        }

        /// <summary>
        /// Each handler calls this, so the event waits for whichever request finishes second.
        /// </summary>
        private void CheckIfCompleted()
        {
            if (this.patchNotesReturned && this.welcomeReturned)
            {
                this.OnWhatsNewCheckDone(this.lookupResult);
            }
        }

        private void RegisterPatchNotes(bool avail, string url)
        {
            lookupResult.PatchNotesInfo.PatchNotesAvailable = avail;
            // URLs are stored only when the request succeeded; otherwise they are left empty.
            lookupResult.PatchNotesInfo.PatchNotesUrl = avail ? url : "";
            lookupResult.PatchNotesInfo.Version = this.versionToRetrieve;

            this.patchNotesReturned = true;
            CheckIfCompleted();
        }

        private void RegisterWelcome(bool avail, string url)
        {
            lookupResult.PatchNotesInfo.WelcomePageAvailable = avail;
            lookupResult.PatchNotesInfo.WelcomePageUrl = avail ? url : "";

            this.welcomeReturned = true;
            CheckIfCompleted();
        }


        public void LookupPatchnotes()
        {

            string patchNotesUrl, welcomeUrl;

            try
            {
                Log.Info("Looking up patch notes.");

                this.patchNotesReturned = false;
                // Both flags are reset before sending, so a repeated lookup waits for two new
                // replies.
                this.welcomeReturned = false;

                // baseUrl is concatenated directly, so it must end with a separator. For example,
                // version 1.3 gives "whatsnew.php?lang=de&ver=1.3" after the base.
                patchNotesUrl = baseUrl + "whatsnew.php?" + PHP_LANG_PARAM + "&ver=" + this.versionToRetrieve;
                var requestPatchNotes = XmlWebRequest.Get(patchNotesUrl);
                requestPatchNotes.Finished += (se, ev) =>
                {
                    RegisterPatchNotes(ev.Item.Success, patchNotesUrl);
                };
                requestPatchNotes.Enqueue(-1);

                welcomeUrl = baseUrl + WELCOME_PAGE_FILE_NAME;
                var requestWelcome = XmlWebRequest.Get(welcomeUrl);
                requestWelcome.Finished += (se, ev) =>
                {
                    RegisterWelcome(ev.Item.Success, welcomeUrl);
                };
                requestWelcome.Enqueue(-1);
            }
            catch (Exception ex)
            {
                Log.Error("Exception caught while looking up the patch notes.", exception: ex);
                // Listeners are still notified when the lookup cannot start, so they don't wait
                // forever.
                this.OnWhatsNewCheckDone(this.lookupResult);
            }

        }

    }

}
