using System;
using System.Windows.Threading;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.BusinessLayer.Crown;
using Velrovo.IXNERO.UI.Command;

namespace Velrovo.IXNERO.UI.ViewModels;

/// <summary>
/// The after-call work time of the call centre: the seconds left, counted down, extended by 30 s
/// or ended.
/// </summary>
public class PostProcessViewModel : BindableBase
{
    private const string EXTEND_SECONDS = "30";
    private readonly DispatcherTimer timer = new() { Interval = TimeSpan.FromSeconds(1) };
    private int secondsLeft;

    public int SecondsLeft
    {
        get => secondsLeft;
        private set
        {
            secondsLeft = Math.Max(0, value);
            OnPropertyChanged(nameof(SecondsLeft));
            OnPropertyChanged(nameof(IsActive));
        }
    }

    public bool IsActive => SecondsLeft > 0;
    public RelayCommand ExtendCommand { get; }
    public RelayCommand StopCommand { get; }

    public PostProcessViewModel(IDndHandling dndHandling, ICallCenterTeams callCenterTeams)
    {
        ExtendCommand = new RelayCommand(() => callCenterTeams.ExtendNBZ(EXTEND_SECONDS));
        StopCommand = new RelayCommand(() =>
        {
            callCenterTeams.ExtendNBZ(null);
            SecondsLeft = 0;
        });
        timer.Tick += (s, e) =>
        {
            SecondsLeft--;
            if (!IsActive)
            {
                timer.Stop();
            }
        };
        dndHandling.ReworkingTimeChanged += (s, seconds) => timer.Dispatcher.BeginInvoke(new Action(() =>
        {
            SecondsLeft = seconds;
            if (IsActive) timer.Start(); else timer.Stop();
        }));
    }
}
