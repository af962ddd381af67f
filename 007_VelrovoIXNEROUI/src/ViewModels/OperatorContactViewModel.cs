/*
 * Presents one contact in the operator's contact list and offers commands to call, forward, copy,
 * mail, open details or CRM, and toggle favorite. The contact is built either from a team member
 * or from a search result. Both public constructors chain to a private one that stores the
 * services and creates the commands, then fill the display lines, avatar and detail entries. Only
 * team-member contacts follow presence: the presence-change handler re-reads the presence state
 * and status message for the member's PersonId. The stored phone number is the target for both
 * ForwardCall overloads.
 */
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection.Metadata;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Velrovo.IXNERO.BusinessLayer;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.Net.Services.PresenceService;
using Velrovo.Net.Services.TeamServices;
using Velrovo.UniConnect.SearchEngine;
using Velrovo.Net.Services.TeamServices;
using Velrovo.IXNERO.UI.Command;
using Velrovo.IXNERO.UI.Properties;
using Velrovo.IXNERO.Resources.Properties;

namespace Velrovo.IXNERO.UI.ViewModels;

public class OperatorContactViewModel : PersonDisplayViewModel, IActionButtons, ITeamMemberViewModel
{
    private readonly TeamMember? teamMember;

    private readonly IPresenceService presenceService;

    private readonly ITeamService teamService;

    private readonly ICallService callService;

    private readonly IWindowControl windowControl;
    private readonly ICrmService crmService;       

    private string statusText = "";

    private bool isFavorite;

    private string phoneNumber = "";

    /// <summary>
    /// Detail rows for the contact, one per number or address, filled only by the constructors and
    /// exposed through PersonContactViewModels.
    /// </summary>
    private List<PersonDetailEntryViewModel> personContactViewModels { get; init; } = new List<PersonDetailEntryViewModel>();

    public bool IsFavorite { get => isFavorite; set {
            // Raises the change only when the value actually differs, so setting the same value
            // does nothing.
            if (value != isFavorite)
            {
                isFavorite = value;
                OnPropertyChanged(nameof(IsFavorite));
            }
        } }

    public bool IsChatEnabled
    {
        get
        {
            return false;
        }
    }

    public bool IsManual
    {
        get
        {
            // True for search-result contacts, which have no team member, and for team members
            // without a PersonId.
            return !(teamMember?.PersonId.HasValue ?? false);
        }
    }

    public string StatusText { get => statusText; set { statusText = value; OnPropertyChanged(nameof(StatusText)); } }

    /// <summary>
    /// Offline, Unknown and Unavailable count as not available, and every other presence state
    /// counts as available.
    /// </summary>
    public bool IsAvailable => Presence != PresenceState.Offline && Presence != PresenceState.Unknown && Presence != PresenceState.Unavailable;

    /// <summary>
    /// Set to true only by the team-member constructor, so search-result contacts keep false.
    /// </summary>
    public bool IsStarVisible { get; private set; }

    public RelayCommand ToggleFavoriteCommand { get; private set; }

    public RelayCommand<string> CallCommand { get; private set; }

    public List<ICallInfoViewModel> CallList { get; init; } = new List<ICallInfoViewModel>();

    public RelayCommand OpenInfoCommand { get; private set; }
    public RelayCommand<string> VideoCallCommand { get; private set; }

    public RelayCommand ChatCommand { get; private set; }

    public RelayCommand ScreenSharingCommand { get; private set; }

    public RelayCommand CrmCommand { get; private set; }

    public RelayCommand OpenDetailsCommand { get; private set; }

    public RelayCommand<string> CopyCommand { get; private set; }

    public RelayCommand<string> OpenMailCommand { get; private set; }

    public List<PersonDetailEntryViewModel> PersonContactViewModels => personContactViewModels;
    public List<string> DepartmentList { get; set; } = new List<string>();

    private OperatorContactViewModel(IPresenceService presenceService, ITeamService teamService, ICallService callService, IWindowControl windowControl, IEnvironmentManager environmentManager,  ICrmService crmService)
    {       
        this.presenceService = presenceService;
        this.teamService = teamService;
        this.callService = callService;
        this.windowControl = windowControl;
        this.crmService = crmService;

        ToggleFavoriteCommand = new RelayCommand(ToggleFavorite);
        CallCommand = new RelayCommand<string>(MakeCall);
        OpenInfoCommand = new RelayCommand(OpenInfo);
        // Chat and screen sharing get a can-execute that returns false, so bound controls stay
        // disabled and the empty actions never run.
        ChatCommand = new RelayCommand(() => { }, () => false);
        CrmCommand = new RelayCommand(OpenCrm, CanOpenCrm);
        ScreenSharingCommand = new RelayCommand(() => { }, () => false);
        CopyCommand = new RelayCommand<string>(CopyNumber);
        OpenMailCommand = new RelayCommand<string>(OpenMail);
    }

    public OperatorContactViewModel(TeamMember teamMember, IAvatarCache<string> avatarCache, IPresenceService presenceService, ITeamService teamService, ICallService callService, IWindowControl windowControl, IEnvironmentManager environmentManager,  ICrmService crmService) : this(presenceService, teamService, callService, windowControl, environmentManager, crmService)
    {
        this.teamMember = teamMember;
        this.CrownId = teamMember.PersonId;
        DisplayName = teamMember.FirstName + " " + teamMember.LastName;
        if (teamMember.Numbers.Any())
        {
            // The internal number is preferred; otherwise the key of the first Numbers entry is
            // used. For example, an empty InternalNumber with a first key of "123" gives "123" for
            // both the display line and the forwarding number.
            DisplayLine2 = string.IsNullOrEmpty(teamMember.InternalNumber) ? teamMember.Numbers.First().Key : teamMember.InternalNumber;
            this.phoneNumber = string.IsNullOrEmpty(teamMember.InternalNumber) ? teamMember.Numbers.First().Key : teamMember.InternalNumber;
        }

        // Group names are joined with "; ", so "Sales" and "Support" give "Sales; Support". Each
        // name is also added to DepartmentList.
        var departments = "";
        foreach (var department in teamMember.GroupNames)
        {
            if (string.IsNullOrEmpty(departments)) departments = department;
            else departments = $"{departments}; {department}";

            DepartmentList.Add(department);
        }

        DisplayLine3 = departments;

        if (!string.IsNullOrWhiteSpace(teamMember.RemoteAvatarId))
        {
            // Without a remote avatar id, Avatar is left unset.
            this.Avatar = avatarCache.Cache(teamMember.RemoteAvatarId, teamMember.Avatar);
        }

        this.presenceService.PresenceChanged += PresenceService_PresenceChanged;

        // Presence can only be queried by PersonId, so members without one get the default state.
        if (teamMember.PersonId.HasValue)
        {
            Presence = ToPresenceState(presenceService.GetPresenceStates(teamMember.PersonId.Value));
        }
        else
        {
            Presence = default;
        }

        IsStarVisible = true;

        foreach (var i in teamMember.Numbers)
        {
            // Each Numbers entry maps the number (Key) to a description template (Value).
            // Placeholders such as "<mobile>" are swapped for localized labels.
            var descr = i.Value
            .Replace("<phone>", Resources.Properties.Resources.PhoneNumber)
            .Replace("<mobile>", Resources.Properties.Resources.MobileNumber)
            .Replace("<fax>", Resources.Properties.Resources.FaxNumber)
            .Replace("<mail>", Resources.Properties.Resources.EmailAddress)
            .Replace("<int>", Resources.Properties.Resources.InternalNumber)
            .Replace("<ext>", Resources.Properties.Resources.ExternalNumber);

            personContactViewModels.Add(new PersonDetailEntryViewModel(PhoneNumberConverter.FormatNumberForDisplay(i.Key), descr, IsRecordingActive, true, false, this, environmentManager));
        }

        foreach (var mail in teamMember.Mail)
        {
            // Mail entries take the localized e-mail label as their description and pass false as
            // the recording flag.
            personContactViewModels.Add(new PersonDetailEntryViewModel(mail, Resources.Properties.Resources.EmailAddress, false, false, true, this, environmentManager));
        }
    }

    public OperatorContactViewModel(ISearchResult searchResult, IPresenceService presenceService, ITeamService teamService, ICallService callService, IWindowControl windowControl, IEnvironmentManager environmentManager, ICrmService crmService) : this(presenceService, teamService, callService, windowControl, environmentManager, crmService)
    {        
        DisplayName = searchResult.FirstName + " " + searchResult.LastName;
        DisplayLine2 = searchResult.PhoneNumber;
        phoneNumber = searchResult.PhoneNumber;
        DisplayLine3 = searchResult.CompanyName;
        var converter = new Converters.ImageToBitmapImageConverter();
        Avatar = (System.Windows.Media.Imaging.BitmapImage?)converter.Convert(searchResult.Avatar, typeof(System.Drawing.Image), null, System.Globalization.CultureInfo.InvariantCulture);

        foreach (var i in searchResult.ContactSources)
        {
            // Each source is read as "label:value". Splitting on every colon means only the text
            // between the first and second colon becomes the value, so "<mobile>:555" yields the
            // mobile label and "555".
            var split = i.Split(':');
            var descr = split[0]
            .Replace("<phone>", Resources.Properties.Resources.PhoneNumber)
            .Replace("<mobile>", Resources.Properties.Resources.MobileNumber)
            .Replace("<fax>", Resources.Properties.Resources.FaxNumber)
            .Replace("<mail>", Resources.Properties.Resources.EmailAddress)
            .Replace("<int>", Resources.Properties.Resources.InternalNumber)
            .Replace("<ext>", Resources.Properties.Resources.ExternalNumber);

            // The flags are chosen by comparing the already localized label. The fourth argument
            // is true unless the label is e-mail or fax, and the fifth is true only for e-mail.
            personContactViewModels.Add(new PersonDetailEntryViewModel(PhoneNumberConverter.FormatNumberForDisplay(split[1]), descr, IsRecordingActive, descr != Resources.Properties.Resources.EmailAddress && descr != Resources.Properties.Resources.FaxNumber, descr == Resources.Properties.Resources.EmailAddress, this, environmentManager));
        }
    }

    private void MakeCall(string phoneNumber)
    {
        // The returned task is discarded, so the command returns without waiting for the call to
        // be set up.
        _ = this.callService.InitiateCall(phoneNumber);
    }

    internal void ForwardCall(OperatorRingingCallItemViewModel ringingCall)
    {
        // The ringing call is forwarded by its id to this contact's stored phone number, not to
        // any number picked in the view.
        _ = this.callService.AutoCallForward(ringingCall.CallId, this.phoneNumber);
    }

     internal void ForwardCall(OperatorActiveCallViewModel activeCall)
    {
        // An active call is forwarded through its own call object rather than through the call
        // service.
        activeCall.PhoneCall.Forward(this.phoneNumber);
    }

    private void ToggleFavorite()
    {
        if (this.teamMember != null)
        {
            // Sends the current IsFavorite value. Search-result contacts have no team member, so
            // nothing is sent for them.
            _ = this.teamService.SetFavoriteStateAsync(this.teamMember, IsFavorite);
        }
    }

    private void OpenInfo()
    {
        windowControl.OpenPersonDetailWindow(this);
    }

    private void CopyNumber(string number)
    {
        string numberToCopy = "";

        try
        {
            // An empty or whitespace argument falls back to DisplayLine2, formatted for calling.
            // Any exception, including a clipboard failure, is swallowed and the command has no
            // effect.
            if (string.IsNullOrWhiteSpace(number))
                numberToCopy = PhoneNumberConverter.FormatNumberForCalling(DisplayLine2);
            else
                numberToCopy = number;
            System.Windows.Clipboard.SetDataObject(numberToCopy);
        }
        catch (Exception)
        {
        }
    }

    private void OpenMail(string address)
    {
        // Runs on the thread pool so the shell launch does not block the UI thread.
        // UseShellExecute hands the mailto URI to the system's default mail handler, and launch
        // failures are ignored.
        Task.Run(() =>
       {
           try
           {
               Process.Start(new ProcessStartInfo
               {
                   FileName = $"mailto:{address}",
                   UseShellExecute = true,
               });
           }
           catch (Exception)
           {
           }
       });
    }

    private bool CanOpenCrm()
    {
        lock (this.lockObject)
        {
            // Enabled only for team members with a CRM tag, so it is never enabled for
            // search-result contacts. It reads under the same lock that OpenCrm takes.
            return !string.IsNullOrEmpty(teamMember?.CrmTag);
        }
    }

    private void OpenCrm()
    {
        lock (this.lockObject)
        {
            this.crmService.OpenCrm(teamMember?.CrmTag);
        }
    }

    /// <summary>
    /// The event arguments are ignored. On any presence change, this contact's state and status
    /// message are re-read from the service.
    /// </summary>
    private void PresenceService_PresenceChanged(object? sender, PresenceEventArgs e)
    {
        if (this.teamMember != null)
        {
            if (teamMember.PersonId.HasValue)
            {
                Presence = ToPresenceState(presenceService.GetPresenceStates(teamMember.PersonId.Value));

                // IsAvailable is derived from Presence, so it is raised explicitly after Presence
                // changes.
                OnPropertyChanged(nameof(IsAvailable));
                StatusText = presenceService.GetStatusMessage(teamMember.PersonId.Value);
            }
        }     
    }
}
