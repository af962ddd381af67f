/*
 * Wraps a native pjsua2 VideoWindowHandle, which pairs a window type with a window handle. It uses
 * the same owned-pointer lifetime as the other wrappers, and VideoWindow.setWindow takes it by
 * pointer.
 */
namespace pjsua2 {

using System;
using System.Runtime.InteropServices;

public class VideoWindowHandle : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal VideoWindowHandle(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(VideoWindowHandle obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  internal static HandleRef swigRelease(VideoWindowHandle obj) {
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

  ~VideoWindowHandle() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    // The lock and the zero-handle check make the native delete happen at most once, even if both
    // Dispose and the finalizer run.
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          pjsua2PINVOKE.delete_VideoWindowHandle(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public SWIGTYPE_p_pjmedia_vid_dev_hwnd_type type {
    set {
      pjsua2PINVOKE.VideoWindowHandle_type_set(swigCPtr, SWIGTYPE_p_pjmedia_vid_dev_hwnd_type.getCPtr(value));
      if (pjsua2PINVOKE.SWIGPendingException.Pending) throw pjsua2PINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      // Each get returns a new wrapper that owns its pointer, so every returned value is disposed
      // separately.
      SWIGTYPE_p_pjmedia_vid_dev_hwnd_type ret = new SWIGTYPE_p_pjmedia_vid_dev_hwnd_type(pjsua2PINVOKE.VideoWindowHandle_type_get(swigCPtr), true);
      if (pjsua2PINVOKE.SWIGPendingException.Pending) throw pjsua2PINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public WindowHandle handle {
    set {
      pjsua2PINVOKE.VideoWindowHandle_handle_set(swigCPtr, WindowHandle.getCPtr(value));
    } 
    get {
      IntPtr cPtr = pjsua2PINVOKE.VideoWindowHandle_handle_get(swigCPtr);
      // Returns null for a zero pointer. Otherwise it returns a non-owning wrapper whose native
      // memory belongs to this object, so that wrapper must not outlive it.
      return (cPtr == IntPtr.Zero) ? null : new WindowHandle(cPtr, false);
  }
}

  /// <summary>
  /// Allocates a fresh native object, and this wrapper owns it.
  /// </summary>
  public VideoWindowHandle() : this(pjsua2PINVOKE.new_VideoWindowHandle(), true) {
  }

}

}
