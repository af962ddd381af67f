using pjsua2;
using Velrovo.UniConnect.Pjsip.Common;

namespace Velrovo.UniConnect.Pjsip.Windows;

/// <summary>
/// Camera preview of one capture device in the stack's native preview window.
/// </summary>
public class PjsipVideoPreview : ISipVideoPreview
{
    private readonly VideoPreview preview;

    public PjsipVideoPreview(int deviceId)
    {
        Sip.Instance.CheckThread();
        preview = new VideoPreview(deviceId);
    }

    public nint Hwnd => Info().winHandle.handle.window;
    public uint Height => Info().size.h;
    public uint Width => Info().size.w;

    private VideoWindowInfo Info()
    {
        Sip.Instance.CheckThread();
        return preview.getVideoWindow().getInfo();
    }

    public void StartPreview()
    {
        Sip.Instance.CheckThread();
        preview.start(new VideoPreviewOpParam());
    }

    public void StopPreview()
    {
        Sip.Instance.CheckThread();
        preview.stop();
    }

    public void Dispose()
    {
        preview.Dispose();
    }
}
