/*
 * Backs an operator's team panel: it turns the team service's member list into a filtered, paged
 * contact list with 30 entries a page, a favorites list and a group picker. It can also replace
 * that list with search-engine results, or treat the filter text as a number to dial or as DTMF
 * during a call. Team updates flow through GenerateTeamView into teamMembers and GroupList, then
 * RefreshTeamView applies filter and page into TeamList. Search fills searchResults, which
 * RefreshPaging prefers while it is non-empty. Visible members and favorites are kept registered
 * with the presence service by diffing id lists, and all member lists share teamMembersLock.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using Velrovo.IXNERO.UI.Command;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using static Velrovo.IXNERO.Resources.Const;
using Velrovo.Net.Services.PresenceService;
using Velrovo.Net.Services.TeamServices;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;
using Velrovo.UniConnect.SearchEngine;

namespace Velrovo.IXNERO.UI.ViewModels;

public class OperatorTeamViewModel : BindableBase
{

    /// <summary>
    /// Set to true only for the duration of Search, so the view can show a busy state.
    /// </summary>
    private bool isSearching;
    /// <summary>
    /// Zero-based page index; page button captions are one-based, so a button showing caption N
    /// selects page N - 1.
    /// </summary>
    private int currentPage;
    /// <summary>
    /// Computed by integer division of the item count by 30, e.g. 65 items gives 2, the index of
    /// the last page holding items 60 to 64.
    /// </summary>
    private int pages;
    private readonly IAvatarCache<string> avatarCache;
    private readonly IPresenceService presenceService;
    private readonly ITeamService teamService;
    private readonly ICallService callService;
    private readonly ISearchManager searchManager;
    private readonly IMyselfPerson myselfPerson;
    private readonly IWindowControl windowControl;
    private readonly IEnvironmentManager environmentManager;
    private readonly ICrmService crmService;

    /// <summary>
    /// Computed from FavoriteList, so RefreshFavorites raises its change notification by hand.
    /// </summary>
    public bool HasFavorites => FavoriteList.ContactList.Count > 0;

    public RelayCommand DialCommand { get; private set; }
    public RelayCommand SearchCommand { get; private set; }
    public RelayCommand EnterPressedCommand { get; private set; }
    public RelayCommand EraseCommand { get; private set; }

    public RelayCommand PageBackCommand { get; private set; }
    public RelayCommand PageForwardCommand { get; private set; }

    public RelayCommand Page0Command { get; private set; }
    public RelayCommand Page1Command { get; private set; }
    public RelayCommand Page2Command { get; private set; }
    public RelayCommand Page3Command { get; private set; }
    public RelayCommand Page4Command { get; private set; }
    public RelayCommand Dial0Command { get; private set; }
    public RelayCommand Dial1Command { get; private set; }
    public RelayCommand Dial2Command { get; private set; }
    public RelayCommand Dial3Command { get; private set; }
    public RelayCommand Dial4Command { get; private set; }
    public RelayCommand Dial5Command { get; private set; }
    public RelayCommand Dial6Command { get; private set; }
    public RelayCommand Dial7Command { get; private set; }
    public RelayCommand Dial8Command { get; private set; }
    public RelayCommand Dial9Command { get; private set; }
    public RelayCommand DialAsteriskCommand { get; private set; }
    public RelayCommand DialHashCommand { get; private set; }

    /// <summary>
    /// Raised at the end of GenerateTeamView, after TeamList, GroupList and FavoriteList have been
    /// rebuilt.
    /// </summary>
    public event EventHandler TeamviewDrawn;

    protected virtual void OnTeamviewDrawn(EventArgs e)
    {
        Log.Debug("Raising \"OnTeamviewDrawn\".", null, Tag.Events);
        TeamviewDrawn?.Invoke(this, e);
    }

    /// <summary>
    /// Only a real change resets state: search results are dropped so RefreshPaging falls back to
    /// the team view, captions return to 1 to 5 and the first page is drawn with the new filter.
    /// </summary>
    public string FilterText
    {
        get => filterText;
        set
        {
            if (filterText != value)
            {
                filterText = value;

                // Both commands' CanExecute depend on the text, so buttons must re-query after
                // every edit.
                SearchCommand.RaiseCanExecuteChanged();
                DialCommand.RaiseCanExecuteChanged();
                lock (teamMembersLock)
                {
                    searchResults.Clear();
                }

                CaptionPageButton0 = 1;
                CaptionPageButton1 = 2;
                CaptionPageButton2 = 3;
                CaptionPageButton3 = 4;
                CaptionPageButton4 = 5;
                CurrentPage = 0;

                RefreshTeamView();
                OnPropertyChanged(nameof(FilterText));
            }
        }
    }

    /// <summary>
    /// Unlike FilterText there is no equality check, so assigning the same group still clears
    /// search results and redraws from page 0.
    /// </summary>
    public string SelectedGroup
    {
        get => selectedGroup;
        set
        {
            selectedGroup = value;

            lock (teamMembersLock)
            {
                searchResults.Clear();
            }

            CaptionPageButton0 = 1;
            CaptionPageButton1 = 2;
            CaptionPageButton2 = 3;
            CaptionPageButton3 = 4;
            CaptionPageButton4 = 5;
            CurrentPage = 0;


            RefreshTeamView();
            OnPropertyChanged(nameof(SelectedGroup));
        }
    }



    public bool IsSearching
    {
        get => isSearching;
        set
        {
            isSearching = value;
            OnPropertyChanged(nameof(IsSearching));
        }
    }
    /// <summary>
    /// Setting this does not re-query PageBack or PageForward; callers or the refresh methods raise
    /// CanExecuteChanged.
    /// </summary>
    public int CurrentPage
    {
        get => currentPage;
        set
        {
            currentPage = value;
            OnPropertyChanged(nameof(CurrentPage));
        }
    }
    public int Pages
    {
        get => pages;
        set
        {
            pages = value;
            OnPropertyChanged(nameof(Pages));
        }
    }

    public int CaptionPageButton0
    {
        get => captionPageButton0;
        set
        {
            captionPageButton0 = value;
            OnPropertyChanged(nameof(CaptionPageButton0));
        }
    }

    public int CaptionPageButton1
    {
        get => captionPageButton1;
        set
        {
            captionPageButton1 = value;
            OnPropertyChanged(nameof(CaptionPageButton1));
        }
    }

    public int CaptionPageButton2
    {
        get => captionPageButton2;
        set
        {
            captionPageButton2 = value;
            OnPropertyChanged(nameof(CaptionPageButton2));
        }
    }

    public int CaptionPageButton3
    {
        get => captionPageButton3;
        set
        {
            captionPageButton3 = value;
            OnPropertyChanged(nameof(CaptionPageButton3));
        }
    }

    public int CaptionPageButton4
    {
        get => captionPageButton4;
        set
        {
            captionPageButton4 = value;
            OnPropertyChanged(nameof(CaptionPageButton4));
        }
    }

    /// <summary>
    /// TeamList holds only the current page, either filtered team members or search results;
    /// FavoriteList holds every member flagged as favorite.
    /// </summary>
    public OperatorContactListViewModel TeamList { get; private set; } = new OperatorContactListViewModel();
    public OperatorContactListViewModel FavoriteList { get; private set; } = new OperatorContactListViewModel();
    //holds all groups of the team members
    public ObservableCollection<string> GroupList { get; private set; } = new ObservableCollection<string> { "" };

    /// <summary>
    /// Registered with WPF collection synchronization so GroupList can be rebuilt from the
    /// thread-pool task started by DrawTeamviewFromCache.
    /// </summary>
    private readonly object groupListLock = new object();
    private string filterText = "";
    private string selectedGroup = "";
    private int captionPageButton0 = 1;
    private int captionPageButton1 = 2;
    private int captionPageButton2 = 3;
    private int captionPageButton3 = 4;
    private int captionPageButton4 = 5;


    /// <summary>
    /// Full list of members with an internal number, sorted by first and last name; rebuilt by
    /// GenerateTeamView.
    /// </summary>
    private readonly List<OperatorContactViewModel> teamMembers = [];
    /// <summary>
    /// While non-empty, paging shows these results instead of the filtered team.
    /// </summary>
    private readonly List<ISearchResult> searchResults = [];
    /// <summary>
    /// Guards teamMembers, searchResults and both monitored id lists; the refresh methods re-enter
    /// it, which the reentrant monitor permits.
    /// </summary>
    private readonly object teamMembersLock = new object();
    /// <summary>
    /// Ids currently registered with the presence service for the visible page; kept so each
    /// refresh only adds and removes the difference.
    /// </summary>
    private readonly List<long> monitoredMembers = new List<long>();
    /// <summary>
    /// Tracked apart from monitoredMembers so favorites stay monitored regardless of which page is
    /// shown.
    /// </summary>
    private readonly List<long> monitoredFavorites = new List<long>();


    public OperatorTeamViewModel(ITeamService teamService, IAvatarCache<string> avatarCache,
        IPresenceService presenceService, ICallService callService, ISearchManager searchManager,
        IMyselfPerson myselfPerson, IWindowControl windowControl, IEnvironmentManager environmentManager, ICrmService crmService)
    {
        // Lets bindings read GroupList while GenerateTeamView modifies it under groupListLock on
        // another thread.
        BindingOperations.EnableCollectionSynchronization(GroupList, groupListLock);

        DialCommand = new RelayCommand(this.Dial, this.CanDial);
        SearchCommand = new RelayCommand(this.Search, this.CanSearch);
        EnterPressedCommand = new RelayCommand(this.EnterPressed);
        EraseCommand = new RelayCommand(this.EraseSelection);
        PageBackCommand = new RelayCommand(this.PageBack, this.CanPageBack);

        Page0Command = new RelayCommand(this.Page0);
        Page1Command = new RelayCommand(this.Page1);
        Page2Command = new RelayCommand(this.Page2);
        Page3Command = new RelayCommand(this.Page3);
        Page4Command = new RelayCommand(this.Page4);
        PageForwardCommand = new RelayCommand(this.PageForward, this.CanPageForward);
        Dial0Command = new RelayCommand(this.Dial0);
        Dial1Command = new RelayCommand(this.Dial1);
        Dial2Command = new RelayCommand(this.Dial2);
        Dial3Command = new RelayCommand(this.Dial3);
        Dial4Command = new RelayCommand(this.Dial4);
        Dial5Command = new RelayCommand(this.Dial5);
        Dial6Command = new RelayCommand(this.Dial6);
        Dial7Command = new RelayCommand(this.Dial7);
        Dial8Command = new RelayCommand(this.Dial8);
        Dial9Command = new RelayCommand(this.Dial9);
        DialAsteriskCommand = new RelayCommand(this.DialAsterisk);
        DialHashCommand = new RelayCommand(this.DialHash);

        this.avatarCache = avatarCache;
        this.presenceService = presenceService;
        this.teamService = teamService;
        this.callService = callService;
        this.searchManager = searchManager;
        this.myselfPerson = myselfPerson;
        this.windowControl = windowControl;
        this.environmentManager = environmentManager;
        this.crmService = crmService;
        // Handlers run on whatever thread the team service raises them on, which is why the
        // refresh paths marshal command updates through the dispatcher.
        teamService.TeamUpdated += TeamService_TeamUpdated;
        teamService.FavoriteStatesUpdated += TeamService_FavoriteStatesUpdated;
    }

    /// <summary>
    /// Draws directly from cache if the team has already been loaded
    /// </summary>
    public void DrawTeamviewFromCache()
    {
        // With no members yet nothing is drawn here; the TeamUpdated handler draws once the team
        // arrives.
        var team = teamService.GetCurrentTeam();
        if (team.TeamMembers.Any())
        {
            Log.Debug("Teamview already loaded - Drawing teamview from cache", null, Tag.TeamView);
            Task.Run(() => GenerateTeamView(team.TeamMembers));
        }
    }

    /// <summary>
    /// Captions are shifted only when the new page falls before the first button's page, e.g.
    /// captions 5 to 9 at page 4, back to page 3: 3 &lt; 5, so CheckLowPage moves captions to 3 to
    /// 7 and page 3 now sits under the second button.
    /// </summary>
    private void PageBack()
    {
        CurrentPage--;
        PageForwardCommand.RaiseCanExecuteChanged();
        PageBackCommand.RaiseCanExecuteChanged();
        // Damit die Buttons nicht nach unten "auslaufen" lassen wir die automatische Hochzaehlung erst ab Seite 2
        // auf dem Dialpad laufen
        if (CurrentPage < captionPageButton0)
        {
            CheckLowPage();
        }

        RefreshPaging();
    }

    private bool CanPageBack()
    {
        return CurrentPage > 0;
    }

    /// <summary>
    /// Jumps to the first button's page and then re-centres, e.g. captions 3 to 7: page becomes 2,
    /// CheckLowPage shifts to 1 to 5, so page 2 sits under the third button.
    /// </summary>
    private void Page0()
    {
        CurrentPage = CaptionPageButton0 - 1;
        CheckLowPage();
        PageForwardCommand.RaiseCanExecuteChanged();
        PageBackCommand.RaiseCanExecuteChanged();
        RefreshPaging();
    }

    /// <summary>
    /// Shifts captions down by 2 for pages above 1 and resets them to 1 to 5 at page 1; at page 0
    /// captions stay as they are.
    /// </summary>
    private void CheckLowPage()
    {
        if (CurrentPage > 1)
        {
            CaptionPageButton0 -= 2;
            CaptionPageButton1 -= 2;
            CaptionPageButton2 -= 2;
            CaptionPageButton3 -= 2;
            CaptionPageButton4 -= 2;
        }

        if (CurrentPage == 1)
        {
            CaptionPageButton0 = 1;
            CaptionPageButton1 = 2;
            CaptionPageButton2 = 3;
            CaptionPageButton3 = 4;
            CaptionPageButton4 = 5;
        }
    }

    /// <summary>
    /// The middle buttons only change the page and leave captions where they are.
    /// </summary>
    private void Page1()
    {
        CurrentPage = CaptionPageButton1 - 1;
        RefreshPaging();
    }

    private void Page2()
    {
        CurrentPage = CaptionPageButton2 - 1;
        RefreshPaging();
    }
    private void Page3()
    {
        CurrentPage = CaptionPageButton3 - 1;
        RefreshPaging();
    }
    /// <summary>
    /// Jumps to the last button's page and re-centres, e.g. 10 pages and captions 1 to 5: page
    /// becomes 4, 4 &lt;= 8 so captions move to 3 to 7 and page 4 sits under the third button.
    /// </summary>
    private void Page4()
    {
        CurrentPage = CaptionPageButton4 - 1;
        CheckHighPage();
        PageForwardCommand.RaiseCanExecuteChanged();
        PageBackCommand.RaiseCanExecuteChanged();
        RefreshPaging();
    }

    /// <summary>
    /// Shifts captions up by 2 while at least one page lies beyond the next, and by 1 on the page
    /// just before the last, e.g. Pages 5, page 4: 4 &lt;= 3 fails, 4 == 4 holds, captions 1 to 5
    /// become 2 to 6.
    /// </summary>
    private void CheckHighPage()
    {
        // Damit die Buttons nicht von oben "auslaufen" lassen wir die automatische Hochzaehlung nicht
        // auf der letzten Seite und den letzten drei Seiten des Dialpads laufen
        if (currentPage <= Pages - 2)
        {
            CaptionPageButton0 += 2;
            CaptionPageButton1 += 2;
            CaptionPageButton2 += 2;
            CaptionPageButton3 += 2;
            CaptionPageButton4 += 2;
        }

        // Fix Pagebuttons to not trigger increasing Page numbers
        if (currentPage == Pages - 1)
        {
            CaptionPageButton0 = CaptionPageButton0 + 1;
            CaptionPageButton1 = CaptionPageButton1 + 1;
            CaptionPageButton2 = CaptionPageButton2 + 1;
            CaptionPageButton3 = CaptionPageButton3 + 1;
            CaptionPageButton4 = CaptionPageButton4 + 1;
        }
    }

    /// <summary>
    /// Captions move once the new page reaches the last button's page, e.g. captions 1 to 5, page 3
    /// forward to 4: 4 &gt;= 4, so CheckHighPage runs.
    /// </summary>
    private void PageForward()
    {
        CurrentPage++;
        PageForwardCommand.RaiseCanExecuteChanged();
        PageBackCommand.RaiseCanExecuteChanged();
        if (CurrentPage >= CaptionPageButton4 - 1)
        {
            CheckHighPage();
        }

        RefreshPaging();
    }

    /// <summary>
    /// Compares against the last page index, e.g. 65 items give Pages 2, so forward is enabled on
    /// pages 0 and 1.
    /// </summary>
    private bool CanPageForward()
    {
        return CurrentPage < Pages;
    }

    /// <summary>
    /// Chooses the data source by whether a search is active; the called methods take the same lock
    /// again.
    /// </summary>
    private void RefreshPaging()
    {
        lock (teamMembersLock)
        {
            if (searchResults.Count > 0)
            {
                RefreshSearchResults();
            }
            else
            {
                RefreshTeamView();
            }
        }
    }

    private void Dial()
    {
        // do not move the next line up to the parameter because the string would have been erased before being processed
        // Dial should not be called when the FilterText is empty thanks to the CanExecute method 
        callService.InitiateCall(FilterText.Trim(), false);
        FilterText = "";
    }

    /// <summary>
    /// Enables dialling only when the trimmed filter text matches the phone-number pattern.
    /// </summary>
    private bool CanDial()
    {
        return RegularExpressions.PhoneNumberRegex.IsMatch(FilterText.Trim());
    }

    /// <summary>
    /// Previously visible members are unregistered from presence before the list is replaced; a
    /// copy is passed so clearing monitoredMembers next cannot change the list handed to the
    /// service.
    /// </summary>
    private void Search()
    {
        IsSearching = true;
        lock (teamMembersLock)
        {
            presenceService.RemoveIdsFromMonitoring(new List<long>(monitoredMembers));
            monitoredMembers.Clear();
            TeamList.ContactList.Clear();
            searchResults.Clear();
            searchResults.AddRange(
                searchManager.Search(FilterText, true));
            // Same integer division as in RefreshTeamView, giving the last zero-based page index
            // for a partly filled page.
            Pages = searchResults.Count() / 30;
            CurrentPage = 0;
        }

        IsSearching = false;
        // Runs after the lock is released and after IsSearching is reset; it takes the lock
        // itself.
        RefreshSearchResults();
    }

    /// <summary>
    /// Enter dials when the untrimmed text looks like a phone number and otherwise searches,
    /// without consulting CanSearch.
    /// </summary>
    private void EnterPressed()
    {
        if (RegularExpressions.PhoneNumberRegex.IsMatch(FilterText))
        {
            Dial();
            return;
        }
        Search();
    }

    /// <summary>
    /// Builds view models for the 30 results of the current page and registers their person ids for
    /// presence; captions are reset to 1 to 5 on every call, including after a page button has
    /// shifted them.
    /// </summary>
    private void RefreshSearchResults()
    {
        lock (teamMembersLock)
        {
            var searchResult = new List<OperatorContactViewModel>();
            foreach (var sr in searchResults.Skip(CurrentPage * 30).Take(30))
            {
                // Results from the team resolver are mapped back to the team member so they get
                // avatars; other results are wrapped directly.
                if (sr.SearchEngineName == typeof(Velrovo.IXNERO.BusinessLayer.SearchEngine.TeamViewResolver).Name)
                {
                    var teamMember = teamService.GetCurrentTeam().FindByMemberId(sr.Id);
                    if (teamMember.PersonId.HasValue)
                    {
                        monitoredMembers.Add(teamMember.PersonId.Value);
                    }

                    searchResult.Add(new OperatorContactViewModel(teamMember, avatarCache, presenceService, teamService,
                        callService, windowControl, environmentManager, crmService));
                }
                else
                {
                    searchResult.Add(new OperatorContactViewModel(sr, presenceService, teamService, callService,
                       windowControl, environmentManager, crmService));
                }
            }

            presenceService.AddIdsForMonitoring(monitoredMembers);
            TeamList.SetContactList(searchResult);
            CaptionPageButton0 = 1;
            CaptionPageButton1 = 2;
            CaptionPageButton2 = 3;
            CaptionPageButton3 = 4;
            CaptionPageButton4 = 5;
        }

        // CanExecuteChanged is raised through the UI dispatcher because this can run off the UI
        // thread.
        Application.Current.Dispatcher.Invoke(() =>
        {
            PageForwardCommand.RaiseCanExecuteChanged();
            PageBackCommand.RaiseCanExecuteChanged();
        });
    }


    /// <summary>
    /// Non-empty text that is not a phone number enables Search, so numeric input enables Dial
    /// instead and the two never apply together.
    /// </summary>
    private bool CanSearch()
    {
        return !string.IsNullOrEmpty(FilterText) && !RegularExpressions.PhoneNumberRegex.IsMatch(FilterText.Trim());
    }

    /// <summary>
    /// Each setter already clears search results and redraws from page 0.
    /// </summary>
    private void EraseSelection()
    {
        FilterText = "";
        SelectedGroup = "";
        RefreshTeamView();
    }

    /// <summary>
    /// Handles event "TeamsUpdated" from the teamservice. Redraws the teamview.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TeamService_TeamUpdated(object? sender, TeamEventArgs e)
    {
        GenerateTeamView(e.Team.TeamMembers);
    }

    /// <summary>
    /// Favorite states are fetched before taking the lock; members without an internal number are
    /// skipped, and distinct group names are collected alongside.
    /// </summary>
    private void GenerateTeamView(IEnumerable<TeamMember> team)
    {
        var tempGroups = new List<string> { "" };
        var favoriteStates = teamService.GetFavoriteStates();
        lock (teamMembersLock)
        {
            teamMembers.Clear();

            foreach (var teamMember in team.Where(t => !string.IsNullOrEmpty(t.InternalNumber))
                         .OrderBy(GetOrderKeySelector))
            {
                // A member missing from the favorites map leaves isFavorite false.
                favoriteStates.TryGetValue(teamMember.TeamMemberId, out var isFavorite);
                teamMembers.Add(new OperatorContactViewModel(teamMember, avatarCache, presenceService, teamService,
                    callService, windowControl, environmentManager, crmService)
                {
                    IsFavorite = isFavorite
                });
                foreach (var departement in teamMember.GroupNames)
                {
                    if (!tempGroups.Contains(departement))
                    {
                        tempGroups.Add(departement);
                    }
                }
            }

            CurrentPage = 0;
            CaptionPageButton0 = 1;
            CaptionPageButton1 = 2;
            CaptionPageButton2 = 3;
            CaptionPageButton3 = 4;
            CaptionPageButton4 = 5;
        }

        // Sorting puts the empty "all groups" entry first; GroupList is rebuilt under its own lock
        // so bindings see a consistent collection.
        tempGroups.Sort();
        lock (groupListLock)
        {
            GroupList.Clear();
            foreach (var group in tempGroups)
            {
                GroupList.Add(group);
            }
        }

        RefreshTeamView();
        RefreshFavorites();

        OnTeamviewDrawn(EventArgs.Empty);
    }

    /// <summary>
    /// Sort key "FirstName LastName"; string concatenation turns null name parts into empty text.
    /// </summary>
    private object GetOrderKeySelector(TeamMember arg)
    {
        return arg.FirstName + " " + arg.LastName;
    }

    /// <summary>
    /// Entries are matched to loaded view models by CrownId; entries with no matching member are
    /// ignored.
    /// </summary>
    private void TeamService_FavoriteStatesUpdated(object? sender, FavoriteStatesEventArgs e)
    {
        lock (teamMembersLock)
        {
            foreach (var entry in e.FavoriteStates)
            {
                var teamMemberVm = teamMembers.FirstOrDefault(t => t.CrownId == entry.Key);
                if (teamMemberVm != null)
                {
                    teamMemberVm.IsFavorite = entry.Value;
                }
            }
        }

        RefreshFavorites();
    }

    /// <summary>
    /// Filtering and paging happen under the lock, but TeamList is set outside it; presence is then
    /// updated by difference, e.g. old {1,2,3} and new {2,3,4} remove 1 and add 4.
    /// </summary>
    private void RefreshTeamView()
    {
        var tempTeamMembers = new List<OperatorContactViewModel>();
        var newMonitoredMembers = new List<long>();
        lock (teamMembersLock)
        {
            // Filter and page
            tempTeamMembers.AddRange(teamMembers.Where(t => ApplyFilter(t)));
            // Counted before paging, so Pages reflects all matching members, not just the current
            // page.
            Pages = tempTeamMembers.Count() / 30;
            tempTeamMembers = tempTeamMembers.Skip(CurrentPage * 30).Take(30).ToList();
        }

        TeamList.SetContactList(tempTeamMembers);
        Application.Current.Dispatcher.Invoke(() =>
        {
            PageForwardCommand.RaiseCanExecuteChanged();
            PageBackCommand.RaiseCanExecuteChanged();
        });

        foreach (var member in tempTeamMembers)
        {
            if (member.CrownId.HasValue)
            {
                newMonitoredMembers.Add(member.CrownId.Value);
            }
        }

        lock (teamMembersLock)
        {
            presenceService.RemoveIdsFromMonitoring(monitoredMembers.Where(m => !newMonitoredMembers.Contains(m))
                .ToList());
            presenceService.AddIdsForMonitoring(newMonitoredMembers.Where(m => !monitoredMembers.Contains(m)).ToList());
            monitoredMembers.Clear();
            monitoredMembers.AddRange(newMonitoredMembers);
        }
    }

    /// <summary>
    /// Same diff approach as RefreshTeamView but over every favorite, so favorites stay monitored
    /// when they are not on the visible page.
    /// </summary>
    private void RefreshFavorites()
    {
        lock (teamMembersLock)
        {
            FavoriteList.SetContactList(teamMembers.Where(t => t.IsFavorite).ToList());
            OnPropertyChanged(nameof(HasFavorites));
            var newMonitoredFavorites = new List<long>();
            foreach (var favorite in teamMembers.Where(t => t.IsFavorite))
            {
                if (favorite.CrownId.HasValue)
                {
                    newMonitoredFavorites.Add(favorite.CrownId.Value);
                }
            }

            presenceService.RemoveIdsFromMonitoring(monitoredFavorites.Where(m => !newMonitoredFavorites.Contains(m))
                .ToList());
            presenceService.AddIdsForMonitoring(
                newMonitoredFavorites.Where(m => !monitoredFavorites.Contains(m)).ToList());
            monitoredFavorites.Clear();
            monitoredFavorites.AddRange(newMonitoredFavorites);
        }
    }

    /// <summary>
    /// When the text cannot act as a name filter (empty, number-like or shorter than 2 trimmed
    /// characters) only the group restricts; otherwise the operator's own entry is hidden and
    /// DisplayName must contain the text case-insensitively, e.g. "mü" matches "Müller".
    /// </summary>
    private bool ApplyFilter(OperatorContactViewModel member)
    {
        if (!CanSearch() || filterText.Trim().Length < 2)
        {
            if (string.IsNullOrEmpty(SelectedGroup) || member.DepartmentList.Contains(SelectedGroup))
            {
                return true;
            }
        }

        if (member.CrownId == myselfPerson.CrownId)
        {
            return false;
        }

        if (member.DisplayName.ToLower().Contains(FilterText.ToLower()))
        {
            if (string.IsNullOrEmpty(SelectedGroup) || member.DepartmentList.Contains(SelectedGroup))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        return false;
    }

    /// <summary>
    /// Each keypad command forwards its single character to DialDigit.
    /// </summary>
    private void Dial0()
    {
        DialDigit("0");
    }

    private void Dial1()
    {
        DialDigit("1");
    }

    private void Dial2()
    {
        DialDigit("2");
    }

    private void Dial3()
    {
        DialDigit("3");
    }

    private void Dial4()
    {
        DialDigit("4");
    }

    private void Dial5()
    {
        DialDigit("5");
    }

    private void Dial6()
    {
        DialDigit("6");
    }

    private void Dial7()
    {
        DialDigit("7");
    }

    private void Dial8()
    {
        DialDigit("8");
    }

    private void Dial9()
    {
        DialDigit("9");
    }

    private void DialAsterisk()
    {
        DialDigit("*");
    }

    private void DialHash()
    {
        DialDigit("#");
    }

    /// <summary>
    /// During an active call the key is sent as DTMF and the text is untouched; otherwise it is
    /// appended, e.g. "12" becomes "123", and the FilterText setter resets paging and re-evaluates
    /// Dial and Search.
    /// </summary>
    private void DialDigit(string digit)
    {
        if (callService.HasActiveCalls)
        {
            callService.DialDtmf(digit);
            return;
        }

        FilterText = FilterText + digit;
    }
}
