/*
 * Shows topmost pickup popups for colleagues' ringing calls and keeps them stacked in the
 * bottom-right corner of the work area. Each change to the pickupable-call list closes popups
 * whose calls are gone. It then opens popups for new calls that pass the monitoring settings.
 * Popups are keyed by call id, and closing one removes it from the dictionary and re-stacks the
 * rest. All dictionary access is serialized by one lock object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Velrovo.IXNERO.BusinessLayer;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.BusinessLayer.Crown;
using Velrovo.IXNERO.UI.ViewModels;
using Velrovo.Net.Services.TeamServices;

namespace Velrovo.IXNERO.UI
{
	public class PopupHandler : IDisposable
	{
		/// <summary>
		/// Open popups keyed by call id; entries are removed only by Popup_Closed, so a popup stays
		/// listed until its window has actually closed.
		/// </summary>
		readonly Dictionary<string, CallPickupPopup> callPickupPopups = new Dictionary<string, CallPickupPopup>();
		readonly ITeamService teamService;
		readonly IActiveCallManager activeCallManager;
		readonly ICallService callService;
		readonly IDndHandling dndHandling;
		readonly IAvatarCache<string> avatarCache;
		readonly long crownId;
		readonly IUserSettings userSettings;
		bool disposedValue;

		public PopupHandler(ITeamService teamService, IActiveCallManager activeCallManager, ICallService callService,
			IDndHandling dndHandling, IAvatarCache<string> avatarCache, long crownId, IUserSettings userSettings)
		{
			this.teamService = teamService;
			this.activeCallManager = activeCallManager;
			this.callService = callService;
			this.dndHandling = dndHandling;
			this.avatarCache = avatarCache;
			this.crownId = crownId;
			this.userSettings = userSettings;

			this.dndHandling.PickupableCallsChanged += this.DndHandling_PickupableCallsChanged;
		}

		readonly object classLock = new object();


		/// <summary>
		/// Runs on the UI thread because popups are WPF windows. Stale popups are collected into a
		/// separate list before closing because each Close raises Popup_Closed, which removes the
		/// entry from the dictionary being enumerated.
		/// </summary>
		private void DndHandling_PickupableCallsChanged(object sender, PickupableCallEventArgs e)
		{
			Application.Current.Dispatcher.Invoke((Action)(() =>
			{
				var favoriteStates = teamService.GetFavoriteStates();

				lock (this.classLock)
				{
					var popupsToRemove = new List<CallPickupPopup>();
					foreach (var popup in this.callPickupPopups)
					{
						if(!e.PickupableCalls.Any(p => popup.Key == p.CallId))
							popupsToRemove.Add(popup.Value);
					}

					// Close raises Closed synchronously on this thread, and the lock is re-entrant
					// for the owning thread, so Popup_Closed can take it here without blocking.
					popupsToRemove.ForEach(p => p.Close());

					foreach (var pickupableCall in e.PickupableCalls)
					{
						if(!this.callPickupPopups.ContainsKey(pickupableCall.CallId))
						{
							var teamMember = teamService.GetCurrentTeam().FindByPersonId(pickupableCall.CalleePersonId);
							favoriteStates.TryGetValue(teamMember.TeamMemberId, out bool isFavourite);

							if (CallCausesPopup(teamMember, isFavourite, pickupableCall.CallerPhoneNumber))
							{
								var popupViewModel = new CallPickupPopupViewModel(new TeamMemberViewModel(teamMember, isFavourite, null, null, null, null, null, null, null, null, null, this.avatarCache, this.userSettings, null, null), pickupableCall.CallerPhoneNumber, pickupableCall.CallId, activeCallManager);
                                popupViewModel.Callee.Avatar = this.avatarCache.Get(teamMember.RemoteAvatarId);

								var callPickupPopup = new CallPickupPopup { DataContext = popupViewModel };
								callPickupPopup.Closed += Popup_Closed;
								callPickupPopup.Topmost = true;
								callPickupPopup.Show();

								// SortPopups runs after the insert so the new popup gets its slot
								// in the stack.
								this.callPickupPopups[pickupableCall.CallId] = callPickupPopup;
								this.SortPopups();
							}
						}
					}
				}
			}));
		}

        /// <summary>
        /// Every condition must pass in turn: the caller's side (internal if the number is a team
        /// member's, otherwise external) must be monitored; the callee must be a monitored
        /// favourite or share a group with the current user; the popup count must be below the
        /// maximum; and either popups during calls are enabled or there is no active call. With the
        /// default maximum of 1, a second popup is refused while one is open.
        /// </summary>
        private bool CallCausesPopup(TeamMember teamMember, bool isFavourite, string callerPhoneNumber)
        {
            var incomingCallIsInternal = this.teamService.GetCurrentTeam().FindByPhoneNumber(callerPhoneNumber) != null;
            var myself = this.teamService.GetCurrentTeam().TeamMembers.FirstOrDefault(t => t.PersonId == this.crownId);
            var isInGroup = teamMember.GroupNames?.Any(g => myself?.GroupNames?.Any(m => m == g) == true) == true;

            if ((Settings.Instance.GetBool(Resources.Const.SettingNames.MONITOR_INTERNAL, false) && incomingCallIsInternal)
                 || (Settings.Instance.GetBool(Resources.Const.SettingNames.MONITOR_EXTERNAL, false) && !incomingCallIsInternal))
            {
                if ((Settings.Instance.GetBool(Resources.Const.SettingNames.MONITOR_FAVOURITES, false) && isFavourite)
                    || (Settings.Instance.GetBool(Resources.Const.SettingNames.MONITOR_GROUPS, false) && isInGroup))
                {
                    if (Settings.Instance.GetInt(Resources.Const.SettingNames.MAX_MONITOR_POPUPS, 1) > this.callPickupPopups.Count)
                    {
                        return Settings.Instance.GetBool(Resources.Const.SettingNames.MONITOR_POPUP_ON_CALL, false)
                            || !this.callService.HasActiveCalls;
                    }
                }
            }
            return false;
        }

        private void Popup_Closed(object sender, EventArgs e)
		{
			lock (this.classLock)
			{
				if(sender is CallPickupPopup popup)
				{
					if(popup.DataContext is CallPickupPopupViewModel viewmodel)
						this.callPickupPopups.Remove(viewmodel.CallId);
				}
			}

			this.SortPopups();
		}

		/// <summary>
		/// Stacks popups upward from the bottom-right corner and starts a new column to the left
		/// when one would go above the screen top. With a work-area bottom of 1000 and a height of
		/// 300, tops are 700, 400 and 100. The fourth popup would sit at -200, so it moves to
		/// column two at 700.
		/// </summary>
		private void SortPopups()
		{
			Application.Current.Dispatcher.Invoke((Action)(() =>
			{
				lock (this.classLock)
				{
					var screenBounds = SystemParameters.WorkArea;

					int col = 1;
					int row = 1;

					foreach (var popup in this.callPickupPopups.Values)
					{
						var top = screenBounds.Bottom - popup.Height * row;
						if (top < 0)
						{
							col++;
							row = 1;
							top = screenBounds.Bottom - popup.Height;
						}

						popup.Left = screenBounds.Right - (popup.Width * col);
						popup.Top = top;

						row++;
					}
				}
			}));
		}

		protected virtual void Dispose(bool disposing)
		{
			lock (this.classLock)
			{
				if (!this.disposedValue)
				{
					if (disposing)
					{
						this.dndHandling.PickupableCallsChanged -= this.DndHandling_PickupableCallsChanged;

						// ToList copies the values first, because each Close removes its entry
						// from the dictionary through Popup_Closed.
						this.callPickupPopups.Values.ToList().ForEach(cpp => cpp.Close());
					}

					this.disposedValue = true;
				}
			}
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}
	}
}
