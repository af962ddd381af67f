/*
 * Holds the fixed id, icon, text and state of one list entry, and turns each execution of its
 * ItemSelected command into a SelectionChanged event that listeners can subscribe to.
 */
using System;
using System.Drawing;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.UI.Command;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;

namespace Velrovo.IXNERO.UI.ViewModels
{
    /// <summary>
    /// The view model for MultiSelectListItem items
    /// </summary>
    public class MultiSelectListItemViewModel : BindableBase, IMultiSelectListItemViewModel
    {
        public string Id { get; }

        public bool HasState { get; }
        public bool State { get; }
        public Image? Icon { get; }
        public string Text { get; }

        public event EventHandler? SelectionChanged;
        public RelayCommand ItemSelected { get; private set; }

        public MultiSelectListItemViewModel(string id, Image? icon, string text, bool state, bool hasState)
        {
            this.Id = id;
            this.Icon = icon;
            this.Text = text;
            this.State = state;
            this.HasState = hasState;

            // Binding a control to this command routes each execution through HandleItemSelected
            // to OnSelectionChanged.
            this.ItemSelected = new RelayCommand(this.HandleItemSelected);
        }

        private void HandleItemSelected()
        { 
            this.OnSelectionChanged(EventArgs.Empty);
        }

        protected virtual void OnSelectionChanged(EventArgs e)
        {
            Log.Debug("Raising \"OnSelectionChanged\".", null, Tag.Material);
            // The debug log above is always written, but the null-conditional invoke does nothing
            // when no handler is attached.
            this.SelectionChanged?.Invoke(this, e);
        }
    }
}
