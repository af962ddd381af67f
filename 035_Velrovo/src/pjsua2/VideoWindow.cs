/*
 * Wraps a native pjsua2 VideoWindow identified by a window id. It forwards info, media,
 * visibility, position, size, rotation, target-window and full-screen calls through pjsua2PINVOKE.
 * After each native call, every method checks SWIGPendingException and rethrows any exception the
 * native side recorded. The native object is deleted on Dispose or finalization only when
 * swigCMemOwn is true.
 */
namespace pjsua2 {

using System;
using System.Runtime.InteropServices;

public class VideoWindow : IDisposable {
  /// <summary>
  /// HandleRef pairs the native pointer with this wrapper, so the wrapper stays reachable while a
  /// native call is running.
  /// </summary>
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal VideoWindow(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// A null wrapper maps to a zero pointer, so null can still be passed to native calls.
  /// </summary>
  internal static HandleRef getCPtr(VideoWindow obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  internal static HandleRef swigRelease(VideoWindow obj) {
    if (obj != null) {
      if (!obj.swigCMemOwn)
        throw new ApplicationException("Cannot release ownership as memory is not owned");
      HandleRef ptr = obj.swigCPtr;
      obj.swigCMemOwn = false;
      obj.Dispose();
      return ptr;
    } else {
      return new HandleRef(null, IntPtr.Zero);
    }
  }

  ~VideoWindow() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    // The lock makes a Dispose from user code and one from the finalizer thread run one at a time.
    // The zero check then keeps the delete from happening twice.
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          pjsua2PINVOKE.delete_VideoWindow(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public VideoWindow(int win_id) : this(pjsua2PINVOKE.new_VideoWindow(win_id), true) {
  }

  public VideoWindowInfo getInfo() {
    // The returned info and media wrappers own their native objects and delete them when they are
    // disposed.
    VideoWindowInfo ret = new VideoWindowInfo(pjsua2PINVOKE.VideoWindow_getInfo(swigCPtr), true);
    if (pjsua2PINVOKE.SWIGPendingException.Pending) throw pjsua2PINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public VideoMedia getVideoMedia() {
    VideoMedia ret = new VideoMedia(pjsua2PINVOKE.VideoWindow_getVideoMedia(swigCPtr), true);
    if (pjsua2PINVOKE.SWIGPendingException.Pending) throw pjsua2PINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void Show(bool show) {
    pjsua2PINVOKE.VideoWindow_Show(swigCPtr, show);
    if (pjsua2PINVOKE.SWIGPendingException.Pending) throw pjsua2PINVOKE.SWIGPendingException.Retrieve();
  }

  public void setPos(MediaCoordinate pos) {
    pjsua2PINVOKE.VideoWindow_setPos(swigCPtr, MediaCoordinate.getCPtr(pos));
    if (pjsua2PINVOKE.SWIGPendingException.Pending) throw pjsua2PINVOKE.SWIGPendingException.Retrieve();
  }

  public void setSize(MediaSize size) {
    pjsua2PINVOKE.VideoWindow_setSize(swigCPtr, MediaSize.getCPtr(size));
    if (pjsua2PINVOKE.SWIGPendingException.Pending) throw pjsua2PINVOKE.SWIGPendingException.Retrieve();
  }

  public void rotate(int angle) {
    pjsua2PINVOKE.VideoWindow_rotate(swigCPtr, angle);
    if (pjsua2PINVOKE.SWIGPendingException.Pending) throw pjsua2PINVOKE.SWIGPendingException.Retrieve();
  }

  public void setWindow(VideoWindowHandle win) {
    pjsua2PINVOKE.VideoWindow_setWindow(swigCPtr, VideoWindowHandle.getCPtr(win));
    if (pjsua2PINVOKE.SWIGPendingException.Pending) throw pjsua2PINVOKE.SWIGPendingException.Retrieve();
  }

  public void setFullScreen(bool enabled) {
    pjsua2PINVOKE.VideoWindow_setFullScreen(swigCPtr, enabled);
    if (pjsua2PINVOKE.SWIGPendingException.Pending) throw pjsua2PINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Unlike setFullScreen's on/off flag, this passes an enum mode, cast to int for the native call.
  /// </summary>
  public void setFullScreen2(pjmedia_vid_dev_fullscreen_flag mode) {
    pjsua2PINVOKE.VideoWindow_setFullScreen2(swigCPtr, (int)mode);
    if (pjsua2PINVOKE.SWIGPendingException.Pending) throw pjsua2PINVOKE.SWIGPendingException.Retrieve();
  }

}

}
