using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Velrovo.IXNERO.BusinessLayer;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.IXNERO.BusinessLayer.Crown;
using Velrovo.IXNERO.UI.Command;
using Velrovo.Platform.Logging;
using Velrovo.UniConnect.Logging;

namespace Velrovo.IXNERO.UI.ViewModels;

/// <summary>
/// One voicemail: who left it and when; played after it is downloaded, or deleted on the server.
/// </summary>
public class VoiceBoxItemViewModel : BindableBase
{
    private readonly ICallHistoryEntry entry;
    private readonly IVoiceMails voiceMails;

    /// <summary>
    /// The voicemail was deleted; the sender is this item.
    /// </summary>
    public event EventHandler ItemDeleted;

    public VoiceBoxPersonViewModel Person { get; }
    public string StartTime => entry.StartTimeString;
    public int Duration => entry.CallDuration;
    public RelayCommand PlayCommand { get; }
    public RelayCommand DeleteCommand { get; }

    public VoiceBoxItemViewModel(ICallHistoryEntry entry, IVoiceMails voiceMails, IUserSettings userSettings)
    {
        this.entry = entry;
        this.voiceMails = voiceMails;
        Person = new VoiceBoxPersonViewModel(entry.RemotePerson);
        PlayCommand = new RelayCommand(Play);
        DeleteCommand = new RelayCommand(Delete);
    }

    private void Play()
    {
        Task.Run(() =>
        {
            try
            {
                var file = voiceMails.DownloadVoiceMail(entry.VoiceBoxMessageId, entry.DeviceId);
                Sounds.Instance.PlaySoundFile(file);
            }
            catch (Exception ex)
            {
                Log.Error($"Could not play voicemail: id={entry.VoiceBoxMessageId};", tag: Tag.UI, exception: ex);
            }
        });
    }

    private void Delete()
    {
        Task.Run(() =>
        {
            try
            {
                voiceMails.DeleteVoiceMail(entry.VoiceBoxMessageId, entry.DeviceId);
                System.Windows.Application.Current?.Dispatcher.BeginInvoke(new Action(() => ItemDeleted?.Invoke(this, EventArgs.Empty)));
            }
            catch (Exception ex)
            {
                Log.Error($"Could not delete voicemail: id={entry.VoiceBoxMessageId};", tag: Tag.UI, exception: ex);
            }
        });
    }
}
