/*
 * Iterates like RunsIterator, but the run name is given as a regular-expression pattern and passed
 * to a native constructor. Two handles exist: the base stores the upcast pointer from
 * RunsIteratorRegex_SWIGUpcast, while this class keeps the original derived pointer. That derived
 * pointer is the one used by getCPtr, swigRelease and the delete call.
 */
using System;
using System.Runtime.InteropServices;
using gh.CalcResults;

public class RunsIteratorRegex : RunsIterator {
  /// <summary>
  /// Separate from the base class's private field of the same name; this one holds the derived
  /// pointer, not the upcast one.
  /// </summary>
  private HandleRef swigCPtr;

  internal RunsIteratorRegex(IntPtr cPtr, bool cMemoryOwn) : base(GHSwigDllWrapperPINVOKE.RunsIteratorRegex_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(RunsIteratorRegex obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  internal static HandleRef swigRelease(RunsIteratorRegex obj) {
    if (obj != null) {
      if (!obj.swigCMemOwn)
        throw new ApplicationException("Cannot release ownership as memory is not owned");
      HandleRef ptr = obj.swigCPtr;
      // Clears the shared flag before Dispose, so neither level deletes the object, and the
      // derived handle is returned to the caller.
      obj.swigCMemOwn = false;
      obj.Dispose();
      return ptr;
    } else {
      return new HandleRef(null, IntPtr.Zero);
    }
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        // The shared ownership flag is cleared before delete_RunsIteratorRegex runs. The base
        // Dispose that follows therefore sees no ownership and only zeroes its own handle instead
        // of deleting the object a second time.
        if (swigCMemOwn) {
          swigCMemOwn = false;
          GHSwigDllWrapperPINVOKE.delete_RunsIteratorRegex(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public RunsIteratorRegex(string rootDirectory, string runNameRegexPattern, SearchScope searchScope) : this(GHSwigDllWrapperPINVOKE.new_RunsIteratorRegex__SWIG_0(rootDirectory, runNameRegexPattern, (int)searchScope), true) {
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
  }

  public RunsIteratorRegex(string rootDirectory, string runNameRegexPattern) : this(GHSwigDllWrapperPINVOKE.new_RunsIteratorRegex__SWIG_1(rootDirectory, runNameRegexPattern), true) {
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
  }

}
