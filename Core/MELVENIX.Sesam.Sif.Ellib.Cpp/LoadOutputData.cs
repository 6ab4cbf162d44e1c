/*
 * Holds a handle to an unmanaged load-output object carrying a load vector and its length, an id,
 * and a warning string and state. Every accessor forwards to EllibCppSwigPINVOKE with swigCPtr.
 * Ownership follows the same pattern as the other wrappers: the public constructor owns the
 * object, Dispose or the finalizer deletes it at most once, and swigRelease hands it over without
 * deleting it.
 */
namespace MELVENIX.Sesam.Sif.Ellib.Cpp {

using System;
using System.Runtime.InteropServices;

public class LoadOutputData : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal LoadOutputData(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(LoadOutputData obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  internal static HandleRef swigRelease(LoadOutputData obj) {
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

  ~LoadOutputData() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// The first call deletes the object if it is owned and zeroes the handle. Later calls see zero
  /// and return.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EllibCppSwigPINVOKE.delete_LoadOutputData(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// Takes a raw address and an explicit element count. Unlike the setters of the input wrapper, no
  /// pending-exception check follows this call.
  /// </summary>
  public LoadOutputData(IntPtr loadVector, int lengthOfLoadVector) : this(EllibCppSwigPINVOKE.new_LoadOutputData(loadVector, lengthOfLoadVector), true) {
  }

  public void SetId(int id) {
    EllibCppSwigPINVOKE.LoadOutputData_SetId(swigCPtr, id);
  }

  public int GetId() {
    return EllibCppSwigPINVOKE.LoadOutputData_GetId(swigCPtr);
  }

  public int GetLengthOfLoadVector() {
    return EllibCppSwigPINVOKE.LoadOutputData_GetLengthOfLoadVector(swigCPtr);
  }

  /// <summary>
  /// A zero address gives null. Otherwise the wrapper is built with ownership false, and
  /// GetLengthOfLoadVector gives its element count.
  /// </summary>
  public SWIGTYPE_p_double GetLoadVector() {
    IntPtr cPtr = EllibCppSwigPINVOKE.LoadOutputData_GetLoadVector(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_double(cPtr, false);
  }

  public string GetWarningString() {
    return EllibCppSwigPINVOKE.LoadOutputData_GetWarningString(swigCPtr);
  }

  public int GetWarningState() {
    return EllibCppSwigPINVOKE.LoadOutputData_GetWarningState(swigCPtr);
  }

  public void SetWarningState(int warningState) {
    EllibCppSwigPINVOKE.LoadOutputData_SetWarningState(swigCPtr, warningState);
  }

}

}
