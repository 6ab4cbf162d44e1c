/*
 * Wraps a native search-settings object and exposes six search options as static properties: enum
 * filters for calculation type and completion state, run-name case sensitivity, and three
 * booleans. Each property reads or writes native state directly. The lifetime members follow the
 * cache-settings wrapper: a wrapper may own its native object, can give that ownership away, and
 * deletes the object at most once, whether disposed or finalized. Because the properties are
 * static, they can be set without creating an instance.
 */
namespace Bentley.GH.CalcResults {
using System;
using System.Runtime.InteropServices;
using gh.CalcResults;

public class ResultsApi_SearchSettings : IDisposable {
  /// <summary>
  /// Native pointer held as a HandleRef; it is reset to a zero handle after disposal, and later
  /// lifetime calls check for that zero.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// Decides whether Dispose deletes the native object. It is cleared by swigRelease and by Dispose
  /// itself, so ownership is given up only once.
  /// </summary>
  protected bool swigCMemOwn;

  internal ResultsApi_SearchSettings(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// Null maps to a zero handle, so a missing object can be passed to native code without a null
  /// check at the call site.
  /// </summary>
  internal static HandleRef getCPtr(ResultsApi_SearchSettings obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Transfers ownership out: it throws unless this wrapper owns the object, then clears the flag
  /// so the following Dispose zeroes the handle without deleting the native object. It returns the
  /// handle captured beforehand.
  /// </summary>
  internal static HandleRef swigRelease(ResultsApi_SearchSettings obj) {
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

  /// <summary>
  /// Only runs for wrappers that were never disposed, because Dispose(true) suppresses
  /// finalization.
  /// </summary>
  ~ResultsApi_SearchSettings() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    // Locks on the instance so that two overlapping Dispose calls cannot both pass the zero-handle
    // check and delete the object twice.
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          GHSwigDllWrapperPINVOKE.delete_ResultsApi_SearchSettings(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public static CalculationType CalculationTypeFilter {
    set {
      // Enum values cross the native boundary as int. The setter does not check that value is a
      // declared CalculationType member.
      GHSwigDllWrapperPINVOKE.ResultsApi_SearchSettings_PROPERTY_READWRITE_PREFIX_SET_CalculationTypeFilter((int)value);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      // The cast back from int is unchecked, so an unknown native value comes back as an unnamed
      // enum value.
      CalculationType ret = (CalculationType)GHSwigDllWrapperPINVOKE.ResultsApi_SearchSettings_PROPERTY_READWRITE_PREFIX_GET_CalculationTypeFilter();
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public static bool IncludeUnsupportedCalculations {
    set {
      // Each accessor checks for a pending native exception right after the call and throws it
      // here instead of returning.
      GHSwigDllWrapperPINVOKE.ResultsApi_SearchSettings_PROPERTY_READWRITE_PREFIX_SET_IncludeUnsupportedCalculations(value);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      bool ret = GHSwigDllWrapperPINVOKE.ResultsApi_SearchSettings_PROPERTY_READWRITE_PREFIX_GET_IncludeUnsupportedCalculations();
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public static CompletionState CompletionStateFilter {
    set {
      // Same int round trip as the other enum properties; any validation of the value happens only
      // on the native side.
      GHSwigDllWrapperPINVOKE.ResultsApi_SearchSettings_PROPERTY_READWRITE_PREFIX_SET_CompletionStateFilter((int)value);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      CompletionState ret = (CompletionState)GHSwigDllWrapperPINVOKE.ResultsApi_SearchSettings_PROPERTY_READWRITE_PREFIX_GET_CompletionStateFilter();
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public static CaseSensitivity RunNameCaseSensitivity {
    set {
      GHSwigDllWrapperPINVOKE.ResultsApi_SearchSettings_PROPERTY_READWRITE_PREFIX_SET_RunNameCaseSensitivity((int)value);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      CaseSensitivity ret = (CaseSensitivity)GHSwigDllWrapperPINVOKE.ResultsApi_SearchSettings_PROPERTY_READWRITE_PREFIX_GET_RunNameCaseSensitivity();
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public static bool ReturnFirstVariableMatch {
    set {
      GHSwigDllWrapperPINVOKE.ResultsApi_SearchSettings_PROPERTY_READWRITE_PREFIX_SET_ReturnFirstVariableMatch(value);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      bool ret = GHSwigDllWrapperPINVOKE.ResultsApi_SearchSettings_PROPERTY_READWRITE_PREFIX_GET_ReturnFirstVariableMatch();
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public static bool RetryUsingAlternativeName {
    set {
      GHSwigDllWrapperPINVOKE.ResultsApi_SearchSettings_PROPERTY_READWRITE_PREFIX_SET_RetryUsingAlternativeName(value);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      bool ret = GHSwigDllWrapperPINVOKE.ResultsApi_SearchSettings_PROPERTY_READWRITE_PREFIX_GET_RetryUsingAlternativeName();
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  /// <summary>
  /// Creates an owned native object; if the native constructor leaves an exception pending, it is
  /// thrown after the wrapper has taken the pointer.
  /// </summary>
  public ResultsApi_SearchSettings() : this(GHSwigDllWrapperPINVOKE.new_ResultsApi_SearchSettings(), true) {
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
  }

}

}
