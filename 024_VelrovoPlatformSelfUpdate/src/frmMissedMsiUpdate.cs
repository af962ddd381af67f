/*
 * Offers a manual download and install of a newer .msi when the running app cannot update itself
 * that way. ShowModal builds the form, whose constructor fills the labels from localized
 * resources. Clicking the link shows the progress panel and starts the download through the
 * download manager. DownloadCompleted receives the local file path, where an empty path means no
 * file. On success the path is kept in localMsi for the Install and Explorer buttons. The flags
 * downloadRunning and downloadCancelled connect the UI events with the download callbacks.
 */
#nullable enable

using System;
using System.Diagnostics;
using System.Resources;
using System.Windows.Forms;
using Velrovo.Platform.SelfUpdate.ConfigFiles;
using Velrovo.Platform.Toolbox;

namespace Velrovo.Platform.SelfUpdate;

/// <summary>
/// Simple form that tells the user, there s a more recent .msi version available in the webfarm, and he/she
/// needs to update manually, because an administrator is needed to perform such updates.
/// The form offers instructions for the user to update from within the form and to run the .msi from there.
/// </summary>

internal partial class frmMissedMsiUpdate : Form
{
    /// <summary>
    /// Progress and completion callbacks may arrive off the UI thread; there the work is queued
    /// with BeginInvoke without waiting, otherwise it runs at once.
    /// </summary>
    private void RunOnUIThread(Action code)
    {
        if (InvokeRequired)
            BeginInvoke(code);
        else
            code.Invoke();
    }

    private ResourceManager res;
    private LauncherConfigFile launcherConfig;
    private readonly IDownloadManager? downloadManager;

    /// <summary>
    /// Copied into ev.Cancel on each progress report, so a cancel click takes effect at the next
    /// report.
    /// </summary>
    private bool downloadCancelled = false;
    /// <summary>
    /// While true, Escape is ignored in the KeyDown handler.
    /// </summary>
    private bool downloadRunning = false;

    public static DialogResult ShowModal(string localVersion, string latestVersion, LauncherConfigFile launcherConfig)
    {
        return new frmMissedMsiUpdate(localVersion, latestVersion, launcherConfig).ShowDialog();
    }

    private frmMissedMsiUpdate(string localVersion, string latestVersion, LauncherConfigFile launcherConfig)
    {
        InitializeComponent();
        // Strings come from the resources of the current assembly and replace the designer texts
        // below.
        res = new ResourceManager("Velrovo.Platform.SelfUpdate.Properties.Resources", Velrovo.Platform.Toolbox.App.Assemblies.Current.Asm);

        this.launcherConfig = launcherConfig;
        downloadManager = Factory.CreateDownloadManager(launcherConfig);

        lblAdminUpdateHeader.Text = res.GetString("MSI_UPDATE_HEADER")!;
        // Placeholders are replaced literally, e.g. localVersion "2.1" and latestVersion "2.3"
        // turn "$LOCAL$" and "$LATEST$" into those numbers.
        lblAdminUpdateInfo.Text = res.GetString("MSI_UPDATE_INFO")!.Replace("$LOCAL$", localVersion).Replace("$LATEST$", latestVersion);
        lblAdminDownload.Text = res.GetString("MSI_UPDATE_ADMIN_DOWNLOAD");
        lblNoAdmin.Text = res.GetString("MSI_UPDATE_NO_ADMIN");

        llDownload.Text = res.GetString("MSI_UPDATE_LINK_LABEL_MASK")!.Replace("$FILE$", launcherConfig.MsiFileName);

        cmdExplorer.Text = res.GetString("MSI_DOWNLOAD_OPEN_EXPLORER");
        cmdInstall.Text = res.GetString("MSI_DOWNLOAD_START_INSTALL");
        cmdClose.Text = res.GetString("MSI_DOWNLOAD_CLOSE");
    }

    private void llDownload_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        // Flags are reset on every click so an earlier cancel does not abort a new download.
        downloadRunning = true;
        downloadCancelled = false;
        cmdOK.Visible = false;
        cmdOK.Refresh();

        progress.Value = 0;
        picCancel.Visible = true;
        picCancel.Refresh();
        panProgress.Visible = true;
        panProgress.Refresh();

        // Without a download manager there is nothing to run, so the error message is shown
        // directly.
        if (downloadManager != null)
        {
            this.Cursor = Cursors.WaitCursor;
            Delayed.RunLatest(downloadManager, 1000, (_, _) => RunOnUIThread(() =>
            {
                // The percentage is read before marshalling so the UI closure does not touch the
                // event args later.
                downloadManager.LongRunningProgress += (_, ev) =>
                {
                    int percent = ev.PercentComplete;
                    RunOnUIThread(() =>
                    {
                        progress.Value = percent;
                        progress.Refresh();
                    });
                    ev.Cancel = downloadCancelled;
                };

                // DownloadCompleted is handed over as the callback that receives the local path.
                downloadManager.DownloadMsiInstaller(DownloadCompleted);
            }), null, 1);
        }
        else
            ShowDownloadErrorMessage();
    }

    /// <summary>
    /// The success path shows the Install and Explorer buttons; a failure that was not cancelled
    /// shows the error and closes the form; a cancelled download only resets the cursor and the
    /// running flag.
    /// </summary>
    private void DownloadCompleted(string localFile)
    {
        RunOnUIThread(() =>
        {
            picCancel.Visible = false;
            picCancel.Refresh();
            cmdOK.Visible = false;
            cmdOK.Refresh();
        });

        Delayed.RunLatest(this, 500, (_, _) => RunOnUIThread(() =>
        {
            this.Cursor = Cursors.Default;
            downloadRunning = false;

            if (localFile != "")
            {
                // Fills the bar completely even if the last progress report was below the maximum.
                progress.Value = progress.Maximum;
                localMsi = localFile;
                panButtons.Visible = true;
                panButtons.Refresh();
            }
            else
            {
                if (!downloadCancelled)
                {
                    ShowDownloadErrorMessage();
                    Close();
                }
            }
        }), null, 1);
    }

    private void ShowDownloadErrorMessage()
    {
        panButtons.Visible = false;
        panButtons.Refresh();

        // Shown with this form as owner so the box stays above the TopMost dialog.
        MessageBox.Show(this, Properties.Resources.MSI_DOWNLOAD_ERROR, Properties.Resources.MSI_DOWNLOAD_ERROR_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);

        cmdOK.Visible = true;
        cmdOK.Refresh();
    }

    /// <summary>
    /// Close button clicked. Finish form with DialogResult.OK.
    /// </summary>
    private void cmdClose_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.OK;
        Close();
    }

    /// <summary>
    /// Cancel button at download progress clicked.
    /// Finish form with DialogResult.OK and cancel the download.
    /// </summary>
    private void picCancel_Click(object sender, EventArgs e)
    {
        // Setting DialogResult on a modally shown form closes it; the flag makes the running
        // download cancel at its next progress report.
        DialogResult = DialogResult.OK;
        downloadCancelled = true;
    }

    /// <summary>
    /// Callback for Key hit. Finish form with DialogResult.OK if ESC was
    /// pressed.
    /// </summary>
    private void frmMissedMsiUpdate_KeyDown(object sender, KeyEventArgs e)
    {
        if (!downloadRunning)
        {
            if (e.KeyCode == Keys.Escape)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }
    }

    private string localMsi = "";

    /// <summary>
    /// Install using the .msi, which launches the UAC gui.
    /// Finish with DialogResult.Cancel
    /// </summary>
    private void cmdInstall_Click(object sender, EventArgs e)
    {
        try
        {
            // Install ends with Cancel while every other exit uses OK, letting the caller tell
            // them apart. The file is opened with shell execution, so its associated handler
            // starts it; any exception is swallowed and the form closes regardless.
            DialogResult = DialogResult.Cancel;
            Cursor = Cursors.WaitCursor; // busy pointer
            Process.Start(new ProcessStartInfo { FileName = localMsi, UseShellExecute = true });
        }
        catch
        {
            // UAC dialog cancel or something else
        }

        Close();
    }

    private void cmdExplorer_Click(object sender, EventArgs e)
    {
        try
        {
            DialogResult = DialogResult.OK;
            Cursor = Cursors.WaitCursor;
            // "/select," with the quoted path opens the containing folder with the downloaded file
            // highlighted.
            Process.Start(new ProcessStartInfo { FileName = "explorer.exe", Arguments = @"/select,""" + localMsi + "\"", UseShellExecute = true });
        }
        catch
        {
            // nothing to do
        }

        Close();
    }
}
