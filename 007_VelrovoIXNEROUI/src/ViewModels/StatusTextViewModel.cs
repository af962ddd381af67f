/*
 * Holds a status message that notifies on every assignment, plus an Aborted flag that starts true
 * and raises no notification.
 */
using Velrovo.IXNERO.BusinessLayer.Bindings;

namespace Velrovo.IXNERO.UI.ViewModels
{
    public class StatusTextViewModel : BindableBase
    {
        private string statusText = "";

        public bool Aborted { get; set; } = true;

        public string StatusText
        {
            get { return statusText; }
            set
            {
                statusText = value;
                OnPropertyChanged(nameof(StatusText));
            }
        }
    }
}
