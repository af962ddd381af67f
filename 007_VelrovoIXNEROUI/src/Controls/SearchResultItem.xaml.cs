/*
 * A user control that shows one search result and lets the user act on it: call, chat, desktop
 * sharing, call forwarding, CRM, favourites and a details window. Its DataContext is cast to
 * SearchResult, IPerson or Contact depending on the step, so it must be an object that is all
 * three before these steps run. On load, results from the team resolver are matched to a team
 * member. That member drives the favourite star, picks the favourite menu entry and replaces the
 * member built for the details view. The context menu is built on first open and then reused.
 * Clicks either act through the Identity directly or raise static events that every listener
 * receives for every item, with the item as sender.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using Velrovo.IXNERO.BusinessLayer;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.BusinessLayer.SearchEngine;
using Velrovo.IXNERO.UI.Converters;
using Velrovo.IXNERO.UI.Properties;
using Velrovo.IXNERO.UI.ViewModels;
using Velrovo.Net.Services.TeamServices;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.SearchEngine;

namespace Velrovo.IXNERO.UI.Controls
{
	/// <summary>
	/// Interaktionslogik für SearchResultItem.xaml
	/// </summary>
	public partial class SearchResultItem : UserControl
	{
		#region Fields

		/// <summary>
		/// Supplies the team service, settings, routes and call functions used by every action
		/// below.
		/// </summary>
		private readonly Identity identity;
		/// <summary>
		/// Set only by SetFavoriteStates for team resolver results and otherwise null; being null
		/// selects the manual-favourite menu entry and the search-result-based member in
		/// GenerateViewModel.
		/// </summary>
		private TeamMember teamViewMember;
		private IWindowControl windowControl;
		/// <summary>
		/// Built on the first details request and reused for every later one.
		/// </summary>
		private TeamMemberViewModel teamMemberViewModel;
		/// <summary>
		/// The open manual-favourite window, or null when none is open.
		/// </summary>
		private ManualFavourite manualFavourite;
		private MenuItem chatItem;
		private MenuItem desktopSharingItem;
		/// <summary>
		/// The handler currently subscribed to the team service, kept so it can be removed before
		/// replacing it and on unload.
		/// </summary>
		private EventHandler<FavoriteStatesEventArgs> favoriteStatesUpdated;

		#endregion

		#region Events

		/// <summary>
		/// Static, so one subscription hears clicks from all items; the sender tells which item
		/// raised it.
		/// </summary>
		public static event ItemEventHandler<SearchResultItem> VideoClicked;

		public static event ItemEventHandler<SearchResultItem> CallClicked;

		public static event ItemEventHandler<SearchResultItem> ChatClicked;

		public static event ItemEventHandler<SearchResultItem> AldebexClicked;

		/// <summary>
		/// Carries the number to forward to instead of the item.
		/// </summary>
		public static event ItemEventHandler<string> SetForwardClicked;

		/// <summary>
		/// Each On method raises its static event with this item as sender; with no subscriber the
		/// click is only logged.
		/// </summary>
		protected virtual void OnAldebexClicked(ItemEventArgs<SearchResultItem> e)
		{
			Log.Debug("SearchResult raising event \"AldebexClicked\".");
			AldebexClicked?.Invoke(this, e);
		}

		protected virtual void OnChatClicked(ItemEventArgs<SearchResultItem> e)
		{
			Log.Debug("SearchResult raising event \"ChatClicked\".");
			ChatClicked?.Invoke(this, e);
		}

		protected virtual void OnVideoClicked(ItemEventArgs<SearchResultItem> e)
		{
			Log.Debug("SearchResult raising event \"VideoClicked\".");
			VideoClicked?.Invoke(this, e);
		}

		protected virtual void OnCallClicked(ItemEventArgs<SearchResultItem> e)
		{
			Log.Debug("SearchResult raising event \"CallClicked\".");
			CallClicked?.Invoke(this, e);
		}

		protected virtual void OnSetForwardClicked(ItemEventArgs<string> e)
		{
			Log.Debug($"Callhistory raising event \"SetForwardClicked\". Number=\"{e.Item}\";");
			SetForwardClicked?.Invoke(this, e);
		}

		#endregion

		#region Constructor

		public SearchResultItem(Identity identity, IWindowControl windowControl)
		{
			// Must come first: it creates the Person element whose events are wired next.
			InitializeComponent();

			this.identity = identity;
			this.windowControl = windowControl;

			Person.AvatarClicked += (s, e) => OpenInfo();

			Person.OpenContextMenu += Person_OpenContextMenu;

			// The star follows the team's favourites only while the item is shown; shown again,
			// it reads them afresh.
			Loaded += (s, e) => SetFavoriteStates();
			// Uses the constructor argument, the same object stored in the field.
			Unloaded += (s, e) => identity.TeamService.FavoriteStatesUpdated -= favoriteStatesUpdated;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Reads the team member and its favourite state for the current result and subscribes for
		/// later changes; a DataContext that is not a SearchResult leaves everything untouched.
		/// </summary>
		public void SetFavoriteStates()
		{
			if (!(DataContext is SearchResult result))
			{
				return;
			}

			// Only results from the team resolver are team members; for any other engine no star
			// or subscription is set here.
			if (result.SearchEngineName == typeof(TeamViewResolver).Name)
			{
				teamViewMember = identity.TeamService.GetCurrentTeam().FindByMemberId(result.Id);

				bool isFavorite = false;
				// When the id is missing, TryGetValue leaves isFavorite false, so the star
				// collapses.
				identity.TeamService.GetFavoriteStates().TryGetValue(result.Id, out isFavorite);
				Person.FavoriteStar.Visibility = isFavorite ? Visibility.Visible : Visibility.Collapsed;

				// Each call replaces the item's handler; the star update is passed through
				// SafeInvoke with this control because the event may come from another thread.
				identity.TeamService.FavoriteStatesUpdated -= favoriteStatesUpdated;
				// isFavorite is captured and shared by every run of this handler. A member without
				// a person id therefore keeps the last shown state. An event whose map lacks the
				// member's person id resets the state to false and hides the star.
				favoriteStatesUpdated = (s, e) =>
				{
					// The event is keyed by person id (members without one are not in it), the
					// stored states above by team member id.
					if (teamViewMember?.PersonId is long personId)
					{
						e.FavoriteStates.TryGetValue(personId, out isFavorite);
					}
					SafeInvoke.InvokeMethod(() =>
					{
						Person.FavoriteStar.Visibility = isFavorite ? Visibility.Visible : Visibility.Collapsed;
					}, this);
				};
				identity.TeamService.FavoriteStatesUpdated += favoriteStatesUpdated;
			}
		}

		/// <summary>
		/// Builds the menu on the first open only. Its entries, labels, captured favourite state
		/// and chat enablement stay as they were then; only desktop sharing is re-evaluated on each
		/// open.
		/// </summary>
		private void Person_OpenContextMenu(object sender, EventArgs e)
		{
			Log.Debug("Opening contextmenu.");

			// Throws InvalidCastException if the DataContext is not an IPerson, before any menu
			// exists.
			var person = (IPerson)DataContext;

			if (Person.ContextMenu is null)
			{
				var contextMenuStyle = Application.Current.FindResource("ContextMenuStyle") as Style;
				var menuItemStyle = Application.Current.FindResource("MenuItemStyle") as Style;

				Person.ContextMenu = new() { Style = contextMenuStyle };

				if (teamViewMember is not null)
				{
					// A team member gets a toggle only when the service holds a state for its
					// TeamMemberId. The value captured here is fixed: a member not favoured at
					// first open shows Add and passes add=true on every later click.
					if (identity.TeamService.GetFavoriteStates().TryGetValue(teamViewMember.TeamMemberId, out bool isFavorite))
					{
						string addRemoveFavText = isFavorite ? UI.Properties.Resources.RemoveFromFavorites : UI.Properties.Resources.AddToFavorites;
						var itemAddRemove = new MenuItem
						{
							Header = addRemoveFavText,
							Icon = new BrandableIcon(IXNERO.Resources.Properties.Resources.Star),
							Style = menuItemStyle
						};
						itemAddRemove.Click += (s, ev) => AddRemoveFavorite(teamViewMember, !isFavorite);
						Person.ContextMenu.Items.Add(itemAddRemove);
					}
				}
				else
				{
					// Results outside the team can only be added, through the manual favourite
					// window.
					var addFavorite = new MenuItem
					{
						Header = UI.Properties.Resources.AddToFavorites,
						Icon = new BrandableIcon(IXNERO.Resources.Properties.Resources.Star),
						Style = menuItemStyle
					};
					addFavorite.Click += (s, ev) => AddManualFavourite();
					Person.ContextMenu.Items.Add(addFavorite);
				}

				// Has no click action of its own; it is the parent for the per-number entries
				// added in the loop below.
				var call = new MenuItem()
				{
					Header = UI.Properties.Resources.Call,
					Icon = new BrandableIcon(IXNERO.Resources.Properties.Resources.phone),
					Style = menuItemStyle
				};
				Person.ContextMenu.Items.Add(call);

				// Shown only when redirection is allowed and exactly one route exists; with zero
				// or two routes there is no entry.
				if (identity.UserSettings.AllowRedirect && identity.RoutesManager.GetRoutes().Count() == 1)
				{
					var setForwardMenuItem = new MenuItem()
					{
						Header = UI.Properties.Resources.SetForward,
						Icon = new BrandableIcon(IXNERO.Resources.Properties.Resources.forward_arrow),
						Style = menuItemStyle
					};

					setForwardMenuItem.Click += (s, ev) =>
					{
						// Read at click time, so the number follows the current DataContext.
						var number = ((IPerson)DataContext).DisplayLine2;
						OnSetForwardClicked(number);
					};

					Person.ContextMenu.Items.Add(setForwardMenuItem);
				}

				if (identity.UserSettings.IsChatEnabled)
				{
					chatItem = new MenuItem()
					{
						Header = UI.Properties.Resources.OpenChat,
						Icon = new BrandableIcon(IXNERO.Resources.Properties.Resources.chat_team),
						Style = menuItemStyle
					};
					chatItem.Click += (s, ev) => Chat_Click(s, ev);
					// Evaluated once, when the menu is built.
					chatItem.IsEnabled = !string.IsNullOrWhiteSpace(((IPerson)DataContext).JID) && identity.IsXmppOnline;
					Person.ContextMenu.Items.Add(chatItem);
				}

				desktopSharingItem = new MenuItem()
				{
					Header = UI.Properties.Resources.DesktopSharing,
					Icon = new BrandableIcon(IXNERO.Resources.Properties.Resources.desktopsharing_active),
					Style = menuItemStyle
				};
				desktopSharingItem.Click += (s, ev) => AldeBex_Click(s, ev);
				Person.ContextMenu.Items.Add(desktopSharingItem);

				var openDetails = new MenuItem()
				{
					Header = UI.Properties.Resources.OpenDetails,
					Icon = new BrandableIcon(IXNERO.Resources.Properties.Resources.info),
					Style = menuItemStyle
				};
				openDetails.Click += (s, ev) => OpenInfo();
				Person.ContextMenu.Items.Add(openDetails);

				Person.ContextMenu.Items.Add(new Separator());

				// Casts to Contact, so the DataContext must be one here.
				if (((Contact)DataContext).ContactSources.Any(c => c.StartsWith(IXNERO.Resources.Const.Strings.Crm.CRM_TAG)))
				{
					var openCrm = new MenuItem()
					{
						Header = UI.Properties.Resources.Crm,
						Icon = new BrandableIcon(IXNERO.Resources.Properties.Resources.crm),
						Style = menuItemStyle
					};
					openCrm.Click += (s, ev) => OpenCrm();
					Person.ContextMenu.Items.Add(openCrm);
					Person.ContextMenu.Items.Add(new Separator());
				}

				var copyNumber = new MenuItem()
				{
					Header = UI.Properties.Resources.CopyNumber,
					Icon = new BrandableIcon(IXNERO.Resources.Properties.Resources.copy),
					Style = menuItemStyle
				};
				copyNumber.Click += (s, ev) => this.Person.Copy_Number();
				Person.ContextMenu.Items.Add(copyNumber);

				// Turns placeholders into localised labels and adds one call entry per source;
				// sources containing '@' or "fax:" (any case) are skipped.
				foreach (var contactSource in person.ContactSources)
				{
					var type = contactSource.Replace("<phone>", IXNERO.Resources.Properties.Resources.PhoneNumber)
											.Replace("<mobile>", IXNERO.Resources.Properties.Resources.MobileNumber)
											.Replace("<fax>", IXNERO.Resources.Properties.Resources.FaxNumber)
											.Replace("<mail>", IXNERO.Resources.Properties.Resources.EmailAddress);
					if (!type.Contains("@") && !type.ToLower().Contains("fax:"))
					{
						var itemCall = new MenuItem()
						{
							Header = type,
							Icon = new BrandableIcon(IXNERO.Resources.Properties.Resources.phone),
							Style = menuItemStyle
						};
						itemCall.Click += (s, ev) =>
						{
							// The number is the text after the first colon, trimmed: a header
							// "Label: 0301234" gives "0301234". Any further colon cuts it short.
							var number = ((string)((MenuItem)s).Header).Split(':')[1].Trim();
							Log.Debug($"Initiating call from rightclick menu. Number={number};");
							identity.InitiateCall(number, false);
						};
						call.Items.Add(itemCall);

						var itemVideoCall = new MenuItem()
						{
							Header = type,
							Icon = new BrandableIcon(IXNERO.Resources.Properties.Resources.cam_active),
							Style = menuItemStyle
						};
						itemVideoCall.Click += (s, ev) =>
						{
							var number = ((string)((MenuItem)s).Header).Split(':')[1].Trim();
							Log.Debug($"Initiating video-call from rightclick menu. Number={number};");
							identity.InitiateCall(number, true);
						};
					}
				}
			}

			_ = Person.ContextMenu.Items.Count;

			// Recomputed on every open: enabled only when a sharing mode is set and the person is
			// invitable.
			desktopSharingItem.IsEnabled = identity.ScreenSharingMode != BusinessLayer.Bindings.ScreenSharingType.Easternlink_none && ((IPerson)DataContext).IsInvitable;

			Person.ContextMenu.IsOpen = true;
		}

		private void OpenCrm()
		{
			Log.Debug("Opening crm record from rightclick on SearchResultItem.");

			// Passes the whole tagged source, as GenerateViewModel does; FirstOrDefault gives null
			// when no source carries the tag.
			var jid = ((IPerson)DataContext).ContactSources.FirstOrDefault(c => c.StartsWith(IXNERO.Resources.Const.Strings.Crm.CRM_TAG));

			identity.OpenCrm(jid);
		}

		private void AddRemoveFavorite(TeamMember member, bool add)
		{
			Log.Debug($"{(add ? "Adding member to favorites." : "Removing member from favorites.")} name={member.FirstName} {member.LastName}.");

			// The returned task is not awaited, so the click returns at once.
			identity.TeamService.SetFavoriteStateAsync(member, add);
		}

		private void AddManualFavourite()
		{
			// One window per item: a second click restores the open one, and toggling Topmost
			// brings it to the front without keeping it on top.
			if (manualFavourite != null)
			{
				manualFavourite.WindowState = WindowState.Normal;
				manualFavourite.Topmost = true;
				manualFavourite.Topmost = false;
				return;
			}

			var viewmodel = new ManualFavouriteViewModel((IPerson)DataContext, identity.TeamService);
			manualFavourite = new()
			{
				DataContext = viewmodel
			};

			// Clearing the field lets the next click create a fresh window.
			manualFavourite.Closed += (s, e) =>
			{
				manualFavourite = null;
			};

			// The view model asks to close and the item closes its own window, which then runs
			// Closed above.
			viewmodel.RequestClose += (s, e) =>
			{
				manualFavourite.Close();
			};

			manualFavourite.Show();
		}

		private void VideoCall_Click(object sender, RoutedEventArgs e)
		{
			Log.Debug("Video call clicked.");
			OnVideoClicked(new(this));
		}

		private void Info_Click(object sender, RoutedEventArgs e)
		{
			Log.Debug("Open contact details clicked.");
			OpenInfo();
		}

		private void OpenInfo()
		{
			try
			{
				// Built from the DataContext at the first request only; later data changes are not
				// reflected.
				if (teamMemberViewModel == null)
				{
					teamMemberViewModel = GenerateViewModel();
				}

				windowControl.OpenPersonDetailWindow(teamMemberViewModel);
			}
			catch (Exception ex)
			{
				Log.Error("Could not open ContactDetails.", exception: ex);
				ErrorReporter.Instance.ReportError(UI.Properties.Resources.ErrorOpeningDetails, false);
			}
		}

		/// <summary>
		/// Builds a details view model: from the matched team member when there is one, otherwise
		/// from a member assembled from the search result's fields.
		/// </summary>
		private TeamMemberViewModel GenerateViewModel()
		{
			var result = DataContext as SearchResult;
			// Only a missing DataContext throws here.
			if (DataContext == null)
			{
				throw new InvalidCastException("DataContext is not a SearchResult");
			}

			string internalNumber = "";
			var number = new Dictionary<string, string>();
			var fax = new List<string>();
			var email = new List<string>();
			string jid = "";
			string domain = "";
			string crmTag = "";

			// Splits the JID at the '@': "a@b" gives user part "a" and domain "b".
			if (!string.IsNullOrEmpty(result.JID) && result.JID.Contains('@'))
			{
				var jidsplit = result.JID?.Split('@');
				jid = jidsplit[0];
				domain = jidsplit[1];
			}

			foreach (string adr in result.ContactSources)
			{
				// A source "Label:value" splits into ["Label", "value"]; a source with no colon
				// has no parts[1] and throws, which OpenInfo catches.
				var parts = adr.Replace("<fax>", IXNERO.Resources.Properties.Resources.FaxNumber)
							.Replace("<mail>", IXNERO.Resources.Properties.Resources.EmailAddress)
							.Split(':');

				if (parts[0] == IXNERO.Resources.Properties.Resources.FaxNumber)
				{
					fax.Add(parts[1]);
				}
				else if (parts[0] == IXNERO.Resources.Properties.Resources.EmailAddress)
				{
					email.Add(parts[1]);
				}
				else if (parts[0] == IXNERO.Resources.Const.Strings.Crm.CRM_TAG)
				{
					// The whole source, as OpenCrm picks the connector by its tag.
					crmTag = adr;
				}
				else
				{
					// Keyed by the trimmed number with the label as value, so a number listed
					// twice keeps the last label.
					number[parts[1].Trim()] = parts[0];
				}

				// Checked separately from the chain above, so the internal number also sits in the
				// number map; this copy is not trimmed.
				if (parts[0] == IXNERO.Resources.Properties.Resources.InternalNumber)
				{
					internalNumber = parts[1];
				}
			}

			var member = new TeamMember(
				-1,
				0,
				"",
				"",
				"",
				result.FirstName,
				result.LastName,
				"",
				internalNumber,
				number,
				fax,
				email,
				crmTag,
				null,
				"",
				jid,
				domain,
				null,
				result.CompanyName,
				true,
				true);

			bool isFavorite = false;
			// A matched team member replaces the assembled one, and its favourite state is read by
			// TeamMemberId.
			if (teamViewMember != null)
			{
				member = teamViewMember;
				identity.TeamService.GetFavoriteStates().TryGetValue(teamViewMember.TeamMemberId, out isFavorite);
			}

			var model = new TeamMemberViewModel(
				member,
				isFavorite,
				identity.TeamService,
				identity,
				identity,
				identity,
				identity.EnvironmentManager,
				null,
				identity.CallRecordingDetection,
				identity.CallHistory,
				identity,
				new AvatarCache<string>(0, 0),
				identity.UserSettings,
				identity.RoutesManager,
				identity.SetForward);
			var converter = new ImageToBitmapImageConverter();
			// Converts the result's avatar with the invariant culture and casts the output to
			// BitmapImage.
			model.Avatar = (BitmapImage)converter.Convert(result.Avatar, typeof(Image), null, CultureInfo.InvariantCulture);
			return model;
		}

		/// <summary>
		/// Each of these click handlers logs the click and raises the matching static event with
		/// this item.
		/// </summary>
		private void Call_Click(object sender, RoutedEventArgs e)
		{
			Log.Debug("Call clicked.");
			OnCallClicked(new(this));
		}

		private void Chat_Click(object sender, RoutedEventArgs e)
		{
			Log.Debug("Chat clicked.");
			OnChatClicked(new(this));
		}

		private void AldeBex_Click(object sender, RoutedEventArgs e)
		{
			Log.Debug("Start Aldebex-session clicked.");
			OnAldebexClicked(new(this));
		}

		#endregion
	}
}
