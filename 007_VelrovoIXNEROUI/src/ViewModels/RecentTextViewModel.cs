/*
 * One entry in a list of recently used texts, tied to a stored id. Its two commands do not act
 * themselves: DeleteCommand raises DeleteItem carrying the id, and EntrySelected raises
 * TextSelected carrying the text. Listeners carry out the actual deletion or use of the text.
 */
using Velrovo.IXNERO.UI.Command;
using Velrovo.Platform.Toolbox;

namespace Velrovo.IXNERO.UI.ViewModels
{
    public class RecentTextViewModel
    {
        private int dbId;

        public RelayCommand DeleteCommand { get; private set; }

        public RelayCommand EntrySelected { get; private set; }

        public string RecentText { get; private set; }

        public event ItemEventHandler<int> DeleteItem;
        protected virtual void OnDeleteItem(ItemEventArgs<int> e)
        {
            Platform.Logging.Log.Debug("Raising event \"DeleteItem\".");
            DeleteItem?.Invoke(this, e);
        }

        public event ItemEventHandler<string> TextSelected;
        protected virtual void OnTextSelected(ItemEventArgs<string> e)
        {
            Platform.Logging.Log.Debug($"Dnd-text selected. Text=\"{e.Item}\".");
            TextSelected?.Invoke(this, e);
        }

        public RecentTextViewModel(string text, int id)
        {
            DeleteCommand = new RelayCommand(DeleteEntry);
            EntrySelected = new RelayCommand(SetText);

            RecentText = text;
            dbId = id;
        }

        private void SetText()
        {
            // A plain string is passed where ItemEventArgs<string> is expected, which relies on an
            // implicit conversion from the item type.
            OnTextSelected(RecentText);
        }

        private void DeleteEntry()
        {
            OnDeleteItem(dbId);
        }
    }
}
