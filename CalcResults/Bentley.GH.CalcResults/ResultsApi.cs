/*
 * Static entry points that find calculation runs under a directory, clear runs and write output.
 * Each one forwards to a native function and rethrows any exception the native side left pending.
 * Returned runs and run vectors are wrapped as owners, so disposing those wrappers deletes the
 * native objects. Overloads without a SearchScope or OverwriteBehaviour argument call separate
 * native entry points, so their defaults are decided natively. The instance lifetime members
 * follow the same ownership pattern as the settings wrappers.
 */
namespace Bentley.GH.CalcResults {
using System;
using System.Runtime.InteropServices;
using gh.CalcResults;

public class ResultsApi : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal ResultsApi(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(ResultsApi obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Throws if ownership is not held. Otherwise it clears ownership before Dispose, so the native
  /// object survives and its handle is returned to the caller.
  /// </summary>
  internal static HandleRef swigRelease(ResultsApi obj) {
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

  ~ResultsApi() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          GHSwigDllWrapperPINVOKE.delete_ResultsApi(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public static Run GetRun(string directory, string runName) {
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.ResultsApi_GetRun(directory, runName);
    // A zero pointer means no run was returned and becomes null; otherwise the new Run owns the
    // native object. The pending-exception check comes after the wrapper is built.
    Run ret = (cPtr == IntPtr.Zero) ? null : new Run(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static VectorOfRun GetRuns(string rootDirectory, SearchScope searchScope) {
    // Unlike GetRun, there is no zero check here: a vector wrapper is always created and owns
    // whatever native pointer came back.
    VectorOfRun ret = new VectorOfRun(GHSwigDllWrapperPINVOKE.ResultsApi_GetRuns__SWIG_0(rootDirectory, (int)searchScope), true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Omits the scope argument; the native entry point supplies whatever scope it uses by default.
  /// </summary>
  public static VectorOfRun GetRuns(string rootDirectory) {
    VectorOfRun ret = new VectorOfRun(GHSwigDllWrapperPINVOKE.ResultsApi_GetRuns__SWIG_1(rootDirectory), true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static VectorOfRun GetRunsMatchingName(string rootDirectory, string runName, SearchScope searchScope) {
    // runName is passed through unchanged, so how names are compared is decided by native code.
    VectorOfRun ret = new VectorOfRun(GHSwigDllWrapperPINVOKE.ResultsApi_GetRunsMatchingName__SWIG_0(rootDirectory, runName, (int)searchScope), true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static VectorOfRun GetRunsMatchingName(string rootDirectory, string runName) {
    VectorOfRun ret = new VectorOfRun(GHSwigDllWrapperPINVOKE.ResultsApi_GetRunsMatchingName__SWIG_1(rootDirectory, runName), true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static VectorOfRun GetRunsMatchingNameRegex(string rootDirectory, string runNameRegexPattern, SearchScope searchScope) {
    // The pattern string goes to native code unchanged, so regex syntax and error handling belong
    // to the native side; any error it leaves pending is rethrown below.
    VectorOfRun ret = new VectorOfRun(GHSwigDllWrapperPINVOKE.ResultsApi_GetRunsMatchingNameRegex__SWIG_0(rootDirectory, runNameRegexPattern, (int)searchScope), true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static VectorOfRun GetRunsMatchingNameRegex(string rootDirectory, string runNameRegexPattern) {
    VectorOfRun ret = new VectorOfRun(GHSwigDllWrapperPINVOKE.ResultsApi_GetRunsMatchingNameRegex__SWIG_1(rootDirectory, runNameRegexPattern), true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static void ClearRuns() {
    // Takes no arguments and returns nothing, so the pending-exception check is the only way a
    // failure is reported here.
    GHSwigDllWrapperPINVOKE.ResultsApi_ClearRuns();
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
  }

  public static bool WriteOutput(IOutputSpecification outputSpec, OverwriteBehaviour overwriteBehaviour) {
    // getCPtr turns a null outputSpec into a zero handle, so null is handed to native code rather
    // than rejected here. The native bool result is returned only when no exception is pending.
    bool ret = GHSwigDllWrapperPINVOKE.ResultsApi_WriteOutput__SWIG_0(IOutputSpecification.getCPtr(outputSpec), (int)overwriteBehaviour);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static bool WriteOutput(IOutputSpecification outputSpec) {
    // Overload without an overwrite behaviour; the native entry point chooses the default.
    bool ret = GHSwigDllWrapperPINVOKE.ResultsApi_WriteOutput__SWIG_1(IOutputSpecification.getCPtr(outputSpec));
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}

}
