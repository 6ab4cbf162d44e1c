/*
 * Wraps a native cache-settings object and exposes three cache options as static properties whose
 * getters and setters call native code directly. Instances only manage the lifetime of the native
 * object, and the properties never use it, so the options can be read or changed without creating
 * an instance. Each native call is followed by a pending-exception check, so an error raised on
 * the native side surfaces as a managed exception.
 */
namespace Bentley.GH.CalcResults {
using System;
using System.Runtime.InteropServices;
using gh.CalcResults;

public class ResultsApi_CacheSettings : IDisposable {
  /// <summary>
  /// Native pointer, wrapped in a HandleRef so this wrapper stays reachable while a native call is
  /// using the pointer; it is zero once disposed.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// True when disposing must delete the native object; false for a borrowed pointer or after
  /// ownership has been released.
  /// </summary>
  protected bool swigCMemOwn;

  internal ResultsApi_CacheSettings(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(ResultsApi_CacheSettings obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Hands the native object to a new owner. The flag is cleared before Dispose, so Dispose only
  /// zeroes this wrapper's handle and does not delete the object, and the original handle is
  /// returned. Throws if this wrapper never owned the object; null yields a zero handle.
  /// </summary>
  internal static HandleRef swigRelease(ResultsApi_CacheSettings obj) {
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

  ~ResultsApi_CacheSettings() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// Can be called more than once: the zeroed handle turns later calls into no-ops. The flag is
  /// cleared before the delete, so the object is deleted at most once. The finalizer also reaches
  /// this method, with disposing false.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          GHSwigDllWrapperPINVOKE.delete_ResultsApi_CacheSettings(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public static bool BufferedReadEnabled {
    set {
      GHSwigDllWrapperPINVOKE.ResultsApi_CacheSettings_PROPERTY_READWRITE_PREFIX_SET_BufferedReadEnabled(value);
      // An error raised during the native call is held as pending and rethrown here, so a failing
      // set surfaces as a managed exception.
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      bool ret = GHSwigDllWrapperPINVOKE.ResultsApi_CacheSettings_PROPERTY_READWRITE_PREFIX_GET_BufferedReadEnabled();
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public static bool RunCachingEnabled {
    set {
      GHSwigDllWrapperPINVOKE.ResultsApi_CacheSettings_PROPERTY_READWRITE_PREFIX_SET_RunCachingEnabled(value);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      bool ret = GHSwigDllWrapperPINVOKE.ResultsApi_CacheSettings_PROPERTY_READWRITE_PREFIX_GET_RunCachingEnabled();
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public static DataTypeSpecifier DataTypeForReading {
    set {
      GHSwigDllWrapperPINVOKE.ResultsApi_CacheSettings_PROPERTY_READWRITE_PREFIX_SET_DataTypeForReading((int)value);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      // The int is cast straight to the enum without validation, so a native value with no
      // matching member comes back as an unnamed DataTypeSpecifier rather than failing.
      DataTypeSpecifier ret = (DataTypeSpecifier)GHSwigDllWrapperPINVOKE.ResultsApi_CacheSettings_PROPERTY_READWRITE_PREFIX_GET_DataTypeForReading();
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  /// <summary>
  /// Allocates a new native object owned by this wrapper. The pending-exception check runs only
  /// after the wrapper already holds the pointer.
  /// </summary>
  public ResultsApi_CacheSettings() : this(GHSwigDllWrapperPINVOKE.new_ResultsApi_CacheSettings(), true) {
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
  }

}

}
