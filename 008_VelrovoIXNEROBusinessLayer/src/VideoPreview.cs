/*
 * Wraps a native video preview for one capture device. The device id is fixed at construction,
 * each StartPreview call creates a new preview through Factory and starts it, and Dispose releases
 * it.
 */
using System;
using Velrovo.UniConnect.Pjsip.Common;
using static Velrovo.UniConnect.Pjsip.SIP;

namespace Velrovo.IXNERO.BusinessLayer
{
    public class VideoPreview : IDisposable
    {
        private ISipVideoPreview pjsipVideoPreview;
        /// <summary>
        /// Capture device index passed to Factory.CreateVideoPreview; it defaults to 0.
        /// </summary>
        private readonly int deviceId;
        private bool disposedValue;

        /// <summary>
        /// Hwnd, Width and Height read straight from the underlying preview, so they need
        /// StartPreview to have run first.
        /// </summary>
        public IntPtr Hwnd { get => this.pjsipVideoPreview.Hwnd; }

        public uint Width { get => this.pjsipVideoPreview.Width; }

        public uint Height { get => this.pjsipVideoPreview.Height; }

        public VideoPreview(int deviceId = 0)
        {
            this.deviceId = deviceId;
        }

        public void StartPreview()
        {
            this.pjsipVideoPreview = Factory.CreateVideoPreview(deviceId);
            this.pjsipVideoPreview.StartPreview();
        }

        public void StopPreview()
        {
            this.pjsipVideoPreview.StopPreview();
            this.pjsipVideoPreview.Dispose();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing && this.pjsipVideoPreview != null)
                {
                    this.pjsipVideoPreview.Dispose();
                }

                this.disposedValue = true;
            }
        }

        public void Dispose()
        {
            this.Dispose(disposing: true);
        }
    }
}
