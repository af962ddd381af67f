using Velrovo.Platform.Toolbox;
using Velrovo.Platform.Logging;
using System.Drawing;

namespace Velrovo.Platform.SelfUpdate
{
	/// <summary>
	/// Manages viewing patch notes and welcome page.
	/// </summary>
	public class PatchNotesViewer : IDisposable
    {
        /// <summary>
        /// Always set, because both constructors assign it.
        /// </summary>
        private PatchNotesInfo patchNotesInfo;
        /// <summary>
        /// Non-null only while the form is open. It is cleared in FormClosed, so the next Show call
        /// builds a new form.
        /// </summary>
        private frmWhatsNew? whatsNewForm;
		private Icon? patchNotesIcon;

		#region IDisposable Support
		private bool disposedValue;
        #endregion

		/// <summary>
		/// Create a new viewer with the info from a patch notes update response.
		/// </summary>
		/// <param name="patchNotesInfo"></param>
		/// <param name="patchNotesIcon">An icon to show in the windows taskbar.</param>
		public PatchNotesViewer(PatchNotesInfo patchNotesInfo, Icon? patchNotesIcon = null)
		{
			// Null is rejected here because the Show methods read this object without checks.
			Validate.IsNotNull("patchNotesInfo", patchNotesInfo, ".ctor");

			this.patchNotesInfo = patchNotesInfo;
			this.patchNotesIcon = patchNotesIcon;
		}
		/// <summary>
		/// Create a new viewer with the info from a patch notes update response.
		/// </summary>
		/// <param name="version">Version of latest available version.</param>
		/// <param name="url">Full URL for patch notes.</param>
		/// <param name="patchNotesIcon">An icon to show in the windows taskbar.</param>
		public PatchNotesViewer(string version, string url, Icon? patchNotesIcon = null)
		{
			Validate.IsNotNullOrEmpty("version", version, ".ctor");
			Validate.IsNotNullOrEmpty("url", url, ".ctor");

			// This constructor only enables patch notes. WelcomePageAvailable stays false, so
			// ShowWelcomePage just raises WindowClosed.
			patchNotesInfo = new PatchNotesInfo() { PatchNotesAvailable = true, Version = version, PatchNotesUrl = url };
			this.patchNotesIcon = patchNotesIcon;
		}

		/// <summary>
		/// Event for whatsNewForm closed (by user or program).
		/// </summary>
		public event EventHandler? WindowClosed;
		/// <summary>
		/// Raised when the form closes, and also when nothing could be shown, so callers waiting
		/// for it always continue.
		/// </summary>
		protected virtual void OnWindowClosed(EventArgs e)
		{
			WindowClosed?.Invoke(this, e);
		}

		/// <summary>
		/// Show the WhatsNew SubForm with a Patch Notes page or switch to Patch Notes page, if the form is already shown.
		/// </summary>
		/// <param name="source"></param>
		public void ShowPatchNotes(PatchNotesViewStyle source)
        {
			// At most one window exists; a second call switches its page instead of opening
			// another.
			if (whatsNewForm == null)
			{
				if (patchNotesInfo.PatchNotesAvailable)
				{
					whatsNewForm = frmWhatsNew.CreateForPatchNotes(patchNotesInfo, source, patchNotesIcon);
					// Releasing the reference on close lets a later call open a fresh window.
					whatsNewForm.FormClosed += (se, ev) =>
					{
						whatsNewForm = null;
						OnWindowClosed(EventArgs.Empty);
					};
					whatsNewForm.Show();
				}
				else
				{
					// Nothing to show; close is signalled right away so the caller does not wait
					// forever.
					OnWindowClosed(EventArgs.Empty);
				}
			}
			else
			{
				whatsNewForm.SwitchToPatchNotes();
				whatsNewForm.BringToFront();
			}
        }

		/// <summary>
		/// Show the WhatsNew SubForm with a Welcome page or switch to Welcome page, if the form is already shown.
		/// </summary>
		/// <param name="source"></param>
		public void ShowWelcomePage(PatchNotesViewStyle source)
		{
			if (whatsNewForm == null)
			{
				if (patchNotesInfo.WelcomePageAvailable)
				{
					whatsNewForm = frmWhatsNew.CreateForWelcomePage(patchNotesInfo, source, patchNotesIcon);
					whatsNewForm.FormClosed += (se, ev) =>
					{
						whatsNewForm = null;
						OnWindowClosed(EventArgs.Empty);
					};
					whatsNewForm.Show();
				}
				else
				{
					OnWindowClosed(EventArgs.Empty);
				}
			}
			else
			{
				whatsNewForm.SwitchToWelcomePage();
				whatsNewForm.BringToFront();
			}
		}

		/// <summary>
		/// Closing fires FormClosed, which clears the reference and raises WindowClosed.
		/// </summary>
		public void ClosePatchNotes()
        {
            whatsNewForm?.Close();
		}

		#region IDisposable Support

		/// <summary>
		/// Repeat calls do nothing after the first.
		/// </summary>
		protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    Log.Debug(GetType().Name + " disposing.");

                    if (whatsNewForm != null)
                    {
                        // Shutdown runs before Dispose so the form can stop its own work first.
                        whatsNewForm.Shutdown();
                        whatsNewForm.Dispose();
                        whatsNewForm = null;
                    }

                    Log.Info(GetType().Name + " exiting.");
                }

                disposedValue = true;
            }
        }

        /// <summary>
        /// Code to clean up resources.
        /// </summary>
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
        }
		#endregion
	}
}
