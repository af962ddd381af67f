/*
 * Keeps a bindable list of call-center teams in step with the team service, plus one extra "book
 * out all" entry with id -1 at the end. A full rebuild runs once in the constructor and again on
 * each TeamsChanged event. TeamBookStateChanged only copies each team's booked-in flag onto the
 * existing entry with the same id. Both handlers hold the same lock that WPF uses for the
 * collection, so events raised off the UI thread can change it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using Velrovo.IXNERO.BusinessLayer.Crown;
using Velrovo.IXNERO.UI.Properties;

namespace Velrovo.IXNERO.UI.ViewModels
{
    public class OperatorCallCenterViewModel
    {
        /// <summary>
        /// Built once and re-added after every rebuild, so the "book out all" entry stays the same
        /// object and is always last.
        /// </summary>
        private readonly OperatorCallCenterItemViewModel bookOutAll;
        private readonly ICallCenterTeams callCenterTeams;

        public ObservableCollection<OperatorCallCenterItemViewModel> CallCenterList
        {
            get { return callCenterList; }
        }

        private readonly ObservableCollection<OperatorCallCenterItemViewModel> callCenterList = new ObservableCollection<OperatorCallCenterItemViewModel>();
        private readonly object lockObject = new object();

        public OperatorCallCenterViewModel(ICallCenterTeams callCenterTeams)
        {
            // Bindings take this lock when they read the list, and the handlers take it when they
            // write, so changes from other threads are safe for the view.
            BindingOperations.EnableCollectionSynchronization(CallCenterList, lockObject);
            this.callCenterTeams = callCenterTeams;
            bookOutAll = new OperatorCallCenterItemViewModel(-1L, Properties.Resources.BookOutAll, callCenterTeams);
            callCenterTeams.TeamsChanged += CallCenterTeams_TeamsChanged;
            callCenterTeams.TeamBookStateChanged += CallCenterTeams_TeamBookStateChanged;
            // The teams read at login, before this view model was built.
            CallCenterTeams_TeamsChanged(this, EventArgs.Empty);
        }

        private void CallCenterTeams_TeamBookStateChanged(object sender, EventArgs e)
        {
            lock (lockObject)
            {
                foreach (var team in callCenterTeams.Teamlist)
                {
                    // Entries are matched by team id, and a team with no entry in the list is
                    // skipped. The booked-in flag is set again on every call, even if it has not
                    // changed.
                    var item = CallCenterList.FirstOrDefault(l => l.Id == team.Id);
                    if (item != null)
                        item.IsBookedIn = team.IsBookedIn;
                }
            }
        }

        private void CallCenterTeams_TeamsChanged(object sender, EventArgs e)
        {
            lock (lockObject)
            {
                // Each rebuild makes new item view models, so any state on the old items, apart
                // from the shared "book out all" item, is lost.
                CallCenterList.Clear();
                foreach (var t in callCenterTeams.Teamlist)
                    CallCenterList.Add(new OperatorCallCenterItemViewModel(t, callCenterTeams));
                CallCenterList.Add(bookOutAll);
            }
        }
    }
}
