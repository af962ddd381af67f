using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.UI.ViewModels;
using Velrovo.Net.Services.TeamServices;
using Velrovo.Platform.Logging;
using static Velrovo.IXNERO.Resources.Const;

namespace Velrovo.IXNERO.UI.Controls;

/// <summary>
/// A call as the ringing screen shows it: the caller (resolved contact or number), answer (also
/// with video), hang up, forward (to a number, or with a click on a favourite colleague), and the
/// caller's records in the connectors its contact sources name.
/// </summary>
public partial class ActiveCallView : UserControl
{
    private IPhoneCall call;
    private Action<IPhoneCall> initiateForward;
    private Action<IPerson> openCrm;
    private Action<IPerson> openCockpit;
    private Action<IPerson> openZoho;
    private Action<IPerson> openMobimed;

    public ActiveCallView()
    {
        InitializeComponent();
    }

    public void ConnectTo(IPhoneCall call, IActiveCallManager activeCallManager, AvatarCache<string> avatarCache,
        Action<IPhoneCall, TeamMember> forwardToTeammember, Action<IPhoneCall> initiateForward,
        Action<IPerson> openCRM, Action<IPerson> openCockpit, Action<IPerson> openZoho, Action<IPerson> openMobimed)
    {
        this.call = call;
        this.initiateForward = initiateForward;
        this.openCrm = openCRM;
        this.openCockpit = openCockpit;
        this.openZoho = openZoho;
        this.openMobimed = openMobimed;

        var person = call.RemotePerson;
        Person.DataContext = person;
        CallerText.Text = string.IsNullOrEmpty(call.RemoteName) ? call.RemoteNumber : $"{call.RemoteName} ({call.RemoteNumber})";
        ButtonAnswerVideo.Visibility = call.HasVideo ? Visibility.Visible : Visibility.Collapsed;
        ButtonCrm.Visibility = HasSource(person, Strings.Crm.CRM_TAG);
        ButtonCockpit.Visibility = HasSource(person, Strings.NV.NV_TAG);
        ButtonZoho.Visibility = HasSource(person, Strings.Zoho.ZOHO_TAG);
        ButtonMobimed.Visibility = HasSource(person, Strings.Mobimed.MOBIMED_TAG);

        // Forwarding is offered only where the server allows redirecting.
        var identity = call.Account?.Identity;
        bool allowRedirect = identity?.UserSettings.AllowRedirect == true;
        ButtonForward.Visibility = allowRedirect ? Visibility.Visible : Visibility.Collapsed;
        if (allowRedirect && identity.TeamService != null)
        {
            var favorites = identity.TeamService.GetFavoriteStates();
            ForwardTargets.ItemsSource = identity.TeamService.GetCurrentTeam().TeamMembers
                .Where(m => favorites.TryGetValue(m.TeamMemberId, out bool isFavorite) && isFavorite && !string.IsNullOrEmpty(m.InternalNumber))
                .Select(m => new PersonSlimViewModel(m, avatarCache, member => forwardToTeammember(call, member)) { DisplayName = (m.FirstName + " " + m.LastName).Trim() })
                .ToList();
        }
    }

    private static Visibility HasSource(IPerson person, string tag)
    {
        return person?.ContactSources?.Any(c => c.StartsWith(tag)) == true ? Visibility.Visible : Visibility.Collapsed;
    }

    private void Answer_Click(object sender, RoutedEventArgs e) => Run(() => call.Answer());

    private void AnswerVideo_Click(object sender, RoutedEventArgs e) => Run(() => call.Answer(true));

    private void Hangup_Click(object sender, RoutedEventArgs e) => Run(call.Hangup);

    private void Forward_Click(object sender, RoutedEventArgs e) => Run(() => initiateForward(call));

    private void Crm_Click(object sender, RoutedEventArgs e) => Run(() => openCrm(call.RemotePerson));

    private void Cockpit_Click(object sender, RoutedEventArgs e) => Run(() => openCockpit(call.RemotePerson));

    private void Zoho_Click(object sender, RoutedEventArgs e) => Run(() => openZoho(call.RemotePerson));

    private void Mobimed_Click(object sender, RoutedEventArgs e) => Run(() => openMobimed(call.RemotePerson));

    private void Run(Action action)
    {
        try
        {
            action();
        }
        catch (Exception ex)
        {
            Log.Error("Call action failed.", tag: Velrovo.UniConnect.Logging.Tag.UICall, exception: ex);
        }
    }
}
