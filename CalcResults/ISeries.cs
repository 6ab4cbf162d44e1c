/*
 * Wraps a native data series and forwards each query to GHSwigDllWrapperPINVOKE with the stored
 * handle: point count, group, data type, name, quantity code and per-index statistics. After each
 * native call it checks for a pending native exception and throws it in .NET before returning.
 * Disposal deletes the native series only when swigCMemOwnBase is set, then zeroes the handle so
 * that repeated disposal is harmless.
 */
using System;
using System.Runtime.InteropServices;
using gh.CalcResults;

public class ISeries : IDisposable {
  private HandleRef swigCPtr;
  private bool swigCMemOwnBase;

  internal ISeries(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwnBase = cMemoryOwn;
    // HandleRef keeps this wrapper reachable until each native call that receives the handle
    // returns, so the finalizer cannot run in the middle of a call.
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(ISeries obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ISeries() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// Called with true from Dispose and with false from the finalizer, and both paths take the same
  /// lock. The ownership flag is cleared before the native delete, so the series is deleted at most
  /// once.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwnBase) {
          swigCMemOwnBase = false;
          GHSwigDllWrapperPINVOKE.delete_ISeries(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// This overload takes an ISeries and does not override object.Equals. A null argument reaches
  /// native code as a zero pointer through getCPtr.
  /// </summary>
  public virtual bool Equals(ISeries value) {
    bool ret = GHSwigDllWrapperPINVOKE.ISeries_Equals(swigCPtr, ISeries.getCPtr(value));
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual uint GetPointCount() {
    uint ret = GHSwigDllWrapperPINVOKE.ISeries_GetPointCount(swigCPtr);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual IGroup GetGroup() {
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.ISeries_GetGroup(swigCPtr);
    // A zero native pointer yields null. Otherwise the new IGroup is created as owner, so
    // disposing it deletes the native group.
    IGroup ret = (cPtr == IntPtr.Zero) ? null : new IGroup(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual DataType GetDataType() {
    DataType ret = (DataType)GHSwigDllWrapperPINVOKE.ISeries_GetDataType(swigCPtr);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual string GetName() {
    string ret = GHSwigDllWrapperPINVOKE.ISeries_GetName(swigCPtr);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual string GetQuantityCode() {
    string ret = GHSwigDllWrapperPINVOKE.ISeries_GetQuantityCode(swigCPtr);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual uint GetIndexOfMaximum(uint secondaryAxisValueIndex) {
    uint ret = GHSwigDllWrapperPINVOKE.ISeries_GetIndexOfMaximum(swigCPtr, secondaryAxisValueIndex);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual uint GetIndexOfMinimum(uint secondaryAxisValueIndex) {
    uint ret = GHSwigDllWrapperPINVOKE.ISeries_GetIndexOfMinimum(swigCPtr, secondaryAxisValueIndex);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual double GetMean(uint secondaryAxisValueIndex) {
    double ret = GHSwigDllWrapperPINVOKE.ISeries_GetMean(swigCPtr, secondaryAxisValueIndex);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Returns the raw native pointer unwrapped, so this class neither owns nor frees what it points
  /// to.
  /// </summary>
  public virtual IntPtr GetData(uint pointIndex, uint secondaryAxisValueIndex) {
    IntPtr ret = GHSwigDllWrapperPINVOKE.ISeries_GetData(swigCPtr, pointIndex, secondaryAxisValueIndex);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual bool HasCachedData() {
    bool ret = GHSwigDllWrapperPINVOKE.ISeries_HasCachedData(swigCPtr);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public virtual void ClearData(bool fromIncrementalWrite) {
    GHSwigDllWrapperPINVOKE.ISeries_ClearData(swigCPtr, fromIncrementalWrite);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
  }

}
