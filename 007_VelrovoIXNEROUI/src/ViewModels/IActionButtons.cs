/*
 * Declares a chat-enabled flag and the commands for contact actions; call, video call, copy and
 * mail take a string argument, while chat, screen sharing, CRM and details take none.
 */
namespace Velrovo.IXNERO.UI.ViewModels
{
    public interface IActionButtons
    {
        bool IsChatEnabled { get; }
        Command.RelayCommand<string> CallCommand { get; }
        Command.RelayCommand<string> VideoCallCommand { get; }
        Command.RelayCommand ChatCommand { get; }
        Command.RelayCommand ScreenSharingCommand { get; }

        Command.RelayCommand CrmCommand { get; }
        Command.RelayCommand OpenDetailsCommand { get; }
        Command.RelayCommand<string> CopyCommand { get; }
        Command.RelayCommand<string> OpenMailCommand { get; }
    }
}
