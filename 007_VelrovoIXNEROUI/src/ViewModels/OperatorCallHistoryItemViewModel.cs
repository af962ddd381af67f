/*
 * Wraps one call history entry for display and adds two commands for the remote party. The
 * constructor copies the entry's fields once, so later changes to the entry are not seen here.
 * Only ShowHeader raises a change notification. It also sets presence to hidden on the person
 * objects it is given. Both commands do nothing when there is no remote person.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velrovo.IXNERO.BusinessLayer;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.UI.Command;
using static Velrovo.IXNERO.Resources.Const;

namespace Velrovo.IXNERO.UI.ViewModels
{
    public class OperatorCallHistoryItemViewModel : BindableBase
    {
        #region Interface
        public bool ShowHeader
        {
            get { return showHeader; }
            set { showHeader = value; OnPropertyChanged("ShowHeader"); }
        }
        #endregion
        public DateTime StartTimeTS { get; private set; }
        public RelayCommand CallCommand { get; private set; }
        public RelayCommand OpenCrmCommand { get; private set; }
        public List<IPerson> CallContacts { get; private set; }
        public IPerson RemotePerson { get; private set; }
        public string AllNames { get; private set; }
        public bool HasNotes { get; private set; }
        public int CallDuration { get; private set; }
        public string RouteName { get; private set; }
        public bool IsIncoming { get; private set; }
        public bool IsMissed { get; set; }
        public string CrownCallId { get; private set; }

        private bool showHeader;
        private readonly ICallService callService;
        private readonly IThirdPartyConnector _thirdPartyConnector;

        public OperatorCallHistoryItemViewModel(ICallHistoryEntry callHistoryEntry, ICallService callService, IThirdPartyConnector thirdPartyConnector)
        {
            this.callService = callService;
            _thirdPartyConnector = thirdPartyConnector;
            CallCommand = new RelayCommand(MakeCall);
            OpenCrmCommand = new RelayCommand(OpenCrm);

            // Copies the fields one time. Afterwards only ShowHeader and IsMissed can be changed,
            // and only ShowHeader tells the view that it changed.
            ShowHeader = callHistoryEntry.ShowHeader;
            StartTimeTS = callHistoryEntry.StartTimeTS;
            CallContacts = callHistoryEntry.CallContacts;
            RemotePerson = callHistoryEntry.RemotePerson;
            AllNames = callHistoryEntry.AllNames;
            HasNotes = callHistoryEntry.HasNotes;
            CallDuration = callHistoryEntry.CallDuration;
            RouteName = callHistoryEntry.RouteName;
            IsIncoming = callHistoryEntry.IsIncoming;
            IsMissed = callHistoryEntry.IsMissed;
            CrownCallId = callHistoryEntry.CrownCallId;

            // The person objects come straight from the history entry, so hiding presence here
            // also hides it for anything else that holds these objects.
            if (RemotePerson != null)
            {
                RemotePerson.HidePresence = true;
            }
            // Every contact is hidden the same way as the remote person. CallContacts must not be
            // null at this point.
            CallContacts.ForEach(c => c.HidePresence = true);
        }

        private void OpenCrm()
        {
            if (RemotePerson == null)
                return;
            // Uses the first contact source that starts with the Zoho tag. This check does not
            // depend on the CRM check below, so a person with sources for both systems opens both.
            var zohoUrl = RemotePerson.ContactSources.FirstOrDefault(c => c.StartsWith(Strings.Zoho.ZOHO_TAG));
            if (!string.IsNullOrEmpty(zohoUrl))
            {
                _thirdPartyConnector.OpenZoho(zohoUrl);
            }
            // Also runs when a Zoho link was already opened. Only the first source that starts
            // with the CRM tag is used.
            var crmUrl = RemotePerson.ContactSources.FirstOrDefault(c => c.StartsWith(Strings.Crm.CRM_TAG));
            if (!string.IsNullOrEmpty(crmUrl))
            {
                _thirdPartyConnector.OpenCrm(crmUrl);
            }
        }

        private void MakeCall()
        {
            if (RemotePerson == null)
                return;
            // Calls the number held in the remote person's DisplayLine2 and passes false as the
            // second argument.
            callService.InitiateCall(RemotePerson.DisplayLine2, false);
        }
    }
}
