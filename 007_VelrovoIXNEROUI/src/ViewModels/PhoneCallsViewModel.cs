using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Velrovo.IXNERO.BusinessLayer;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.Platform.Logging;
using Velrovo.Platform.WpfHotkey;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Logging;
using static Velrovo.IXNERO.Resources.Const;

namespace Velrovo.IXNERO.UI.ViewModels;

/// <summary>
/// The identity's calls: one that rings in is ringing until answered, any call is active from being
/// established until it ends; and the global hotkeys that act on them.
/// </summary>
public class PhoneCallsViewModel : BindableBase, IDisposable
{
    private readonly Identity identity;

    public ObservableCollection<OperatorRingingCallItemViewModel> RingingCalls { get; } = [];
    public ObservableCollection<OperatorActiveCallViewModel> ActiveCalls { get; } = [];

    public PhoneCallsViewModel(Identity identity)
    {
        this.identity = identity;
        identity.IncomingCall += Identity_IncomingCall;
        identity.OutgoingCall += Identity_OutgoingCall;
    }

    private void Identity_OutgoingCall(object sender, ItemEventArgs<IPhoneCall> e)
    {
        var call = e.Item;
        call.Established += (s, a) => OnDispatcher(() => ActiveCalls.Add(new OperatorActiveCallViewModel(call)));
        call.Terminated += (s, a) => OnDispatcher(() => Remove(call));
    }

    private void Identity_IncomingCall(object sender, ItemEventArgs<IPhoneCall> e)
    {
        var call = e.Item;
        OnDispatcher(() => RingingCalls.Add(new OperatorRingingCallItemViewModel(call)));
        call.Established += (s, a) => OnDispatcher(() =>
        {
            Remove(call);
            ActiveCalls.Add(new OperatorActiveCallViewModel(call));
        });
        call.Terminated += (s, a) => OnDispatcher(() => Remove(call));
    }

    private void Remove(IPhoneCall call)
    {
        foreach (var ringing in RingingCalls.Where(c => c.PhoneCall == call).ToList())
        {
            RingingCalls.Remove(ringing);
        }
        foreach (var active in ActiveCalls.Where(c => c.PhoneCall == call).ToList())
        {
            ActiveCalls.Remove(active);
        }
    }

    public void Dispose()
    {
        identity.IncomingCall -= Identity_IncomingCall;
        identity.OutgoingCall -= Identity_OutgoingCall;
    }

    private static void OnDispatcher(Action action)
    {
        Application.Current?.Dispatcher.BeginInvoke(action);
    }

    /// <summary>
    /// Runs what a global hotkey stands for; after one of the call hotkeys the window comes to
    /// front where the setting asks for it.
    /// </summary>
    public void HandleHotkey(string hotkey, Action bringToFront)
    {
        bool handled = true;
        if (hotkey == HotkeyManager.HotkeyAnswerHangupAudio)
        {
            var ringing = RingingCalls.FirstOrDefault();
            if (ringing != null)
                ringing.PhoneCall.Answer();
            else
                ActiveCalls.FirstOrDefault()?.PhoneCall.Hangup();
        }
        else if (hotkey == HotkeyManager.HotkeyHangupCall)
        {
            identity.HangupAllCalls();
        }
        else if (hotkey == HotkeyManager.HotkeyDialFromClipboard)
        {
            identity.InitiateCall(Clipboard.GetText());
        }
        else if (hotkey == HotkeyManager.HotkeyHold)
        {
            ActiveCalls.FirstOrDefault()?.ToggleHoldCommand.Execute(null);
        }
        else
        {
            handled = false;
        }
        Log.Debug($"Hotkey \"{hotkey}\": handled={handled};", tag: Tag.UI);
        if (handled && Settings.Instance.GetBool(SettingNames.BRINGTOFRONTONHOTKEY, false))
        {
            bringToFront();
        }
    }
}
