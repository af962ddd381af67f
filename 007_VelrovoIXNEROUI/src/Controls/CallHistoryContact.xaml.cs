/*
 * Code-behind for one contact row inside a call history item: it turns button and context-menu
 * clicks into static events for outside handlers, and it builds that contact's context menu. It
 * finds the call history entry that owns the row by walking up the visual tree to the nearest
 * CallHistoryItem. The menu is built on the first open and cached on Person.ContextMenu. Later
 * opens only refresh the favourite, reminder and chat states. The fields identity, teamViewMember,
 * isFavorite and the cached menu items are filled during that first build, and the click handlers
 * and refresh code read them afterwards.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Velrovo.IXNERO.BusinessLayer;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.Resources;
using static Velrovo.IXNERO.Resources.Const;
using Velrovo.IXNERO.UI.Properties;
using Velrovo.IXNERO.UI.ViewModels;
using Velrovo.Net.Services.TeamServices;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Logging;
using Control = System.Windows.Controls.Control;
using TextRenderer = System.Windows.Forms.TextRenderer;

namespace Velrovo.IXNERO.UI.Controls;

public partial class CallHistoryContact
{
	/// <summary>
	/// Taken from the enclosing CallHistoryEntry when the menu is first built. Every menu item,
	/// including the error report that hooks its shutdown handler, can only be clicked after that
	/// build.
	/// </summary>
	private Identity identity;
	private MenuItem chatItem;
	private MenuItem favouriteItem;
	private MenuItem reminderItem;
	/// <summary>
	/// Written by TryGetValue on each open. The favourite click lambda reads this field, not a
	/// copy, so the toggle always uses the state read at the latest open.
	/// </summary>
	private bool isFavorite;
	/// <summary>
	/// Non-null when the contact's CrownId matches a member of the current team. This decides
	/// between the team favourite path and the manual favourite path, and whether later opens
	/// refresh the menu.
	/// </summary>
	private TeamMember teamViewMember;

	/// <summary>
	/// These events are static, so one subscription receives clicks from every instance. The sender
	/// argument is the control that raised the event.
	/// </summary>
	public static event ItemEventHandler<CallHistoryContact> VideoClicked;
	#region Define Events
	public static event ItemEventHandler<CallHistoryContact> CallClicked;
	public static event ItemEventHandler<CallHistoryContact> ChatClicked;
	public static event ItemEventHandler<CallHistoryContact> CreateOutlookContactClicked;
	public static event ItemEventHandler<IPerson> CallReminderClicked;
	#region CRM
	public static event ItemEventHandler<IPerson> CrmClick;
	#endregion
	#region Cockpit
	public static event ItemEventHandler<IPerson> CockpitClick;
	#endregion
	#region Zoho
	public static event ItemEventHandler<IPerson> ZohoClick;
	#endregion
	#region Mobimed
	public static event ItemEventHandler<IPerson> MobimedClick;
	#endregion
	public static event ItemEventHandler<ICallHistoryEntry> EditNotesClick;
	public static event ItemEventHandler<ICallHistoryEntry> SendNotesClick;
	public static event ItemEventHandler<IPerson> ManualFavouriteClicked;
	public static event ItemEventHandler<string> SetForwardClicked;
	#endregion

	public CallHistoryContact()
	{
		InitializeComponent();
		// The context menu is opened through this event from the Person child, not through WPF's
		// default right-click handling.
		Person.OpenContextMenu += Person_OpenContextMenu;
	}

	#region Event Functions
	protected virtual void OnChatClicked(ItemEventArgs<CallHistoryContact> e)
	{
		Log.Debug($"CallHistory raising event \"ChatClicked\".");
		ChatClicked?.Invoke(this, e);
	}

	protected virtual void OnVideoClicked(ItemEventArgs<CallHistoryContact> e)
	{
		Log.Debug($"CallHistory raising event \"VideoClicked\".");
		VideoClicked?.Invoke(this, e);
	}

	protected virtual void OnCallClicked(ItemEventArgs<CallHistoryContact> e)
	{
		Log.Debug($"CallHistory raising event \"CallClicked\".");
		CallClicked?.Invoke(this, e);
	}

	protected virtual void OnCreateOutlookContactClicked(ItemEventArgs<CallHistoryContact> e)
	{
		Log.Debug($"CallHistory raising event \"CreateOutlookContactClicked\".");
		CreateOutlookContactClicked?.Invoke(this, e);
	}

	protected virtual void OnCallReminderClicked(ItemEventArgs<IPerson> e)
	{
		// The log message reads e.Item.CrownId, so a non-null item is expected here.
		Log.Debug($"CallHistory raising event \"CallReminderClicked\". PersonId={e.Item.CrownId};");
		CallReminderClicked?.Invoke(this, e);
	}

	protected virtual void OnManualFavouriteClicked(ItemEventArgs<IPerson> e)
	{
		Log.Debug($"Callhistory raising event \"ManualFavouriteClicked\". Name=\"{e.Item.DisplayName}\";");
		ManualFavouriteClicked?.Invoke(this, e);
	}

	protected virtual void OnSetForwardClicked(ItemEventArgs<string> e)
	{
		Log.Debug($"Callhistory raising event \"SetForwardClicked\". Number=\"{e.Item}\";");
		SetForwardClicked?.Invoke(this, e);
	}

	private void VideoCall_Click(object sender, RoutedEventArgs e)
	{
		// The click handlers pass the control itself as the item, so subscribers can read its
		// DataContext and position.
		OnVideoClicked(new ItemEventArgs<CallHistoryContact>(this));
	}

	private void Call_Click(object sender, RoutedEventArgs e)
	{
		OnCallClicked(new ItemEventArgs<CallHistoryContact>(this));
	}

	private void Chat_Click(object sender, RoutedEventArgs e)
	{
		OnChatClicked(new ItemEventArgs<CallHistoryContact>(this));
	}

	#region CRM

	protected virtual void OnCrmClick(ItemEventArgs<IPerson> e)
	{
		Log.Debug($"CallHistory raising event \"{nameof(CrmClick)}\".");
		CrmClick?.Invoke(this, e);
	}
	#endregion

	#region Zoho
	protected virtual void OnZohoClick(ItemEventArgs<IPerson> e)
	{
		Log.Debug($"CallHistory raising event \"{nameof(ZohoClick)}\".");
		ZohoClick?.Invoke(this, e);
	}
	#endregion

	#region Mobimed
	protected virtual void OnMobimedClick(ItemEventArgs<IPerson> e)
	{
		Log.Debug($"CallHistory raising event \"{nameof(MobimedClick)}\".");
		MobimedClick?.Invoke(this, e);
	}
	#endregion

	#region Cockpit
	protected virtual void OnCockpitClick(ItemEventArgs<IPerson> e)
	{
		Log.Debug($"CallHistory raising event \"{nameof(CockpitClick)}\".");
		CockpitClick?.Invoke(this, e);
	}
	#endregion

	protected virtual void OnEditNotesClick(ItemEventArgs<ICallHistoryEntry> e)
	{
		Log.Debug($"Callhistory raising event \"EditNotesClick\".");
		EditNotesClick?.Invoke(this, e);
	}

	protected virtual void OnSendNotesClick(ItemEventArgs<ICallHistoryEntry> e)
	{
		Log.Debug($"Callhistory raising event \"SendNotesClick\".");
		SendNotesClick?.Invoke(this, e);
	}

	private void SendErrorReport(object sender, RoutedEventArgs e)
	{
		// Only plain call history entries get a report. An operator view model from GetDataContext
		// fails the type test and nothing happens.
		object dataContext = GetDataContext();
		if (dataContext is ICallHistoryEntry callHistoryEntry)
		{
			Log.Debug($"SendErrorReport clicked. CrownCallId={callHistoryEntry?.OtherCallId ?? "n/a"}");

			// A null RemotePerson is treated as an entry that groups several calls. It is reduced
			// to the single call with this row's contact before the form is shown.
			if (callHistoryEntry.RemotePerson == null)
				callHistoryEntry = GetSingleCall(callHistoryEntry);

			ErrorLogForm errorLogForm = new ErrorLogForm(null, callHistoryEntry);
			errorLogForm.DataContext = callHistoryEntry.Identity;
			// Setting the owner ties the form to the window that hosts this row. Each report also
			// registers its own ShuttingDown handler, so open forms close when the environment
			// shuts down.
			errorLogForm.Owner = Window.GetWindow(this);
			errorLogForm.Show();
			identity.EnvironmentManager.ShuttingDown += (s, ev) =>
			{
				errorLogForm.Close();
			};
		}
	}

	private object GetDataContext()
	{
		try
		{
			// Walks parent by parent and stops at the first CallHistoryItem. The exact type
			// comparison means a subclass of CallHistoryItem would not match. The method returns
			// null if no such ancestor exists, if its DataContext is of another type, or if the
			// walk throws.
			DependencyObject parent = VisualTreeHelper.GetParent(this);
			while (parent != null)
			{
				if (parent.GetType() == typeof(CallHistoryItem))
				{
					if (((CallHistoryItem)parent).DataContext is ICallHistoryEntry entry)
						return entry;

					if (((CallHistoryItem)parent).DataContext is OperatorCallHistoryItemViewModel operatorEntry)
						return operatorEntry;

					Log.Error($"Unkown ViewModel detected. Type={((CallHistoryItem)parent).DataContext.GetType()}");

					return null;
				}
				parent = VisualTreeHelper.GetParent(parent);
			}
		}
		catch (Exception ex)
		{
			Log.Error("Error getting CallHistoryEntry.", ex);
		}

		return null;
	}

	private ICallHistoryEntry GetSingleCall(ICallHistoryEntry parent)
	{
		string number = ((Contact)DataContext).PhoneNumber;
		// The entry is cloned, so removing a call changes only the copy and not the grouped entry
		// the list shows.
		var item = parent.Clone() as CallHistoryEntry;
		// Only the first contact is compared, and the call removed is index 1 or 0. Example: if
		// CallContacts[0].DisplayLine2 equals this row's number, DeleteSingleCall(1) runs and the
		// copy keeps the call with contact 0. Otherwise contact 0's call is removed.
		if (item.CallContacts[0].DisplayLine2 == number)
			item.DeleteSingleCall(1);
		else
			item.DeleteSingleCall(0);

		return item;
	}

	private void Person_OpenContextMenu(object sender, EventArgs e)
	{
		// Operator rows get no menu from here. They use their own commands, such as Crm_Click.
		if (GetDataContext() is OperatorCallHistoryItemViewModel)
			return;
		// womöglich etwas exzessives logging...
		Log.Debug("Opening context menu on callhistory entry.");

		OpenContextMenu();
	}

	public void OpenContextMenu()
	{
		if (Person == null)
		{
			Log.Error("Opening contextmenu for a Callhistory-item that has no Person.");
			return;
		}

		if (Person.DataContext == null)
		{
			Log.Error("Opening contextmenu for a Callhistory-item that has no dataContext.");
			return;
		}

		try
		{
			// The first open builds the menu. Every later open takes the else-if branch, and only
			// when the contact resolved to a team member.
			if (Person.ContextMenu == null)
			{
				// identity stays null unless the ancestor's DataContext is a CallHistoryEntry. In
				// that case the build below is skipped.
				identity = (GetDataContext() as CallHistoryEntry)?.Identity;

				object _dataContext = Person.DataContext;
				// DataContext kann derzeit auch CallHistoryEntry oder evtl. ein anderes ViewModel sein
				if (_dataContext is IPerson dataContext && identity != null)
				{
					Style menustyle = Application.Current.FindResource("ContextMenuStyle") as Style;
					Style menuitemstyle = Application.Current.FindResource("MenuItemStyle") as Style;

					// A contact without a CrownId is looked up as -1.
					teamViewMember = identity.TeamService.GetCurrentTeam().FindByPersonId(dataContext.CrownId ?? -1);

					var callbackMenuItem = new MenuItem
					{
						Header = Properties.Resources.CallbackMessage,
						Icon = new BrandableIcon(IXNERO.Resources.Properties.Resources.callback),
						Style = menuitemstyle
					};

					var callbackMailItem = new MenuItem { Header = Properties.Resources.CallbackByMail, Icon = new BrandableIcon(IXNERO.Resources.Properties.Resources.ic_email), Style = menuitemstyle };
					var callbackClipboardItem = new MenuItem { Header = Properties.Resources.CallbackClipboard, Icon = new BrandableIcon(IXNERO.Resources.Properties.Resources.copy), Style = menuitemstyle };

					callbackMailItem.Click += (s, ev) =>
					{
						OpenCallbackMail();
					};

					callbackClipboardItem.Click += (s, ev) =>
					{
						CallBackInfoToClipboard();
					};

					callbackMenuItem.Items.Add(callbackMailItem);
					callbackMenuItem.Items.Add(callbackClipboardItem);

					// The reminder item is hidden for contacts without a CrownId. Its header and
					// enabled state are set just below and again on refreshes.
					reminderItem = new MenuItem
					{
						Icon = new BrandableIcon(IXNERO.Resources.Properties.Resources.callback),
						Style = menuitemstyle,
						Visibility = dataContext.CrownId == null ? Visibility.Collapsed : Visibility.Visible
					};

					bool isCallReminderSet = dataContext.IsCallReminderSet;
					PresenceState presence = dataContext.Presence;

					reminderItem.Header = isCallReminderSet ? Properties.Resources.RemoveCallReminder : Properties.Resources.CallReminder;
					// The reminder can be set only while the contact is Available or BusyDnd, but
					// it can always be removed once set. Example: Away with no reminder gives a
					// disabled item; Away with a reminder set gives an enabled "remove" item.
					reminderItem.IsEnabled = (presence == PresenceState.Available || presence == PresenceState.BusyDnd) || isCallReminderSet;
					reminderItem.Click += (s, ev) =>
					{
						OnCallReminderClicked(new ItemEventArgs<IPerson>(dataContext));
					};

					Person.ContextMenu = new ContextMenu() { Style = menustyle };

					if (teamViewMember != null)
					{
						// For team members the favourite item is added only if the favourite
						// states contain their TeamMemberId. The item toggles the current state
						// through AddRemoveFavorite.
						if (identity.TeamService.GetFavoriteStates()
							.TryGetValue(teamViewMember.TeamMemberId, out isFavorite))
						{
							string headerText = isFavorite ? Properties.Resources.RemoveFromFavorites : Properties.Resources.AddToFavorites;
							favouriteItem = new MenuItem { Header = headerText, Icon = new BrandableIcon(IXNERO.Resources.Properties.Resources.Star), Style = menuitemstyle };

							favouriteItem.Click += (s, ev) =>
							{
								AddRemoveFavorite(teamViewMember, !isFavorite);
							};

							Person.ContextMenu.Items.Add(favouriteItem);
						}
					}
					else
					{
						// Non-team contacts always get an "add" item. It raises
						// ManualFavouriteClicked instead of calling the team service.
						favouriteItem = new MenuItem { Header = Properties.Resources.AddToFavorites, Icon = new BrandableIcon(IXNERO.Resources.Properties.Resources.Star), Style = menuitemstyle };

						favouriteItem.Click += (s, ev) =>
						{
							AddManualFavourite();
						};

						Person.ContextMenu.Items.Add(favouriteItem);
					}

					var callItem = new MenuItem { Header = Properties.Resources.Call, Icon = new BrandableIcon(IXNERO.Resources.Properties.Resources.phone), Style = menuitemstyle };

					callItem.Click += (s, ev) =>
					{
						Call_Click(s, ev);
					};

					Person.ContextMenu.Items.Add(callItem);

					// Forwarding is offered only when redirect is allowed and exactly one route
					// exists. The number used is the DisplayLine2 of this control's DataContext.
					if (identity.UserSettings.AllowRedirect && identity.RoutesManager.GetRoutes().Count == 1)
					{
						var forwardNumberItem = new MenuItem { Header = Properties.Resources.SetForward, Icon = new BrandableIcon(IXNERO.Resources.Properties.Resources.forward_arrow), Style = menuitemstyle };

						forwardNumberItem.Click += (s, ev) =>
						{
							OnSetForwardClicked(((IPerson)DataContext).DisplayLine2);
						};

						Person.ContextMenu.Items.Add(forwardNumberItem);
					}

					if (identity.UserSettings.IsChatEnabled)
					{
						chatItem = new MenuItem { Header = Properties.Resources.OpenChat, Icon = new BrandableIcon(IXNERO.Resources.Properties.Resources.chat_team), Style = menuitemstyle };

						chatItem.Click += (s, ev) =>
						{
							Chat_Click(s, ev);
						};

						Person.ContextMenu.Items.Add(chatItem);
					}

					// Item order in the menu is fixed by the order of these Add calls: favourite,
					// call, forward, chat, reminder, callback, notes, Outlook, the source-specific
					// items, the error report, then copy number.
					Person.ContextMenu.Items.Add(reminderItem);
					Person.ContextMenu.Items.Add(callbackMenuItem);

					var notes = new MenuItem { Header = Properties.Resources.CallNotes, Icon = new BrandableIcon(IXNERO.Resources.Properties.Resources.note), Style = menuitemstyle };

					var editNotes = new MenuItem { Header = Properties.Resources.Edit, Icon = new BrandableIcon(IXNERO.Resources.Properties.Resources.note), Style = menuitemstyle };

					editNotes.Click += Notes_Click;

					var sendNotes = new MenuItem { Header = Properties.Resources.SendAsMail, Icon = new BrandableIcon(IXNERO.Resources.Properties.Resources.ic_email), Style = menuitemstyle };

					sendNotes.Click += SendNotes_Click;

					// The cast holds because the build only runs after GetDataContext returned a
					// CallHistoryEntry. HasNotes is read once here, at build time.
					sendNotes.IsEnabled = ((ICallHistoryEntry)GetDataContext()).HasNotes;

					notes.Items.Add(editNotes);
					notes.Items.Add(sendNotes);

					Person.ContextMenu.Items.Add(notes);

					var addToOutlookItem = new MenuItem { Header = Properties.Resources.AddToOutlook, Icon = new BrandableIcon(IXNERO.Resources.Properties.Resources.contacts_blue), Style = menuitemstyle };

					addToOutlookItem.Click += (s, ev) =>
					{
						OnCreateOutlookContactClicked(this);
					};

					Person.ContextMenu.Items.Add(addToOutlookItem);

					// Each contact source whose name starts with a known tag adds its own item.
					// The CRM, Zoho and Mobimed checks read this control's DataContext, and the
					// cockpit check reads the Person's DataContext.
					if ((DataContext as Contact).ContactSources?.Any(c => c.StartsWith(Strings.Crm.CRM_TAG)) == true)
					{
						var crmMenuItem = new MenuItem { Header = Properties.Resources.Crm, Icon = new BrandableIcon(IXNERO.Resources.Properties.Resources.crm), Style = menuitemstyle };
						crmMenuItem.Click += (s, ev) =>
						{
							OpenCrm();
						};

						Person.ContextMenu.Items.Add(crmMenuItem);
					}

					if ((dataContext as Contact).ContactSources?.Any(c => c.StartsWith(Strings.NV.NV_TAG)) == true)
					{
						var crmMenuItem = new MenuItem { Header = Properties.Resources.Cockpit, Icon = new BrandableIcon(IXNERO.Resources.Properties.Resources.cockpit), Style = menuitemstyle };
						crmMenuItem.Click += (s, ev) =>
						{
							OpenCockpit();
						};

						Person.ContextMenu.Items.Add(crmMenuItem);
					}

					if ((DataContext as Contact).ContactSources?.Any(c => c.StartsWith(Strings.Zoho.ZOHO_TAG)) == true)
					{
						var crmMenuItem = new MenuItem { Header = Properties.Resources.Zoho, Icon = new BrandableIcon(IXNERO.Resources.Properties.Resources.Zoho), Style = menuitemstyle };
						crmMenuItem.Click += (s, ev) =>
						{
							OpenZoho();
						};

						Person.ContextMenu.Items.Add(crmMenuItem);
					}

					if ((DataContext as Contact).ContactSources?.Any(c => c.StartsWith(Strings.Mobimed.MOBIMED_TAG)) == true)
					{
						var crmMenuItem = new MenuItem { Header = Properties.Resources.Mobimed, Icon = new BrandableIcon(IXNERO.Resources.Properties.Resources.mobimed), Style = menuitemstyle };
						crmMenuItem.Click += (s, ev) =>
						{
							OpenMobimed();
						};

						Person.ContextMenu.Items.Add(crmMenuItem);
					}

					Person.ContextMenu.Items.Add(new Separator());

					var sendReportItem = new MenuItem { Header = Properties.Resources.SendCallErrorReport, Icon = new BrandableIcon(IXNERO.Resources.Properties.Resources.Error_16), Style = menuitemstyle };

					sendReportItem.Click += (s, ev) =>
					{
						SendErrorReport(s, ev);
					};

					Person.ContextMenu.Items.Add(sendReportItem);

					Person.ContextMenu.Items.Add(new Separator());

					var copyNumberItem = new MenuItem { Header = Properties.Resources.CopyNumber, Icon = new BrandableIcon(IXNERO.Resources.Properties.Resources.copy), Style = menuitemstyle };

					copyNumberItem.Click += (s, ev) =>
					{
						Person.Copy_Number();
					};

					Person.ContextMenu.Items.Add(copyNumberItem);
				}
				else
				{
					Log.Error($"Datacontext is not of type IPerson. type={Person.DataContext.GetType()};");
				}
			}
			else if (teamViewMember != null)
			{
				// The header is refreshed only when favouriteItem exists and the member still has
				// a favourite state. TryGetValue also updates isFavorite, which the click lambda
				// reads.
				if (favouriteItem != null && identity.TeamService.GetFavoriteStates()
					.TryGetValue(teamViewMember.TeamMemberId, out isFavorite))
				{
					favouriteItem.Header = isFavorite ? Properties.Resources.RemoveFromFavorites : Properties.Resources.AddToFavorites;
				}

				var isCallReminderSet = ((IPerson)Person.DataContext).IsCallReminderSet;
				var presence = ((IPerson)Person.DataContext).Presence;

				reminderItem.Header = isCallReminderSet ? Properties.Resources.RemoveCallReminder : Properties.Resources.CallReminder;
				reminderItem.IsEnabled = (presence == PresenceState.Available || presence == PresenceState.BusyDnd) || isCallReminderSet;
			}

			if (chatItem != null)
			{
				// Chat availability follows the row's chat button on every open, not only at build
				// time.
				chatItem.IsEnabled = ChatButton.IsEnabled;
			}

			Person.ContextMenu.IsOpen = true;
		}
		catch (Exception ex)
		{
			Log.Error("Error opening callhistory contextmenu", ex);
		}
	}

	private void AddRemoveFavorite(TeamMember member, bool add)
	{
		Log.Debug($"{(add ? "Adding member to favorites." : "Removing member from favorites.")}" +
				  $" name={member.FirstName} {member.LastName}.");
		// The task is not awaited. The new state shows in the header only when the next open reads
		// the favourite states again.
		identity.TeamService.SetFavoriteStateAsync(member, add);
	}

	private void AddManualFavourite()
	{
		OnManualFavouriteClicked(new ItemEventArgs<IPerson>((IPerson)DataContext));
	}

	private void Notes_Click(object sender, RoutedEventArgs e)
	{
		var entry = GetDataContext() as ICallHistoryEntry;
		if (entry == null) return;

		OnEditNotesClick(new ItemEventArgs<ICallHistoryEntry>(entry));
	}

	private void SendNotes_Click(object sender, RoutedEventArgs e)
	{
		var entry = GetDataContext() as ICallHistoryEntry;
		if (entry == null) return;

		OnSendNotesClick(new ItemEventArgs<ICallHistoryEntry>(entry));
	}

	private void OpenCrm()
	{
		OnCrmClick(new ItemEventArgs<IPerson>((IPerson)DataContext));
	}

	private void OpenCockpit()
	{
		OnCockpitClick(new ItemEventArgs<IPerson>((IPerson)DataContext));
	}

	private void OpenZoho()
	{
		OnZohoClick(new ItemEventArgs<IPerson>((IPerson)DataContext));
	}

	private void OpenMobimed()
	{
		OnMobimedClick(new ItemEventArgs<IPerson>((IPerson)DataContext));
	}

	private void OpenCallbackMail()
	{
		Log.Debug($"Opening callback mail.");

		// Without a call history entry no mail is generated. The lines are passed as caller name,
		// company, number, then the time line.
		if (!(GetDataContext() is ICallHistoryEntry entry)) return;

		var mailGenerator = new MailGenerator();

		var line4 = "";

		if (entry != null)
		{
			// The time is formatted as day.month.year hours:minutes on a 24-hour clock, after a
			// tab-padded label.
			line4 = SizeString(IXNERO.Resources.Properties.Resources.CallbackWhen + ":") + entry.StartTimeTS.ToString("dd.MM.yyyy HH:mm");
		}

		mailGenerator.GenerateCallbackMail(entry.Identity, Person.line1.Text, Person.line3.Text, Person.line2.Text, line4);
	}

	private void CallBackInfoToClipboard()
	{
		Log.Debug($"Copying callback info to clipboard.");

		// The clipboard is cleared first, so nothing from an earlier copy remains if SetDataObject
		// fails.
		Clipboard.Clear();

		var line1 = SizeString(IXNERO.Resources.Properties.Resources.CallbackCaller + ":") + Person.line1.Text;
		var line3 = SizeString(IXNERO.Resources.Properties.Resources.CallbackCompany + ":") + Person.line3.Text;
		var line2 = SizeString(IXNERO.Resources.Properties.Resources.CallbackNumber + ":") + Person.line2.Text;

		var line4 = "";

		// The "when" line stays empty for rows whose ancestor is not a call history entry.
		if (GetDataContext() is ICallHistoryEntry entry)
		{
			line4 = SizeString(IXNERO.Resources.Properties.Resources.CallbackWhen + ":") + entry.StartTimeTS.ToString("dd.MM.yyyy HH:mm");
		}

		// The text is the header, a blank line, then caller, company, number and time, separated
		// by CRLF.
		Clipboard.SetDataObject($"{IXNERO.Resources.Properties.Resources.CallbackHeader}" + "\r\n" + "\r\n" +
			$"{line1}" + "\r\n" +
			$"{line3}" + "\r\n" +
			$"{line2}" + "\r\n" +
			$"{line4}");
	}

	/// <summary>
	/// Pads a label with tabs so the values after it start in the same tab column. The label is
	/// measured in 9-pixel Tahoma. Example: a label measuring 30 px is under 40, so it gets two
	/// tabs; a 55 px label gets one.
	/// </summary>
	private string SizeString(string str)
	{
		// A new Font is created on every call.
		Font f = new Font("Tahoma", 9f, GraphicsUnit.Pixel);

		if (TextRenderer.MeasureText(str, f).Width < 40)
		{
			str += "\t";
		}

		str += "\t";

		return str;
	}
	#endregion

	private void Crm_Click(object sender, RoutedEventArgs e)
	{
		(GetDataContext() as OperatorCallHistoryItemViewModel)?.OpenCrmCommand.Execute(this);
	}
}
