using System;
using Velrovo.IXNERO.BusinessLayer;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.BusinessLayer.Crown;
using Velrovo.IXNERO.UI.Command;

namespace Velrovo.IXNERO.UI.ViewModels
{
    /// <summary>
    /// Collects a phone number for call forwarding. The command is enabled only when the number
    /// formats to a non-empty calling number. Running it passes that formatted number to
    /// ISetForward and then raises SaveForward.
    /// </summary>
    public class SetForwardViewModel : BindableBase
    {
        private readonly ISetForward setForward;
        private string phoneNumber = "";

        public event EventHandler SaveForward;
        protected virtual void OnSaveForward(EventArgs e)
        {
            SaveForward?.Invoke(this, e);
        }

        public string PhoneNumber
        {
            get { return phoneNumber; }
            set
            {
                phoneNumber = value;
                // The command's enabled state is re-evaluated on every edit, before the property
                // notification goes out.
                SetForwardCommand.RaiseCanExecuteChanged();
                OnPropertyChanged(nameof(PhoneNumber));
            }
        }

        public RelayCommand SetForwardCommand { get; private set; }

        public SetForwardViewModel(ISetForward setForward)
        {
            this.setForward = setForward;

            SetForwardCommand = new RelayCommand(SetForward, CanSetForward);
        }

        private void SetForward()
        {
            // The number is formatted the same way as in CanSetForward, so an enabled command
            // always sends the value that was checked.
            setForward.ForwardPerson(PhoneNumberConverter.FormatNumberForCalling(PhoneNumber));

            OnSaveForward(EventArgs.Empty);
        }

        private bool CanSetForward()
        {
            // For example, an empty or blank entry formats to an empty result and leaves the
            // command disabled.
            return !string.IsNullOrEmpty(PhoneNumberConverter.FormatNumberForCalling(PhoneNumber));
        }
    }
}
