#nullable enable

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Security.Principal;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using Velrovo.Platform.Logging;
using Velrovo.Platform.SelfUpdate.ConfigFiles;
using Velrovo.Platform.Toolbox;
using Velrovo.Platform.Web;

namespace Velrovo.Platform.SelfUpdate;

/// <summary>
/// This form presents the "What's new" pages that are served at the website.
/// This form can be started either from the program menu or after updating from a previous version automaticall.
/// Use the Create.. static methods to create a new instance of a What's new form.
/// </summary>
internal partial class frmWhatsNew : Form
{
    // When web UI elements want to start external links, be sure add the url prefix here so it does not launch new instances of this form
    private static readonly List<string> INTERNAL_URLS = new()
    {
        "https://jira.vendor.example/",
        "https://confluence.vendor.example/",
        "https://bamboo.vendor.example/",
    };

    private PatchNotesInfo info;

    public static frmWhatsNew CreateForPatchNotes(PatchNotesInfo patchNotes, PatchNotesViewStyle source, Icon? patchNotesIcon = null)
    {
        // Replaces the designer's TopMost = true, so only the TopMost style keeps the window on
        // top.
        var r = new frmWhatsNew(patchNotes, patchNotes.Version, patchNotes.PatchNotesUrl) { TopMost = source == PatchNotesViewStyle.TopMost };
        // With no icon given, the designer icon stays.
        r.Icon = patchNotesIcon != null ? patchNotesIcon : r.Icon;
        return r;
    }

    public static frmWhatsNew CreateForWelcomePage(PatchNotesInfo patchNotes, PatchNotesViewStyle source, Icon? patchNotesIcon = null)
    {
        var r = new frmWhatsNew(patchNotes, patchNotes.Version, patchNotes.WelcomePageUrl) { TopMost = source == PatchNotesViewStyle.TopMost };
        r.Icon = patchNotesIcon != null ? patchNotesIcon : r.Icon;
        return r;
    }

    private string homeUrl = "";

    /// <summary>
    /// Constructor to create a What's new instance
    /// </summary>
    /// <param name="version">Version string of the current application</param>
    /// <param name="homeUrl">Url to the webpage that will be presented by this form</param>
    private frmWhatsNew(PatchNotesInfo info, string version, string homeUrl)
    {
        InitializeComponent();

        this.info = info;
        // An empty version leaves an empty title, not the designer text.
        Text = version != "" ? "Version " + version : "";
        this.homeUrl = homeUrl;

        NavigateHome();

        // Start watching the mouse position once the window is up and running
        Delayed.RunSoonest(this, 50, (_, _) => MouseWatcher(), null, Delayed.THREAD_LOOP_INFINITE);
    }

    /// <summary>
    /// Stops the repeating MouseWatcher callbacks registered for this form before it goes away.
    /// </summary>
    protected override void OnClosing(CancelEventArgs e)
    {
        Shutdown();
        base.OnClosing(e);
    }

    /// <summary>
    /// Shutdown form. Should not be used for re-use
    /// </summary>
    internal void Shutdown()
    {
        Delayed.Kill(this);
    }

    #region Thread Safe UI calls

    private void RunOnUIThread(Action code)
    {
        if (InvokeRequired)
            BeginInvoke(code);
        else
            code.Invoke();
    }

    #endregion

    public void SwitchToWelcomePage()
    {
        // Does nothing when no welcome page is available, leaving the current page shown.
        if (info.WelcomePageAvailable)
        {
            homeUrl = info.WelcomePageUrl;
            NavigateHome();
        }
    }

    public void SwitchToPatchNotes()
    {
        if (info.PatchNotesAvailable)
        {
            homeUrl = info.PatchNotesUrl;
            NavigateHome();
        }
    }

    private void NavigateHome()
    {
        try
        {
            // CoreWebView2 is null until initialization finishes, so navigation waits for it.
            // ContinueWith runs on a pool thread, hence the Invoke. homeUrl is read at that
            // moment, so a switch made before initialization ends navigates to the latest URL.
            www.EnsureCoreWebView2Async().ContinueWith(_ =>
            {
                Invoke(new Action(() =>
                {
                    www.CoreWebView2.Navigate(homeUrl);
                }));
            });
        }
        catch (Exception ex)
        {
            Log.Error("Exception caught while navigating to patch notes home.", exception: ex);
        }
    }

    /// <summary>
    /// This method is called repeatedly and delayed. All it does is to check the mouse position. 
    /// If the mouse cursor is near the form top edge, then the Home button will displayed at the top left edge to go back,
    /// when the current page was browsed to.
    /// </summary>
    private void MouseWatcher()
    {
        RunOnUIThread(() =>
        {
            try
            {
                var x = Cursor.Position.X;
                var y = Cursor.Position.Y;
                // Screen coordinates against the window bounds. With a button height of 51, the
                // button shows while the pointer is within 83 pixels below the window's top edge.
                cmdHome.Visible = x >= Left && x <= Left + Width && y >= Top && y <= Top + cmdHome.Height + 32;
            }
            catch
            {
                // catch all for the case the current window has been closed and app mouse handling is still working for some reason (e.g. WndProc messages ).
            }
        });
    }

    private void cmdHome_MouseLeave(object sender, EventArgs e)
    {
        cmdHome.Visible = false;
    }

    private void cmdHome_Click(object sender, EventArgs e)
    {
        NavigateHome();
    }

    private void www_Navigating(object sender, WebBrowserNavigatingEventArgs e)
    {
        if (INTERNAL_URLS.Any(u => e.Url.ToString().ToLower().StartsWith(u)))
        {
            e.Cancel = true;
            Process.Start(new ProcessStartInfo { FileName = e.Url.ToString(), UseShellExecute = true });
        }
    }

    /// <summary>
    /// Intercept navigation with internal urls and route them to the default browser.
    /// </summary>
    private void www_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
    {
        // The URL is lowercased before matching, so prefixes in INTERNAL_URLS must be lowercase.
        // Matches are cancelled here and opened in the default browser instead.
        if (INTERNAL_URLS.Any(u => e.Uri.ToString().ToLower().StartsWith(u)))
        {
            e.Cancel = true;
            Process.Start(new ProcessStartInfo { FileName = e.Uri.ToString(), UseShellExecute = true });
        }
    }
}
