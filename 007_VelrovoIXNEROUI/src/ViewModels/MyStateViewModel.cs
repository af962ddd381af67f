using System;
using System.Collections.Generic;
using System.Linq;
using Velrovo.IXNERO.BusinessLayer;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.BusinessLayer.Crown;
using Velrovo.IXNERO.UI.Command;
using Velrovo.Net.Services.PresenceService;
using static Velrovo.IXNERO.Resources.Const;

namespace Velrovo.IXNERO.UI.ViewModels;

/// <summary>
/// The operator's own state: presence and status text, DND (soft DND stays on this client, person
/// DND goes to the phone system with a status text), route DND, the dial-out route and the
/// profile; each is changed through the shared selection list.
/// </summary>
public class MyStateViewModel : BindableBase, IMyStateViewModel
{
    private readonly IDndHandling dndHandling;
    private readonly IRouteHandling routeHandling;
    private readonly IProfileHandling profileHandling;
    private readonly IPresenceService presenceService;
    private readonly IMyselfPerson myself;
    private readonly IMultiSelectListViewModel selection;
    private readonly Action openStatusText;
    private bool isApiOnline;
    private string dialoutRouteName = "";

    public MyStateViewModel(IDndHandling dndHandling, IRouteHandling routeHandling, IProfileHandling profileHandling, IPresenceService presenceService,
        IMyselfPerson myself, IMultiSelectListViewModel selection, Action openStatusText)
    {
        this.dndHandling = dndHandling;
        this.routeHandling = routeHandling;
        this.profileHandling = profileHandling;
        this.presenceService = presenceService;
        this.myself = myself;
        this.selection = selection;
        this.openStatusText = openStatusText;

        OpenDndSelection = new RelayCommand(ShowDndSelection);
        OpenRouteDndSelection = new RelayCommand(ShowRouteDndSelection, () => HasRoutes);
        OpenDialoutSelection = new RelayCommand(ShowDialoutSelection, () => HasRoutes);
        OpenProfileSelection = new RelayCommand(ShowProfileSelection, () => HasProfiles);

        dndHandling.DndHandlingReady += (s, e) => { isApiOnline = true; Refresh(); };
        dndHandling.RoutePresenceChanged += (s, e) => Refresh();
        routeHandling.RoutesChanged += (s, e) => Refresh();
        presenceService.PresenceChanged += (s, e) => Refresh();
        presenceService.StatusMessageChanged += (s, e) => Refresh();
        if (myself.CrownId is long id)
        {
            presenceService.AddIdsForMonitoring([id]);
        }
    }

    public PresenceStates RawPresence => myself.CrownId is long id ? presenceService.GetPresenceStates(id) : PresenceStates.None;
    public string StatusMessage => myself.CrownId is long id ? presenceService.GetStatusMessage(id) : "";

    public DndState DndState
    {
        get
        {
            if (Settings.Instance.GetBool(SettingNames.SOFTDND, false))
            {
                return DndState.SoftDnd;
            }
            return dndHandling.IsPersonDnd(myself.CrownId) ? DndState.PersonDnd : DndState.NoDnd;
        }
    }

    public string DndStateName => DndState.ToString();

    public DndState RouteDndState => Routes().Any(r => dndHandling.IsRouteDnd(r.Value.Id)) ? DndState.PersonDnd : DndState.NoDnd;
    public string RouteDndStateName => RouteDndState.ToString();
    /// <summary>
    /// The profile last picked here or in the operator screen's profile list.
    /// </summary>
    public string ProfileName { get; set; } = "";
    public string DialoutRouteName => dialoutRouteName;
    public bool IsAPIOnline => isApiOnline;
    public bool HasProfiles => profileHandling.GetProfiles()?.Any() == true;
    public bool HasRoutes => Routes().Count > 0;
    public bool ShowRouteDnd => Routes().Count > 1;

    public RelayCommand OpenDndSelection { get; }
    public RelayCommand OpenRouteDndSelection { get; }
    public RelayCommand OpenDialoutSelection { get; }
    public RelayCommand OpenProfileSelection { get; }

    private IDictionary<string, Velrovo.UniConnect.Crown.Model.Json.IRouteInfo> Routes() => routeHandling.GetRoutes() ?? new Dictionary<string, Velrovo.UniConnect.Crown.Model.Json.IRouteInfo>();

    /// <summary>
    /// Raises every property again (the state comes from several services).
    /// </summary>
    public void Refresh()
    {
        OnPropertyChanged(null);
        System.Windows.Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
        {
            OpenRouteDndSelection.RaiseCanExecuteChanged();
            OpenDialoutSelection.RaiseCanExecuteChanged();
            OpenProfileSelection.RaiseCanExecuteChanged();
        }));
    }

    private void Show(IEnumerable<(string id, string text, bool state, Action select)> entries)
    {
        var items = new List<IMultiSelectListItemViewModel>();
        foreach (var (id, text, state, select) in entries)
        {
            var item = new MultiSelectListItemViewModel(id, null, text, state, true);
            item.SelectionChanged += (s, e) =>
            {
                select();
                Refresh();
            };
            items.Add(item);
        }
        selection.SetItems(items);
        selection.IsVisible = true;
    }

    private void ShowDndSelection()
    {
        var state = DndState;
        Show(
        [
            (Strings.Dnd.NODND, Strings.Dnd.NODND, state == DndState.NoDnd, () =>
            {
                Settings.Instance.SetValue(SettingNames.SOFTDND, false);
                dndHandling.SetPersonDnd(false, "", null);
            }),
            (Strings.Dnd.SOFTDND, Strings.Dnd.SOFTDND, state == DndState.SoftDnd, () => Settings.Instance.SetValue(SettingNames.SOFTDND, true)),
            (Strings.Dnd.PERSONDND, Strings.Dnd.PERSONDND, state == DndState.PersonDnd, () =>
            {
                Settings.Instance.SetValue(SettingNames.SOFTDND, false);
                openStatusText();
            }),
        ]);
    }

    private void ShowRouteDndSelection()
    {
        Show(Routes().Select(r =>
        {
            bool isDnd = dndHandling.IsRouteDnd(r.Value.Id);
            return (r.Key, r.Value.DisplayName, isDnd, (Action)(() => dndHandling.SetRouteDnd(r.Key, !isDnd)));
        }).ToList());
    }

    private void ShowDialoutSelection()
    {
        Show(Routes().Select(r => (r.Key, r.Value.DisplayName, r.Value.DisplayName == dialoutRouteName, (Action)(() =>
        {
            routeHandling.SetRoute(r.Key);
            dialoutRouteName = r.Value.DisplayName;
        }))).ToList());
    }

    private void ShowProfileSelection()
    {
        Show(profileHandling.GetProfiles().Select(p => (p.Id, p.Name, p.Name == ProfileName, (Action)(() =>
        {
            profileHandling.SetProfile(p.Id);
            ProfileName = p.Name;
        }))).ToList());
    }
}
