/*
 * Disposable preview for one device id, exposing window handle and size.
 */
using System;

namespace Velrovo.UniConnect.Pjsip.Common;

public interface ISipVideoPreview : IDisposable
{
    nint Hwnd { get; }
    uint Height { get; }
    uint Width { get; }
    void StartPreview();
    void StopPreview();
}
