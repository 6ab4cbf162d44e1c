/*
 * Wraps a native output group so managed code can read its description, its variable and point
 * counts, and switch two file-writing options on or off. Every member calls a native accessor
 * through this class's own handle. It then checks for a pending native exception and rethrows it
 * before returning a value. The base class holds a second handle to the same object, converted to
 * its base type, and the owner flag it holds decides which Dispose in the chain deletes the native
 * object. Once Dispose has run, later calls pass a zero handle.
 */
using System;
using System.Runtime.InteropServices;
using gh.CalcResults;

/// <summary>
/// Keeps its own handle to the derived native type, while the base class gets the upcast pointer.
/// Both share the single owner flag held by the base.
/// </summary>
public class OutputGroup : IOutputSpecification {
  /// <summary>
  /// This handle is typed as the derived native object. Every accessor in this class passes it,
  /// while the base keeps its own private upcast handle.
  /// </summary>
  private HandleRef swigCPtr;

  /// <summary>
  /// The upcast and base constructor run before this body. The base already owns the converted
  /// pointer and the flag before the derived handle is stored.
  /// </summary>
  internal OutputGroup(IntPtr cPtr, bool cMemoryOwn) : base(GHSwigDllWrapperPINVOKE.OutputGroup_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// A null wrapper maps to a zero handle instead of throwing. For example, getCPtr(null) gives a
  /// HandleRef whose Handle is IntPtr.Zero, so native calls receive a null pointer.
  /// </summary>
  internal static HandleRef getCPtr(OutputGroup obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Hides the base release so the derived-type handle is returned. Clearing the flag before
  /// Dispose stops both this class and the base from deleting.
  /// </summary>
  internal new static HandleRef swigRelease(OutputGroup obj) {
    if (obj != null) {
      if (!obj.swigCMemOwn)
        throw new ApplicationException("Cannot release ownership as memory is not owned");
      // The derived handle is captured before Dispose zeroes it, which is why it is still valid
      // when returned.
      HandleRef ptr = obj.swigCPtr;
      obj.swigCMemOwn = false;
      obj.Dispose();
      return ptr;
    } else {
      return new HandleRef(null, IntPtr.Zero);
    }
  }

  /// <summary>
  /// Deletes through the most derived type first, then lets the base zero its handle. Because the
  /// shared flag is already false, the base skips its own delete.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          GHSwigDllWrapperPINVOKE.delete_OutputGroup(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      // The base call sits outside the handle check. The base therefore still zeroes its own
      // handle when this one is already zero, as on a second Dispose or in the finalizer.
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// Overrides use the derived handle, so the derived native accessor answers rather than the base
  /// one.
  /// </summary>
  public override System.String Path {
    get {
      string ret = GHSwigDllWrapperPINVOKE.OutputGroup_PROPERTY_READONLY_PREFIX_Path(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public override System.String Name {
    get {
      string ret = GHSwigDllWrapperPINVOKE.OutputGroup_PROPERTY_READONLY_PREFIX_Name(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public override FileFormat FileFormat {
    get {
      // The native integer is cast straight to the enum, and casting does not check the value. A
      // number with no matching member still yields an enum value.
      FileFormat ret = (FileFormat)GHSwigDllWrapperPINVOKE.OutputGroup_PROPERTY_READONLY_PREFIX_FileFormat(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public string DataSource {
    get {
      string ret = GHSwigDllWrapperPINVOKE.OutputGroup_PROPERTY_READONLY_PREFIX_DataSource(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public string Config {
    get {
      string ret = GHSwigDllWrapperPINVOKE.OutputGroup_PROPERTY_READONLY_PREFIX_Config(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public VariableDataFormat VariableDataFormat {
    get {
      VariableDataFormat ret = (VariableDataFormat)GHSwigDllWrapperPINVOKE.OutputGroup_PROPERTY_READONLY_PREFIX_VariableDataFormat(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public string DataFilePath {
    get {
      string ret = GHSwigDllWrapperPINVOKE.OutputGroup_PROPERTY_READONLY_PREFIX_DataFilePath(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  /// <summary>
  /// Read from the native side on every access, and nothing is cached here. Each read repeats the
  /// call and the exception check.
  /// </summary>
  public uint NumberOfVariables {
    get {
      uint ret = GHSwigDllWrapperPINVOKE.OutputGroup_PROPERTY_READONLY_PREFIX_NumberOfVariables(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public uint DataPointCount {
    get {
      uint ret = GHSwigDllWrapperPINVOKE.OutputGroup_PROPERTY_READONLY_PREFIX_DataPointCount(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  /// <summary>
  /// The setter takes effect natively straight away. The getter asks the native side each time, so
  /// no cached value can go stale.
  /// </summary>
  public bool TEFileCreationEnabled {
    set {
      GHSwigDllWrapperPINVOKE.OutputGroup_PROPERTY_READWRITE_PREFIX_SET_TEFileCreationEnabled(swigCPtr, value);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      bool ret = GetTEFileCreationEnabled();
      return ret;
    } 
  }

  /// <summary>
  /// Holds the pending-exception check for the getter, so a native failure while reading
  /// TEFileCreationEnabled still throws.
  /// </summary>
  private bool GetTEFileCreationEnabled() {
    bool ret = GHSwigDllWrapperPINVOKE.OutputGroup_PROPERTY_READWRITE_PREFIX_GET_TEFileCreationEnabled(swigCPtr);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  } 

  public bool HeaderFileStatsEnabled {
    set {
      GHSwigDllWrapperPINVOKE.OutputGroup_PROPERTY_READWRITE_PREFIX_SET_HeaderFileStatsEnabled(swigCPtr, value);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    } 
    get {
      bool ret = GetHeaderFileStatsEnabled();
      return ret;
    } 
  }

  /// <summary>
  /// Same role for HeaderFileStatsEnabled: it reads natively, then rethrows any pending exception
  /// before the property returns.
  /// </summary>
  private bool GetHeaderFileStatsEnabled() {
    bool ret = GHSwigDllWrapperPINVOKE.OutputGroup_PROPERTY_READWRITE_PREFIX_GET_HeaderFileStatsEnabled(swigCPtr);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  } 

}
