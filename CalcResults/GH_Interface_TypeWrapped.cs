/*
 * Managed wrappers around native result-variable objects, reached through entry points on
 * GHSwigDllWrapperPINVOKE. Each wrapper keeps a native pointer in a HandleRef and a flag that says
 * whether Dispose must delete the native object. Every member passes that pointer to a native
 * function and then checks the static pending-exception slot, so a native failure is thrown as a
 * managed exception right after the call. The typed subclasses keep their own pointer plus a base
 * pointer produced by an upcast call. Their Dispose releases the derived pointer first and then
 * chains to the base.
 */
using System;
using System.Runtime.InteropServices;
using gh.CalcResults;

public class Variable : System.IDisposable {
  /// <summary>
  /// The HandleRef ties the native pointer to this wrapper, so the garbage collector cannot reclaim
  /// the wrapper while a native call is using the handle. It becomes a zero handle once Dispose has
  /// run.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// This flag is true only when the wrapper was constructed as owner. It is cleared before the
  /// native delete, so a repeated Dispose cannot delete the same object twice.
  /// </summary>
  private bool swigCMemOwnBase;

  /// <summary>
  /// Internal constructor used by the interop layer. cMemoryOwn decides whether disposal calls
  /// delete_Variable; when it is false, the native object is left for something else to free.
  /// </summary>
  internal Variable(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwnBase = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// A null wrapper maps to a zero handle, so native entry points receive a null pointer instead of
  /// the call failing with NullReferenceException here.
  /// </summary>
  internal static HandleRef getCPtr(Variable obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// The finalizer runs the same release path with disposing false, so an owned native object is
  /// still deleted when Dispose was never called.
  /// </summary>
  ~Variable() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    // After explicit disposal the finalizer has nothing left to do, so it is suppressed to avoid
    // an extra collection pass.
    System.GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    // The lock serializes concurrent Dispose calls. Because the handle is checked and then zeroed,
    // every call after the first is a no-op.
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwnBase) {
          swigCMemOwnBase = false;
          GHSwigDllWrapperPINVOKE.delete_Variable(swigCPtr);
        }
        // The handle is zeroed whether or not this wrapper owned the object. Any member used after
        // disposal therefore passes a null pointer to the native side.
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public string Name {
    get {
      // Every getter follows the same two steps: call the native accessor with the stored pointer,
      // then check for a pending exception before returning the value.
      string ret = GHSwigDllWrapperPINVOKE.Variable_PROPERTY_READONLY_PREFIX_Name(swigCPtr);
      // Without this check, a failure raised inside the native call would go unnoticed, and ret
      // would be returned as if it were valid.
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public string SIUnit {
    get {
      string ret = GHSwigDllWrapperPINVOKE.Variable_PROPERTY_READONLY_PREFIX_SIUnit(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public string QuantityCode {
    get {
      string ret = GHSwigDllWrapperPINVOKE.Variable_PROPERTY_READONLY_PREFIX_QuantityCode(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public uint NumberOfIndependentVariables {
    get {
      uint ret = GHSwigDllWrapperPINVOKE.Variable_PROPERTY_READONLY_PREFIX_NumberOfIndependentVariables(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public bool IsOneDimensional {
    get {
      bool ret = GHSwigDllWrapperPINVOKE.Variable_PROPERTY_READONLY_PREFIX_IsOneDimensional(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public bool IsTwoDimensional {
    get {
      bool ret = GHSwigDllWrapperPINVOKE.Variable_PROPERTY_READONLY_PREFIX_IsTwoDimensional(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public string ParentGroupName {
    get {
      string ret = GHSwigDllWrapperPINVOKE.Variable_PROPERTY_READONLY_PREFIX_ParentGroupName(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public uint ParentGroupNumber {
    get {
      uint ret = GHSwigDllWrapperPINVOKE.Variable_PROPERTY_READONLY_PREFIX_ParentGroupNumber(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public string ParentGroupHeaderFileFullPath {
    get {
      string ret = GHSwigDllWrapperPINVOKE.Variable_PROPERTY_READONLY_PREFIX_ParentGroupHeaderFileFullPath(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public double TimeDomainSimulationLength {
    get {
      double ret = GHSwigDllWrapperPINVOKE.Variable_PROPERTY_READONLY_PREFIX_TimeDomainSimulationLength(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public double TimeDomainSimulationOutputTimestep {
    get {
      double ret = GHSwigDllWrapperPINVOKE.Variable_PROPERTY_READONLY_PREFIX_TimeDomainSimulationOutputTimestep(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public double TimeDomainSimulationOutputStartTime {
    get {
      double ret = GHSwigDllWrapperPINVOKE.Variable_PROPERTY_READONLY_PREFIX_TimeDomainSimulationOutputStartTime(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public uint DataPointCount {
    get {
      uint ret = GHSwigDllWrapperPINVOKE.Variable_PROPERTY_READONLY_PREFIX_DataPointCount(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public VariableDataType DataType {
    get {
      // The native side returns a plain int, which is cast to the enum. A C# enum cast does not
      // validate, so an unexpected native value becomes an unnamed VariableDataType value instead
      // of an error.
      int ret = GHSwigDllWrapperPINVOKE.Variable_PROPERTY_READONLY_PREFIX_DataType(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return (VariableDataType)ret;
    } 
  }

  public VariableDataFormat DataFormat {
    get {
      // Same int-to-enum cast as DataType. An unknown value yields an unnamed VariableDataFormat
      // member.
      int ret = GHSwigDllWrapperPINVOKE.Variable_PROPERTY_READONLY_PREFIX_DataFormat(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return (VariableDataFormat)ret;
    } 
  }

  public VectorOfIndependentVariable GetIndependentVariables() {
    // The vector wrapper is constructed with ownership false, unlike GetData in the typed
    // subclasses, which passes true.
    VectorOfIndependentVariable ret = new VectorOfIndependentVariable(GHSwigDllWrapperPINVOKE.Variable_GetIndependentVariables(swigCPtr), false);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public string GetLastStatusMessage() {
    string ret = GHSwigDllWrapperPINVOKE.Variable_GetLastStatusMessage(swigCPtr);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool HasStatusMessage() {
    bool ret = GHSwigDllWrapperPINVOKE.Variable_HasStatusMessage(swigCPtr);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Virtual so that each typed subclass can query its own native entry point with its derived
  /// pointer instead of the base pointer.
  /// </summary>
  public virtual bool HasCachedData {
    get {
      bool ret = GHSwigDllWrapperPINVOKE.Variable_PROPERTY_READONLY_PREFIX_HasCachedData(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  /// <summary>
  /// Virtual for the same reason as HasCachedData: subclasses route ClearData through their own
  /// typed native function.
  /// </summary>
  public virtual void ClearData() {
    GHSwigDllWrapperPINVOKE.Variable_ClearData(swigCPtr);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
  }
}

/// <summary>
/// Holds two native pointers: its own swigCPtr, and the upcast pointer stored privately in
/// Variable. Inherited members use the base pointer; members declared here use the derived one.
/// </summary>
public class Variable1D_Float32 : Variable {
  /// <summary>
  /// This field is separate from the private field of the same name in Variable; the two are not
  /// shared. Both must be released, which the override of Dispose does in order.
  /// </summary>
  private HandleRef swigCPtr;
  private bool swigCMemOwnDerived;

  /// <summary>
  /// The base receives the pointer returned by Variable1D_Float32_SWIGSmartPtrUpcast, always with
  /// ownership true. cMemoryOwn therefore governs only the derived pointer, and the base deletes
  /// its own pointer on disposal regardless.
  /// </summary>
  internal Variable1D_Float32(IntPtr cPtr, bool cMemoryOwn) : base(GHSwigDllWrapperPINVOKE.Variable1D_Float32_SWIGSmartPtrUpcast(cPtr), true) {
    swigCMemOwnDerived = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(Variable1D_Float32 obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// The derived pointer is handled first, then base.Dispose runs inside the same lock. Monitor
  /// locks are reentrant, so the base lock(this) on the same object does not block.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwnDerived) {
          swigCMemOwnDerived = false;
          GHSwigDllWrapperPINVOKE.delete_Variable1D_Float32(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      // This call sits outside the handle check, so the base pointer is still released even when
      // the derived handle was already zero.
      base.Dispose(disposing);
    }
  }

  public VectorOfFloat GetData() {
    // The returned vector is wrapped with ownership true, so each call yields a fresh wrapper that
    // owns its native vector.
    VectorOfFloat ret = new VectorOfFloat(GHSwigDllWrapperPINVOKE.Variable1D_Float32_GetData(swigCPtr), true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public IndependentVariable GetIndependentVariable() {
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.Variable1D_Float32_GetIndependentVariable(swigCPtr);
    // A zero pointer from the native side becomes null rather than a wrapper around a zero handle,
    // so callers must handle a null result.
    IndependentVariable ret = (cPtr == IntPtr.Zero) ? null : new IndependentVariable(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool IndependentVariableHasNumericValues() {
    bool ret = GHSwigDllWrapperPINVOKE.Variable1D_Float32_IndependentVariableHasNumericValues(swigCPtr);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The mean is returned as double even though the data are 32-bit floats. Only the minimum and
  /// maximum keep the element type.
  /// </summary>
  public double GetMean() {
    double ret = GHSwigDllWrapperPINVOKE.Variable1D_Float32_GetMean(swigCPtr);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public float GetMaximum() {
    float ret = GHSwigDllWrapperPINVOKE.Variable1D_Float32_GetMaximum(swigCPtr);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public float GetMinimum() {
    float ret = GHSwigDllWrapperPINVOKE.Variable1D_Float32_GetMinimum(swigCPtr);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The name is forwarded unchanged to the native function. If the native side raises an error for
  /// it, that error is thrown by the pending-exception check on the next line.
  /// </summary>
  public float GetMinimumContemporaneous(string contemporaneousVariableName) {
    float ret = GHSwigDllWrapperPINVOKE.Variable1D_Float32_GetMinimumContemporaneous(swigCPtr, contemporaneousVariableName);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public float GetMaximumContemporaneous(string contemporaneousVariableName) {
    float ret = GHSwigDllWrapperPINVOKE.Variable1D_Float32_GetMaximumContemporaneous(swigCPtr, contemporaneousVariableName);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// This override queries the Float32-specific native entry point with the derived pointer, not
  /// the base accessor that Variable uses.
  /// </summary>
  public override bool HasCachedData {
    get {
      bool ret = GHSwigDllWrapperPINVOKE.Variable1D_Float32_PROPERTY_READONLY_PREFIX_HasCachedData(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  /// <summary>
  /// Clears through the Float32-specific native function using the derived pointer.
  /// </summary>
  public override void ClearData() {
    GHSwigDllWrapperPINVOKE.Variable1D_Float32_ClearData(swigCPtr);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
  }
}

/// <summary>
/// Same structure as Variable1D_Float32, but the data are double precision. GetData yields a
/// VectorOfDouble, and every statistic returns double.
/// </summary>
public class Variable1D_Float64 : Variable {
  private HandleRef swigCPtr;
  private bool swigCMemOwnDerived;

  /// <summary>
  /// As in the Float32 class, the base always owns the upcast pointer, and cMemoryOwn applies only
  /// to the derived pointer.
  /// </summary>
  internal Variable1D_Float64(IntPtr cPtr, bool cMemoryOwn) : base(GHSwigDllWrapperPINVOKE.Variable1D_Float64_SWIGSmartPtrUpcast(cPtr), true) {
    swigCMemOwnDerived = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(Variable1D_Float64 obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Releases the derived pointer when it is owned, then always chains to the base under the same
  /// reentrant lock.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwnDerived) {
          swigCMemOwnDerived = false;
          GHSwigDllWrapperPINVOKE.delete_Variable1D_Float64(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public VectorOfDouble GetData() {
    // Ownership true: each call wraps a native vector that the returned VectorOfDouble owns.
    VectorOfDouble ret = new VectorOfDouble(GHSwigDllWrapperPINVOKE.Variable1D_Float64_GetData(swigCPtr), true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public IndependentVariable GetIndependentVariable() {
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.Variable1D_Float64_GetIndependentVariable(swigCPtr);
    // A zero native pointer maps to a null result, not to an empty wrapper.
    IndependentVariable ret = (cPtr == IntPtr.Zero) ? null : new IndependentVariable(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool IndependentVariableHasNumericValues() {
    bool ret = GHSwigDllWrapperPINVOKE.Variable1D_Float64_IndependentVariableHasNumericValues(swigCPtr);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public double GetMean() {
    double ret = GHSwigDllWrapperPINVOKE.Variable1D_Float64_GetMean(swigCPtr);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public double GetMaximum() {
    double ret = GHSwigDllWrapperPINVOKE.Variable1D_Float64_GetMaximum(swigCPtr);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public double GetMinimum() {
    double ret = GHSwigDllWrapperPINVOKE.Variable1D_Float64_GetMinimum(swigCPtr);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The contemporaneous name is passed through as-is, and a native failure for it surfaces as a
  /// thrown exception.
  /// </summary>
  public double GetMinimumContemporaneous(string contemporaneousVariableName) {
    double ret = GHSwigDllWrapperPINVOKE.Variable1D_Float64_GetMinimumContemporaneous(swigCPtr, contemporaneousVariableName);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public double GetMaximumContemporaneous(string contemporaneousVariableName) {
    double ret = GHSwigDllWrapperPINVOKE.Variable1D_Float64_GetMaximumContemporaneous(swigCPtr, contemporaneousVariableName);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Routed to the Float64 entry point with the derived pointer.
  /// </summary>
  public override bool HasCachedData {
    get {
      bool ret = GHSwigDllWrapperPINVOKE.Variable1D_Float64_PROPERTY_READONLY_PREFIX_HasCachedData(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  /// <summary>
  /// Clears through the Float64-specific native function using the derived pointer.
  /// </summary>
  public override void ClearData() {
    GHSwigDllWrapperPINVOKE.Variable1D_Float64_ClearData(swigCPtr);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
  }
}

/// <summary>
/// Integer variant of the one-dimensional wrapper. Minimum, maximum and the contemporaneous
/// variants return int, while GetMean still returns double.
/// </summary>
public class Variable1D_Int32 : Variable {
  private HandleRef swigCPtr;
  private bool swigCMemOwnDerived;

  /// <summary>
  /// The base gets the upcast pointer with ownership true; cMemoryOwn controls only deletion of the
  /// derived Int32 pointer.
  /// </summary>
  internal Variable1D_Int32(IntPtr cPtr, bool cMemoryOwn) : base(GHSwigDllWrapperPINVOKE.Variable1D_Int32_SWIGSmartPtrUpcast(cPtr), true) {
    swigCMemOwnDerived = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(Variable1D_Int32 obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Same release order as the other typed wrappers: the derived pointer first, then base.Dispose
  /// for the upcast pointer, both under one lock.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwnDerived) {
          swigCMemOwnDerived = false;
          GHSwigDllWrapperPINVOKE.delete_Variable1D_Int32(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public VectorOfInt GetData() {
    // Ownership true: the returned VectorOfInt wraps a native vector produced by this call.
    VectorOfInt ret = new VectorOfInt(GHSwigDllWrapperPINVOKE.Variable1D_Int32_GetData(swigCPtr), true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public IndependentVariable GetIndependentVariable() {
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.Variable1D_Int32_GetIndependentVariable(swigCPtr);
    // A zero pointer yields null, so callers must check the result before use.
    IndependentVariable ret = (cPtr == IntPtr.Zero) ? null : new IndependentVariable(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool IndependentVariableHasNumericValues() {
    bool ret = GHSwigDllWrapperPINVOKE.Variable1D_Int32_IndependentVariableHasNumericValues(swigCPtr);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The mean is double because an average of int values can be fractional, for example 1 and 2
  /// averaging 1.5.
  /// </summary>
  public double GetMean() {
    double ret = GHSwigDllWrapperPINVOKE.Variable1D_Int32_GetMean(swigCPtr);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public int GetMaximum() {
    int ret = GHSwigDllWrapperPINVOKE.Variable1D_Int32_GetMaximum(swigCPtr);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public int GetMinimum() {
    int ret = GHSwigDllWrapperPINVOKE.Variable1D_Int32_GetMinimum(swigCPtr);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Returns int like GetMinimum. The name string is forwarded unchanged, and any native error is
  /// thrown by the following check.
  /// </summary>
  public int GetMinimumContemporaneous(string contemporaneousVariableName) {
    int ret = GHSwigDllWrapperPINVOKE.Variable1D_Int32_GetMinimumContemporaneous(swigCPtr, contemporaneousVariableName);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public int GetMaximumContemporaneous(string contemporaneousVariableName) {
    int ret = GHSwigDllWrapperPINVOKE.Variable1D_Int32_GetMaximumContemporaneous(swigCPtr, contemporaneousVariableName);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Routed to the Int32 entry point with the derived pointer, overriding the base accessor.
  /// </summary>
  public override bool HasCachedData {
    get {
      bool ret = GHSwigDllWrapperPINVOKE.Variable1D_Int32_PROPERTY_READONLY_PREFIX_HasCachedData(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  /// <summary>
  /// Clears through the Int32-specific native function. Errors surface through the
  /// pending-exception check after the call.
  /// </summary>
  public override void ClearData() {
    GHSwigDllWrapperPINVOKE.Variable1D_Int32_ClearData(swigCPtr);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
  }
}
