/*
 * Wraps a native pjsua2 VideoSwitchParam and reads and writes its target_id field through
 * pjsua2PINVOKE. When this wrapper owns the native object, it deletes it on Dispose or
 * finalization.
 */
namespace pjsua2 {

using System;
using System.Runtime.InteropServices;

public class VideoSwitchParam : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal VideoSwitchParam(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(VideoSwitchParam obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Hands ownership to the native side. It throws unless this wrapper owns the memory, clears the
  /// flag so Dispose only zeroes the handle without deleting, and returns the original pointer.
  /// </summary>
  internal static HandleRef swigRelease(VideoSwitchParam obj) {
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

  ~VideoSwitchParam() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    lock(this) {
      // A zero handle means the object was already disposed or released, so repeated Dispose calls
      // do nothing.
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          pjsua2PINVOKE.delete_VideoSwitchParam(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public int target_id {
    set {
      pjsua2PINVOKE.VideoSwitchParam_target_id_set(swigCPtr, value);
    } 
    get {
      return pjsua2PINVOKE.VideoSwitchParam_target_id_get(swigCPtr);
    } 
  }

  /// <summary>
  /// The public constructor allocates a new native object, and this wrapper owns it.
  /// </summary>
  public VideoSwitchParam() : this(pjsua2PINVOKE.new_VideoSwitchParam(), true) {
  }

}

}
