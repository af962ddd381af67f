/*
 * Shows a dialog for entering a status text or reusing one saved earlier. Saved texts are valid
 * DNDMESSAGE rows, loaded newest-first into RecentTexts, each wrapped in a view model whose select
 * and delete events call back into this window. Choosing or submitting a text stores it through
 * SaveText, which refreshes a matching row's timestamp instead of inserting a duplicate, then
 * clears the view model's Aborted flag and closes. Deleting erases the row and reloads the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velrovo.IXNERO.DataLayer;
using Velrovo.IXNERO.UI.ViewModels;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Logging;

namespace Velrovo.IXNERO.UI
{
    /// <summary>
    /// Interaction logic for StatusTextWindow.xaml
    /// </summary>
    public partial class StatusTextWindow : PositionSaverWindow
    {
        public StatusTextWindow()
        {
            InitializeComponent();
            StatusTextBox.Focus();

            LoadPreviousMessages();
        }

        private void LoadPreviousMessages()
        {
            // A fresh list is built on each call and assigned as ItemsSource, so reloading after a
            // delete replaces the shown items rather than appending to them.
            var recentTexts = new List<RecentTextViewModel>();
            // The query returns all valid saved texts, which are shown with the most recent
            // entry first.
            DNDMESSAGE.SelectBy(AppDb.Instance.DB, valid: 1)
                      .OrderByDescending(m => m.MODIFIED)
                      .ForEach(m =>
                      {
                          var vm = new RecentTextViewModel(m.TEXT, m.DNDMESSAGEID);
                          vm.DeleteItem += ViewModel_DeleteItem;
                          vm.TextSelected += ViewModel_TextSelected;
                          recentTexts.Add(vm);
                      });
            RecentTexts.ItemsSource = recentTexts;
        }

        void ViewModel_TextSelected(object sender, Platform.Toolbox.ItemEventArgs<string> e)
        {
            if (DataContext is StatusTextViewModel vm)
            {
                vm.StatusText = e.Item;
                SaveText();
                // Aborted is cleared only when the DataContext is a StatusTextViewModel; the
                // window closes in either case.
                vm.Aborted = false;
            }

            Close();
        }

        private void ViewModel_DeleteItem(object sender, Platform.Toolbox.ItemEventArgs<int> e)
        {
            var result = DNDMESSAGE.SelectBy(AppDb.Instance.DB, dndMessageId: e.Item, valid: 1)
                                   .FirstOrDefault()
                                   .Erase(AppDb.Instance.DB);

            // On a failed erase the error is logged and the shown list is left unchanged.
            if (!result.Success)
            {
                Log.Error($"Could not erase previous dnd message. messageId={e.Item};", null, Velrovo.UniConnect.Logging.Tag.Database, null, result.Exception);
                return;
            }

            LoadPreviousMessages();
        }

        private void Submit_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // An empty box skips the save, yet the dialog still counts as submitted because
            // Aborted is cleared below.
            if (!string.IsNullOrEmpty(StatusTextBox.Text))
            {
                SaveText();
            }

            ((StatusTextViewModel)this.DataContext).Aborted = false;
            this.Close();
        }

        private void SaveText()
        {
            var db = AppDb.Instance.DB;

            // look for a dnd message with the same text. Only insert a new one if there is none
            var prevMessage = DNDMESSAGE.SelectBy(db, text: StatusTextBox.Text, valid: 1)
                                        .FirstOrDefault();

            if (prevMessage is not null)
            {
                // Updating MODIFIED moves this text to the top of the list the next time it loads.
                prevMessage.MODIFIED = DateTime.UtcNow;
                prevMessage.Update(AppDb.Instance.DB);
                return;
            }

            prevMessage = new DNDMESSAGE
            {
                TEXT     = StatusTextBox.Text,
                CREATED  = DateTime.UtcNow,
                MODIFIED = DateTime.UtcNow
            };

            var result = prevMessage.Insert(AppDb.Instance.DB);
            // A failed insert is only logged; the callers still close the window.
            if (!result.Success)
            {
                Log.Error("Could not insert new dndMessage into database. Message=" + StatusTextBox.Text + ";", null, Velrovo.UniConnect.Logging.Tag.Database, null, result.Exception);
            }
        }

        protected override BusinessLayer.Identity FindIdentity() => new();
    }
}
