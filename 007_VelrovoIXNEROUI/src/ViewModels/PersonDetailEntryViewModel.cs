/*
 * Represents one contact entry (a number or address with its description) for display, holding
 * flags fixed when it is built and handing every command property through to the IActionButtons
 * instance it wraps. IsChatEnabled is read once from that instance in the constructor.
 * IsRecordingActive is the only property that can change later, and changing it raises no change
 * notification.
 */
using Velrovo.IXNERO.BusinessLayer;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.UI.Command;

namespace Velrovo.IXNERO.UI.ViewModels
{
    public class PersonDetailEntryViewModel : IPersonDetailEntryViewModel, IActionButtons
    {
        private readonly IEnvironmentManager environmentManager;
        private readonly IActionButtons actionButtons;
        public string NumberOrAddress { get; }
        public string Description { get; }
        public bool IsRecordingActive { get; set; }
        public bool IsCallable { get; }
        public bool IsMailable { get; }
        public bool IsChatEnabled { get; }

        /// <summary>
        /// Each command getter reads the wrapped actionButtons when it is called. The commands are
        /// therefore the same objects the wrapped instance exposes.
        /// </summary>
        public RelayCommand<string> CallCommand => actionButtons.CallCommand;
        public RelayCommand<string> VideoCallCommand => actionButtons.VideoCallCommand;
        public RelayCommand ChatCommand => actionButtons.ChatCommand;
        public RelayCommand ScreenSharingCommand => actionButtons.ScreenSharingCommand;
        public RelayCommand CrmCommand => actionButtons.CrmCommand;
        public RelayCommand OpenDetailsCommand => actionButtons.OpenDetailsCommand;
        public RelayCommand<string> CopyCommand => actionButtons.CopyCommand;
        public RelayCommand<string> OpenMailCommand => actionButtons.OpenMailCommand;

        public PersonDetailEntryViewModel(string numberOrAddress, string description, bool isRecordingActive, bool isCallable, bool isMailable, IActionButtons actionButtons, IEnvironmentManager environmentManager)
        {
            NumberOrAddress = numberOrAddress;
            Description = description;
            IsRecordingActive = isRecordingActive;
            IsCallable = isCallable;
            IsMailable = isMailable;
            // This is read from the parameter before the field is assigned, so it is a snapshot.
            // Later changes on actionButtons are not seen here.
            IsChatEnabled = actionButtons.IsChatEnabled;
            this.actionButtons = actionButtons;
            this.environmentManager = environmentManager;
        }
    }
}
