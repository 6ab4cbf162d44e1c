/*
 * Wraps a native output-specification object behind a handle and exposes its path, name and file
 * format as read-only properties, each of which calls into GHSwigDllWrapperPINVOKE. The
 * swigCMemOwn flag decides whether disposal deletes the native object, and swigRelease clears that
 * flag so the caller takes over the duty.
 */
using System;
using System.Runtime.InteropServices;
using gh.CalcResults;

public class IOutputSpecification : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal IOutputSpecification(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(IOutputSpecification obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Hands native ownership to the caller. The flag is cleared before Dispose, so Dispose only
  /// zeroes the handle and deletes nothing, and the handle is captured first because Dispose
  /// replaces it. A wrapper that does not own its memory throws instead.
  /// </summary>
  internal static HandleRef swigRelease(IOutputSpecification obj) {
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

  ~IOutputSpecification() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// Runs under a lock. Once the handle is zero, later calls do nothing, so a second Dispose cannot
  /// delete the native object twice.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          GHSwigDllWrapperPINVOKE.delete_IOutputSpecification(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public virtual System.String Path {
    get {
      string ret = GHSwigDllWrapperPINVOKE.IOutputSpecification_PROPERTY_READONLY_PREFIX_Path(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public virtual System.String Name {
    get {
      string ret = GHSwigDllWrapperPINVOKE.IOutputSpecification_PROPERTY_READONLY_PREFIX_Name(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public virtual FileFormat FileFormat {
    get {
      FileFormat ret = (FileFormat)GHSwigDllWrapperPINVOKE.IOutputSpecification_PROPERTY_READONLY_PREFIX_FileFormat(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

}
