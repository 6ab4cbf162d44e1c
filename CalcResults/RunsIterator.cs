/*
 * Walks a root directory and hands out Run wrappers one at a time through GetNextRun, optionally
 * filtered by a run name and a SearchScope. Each public constructor calls the native constructor
 * that matches its argument list and takes ownership of the new native iterator. swigRelease lets
 * other wrappers take that ownership over without the native object being deleted.
 */
using System;
using System.Runtime.InteropServices;
using gh.CalcResults;

public class RunsIterator : IDisposable {
  private HandleRef swigCPtr;
  /// <summary>
  /// Protected so that RunsIteratorRegex shares and clears this same flag; sharing it is what stops
  /// the native object from being deleted at both Dispose levels.
  /// </summary>
  protected bool swigCMemOwn;

  internal RunsIterator(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(RunsIterator obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Clears ownership before calling Dispose, so Dispose only zeroes the handle and the caller
  /// receives a native pointer that is still live. Calling it on a non-owning wrapper throws
  /// instead.
  /// </summary>
  internal static HandleRef swigRelease(RunsIterator obj) {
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

  ~RunsIterator() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    System.GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          GHSwigDllWrapperPINVOKE.delete_RunsIterator(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// The enum is passed as its underlying int.
  /// </summary>
  public RunsIterator(string rootDirectory, string runName, SearchScope searchScope) : this(GHSwigDllWrapperPINVOKE.new_RunsIterator__SWIG_0(rootDirectory, runName, (int)searchScope), true) {
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
  }

  public RunsIterator(string rootDirectory, string runName) : this(GHSwigDllWrapperPINVOKE.new_RunsIterator__SWIG_1(rootDirectory, runName), true) {
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
  }

  public RunsIterator(string rootDirectory, SearchScope searchScope) : this(GHSwigDllWrapperPINVOKE.new_RunsIterator__SWIG_2(rootDirectory, (int)searchScope), true) {
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
  }

  public RunsIterator(string rootDirectory) : this(GHSwigDllWrapperPINVOKE.new_RunsIterator__SWIG_3(rootDirectory), true) {
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
  }

  public Run GetNextRun() {
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.RunsIterator_GetNextRun(swigCPtr);
    // Each returned Run is built with ownership true; a zero native pointer becomes null.
    Run ret = (cPtr == IntPtr.Zero) ? null : new Run(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}
