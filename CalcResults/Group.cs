/*
 * Wraps a native group of calculation results, which is held only through a pointer, and exposes
 * its metadata, variables, buffer state and typed variable accessors. Each member passes swigCPtr
 * to a matching GHSwigDllWrapperPINVOKE function. After the call it checks
 * SWIGPendingException.Pending, so an error recorded during the native call is thrown here instead
 * of a result being returned. swigCMemOwnBase decides whether Dispose or the finalizer deletes the
 * native object. The returned wrappers differ in ownership: some own and delete their native
 * object, and others only view it.
 */
using System;
using System.Runtime.InteropServices;
using gh.CalcResults;

public class Group : IDisposable {
  /// <summary>
  /// The native pointer is paired with this wrapper in a HandleRef, which keeps the wrapper
  /// reachable for the length of each native call, so its finalizer cannot delete the object
  /// mid-call. After disposal it holds IntPtr.Zero.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// True only when this wrapper is responsible for deleting the native group. It is cleared before
  /// the delete call, so a second Dispose cannot delete the same object twice.
  /// </summary>
  private bool swigCMemOwnBase;

  /// <summary>
  /// The caller supplies the raw pointer and states whether ownership passes to this wrapper. With
  /// cMemoryOwn false, disposing the wrapper only forgets the pointer.
  /// </summary>
  internal Group(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwnBase = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// Returns a zero handle for a null wrapper, so native calls get a null pointer instead of this
  /// method throwing NullReferenceException on obj.swigCPtr.
  /// </summary>
  internal static HandleRef getCPtr(Group obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Runs only if Dispose was never called, because Dispose suppresses finalization. It releases an
  /// owned native group that would otherwise leak.
  /// </summary>
  ~Group() {
    Dispose(false);
  }

  /// <summary>
  /// Finalization is suppressed after the release, so the finalizer does not repeat the work.
  /// </summary>
  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// Both the explicit and the finalizer path do the same release. The lock serializes concurrent
  /// Dispose calls, and the zero-handle check makes any later call a no-op.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwnBase) {
          swigCMemOwnBase = false;
          GHSwigDllWrapperPINVOKE.delete_Group(swigCPtr);
        }
        // The handle is cleared whether or not this wrapper owned the object. Every later member
        // call therefore passes IntPtr.Zero to the native side instead of a stale pointer.
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public string Name {
    get {
      string ret = GHSwigDllWrapperPINVOKE.Group_PROPERTY_READONLY_PREFIX_Name(swigCPtr);
      // The native call may leave an error in SWIGPendingException instead of returning one.
      // Checking right after the call turns it into a managed exception, and ret is then
      // discarded. Every member below follows this same pattern.
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public uint Number {
    get {
      uint ret = GHSwigDllWrapperPINVOKE.Group_PROPERTY_READONLY_PREFIX_Number(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public string HeaderFilePath {
    get {
      string ret = GHSwigDllWrapperPINVOKE.Group_PROPERTY_READONLY_PREFIX_HeaderFilePath(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public uint NumberOfVariables {
    get {
      uint ret = GHSwigDllWrapperPINVOKE.Group_PROPERTY_READONLY_PREFIX_NumberOfVariables(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public uint NumberOfIndependentVariables {
    get {
      uint ret = GHSwigDllWrapperPINVOKE.Group_PROPERTY_READONLY_PREFIX_NumberOfIndependentVariables(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public bool IsOneDimensional {
    get {
      bool ret = GHSwigDllWrapperPINVOKE.Group_PROPERTY_READONLY_PREFIX_IsOneDimensional(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public bool IsTwoDimensional {
    get {
      bool ret = GHSwigDllWrapperPINVOKE.Group_PROPERTY_READONLY_PREFIX_IsTwoDimensional(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public Variable GetVariable(string variableName) {
    // The raw pointer from Group_GetVariable is handed to WrapVariableDeleteOnDispose, which
    // produces the returned Variable. Unlike the typed getters further down, this method has no
    // IntPtr.Zero check of its own.
    Variable ret = GHSwigDllWrapperPINVOKE.WrapVariableDeleteOnDispose(GHSwigDllWrapperPINVOKE.Group_GetVariable(swigCPtr, variableName));
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public VectorOfVariable GetVariables() {
    // The false flag means the returned vector wrapper does not own the native vector, so
    // disposing it will not delete it.
    VectorOfVariable ret = new VectorOfVariable(GHSwigDllWrapperPINVOKE.Group_GetVariables(swigCPtr), false);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public VectorOfString GetVariableNames() {
    // The true flag gives the returned wrapper ownership, so disposing it deletes the native
    // string vector.
    VectorOfString ret = new VectorOfString(GHSwigDllWrapperPINVOKE.Group_GetVariableNames(swigCPtr), true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Asks only about the one-dimensional form; a name known to the group but stored as 2D is a
  /// separate question answered by ContainsVariable2D.
  /// </summary>
  public bool ContainsVariable1D(string variableName) {
    bool ret = GHSwigDllWrapperPINVOKE.Group_ContainsVariable1D(swigCPtr, variableName);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool ContainsVariable2D(string variableName) {
    bool ret = GHSwigDllWrapperPINVOKE.Group_ContainsVariable2D(swigCPtr, variableName);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public IndependentVariable GetIndependentVariable(string independentVariableName) {
    // A zero pointer from the native lookup becomes null rather than a wrapper. A non-zero one is
    // wrapped with ownership, so the caller's wrapper is responsible for deleting it. If an
    // exception is pending, the freshly built wrapper is dropped before being returned.
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.Group_GetIndependentVariable__SWIG_0(swigCPtr, independentVariableName);
    IndependentVariable ret = (cPtr == IntPtr.Zero) ? null : new IndependentVariable(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public IndependentVariable GetIndependentVariable(IndependentVariableId independentVariableId) {
    // The enum is passed to the native call as its underlying int value. For example, a member
    // with value 2 is sent as 2.
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.Group_GetIndependentVariable__SWIG_1(swigCPtr, (int)independentVariableId);
    IndependentVariable ret = (cPtr == IntPtr.Zero) ? null : new IndependentVariable(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public VectorOfIndependentVariable GetIndependentVariables() {
    // As with GetVariables, the vector wrapper is created without ownership.
    VectorOfIndependentVariable ret = new VectorOfIndependentVariable(GHSwigDllWrapperPINVOKE.Group_GetIndependentVariables(swigCPtr), false);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public string CalculationShortName {
    get {
      string ret = GHSwigDllWrapperPINVOKE.Group_PROPERTY_READONLY_PREFIX_CalculationShortName(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public string CalculationDescriptiveName {
    get {
      string ret = GHSwigDllWrapperPINVOKE.Group_PROPERTY_READONLY_PREFIX_CalculationDescriptiveName(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public CalculationType CalculationType {
    get {
      // The native int is cast straight to CalculationType. C# allows this even for a value with
      // no named member, so callers should not assume the result matches a defined constant.
      CalculationType ret = (CalculationType)GHSwigDllWrapperPINVOKE.Group_PROPERTY_READONLY_PREFIX_CalculationType(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public string Config {
    get {
      string ret = GHSwigDllWrapperPINVOKE.Group_PROPERTY_READONLY_PREFIX_Config(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  /// <summary>
  /// Like the other numeric properties, the value is read from the native object on each access
  /// rather than cached in this wrapper.
  /// </summary>
  public double TimeDomainSimulationLength {
    get {
      double ret = GHSwigDllWrapperPINVOKE.Group_PROPERTY_READONLY_PREFIX_TimeDomainSimulationLength(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public double TimeDomainSimulationOutputTimestep {
    get {
      double ret = GHSwigDllWrapperPINVOKE.Group_PROPERTY_READONLY_PREFIX_TimeDomainSimulationOutputTimestep(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public double TimeDomainSimulationOutputStartTime {
    get {
      double ret = GHSwigDllWrapperPINVOKE.Group_PROPERTY_READONLY_PREFIX_TimeDomainSimulationOutputStartTime(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public uint DataPointCount {
    get {
      uint ret = GHSwigDllWrapperPINVOKE.Group_PROPERTY_READONLY_PREFIX_DataPointCount(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public VariableDataType VariableDataType {
    get {
      // The same unchecked int-to-enum cast as CalculationType applies here.
      VariableDataType ret = (VariableDataType)GHSwigDllWrapperPINVOKE.Group_PROPERTY_READONLY_PREFIX_VariableDataType(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public VariableDataFormat VariableDataFormat {
    get {
      // The same unchecked int-to-enum cast applies here as well.
      VariableDataFormat ret = (VariableDataFormat)GHSwigDllWrapperPINVOKE.Group_PROPERTY_READONLY_PREFIX_VariableDataFormat(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  /// <summary>
  /// Reads the native group's last status text. HasStatusMessage can be checked first to learn
  /// whether any message is present.
  /// </summary>
  public string GetLastStatusMessage() {
    string ret = GHSwigDllWrapperPINVOKE.Group_GetLastStatusMessage(swigCPtr);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool HasStatusMessage() {
    bool ret = GHSwigDllWrapperPINVOKE.Group_HasStatusMessage(swigCPtr);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// There is no return value, so the pending-exception check is the only way a native failure
  /// reaches the caller.
  /// </summary>
  public void ClearBuffer() {
    GHSwigDllWrapperPINVOKE.Group_ClearBuffer(swigCPtr);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Reports the native buffering state. ClearBuffer and GetBufferSize act on the same native
  /// buffer.
  /// </summary>
  public bool IsBuffered {
    get {
      bool ret = GHSwigDllWrapperPINVOKE.Group_PROPERTY_READONLY_PREFIX_IsBuffered(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public uint GetBufferSize() {
    uint ret = GHSwigDllWrapperPINVOKE.Group_GetBufferSize(swigCPtr);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Variable1D_Float32 GetVariable1D_Float32(string variableName) {
    // Each typed getter has two overloads: one looks the variable up by name, and the other by an
    // existing Variable wrapper. Both map a zero native pointer to null and otherwise return an
    // owning wrapper.
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.Group_GetVariable1D_Float32__SWIG_0(swigCPtr, variableName);
    Variable1D_Float32 ret = (cPtr == IntPtr.Zero) ? null : new Variable1D_Float32(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Variable1D_Float32 GetVariable1D_Float32(Variable variable) {
    // The Variable's native handle is obtained through Variable.getCPtr, so the native call
    // receives the pointer that wrapper holds.
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.Group_GetVariable1D_Float32__SWIG_1(swigCPtr, Variable.getCPtr(variable));
    Variable1D_Float32 ret = (cPtr == IntPtr.Zero) ? null : new Variable1D_Float32(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Variable1D_Float64 GetVariable1D_Float64(string variableName) {
    // This is the same lookup by name as the Float32 version, but it returns a Float64 wrapper.
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.Group_GetVariable1D_Float64__SWIG_0(swigCPtr, variableName);
    Variable1D_Float64 ret = (cPtr == IntPtr.Zero) ? null : new Variable1D_Float64(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Variable1D_Float64 GetVariable1D_Float64(Variable variable) {
    // This is the same lookup by Variable as the Float32 version, for Float64 data.
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.Group_GetVariable1D_Float64__SWIG_1(swigCPtr, Variable.getCPtr(variable));
    Variable1D_Float64 ret = (cPtr == IntPtr.Zero) ? null : new Variable1D_Float64(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Variable1D_Int32 GetVariable1D_Int32(string variableName) {
    // This is the lookup by name for Int32 data.
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.Group_GetVariable1D_Int32__SWIG_0(swigCPtr, variableName);
    Variable1D_Int32 ret = (cPtr == IntPtr.Zero) ? null : new Variable1D_Int32(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Variable1D_Int32 GetVariable1D_Int32(Variable variable) {
    // This is the lookup by Variable for Int32 data.
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.Group_GetVariable1D_Int32__SWIG_1(swigCPtr, Variable.getCPtr(variable));
    Variable1D_Int32 ret = (cPtr == IntPtr.Zero) ? null : new Variable1D_Int32(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Variable2D_Float32 GetVariable2D_Float32(string variableName) {
    // The 2D getters mirror the 1D ones: a null result means the native side returned no object
    // for this name and type.
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.Group_GetVariable2D_Float32__SWIG_0(swigCPtr, variableName);
    Variable2D_Float32 ret = (cPtr == IntPtr.Zero) ? null : new Variable2D_Float32(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Variable2D_Float32 GetVariable2D_Float32(Variable variable) {
    // This is the lookup by Variable for 2D Float32 data, with the same null-on-zero rule.
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.Group_GetVariable2D_Float32__SWIG_1(swigCPtr, Variable.getCPtr(variable));
    Variable2D_Float32 ret = (cPtr == IntPtr.Zero) ? null : new Variable2D_Float32(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Variable2D_Float64 GetVariable2D_Float64(string variableName) {
    // This is the lookup by name for 2D Float64 data.
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.Group_GetVariable2D_Float64__SWIG_0(swigCPtr, variableName);
    Variable2D_Float64 ret = (cPtr == IntPtr.Zero) ? null : new Variable2D_Float64(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Variable2D_Float64 GetVariable2D_Float64(Variable variable) {
    // This is the lookup by Variable for 2D Float64 data.
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.Group_GetVariable2D_Float64__SWIG_1(swigCPtr, Variable.getCPtr(variable));
    Variable2D_Float64 ret = (cPtr == IntPtr.Zero) ? null : new Variable2D_Float64(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Variable2D_Int32 GetVariable2D_Int32(string variableName) {
    // This is the lookup by name for 2D Int32 data.
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.Group_GetVariable2D_Int32__SWIG_0(swigCPtr, variableName);
    Variable2D_Int32 ret = (cPtr == IntPtr.Zero) ? null : new Variable2D_Int32(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Variable2D_Int32 GetVariable2D_Int32(Variable variable) {
    // This is the lookup by Variable for 2D Int32 data. Like the other typed getters, it checks
    // for a pending exception only after the wrapper has been built.
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.Group_GetVariable2D_Int32__SWIG_1(swigCPtr, Variable.getCPtr(variable));
    Variable2D_Int32 ret = (cPtr == IntPtr.Zero) ? null : new Variable2D_Int32(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}
