/*
 * Presents one team member as a row in a tree, with a context menu, action buttons and a detail
 * window. UpdateUI copies the member's data into display properties and rebuilds the contact
 * entries, the phone number list and the default number. The commands created in the constructor,
 * their CanExecute checks and GetContextMenu read those values back. Calls, chat, screen sharing,
 * CRM, reminders and forwarding are passed on to the injected services. Shared member data is read
 * and replaced under lockObject.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Velrovo.Net.Services.TeamServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Velrovo.Platform.Logging;
using Velrovo.IXNERO.BusinessLayer;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.BusinessLayer.Crown;
using Velrovo.IXNERO.Resources.Properties;
using Velrovo.IXNERO.UI.Command;
using Velrovo.IXNERO.UI.Controls;
using Velrovo.IXNERO.UI.Properties;

namespace Velrovo.IXNERO.UI.ViewModels;

/// <summary>
///     ViewModel for a team member
/// </summary>
public class TeamMemberViewModel : PersonDisplayViewModel, ITreeNode, IActionButtons, ITeamMemberViewModel
{
    /// <summary>
    /// Backing value for IsFavorite. It starts from the constructor argument and is flipped only by
    /// ToggleFavorite.
    /// </summary>
    private bool isFavorite;

    private readonly ITeamService teamService;
    /// <summary>
    /// Replaced by UpdateUI under lockObject, so readers of its members take the same lock.
    /// </summary>
    private TeamMember teamMember;
    private readonly ICallService callService;
    private readonly IChatService chatService;
    private readonly IScreenSharingService screenSharingService;
    private readonly IEnvironmentManager environmentManager;
    private readonly IWindowControl windowControl;
    private readonly ICallRecordingDetection callRecordingDetection;
    private readonly ICallHistory callHistory;
    private readonly ICrmService crmService;
    private readonly IUserSettings userSettings;
    private readonly IRouteHandling routeHandling;
    private readonly ISetForward setForward;
    /// <summary>
    /// Rebuilt from scratch on every GetContextMenu call.
    /// </summary>
    private ContextMenu contextMenu;
    /// <summary>
    /// The one open edit window for a manual favourite, or null. It is cleared when the window
    /// closes.
    /// </summary>
    private ManualFavourite manualFavourite;
    /// <summary>
    /// Kept so SetFavoriteHeader can relabel the item after a toggle. It is assigned in
    /// GetContextMenu.
    /// </summary>
    private MenuItem FavoriteMenuItem;
    private readonly IAvatarCache<string> avatarCache;

    public TeamMemberViewModel(TeamMember teamMember, bool isFavorite, ITeamService teamService, ICallService callService, IChatService chatService, IScreenSharingService screenSharingService, IEnvironmentManager environmentManager, IWindowControl windowControl, ICallRecordingDetection callRecordingDetection, ICallHistory callHistory, ICrmService crmService, IAvatarCache<string> avatarCache, IUserSettings userSettings, IRouteHandling routeHandling, ISetForward setForward)
    {
        this.teamMember = teamMember;
        this.teamService = teamService;
        this.callService = callService;
        this.chatService = chatService;
        this.screenSharingService = screenSharingService;
        this.environmentManager = environmentManager;
        this.windowControl = windowControl;
        this.isFavorite = isFavorite;

        this.callRecordingDetection = callRecordingDetection;
        this.callHistory = callHistory;
        this.crmService = crmService;
        this.avatarCache = avatarCache;
        this.userSettings = userSettings;
        this.routeHandling = routeHandling;
        this.setForward = setForward;

        // CrownId is nullable; a null PersonId marks a manual favourite, as ToggleFavorite and
        // GetContextMenu test.
        CrownId = teamMember.PersonId;
        JID = teamMember.Jid;

        // Runs before the commands exist, so UpdateUI and the number helpers it calls must not
        // touch any command.
        UpdateUI(teamMember, isFavorite);
        CallCommand = new RelayCommand<string>(MakeCall, CanMakeCall);
        VideoCallCommand = new RelayCommand<string>(MakeVideoCall, CanMakeVideoCall);
        ChatCommand = new RelayCommand(OpenChat, CanOpenChat);
        ScreenSharingCommand = new RelayCommand(InviteScreenSharing, CanInviteScreenSharing);
        CrmCommand = new RelayCommand(OpenCrm, CanOpenCrm);
        OpenDetailsCommand = new RelayCommand(OpenDetails);
        PickupCallCommand = new RelayCommand(PickupCall, CanPickupCall);
        CopyCommand = new RelayCommand<string>(CopyNumber);
        ToggleFavoriteCommand = new RelayCommand(ToggleFavorite);
        OpenMailCommand = new RelayCommand<string>(OpenMail);
        CallReminderCommand = new RelayCommand(ToggleCallReminder, CanToggleCallReminder);
        EditManualFavouriteCommand = new RelayCommand(EditManualFavourite);
        SetForwardCommand = new RelayCommand(SetForward);
    }

    /// <summary>
    /// The node has no children: it always reports collapsed and ignores attempts to expand it.
    /// </summary>
    public bool IsExpanded
    {
        get { return false; }
        set { }
    }

    public bool IsFavorite
    {
        get { return isFavorite; }
        set
        {
            isFavorite = value;
            OnPropertyChanged("IsFavorite");
        }
    }

    /// <summary>
    ///     Returns if the current settings allow chat.
    /// </summary>
    public bool IsChatEnabled => userSettings.IsChatEnabled;

    /// <summary>
    /// Hands out a snapshot so callers can enumerate while GetPhoneNumbers clears and refills the
    /// underlying list.
    /// </summary>
    public List<PersonDetailEntryViewModel> PersonContactViewModels
    {
        get
        {
            lock (lockObject)
            {
                // return copy
                return new List<PersonDetailEntryViewModel>(personContactViewModels);
            }
        }
    }

    /// <summary>
    /// Filled by OpenDetails. Writers lock on the list itself rather than on lockObject.
    /// </summary>
    public List<ICallInfoViewModel> CallList { get; } = new List<ICallInfoViewModel>();

    public RelayCommand<string> CallCommand { get; private set; }
    public RelayCommand<string> VideoCallCommand { get; private set; }
    public RelayCommand ChatCommand { get; private set; }
    public RelayCommand ScreenSharingCommand { get; private set; }
    public RelayCommand CrmCommand { get; private set; }
    public RelayCommand OpenDetailsCommand { get; private set; }
    public RelayCommand PickupCallCommand { get; private set; }
    public RelayCommand<string> CopyCommand { get; private set; }
    public RelayCommand ToggleFavoriteCommand { get; private set; }
    public RelayCommand<string> OpenMailCommand { get; private set; }
    public RelayCommand CallReminderCommand { get; private set; }
    public RelayCommand EditManualFavouriteCommand { get; private set; }
    public RelayCommand SetForwardCommand { get; private set; }

    private List<PersonDetailEntryViewModel> personContactViewModels = new List<PersonDetailEntryViewModel>();
    /// <summary>
    /// Empty means the member has no phone number. UpdateUI then falls back to mail or chat for the
    /// second line.
    /// </summary>
    private string defaultNumber = "";
    /// <summary>
    /// Raw number keys, in enumeration order, used by OpenDetails to look up call history.
    /// </summary>
    private readonly List<string> phoneNumbers = new List<string>();

    /// <summary>
    /// Replaces the member and recomputes the second display line. Priority is default phone
    /// number, then first mail address, then the chat address. If none exist, DisplayLine2 and
    /// Line2Image keep their previous values.
    /// </summary>
    public void UpdateUI(TeamMember teamMember, bool isFavorite)
    {
        lock (lockObject)
        {
            this.teamMember = teamMember;
        }

        DrawStar = isFavorite;

        // Trim drops the separating space when a part is empty, e.g. "Anna" and "" give "Anna".
        DisplayName = (teamMember.FirstName + " " + teamMember.LastName).Trim();

        // Must run before the check below, because it resets and recomputes defaultNumber.
        GetPhoneNumbers();

        // if there is no phone number, use the first mail address or the chat address as default information
        if (string.IsNullOrEmpty(defaultNumber))
        {
            if (teamMember.Mail.Any())
            {
                DisplayLine2 = teamMember.Mail.First();
                Line2Image = Resources.Properties.Resources.ic_email;
            }
            else if (!string.IsNullOrEmpty(teamMember.ChatId))
            {
                DisplayLine2 = $"{teamMember.ChatId}@{teamMember.ChatDomain}";
                Line2Image = Resources.Properties.Resources.chat_blue;
            }
        }
        else
        {
            DisplayLine2 = defaultNumber;
            Line2Image = Resources.Properties.Resources.ic_phone;
        }
    }

    /// <summary>
    ///     Gets and updates the current CallRecording state for all phone numbers. Changes will be announced via INotifyPropertyChange
    /// </summary>
    public void UpdateRecordingInfo()
    {
        lock (lockObject)
        {
            // The default number's state drives the row's own flag; each callable entry gets its
            // own lookup below.
            IsRecordingActive = callRecordingDetection.HasNumberRecording(defaultNumber);

            // PersonContactViewModels returns a copy, so this loop does not enumerate the list
            // GetPhoneNumbers mutates.
            foreach (PersonDetailEntryViewModel viewModel in PersonContactViewModels.Where(p => p.IsCallable))
            {
                viewModel.IsRecordingActive = callRecordingDetection.HasNumberRecording(viewModel.NumberOrAddress);
            }
        }
    }

    /// <summary>
    ///     Reevaluates the enabled state of the action buttons.
    /// </summary>
    public void ReevaluateButtonEnabledState()
    {
        // Lets bound buttons re-query their CanExecute after presence, settings or member data
        // change.
        CallCommand.RaiseCanExecuteChanged();
        VideoCallCommand.RaiseCanExecuteChanged();
        ChatCommand.RaiseCanExecuteChanged();
        ScreenSharingCommand.RaiseCanExecuteChanged();

        CallReminderCommand.RaiseCanExecuteChanged();

        CrmCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Rebuilds the contact entries, the number list and the default number together under one
    /// lock, so no reader sees them half updated. Phone entries come first, then mail entries.
    /// </summary>
    private void GetPhoneNumbers()
    {
        lock (lockObject)
        {
            personContactViewModels.Clear();

            phoneNumbers.Clear();
            defaultNumber = "";

            foreach (KeyValuePair<string, string> number in teamMember.Numbers)
            {
                // Number values are descriptions holding placeholders that become localized
                // labels, e.g. "<mobile>" becomes the MobileNumber resource text. Unknown text
                // passes through unchanged.
                string description = number.Value
                    .Replace("<phone>", Resources.Properties.Resources.PhoneNumber)
                    .Replace("<mobile>", Resources.Properties.Resources.MobileNumber)
                    .Replace("<fax>", Resources.Properties.Resources.FaxNumber)
                    .Replace("<mail>", Resources.Properties.Resources.EmailAddress)
                    .Replace("<int>", Resources.Properties.Resources.InternalNumber)
                    .Replace("<ext>", Resources.Properties.Resources.ExternalNumber);

                // The entry shows the number formatted for display. The raw key goes into
                // phoneNumbers for history lookups and as the default number.
                personContactViewModels.Add(new PersonDetailEntryViewModel(PhoneNumberConverter.FormatNumberForDisplay(number.Key), description, IsRecordingActive, true, false, this, environmentManager));

                AddPhoneNumber(number.Key);
            }

            foreach (string mail in teamMember.Mail)
            {
                personContactViewModels.Add(new PersonDetailEntryViewModel(mail, Resources.Properties.Resources.EmailAddress, false, false, true, this, environmentManager));
            }

        }
    }

    /// <summary>
    /// The first non-blank number added after a reset becomes defaultNumber. The order of
    /// teamMember.Numbers therefore decides the default.
    /// </summary>
    private void AddPhoneNumber(string number)
    {
        lock (lockObject)
        {
            phoneNumbers.Add(number);
        }

        if (string.IsNullOrWhiteSpace(defaultNumber))
            defaultNumber = number;
    }

    /// <summary>
    /// Builds a new menu each time it is opened. Items that use a Command re-check CanExecute on
    /// their own. Headers and the Call submenu's enabled state are fixed when the menu is built.
    /// </summary>
    internal ContextMenu GetContextMenu()
    {
        lock (lockObject)
        {
            Style contextMenuStyle = Application.Current.FindResource("ContextMenuStyle") as Style;
            Style menuItemStyle = Application.Current.FindResource("MenuItemStyle") as Style;

            contextMenu = new ContextMenu { Style = contextMenuStyle };

            // Stored so a later toggle can relabel this item without rebuilding the menu.
            FavoriteMenuItem = new MenuItem { Icon = new BrandableIcon(Resources.Properties.Resources.Star), Style = menuItemStyle, Command = ToggleFavoriteCommand };
            SetFavoriteHeader();
            contextMenu.Items.Add(FavoriteMenuItem);

            // Only manual favourites, which have no PersonId, can be edited.
            if (teamMember.PersonId == null)
                contextMenu.Items.Add(new MenuItem
                {
                    Header = Properties.Resources.EditFavourite,
                    Icon = new BrandableIcon(Resources.Properties.Resources.Star),
                    Style = menuItemStyle,
                    Command = EditManualFavouriteCommand
                });

            // The Call entry is a submenu. Its children, one per number, are added at the end of
            // this method, and it is disabled when no call to the default number is possible.
            MenuItem subMenuItem = new MenuItem
            {
                Header = Properties.Resources.Call,
                Icon = new BrandableIcon(Resources.Properties.Resources.phone),
                Style = menuItemStyle,
                IsEnabled = CanMakeCall(defaultNumber)
            };

            contextMenu.Items.Add(subMenuItem);

            // Forwarding is offered only when redirects are allowed and exactly one route exists.
            if (userSettings.AllowRedirect
                && routeHandling.GetRoutes().Count == 1)
            {
                contextMenu.Items.Add(new MenuItem
                {
                    Header = Properties.Resources.SetForward,
                    Icon = new BrandableIcon(Resources.Properties.Resources.forward_arrow),
                    Style = menuItemStyle,
                    Command = SetForwardCommand
                });
            }

            if (userSettings.IsChatEnabled)
            {
                contextMenu.Items.Add(new MenuItem
                {
                    Header = Properties.Resources.OpenChat,
                    Icon = new BrandableIcon(Resources.Properties.Resources.chat_team),
                    Style = menuItemStyle,
                    Command = ChatCommand
                });
            }

            string screenSharingTitle = Properties.Resources.DesktopSharing;

            // The screen-sharing item keeps the same command but is labelled for the active mode.
            if (screenSharingService.ScreenSharingMode == ScreenSharingType.Zoom)
            {
                screenSharingTitle = Properties.Resources.ZoomSession;
            }

            contextMenu.Items.Add(new MenuItem
            {
                Header = screenSharingTitle,
                // desktopsharing_active is brandable
                Icon = new BrandableIcon(Resources.Properties.Resources.desktopsharing_active),
                Style = menuItemStyle,
                Command = ScreenSharingCommand
            });

            contextMenu.Items.Add(new MenuItem
            {
                Header = Properties.Resources.OpenDetails,
                Icon = new BrandableIcon(Resources.Properties.Resources.info),
                Style = menuItemStyle,
                Command = OpenDetailsCommand
            });

            contextMenu.Items.Add(new Separator());

            contextMenu.Items.Add(new MenuItem
            {
                Header = Properties.Resources.PickUp,
                Icon = new BrandableIcon(Resources.Properties.Resources.answer),
                Style = menuItemStyle,
                Command = PickupCallCommand
            });

            // Reminders are keyed by CrownId, so manual favourites get no reminder item. The
            // header shows add or remove depending on the current state.
            if (CrownId.HasValue)
            {
                contextMenu.Items.Add(new MenuItem
                {
                    Header = callService.HasCallReminder(CrownId.Value) ? Properties.Resources.RemoveCallReminder : Properties.Resources.CallReminder,
                    Icon = new BrandableIcon(Resources.Properties.Resources.callback),
                    Style = menuItemStyle,
                    Command = CallReminderCommand
                });
            }

            contextMenu.Items.Add(new Separator());

            contextMenu.Items.Add(new MenuItem
            {
                Header = Properties.Resources.CopyNumber,
                Icon = new BrandableIcon(Resources.Properties.Resources.copy),
                Style = menuItemStyle,
                Command = CopyCommand
            });

            // Empty keys are skipped. Each number is passed unformatted as the parameter of
            // CallCommand.
            List<string> tmpList = new List<string>();
            tmpList.AddRange(teamMember.Numbers.Keys);
            foreach (string tmpNumber in tmpList.Where(a => !string.IsNullOrEmpty(a)))
            {
                subMenuItem.Items.Add(new MenuItem
                {
                    Header = tmpNumber,
                    Icon = new BrandableIcon(Resources.Properties.Resources.phone),
                    Style = menuItemStyle,
                    Command = CallCommand,
                    CommandParameter = tmpNumber
                });
            }
            return contextMenu;
        }
    }

    /// <summary>
    /// For a manual favourite this deletes the favourite instead of toggling it. Otherwise it flips
    /// the flag, starts the service update without awaiting it and relabels the menu item.
    /// </summary>
    private void ToggleFavorite()
    {
        lock (lockObject)
        {
            if (teamMember.PersonId == null)
            {
                teamService.DeleteManualFavourite(teamMember.TeamMemberId);
                return;
            }

            IsFavorite = !IsFavorite;
            teamService.SetFavoriteStateAsync(teamMember, IsFavorite);
            SetFavoriteHeader();
        }
    }

    /// <summary>
    /// Reads FavoriteMenuItem, which GetContextMenu assigns.
    /// </summary>
    private void SetFavoriteHeader()
    {
        FavoriteMenuItem.Header = IsFavorite ? Properties.Resources.RemoveFromFavorites : Properties.Resources.AddToFavorites;
    }

    private void MakeCall(string number)
    {
        InitiateCall(number, false);
    }

    /// <summary>
    /// Enablement is checked against defaultNumber; the number argument is not consulted.
    /// </summary>
    private bool CanMakeCall(string number)
    {
        return environmentManager.CanMakeCall(defaultNumber);
    }

    private void MakeVideoCall(string number)
    {
        InitiateCall(number, true);
    }

    private bool CanMakeVideoCall(string number)
    {
        return environmentManager.CanMakeVideoCall(defaultNumber);
    }

    /// <summary>
    /// Dials the member's internal number prefixed with "*8" as an ordinary voice call through
    /// InitiateCall.
    /// </summary>
    private void PickupCall()
    {
        lock (lockObject)
        {
            Log.Debug($"Picking up call from [\"{teamMember.InternalNumber}\"].");
            InitiateCall("*8" + teamMember.InternalNumber, false);
        }
    }

    /// <summary>
    /// Pickup is offered only while the member's presence is FreeForCalls.
    /// </summary>
    private bool CanPickupCall()
    {
        return Presence == PresenceState.FreeForCalls;
    }

    /// <summary>
    /// A null or empty number, as sent by buttons without a parameter, falls back to defaultNumber.
    /// The call is started on the thread pool and not awaited.
    /// </summary>
    private void InitiateCall(string number, bool isVideoCall)
    {
        if (string.IsNullOrEmpty(number))
            number = defaultNumber;
        Log.Debug($"Initiating call from teamview. number=\"{number}\"; isVideoCall={isVideoCall};");

        Task.Run(() => callService.InitiateCall(number, isVideoCall));
    }

    private void OpenChat()
    {
        Log.Debug($"Opening chat with [\"{JID}\"].");
        chatService.OpenChat(JID);
    }

    private bool CanOpenChat()
    {
        return environmentManager.CanOpenChat(JID);
    }

    private void InviteScreenSharing()
    {
        Log.Debug($"Sending invitation to screensharing session. Jid=\"{JID}\";");
        screenSharingService.InviteToScreenSharingSession(JID);
    }

    private bool CanInviteScreenSharing()
    {
        return environmentManager.CanInviteScreenSharing(JID);
    }

    /// <summary>
    /// Reloads call history for all of the member's numbers and refills CallList before opening the
    /// window, so the window shows fresh entries. The history is read under lockObject, CallList is
    /// filled under its own lock.
    /// </summary>
    private void OpenDetails()
    {
        Log.Debug($"Opening details for teamview-entry. name=\"{DisplayName}\".");

        List<ICallHistoryEntry> callHistoryEntries;
        lock (lockObject)
        {
            callHistoryEntries = callHistory.GetEntriesForContact(phoneNumbers);
        }

        lock (CallList)
        {
            CallList.Clear();

            foreach (ICallHistoryEntry entry in callHistoryEntries)
            {
                CallList.Add(new CallInfoViewModel(entry));
            }
        }

        windowControl.OpenPersonDetailWindow(this);
    }

    /// <summary>
    /// With no argument, copies DisplayLine2 formatted for calling; that line may hold a mail or
    /// chat address when no phone exists. An explicit number is copied exactly as given. Clipboard
    /// errors are logged rather than thrown.
    /// </summary>
    private void CopyNumber(string number)
    {
        Log.Debug($"Copy number to clipboard. number=\"{number}\".");
        string stringToCopy = "";
        string formattedString = "";
        try
        {
            if (string.IsNullOrWhiteSpace(number))
            {
                stringToCopy = DisplayLine2;
                formattedString = PhoneNumberConverter.FormatNumberForCalling(stringToCopy);
            }
            else
            {
                formattedString = number;
            }

            Clipboard.SetDataObject(formattedString);
        }
        catch (Exception e)
        {
            Log.Error($"Could not copy phonenumber to clipboard. stringToCopy=\"{stringToCopy}\"; formattedString=\"{formattedString}\";", e);
        }
    }

    /// <summary>
    /// Opens a mailto URI through the shell so the system's default mail handler starts. This runs
    /// on the thread pool, and failures are only logged.
    /// </summary>
    private void OpenMail(string address)
    {
        Log.Debug($"Opening mail from teamview. address=\"{address}\".");
        Task.Run(() =>
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = "mailto:" + address,
                    UseShellExecute = true
                };

                System.Diagnostics.Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                Log.Error("Could not open mail.", ex);
            }
        });
    }

    /// <summary>
    /// The CRM button is enabled only when the member carries a non-empty CRM tag.
    /// </summary>
    private bool CanOpenCrm()
    {
        lock (lockObject)
        {
            return !string.IsNullOrEmpty(teamMember.CrmTag);
        }
    }

    private void OpenCrm()
    {
        lock (lockObject)
        {
            crmService.OpenCrm(teamMember.CrmTag);
        }
    }

    /// <summary>
    /// Removes an existing reminder, otherwise sets one. Members without a CrownId are ignored.
    /// </summary>
    private void ToggleCallReminder()
    {
        if (CrownId == null) return;

        if (callService.HasCallReminder(CrownId.Value))
        {
            callService.RemoveCallReminder(CrownId.Value);
            return;
        }

        callService.SetCallReminder(CrownId.Value);
    }

    /// <summary>
    /// Setting a reminder is allowed while the member is free, in a call or in a Zoom session. In
    /// any other state the command stays enabled only so an existing reminder can be removed. A
    /// null CrownId is looked up as -1.
    /// </summary>
    private bool CanToggleCallReminder()
    {
        if (Presence == PresenceState.FreeForCalls
            || Presence == PresenceState.InCall
            || Presence == PresenceState.Zoom)
        {
            return true;
        }

        return callService.HasCallReminder(CrownId ?? -1);
    }

    /// <summary>
    /// Keeps a single edit window per row. A second request restores the open window and brings it
    /// forward instead of opening another.
    /// </summary>
    private void EditManualFavourite()
    {
        lock (lockObject)
        {
            if (manualFavourite != null)
            {
                manualFavourite.WindowState = WindowState.Normal;
                // Turning Topmost on and back off raises the window above others without leaving
                // it pinned on top.
                manualFavourite.Topmost = true;
                manualFavourite.Topmost = false;
                return;
            }

            ManualFavouriteViewModel viewModel = new ManualFavouriteViewModel(teamMember, teamService, avatarCache);
            manualFavourite = new ManualFavourite { DataContext = viewModel };

            // Clearing the field on close lets the next request create a new window.
            manualFavourite.Closed += (s, e) => { manualFavourite = null; };
            viewModel.RequestClose += (s, e) => { manualFavourite.Close(); };

            manualFavourite.Show();
        }
    }

    private void SetForward()
    {
        lock (lockObject)
        {
            // Forwarding targets the member's internal number, read under the lock because
            // UpdateUI may replace teamMember.
            setForward.ForwardPerson(teamMember.InternalNumber);
        }
    }
}
