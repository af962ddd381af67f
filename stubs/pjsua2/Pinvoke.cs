// Replacement for the native entry points (pjsua2PINVOKE) that the generated video window classes of
// part 035 call. The "native" objects are managed objects behind GC handles; there are no real windows.
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;

namespace pjsua2
{
    internal static class Native
    {
        public static IntPtr New(object o) => GCHandle.ToIntPtr(GCHandle.Alloc(o));
        public static T Get<T>(HandleRef h) => (T)GCHandle.FromIntPtr(h.Handle).Target;
        public static T Get<T>(IntPtr p) => (T)GCHandle.FromIntPtr(p).Target;
        public static void Free(HandleRef h) => GCHandle.FromIntPtr(h.Handle).Free();
    }

    internal sealed class WindowHandleData { public IntPtr Window; public IntPtr Display; }

    internal sealed class HwndData
    {
        public int Type;
        public readonly WindowHandleData Handle = new();
        public IntPtr HandlePtr;
        public IntPtr SelfPtr;
    }

    internal sealed class WindowData
    {
        public int Id;
        public bool Shown = true, FullScreen;
        public int X, Y, Angle;
        public uint W, H;
        public HwndData Hwnd = new();
    }

    internal static class pjsua2PINVOKE
    {
        private static readonly ConcurrentDictionary<int, WindowData> windows = new();

        internal static class SWIGPendingException
        {
            [ThreadStatic] private static Exception pending;
            public static bool Pending => pending != null;
            public static Exception Retrieve() { var e = pending; pending = null; return e; }
            public static void Set(Exception e) => pending = e;
        }

        private static WindowData Window(HandleRef h)
        {
            var w = Native.Get<WindowData>(h);
            if (w.Id < 0) SWIGPendingException.Set(new Error($"Invalid video window id {w.Id}"));
            return w;
        }

        public static IntPtr new_VideoSwitchParam() => Native.New(new int[1]);
        public static void delete_VideoSwitchParam(HandleRef h) => Native.Free(h);
        public static void VideoSwitchParam_target_id_set(HandleRef h, int value) => Native.Get<int[]>(h)[0] = value;
        public static int VideoSwitchParam_target_id_get(HandleRef h) => Native.Get<int[]>(h)[0];

        public static IntPtr new_VideoWindow(int winId) => Native.New(winId < 0 ? new WindowData { Id = winId } : windows.GetOrAdd(winId, id => new WindowData { Id = id }));
        public static void delete_VideoWindow(HandleRef h) => Native.Free(h);

        public static IntPtr VideoWindow_getInfo(HandleRef h)
        {
            var w = Window(h);
            return Native.New(new VideoWindowInfo.Data { Hwnd = w.Hwnd, Show = w.Shown, X = w.X, Y = w.Y, W = w.W, H = w.H });
        }

        public static IntPtr VideoWindow_getVideoMedia(HandleRef h) { Window(h); return IntPtr.Zero; }
        public static void VideoWindow_Show(HandleRef h, bool show) => Window(h).Shown = show;
        public static void VideoWindow_setPos(HandleRef h, HandleRef pos) { var c = Native.Get<MediaCoordinate>(pos); var w = Window(h); w.X = c.x; w.Y = c.y; }
        public static void VideoWindow_setSize(HandleRef h, HandleRef size) { var s = Native.Get<MediaSize>(size); var w = Window(h); w.W = s.w; w.H = s.h; }
        public static void VideoWindow_rotate(HandleRef h, int angle) => Window(h).Angle = (Window(h).Angle + angle) % 360;
        public static void VideoWindow_setWindow(HandleRef h, HandleRef win) => Window(h).Hwnd = Native.Get<HwndData>(win);
        public static void VideoWindow_setFullScreen(HandleRef h, bool enabled) => Window(h).FullScreen = enabled;
        public static void VideoWindow_setFullScreen2(HandleRef h, int mode) => Window(h).FullScreen = mode != 0;

        public static IntPtr new_VideoWindowHandle() => Native.New(new HwndData());
        public static void delete_VideoWindowHandle(HandleRef h) => Native.Free(h);
        public static void VideoWindowHandle_type_set(HandleRef h, HandleRef type) => Native.Get<HwndData>(h).Type = Native.Get<int[]>(type)[0];

        public static IntPtr VideoWindowHandle_type_get(HandleRef h)
        {
            var d = Native.Get<HwndData>(h);
            return Native.New(new[] { d.Type });
        }

        public static void VideoWindowHandle_handle_set(HandleRef h, HandleRef handle)
        {
            var src = Native.Get<WindowHandleData>(handle);
            var d = Native.Get<HwndData>(h);
            d.Handle.Window = src.Window;
            d.Handle.Display = src.Display;
        }

        public static IntPtr VideoWindowHandle_handle_get(HandleRef h)
        {
            var d = Native.Get<HwndData>(h);
            if (d.HandlePtr == IntPtr.Zero) d.HandlePtr = Native.New(d.Handle);
            return d.HandlePtr;
        }
    }

    public class WindowHandle
    {
        private readonly IntPtr ptr;
        internal WindowHandle(IntPtr cPtr, bool cMemoryOwn) => ptr = cPtr;
        public WindowHandle() => ptr = Native.New(new WindowHandleData());
        internal static HandleRef getCPtr(WindowHandle obj) => new(obj, obj?.ptr ?? IntPtr.Zero);
        public IntPtr window { get => Native.Get<WindowHandleData>(ptr).Window; set => Native.Get<WindowHandleData>(ptr).Window = value; }
        public IntPtr display { get => Native.Get<WindowHandleData>(ptr).Display; set => Native.Get<WindowHandleData>(ptr).Display = value; }
    }

    public class SWIGTYPE_p_pjmedia_vid_dev_hwnd_type
    {
        private readonly IntPtr ptr;
        internal SWIGTYPE_p_pjmedia_vid_dev_hwnd_type(IntPtr cPtr, bool futureUse) => ptr = cPtr;
        internal static HandleRef getCPtr(SWIGTYPE_p_pjmedia_vid_dev_hwnd_type obj) => new(obj, obj?.ptr ?? IntPtr.Zero);
    }

    public class MediaCoordinate
    {
        private IntPtr ptr;
        public int x { get; set; }
        public int y { get; set; }
        internal static HandleRef getCPtr(MediaCoordinate obj) => new(obj, obj == null ? IntPtr.Zero : obj.ptr != IntPtr.Zero ? obj.ptr : obj.ptr = GCHandle.ToIntPtr(GCHandle.Alloc(obj, GCHandleType.Weak)));
    }

    public class MediaSize
    {
        private IntPtr ptr;
        public uint w { get; set; }
        public uint h { get; set; }
        internal static HandleRef getCPtr(MediaSize obj) => new(obj, obj == null ? IntPtr.Zero : obj.ptr != IntPtr.Zero ? obj.ptr : obj.ptr = GCHandle.ToIntPtr(GCHandle.Alloc(obj, GCHandleType.Weak)));
    }

    public class VideoMedia : Media
    {
        internal VideoMedia(IntPtr cPtr, bool cMemoryOwn) { }
    }

    public class VideoWindowInfo : IDisposable
    {
        internal sealed class Data
        {
            public HwndData Hwnd;
            public bool Show;
            public int X, Y;
            public uint W, H;
        }

        private IntPtr ptr;
        private readonly bool own;

        internal VideoWindowInfo(IntPtr cPtr, bool cMemoryOwn) { ptr = cPtr; own = cMemoryOwn; }

        private Data D => Native.Get<Data>(ptr);

        public bool show => D.Show;
        public MediaCoordinate pos => new() { x = D.X, y = D.Y };
        public MediaSize size => new() { w = D.W, h = D.H };

        public VideoWindowHandle winHandle
        {
            get
            {
                var hwnd = D.Hwnd;
                if (hwnd.SelfPtr == IntPtr.Zero) hwnd.SelfPtr = Native.New(hwnd);
                return new VideoWindowHandle(hwnd.SelfPtr, false);
            }
        }

        public void Dispose()
        {
            if (own && ptr != IntPtr.Zero) GCHandle.FromIntPtr(ptr).Free();
            ptr = IntPtr.Zero;
        }
    }
}
