/*
 * Wraps one native calculation-result run behind a handle and exposes its metadata, status flags,
 * groups and variables. Each property or method forwards to a matching GHSwigDllWrapperPINVOKE
 * function, passing the stored handle. Afterwards it checks SWIGPendingException.Pending and
 * rethrows any exception the native side recorded, so a native failure reaches the caller as a
 * managed throw, not a return value. Pointer-returning lookups become new wrappers built with
 * ownership true, or null when the native side returns a zero pointer. Disposal, explicit or
 * through the finalizer, deletes the native object at most once, and only when this wrapper owns
 * it.
 */
using System;
using System.Runtime.InteropServices;
using gh.CalcResults;

/// <summary>
/// RunsIterator.GetNextRun builds instances with ownership true; the internal constructor can also
/// build non-owning wrappers when given false.
/// </summary>
public class Run : IDisposable {
  /// <summary>
  /// Holds the native pointer with this wrapper as the HandleRef's managed referent. After disposal
  /// it is a zero handle, and any later member call passes that zero handle straight to the native
  /// function.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// True only while this wrapper is responsible for deleting the native object. Dispose clears it
  /// before calling delete_Run, so a second pass can never delete again.
  /// </summary>
  private bool swigCMemOwnBase;

  /// <summary>
  /// No validation happens here: a zero cPtr is stored as given, and Dispose then skips both the
  /// delete and the reset.
  /// </summary>
  internal Run(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwnBase = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(Run obj) {
    // Lets other wrappers pass a Run to native calls; a null Run maps to a zero handle instead of
    // throwing.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~Run() {
    // Covers wrappers that are never disposed explicitly. The disposing argument is false here,
    // but the method below does not branch on it, so both paths run the same release logic.
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    // Once the native object is released explicitly, the finalizer has nothing left to do, so it
    // is suppressed.
    System.GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    // Locking the instance means two concurrent Dispose calls cannot both pass the handle check
    // and delete the native object twice.
    lock(this) {
      // On a second Dispose the handle is already zero, so the whole block is skipped.
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwnBase) {
          swigCMemOwnBase = false;
          GHSwigDllWrapperPINVOKE.delete_Run(swigCPtr);
        }
        // The handle is zeroed even for a non-owning wrapper, so that wrapper stops referring to
        // the native object while the object itself stays alive.
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public string Name {
    get {
      // The native call comes first and the pending-exception check second. If the native side
      // recorded an error, the returned string is discarded and the recorded exception is thrown
      // instead. Every member below follows this same order.
      string ret = GHSwigDllWrapperPINVOKE.Run_PROPERTY_READONLY_PREFIX_Name(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public string Directory {
    get {
      string ret = GHSwigDllWrapperPINVOKE.Run_PROPERTY_READONLY_PREFIX_Directory(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public string TerminationFilePath {
    get {
      string ret = GHSwigDllWrapperPINVOKE.Run_PROPERTY_READONLY_PREFIX_TerminationFilePath(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public string TerminationFileContent {
    get {
      string ret = GHSwigDllWrapperPINVOKE.Run_PROPERTY_READONLY_PREFIX_TerminationFileContent(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public string MessageFileContent {
    get {
      string ret = GHSwigDllWrapperPINVOKE.Run_PROPERTY_READONLY_PREFIX_MessageFileContent(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public string VerificationFileContent {
    get {
      string ret = GHSwigDllWrapperPINVOKE.Run_PROPERTY_READONLY_PREFIX_VerificationFileContent(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public string Timestamp {
    get {
      string ret = GHSwigDllWrapperPINVOKE.Run_PROPERTY_READONLY_PREFIX_Timestamp(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public double ExecutionDurationSeconds {
    get {
      // Comes back as a plain double from the native side; nothing here converts units or rounds.
      double ret = GHSwigDllWrapperPINVOKE.Run_PROPERTY_READONLY_PREFIX_ExecutionDurationSeconds(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public CompletionState CompletionState {
    get {
      // The native side returns a plain int, and the cast on return is not checked. A number with
      // no matching CompletionState member therefore still comes back, carrying that raw value.
      int ret = GHSwigDllWrapperPINVOKE.Run_PROPERTY_READONLY_PREFIX_CompletionState(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return (CompletionState)ret;
    } 
  }

  public bool HasFinished {
    get {
      // Each status flag is a separate native query, and none of them is computed from the others
      // here.
      bool ret = GHSwigDllWrapperPINVOKE.Run_PROPERTY_READONLY_PREFIX_HasFinished(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public bool WasSuccessful {
    get {
      bool ret = GHSwigDllWrapperPINVOKE.Run_PROPERTY_READONLY_PREFIX_WasSuccessful(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public bool WasUnsuccessful {
    get {
      // This is not computed as the negation of WasSuccessful. Each flag has its own native call,
      // so nothing in this class makes the two flags complements.
      bool ret = GHSwigDllWrapperPINVOKE.Run_PROPERTY_READONLY_PREFIX_WasUnsuccessful(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public string CalculationShortName {
    get {
      string ret = GHSwigDllWrapperPINVOKE.Run_PROPERTY_READONLY_PREFIX_CalculationShortName(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public string CalculationDescriptiveName {
    get {
      string ret = GHSwigDllWrapperPINVOKE.Run_PROPERTY_READONLY_PREFIX_CalculationDescriptiveName(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public CalculationType CalculationType {
    get {
      // Uses the same unchecked int-to-enum cast as CompletionState, so an unknown number passes
      // through unchanged.
      int ret = GHSwigDllWrapperPINVOKE.Run_PROPERTY_READONLY_PREFIX_CalculationType(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return (CalculationType)ret;
    } 
  }

  public bool IsTurbineSimulation {
    get {
      bool ret = GHSwigDllWrapperPINVOKE.Run_PROPERTY_READONLY_PREFIX_IsTurbineSimulation(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public bool IsSupportingCalculation {
    get {
      bool ret = GHSwigDllWrapperPINVOKE.Run_PROPERTY_READONLY_PREFIX_IsSupportingCalculation(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public bool IsPostProcessingCalculation {
    get {
      bool ret = GHSwigDllWrapperPINVOKE.Run_PROPERTY_READONLY_PREFIX_IsPostProcessingCalculation(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public bool IsCalculationTypeSupported {
    get {
      // Support is decided by its own native query, not by comparing CalculationType against a
      // list in managed code.
      bool ret = GHSwigDllWrapperPINVOKE.Run_PROPERTY_READONLY_PREFIX_IsCalculationTypeSupported(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public bool ContainsVariable1D(string variableName) {
    // Answers by name only and creates no wrapper, so unlike the Get methods below there is
    // nothing to dispose afterwards.
    bool ret = GHSwigDllWrapperPINVOKE.Run_ContainsVariable1D(swigCPtr, variableName);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool ContainsVariable2D(string variableName) {
    bool ret = GHSwigDllWrapperPINVOKE.Run_ContainsVariable2D(swigCPtr, variableName);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Variable GetVariable(string variableName) {
    // The raw native result passes through WrapVariableDeleteOnDispose before the
    // pending-exception check. If an exception is pending, that Variable is built but never
    // returned to the caller.
    Variable ret = GHSwigDllWrapperPINVOKE.WrapVariableDeleteOnDispose(GHSwigDllWrapperPINVOKE.Run_GetVariable(swigCPtr, variableName));
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Variable GetVariableFromSpecificGroup(string variableName, string specificGroupName) {
    // Same steps as GetVariable, but the lookup is limited to the named group; both strings go to
    // the native side unchecked.
    Variable ret = GHSwigDllWrapperPINVOKE.WrapVariableDeleteOnDispose(GHSwigDllWrapperPINVOKE.Run_GetVariableFromSpecificGroup(swigCPtr, variableName, specificGroupName));
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Group GetGroup(string groupName) {
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.Run_GetGroup__SWIG_0(swigCPtr, groupName);
    // A zero pointer becomes null; any other pointer is wrapped with ownership true. For example,
    // GetGroup with a name the native side does not find returns null, so callers must null-check
    // before use.
    Group ret = (cPtr == IntPtr.Zero) ? null : new Group(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Group GetGroup(uint groupNumber) {
    // Overload that looks a group up by number. The parameter is unsigned, so negative numbers
    // cannot be passed; zero is forwarded like any other value.
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.Run_GetGroup__SWIG_1(swigCPtr, groupNumber);
    Group ret = (cPtr == IntPtr.Zero) ? null : new Group(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public VectorOfGroup GetGroups() {
    // The ownership flag is false here. GetGroupNames and GetVariableNames pass true, so these
    // collections reach their wrappers with opposite ownership settings.
    VectorOfGroup ret = new VectorOfGroup(GHSwigDllWrapperPINVOKE.Run_GetGroups(swigCPtr), false);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public VectorOfString GetGroupNames() {
    VectorOfString ret = new VectorOfString(GHSwigDllWrapperPINVOKE.Run_GetGroupNames(swigCPtr), true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public SWIGTYPE_p_std__vectorT_unsigned_int_t GetGroupNumbers() {
    // Returns an opaque pointer wrapper rather than a typed vector class, and it is also built
    // with the ownership flag false, like GetGroups.
    SWIGTYPE_p_std__vectorT_unsigned_int_t ret = new SWIGTYPE_p_std__vectorT_unsigned_int_t(GHSwigDllWrapperPINVOKE.Run_GetGroupNumbers(swigCPtr), false);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public VectorOfString GetVariableNames(bool removeDuplicates) {
    // removeDuplicates is forwarded unchanged.
    VectorOfString ret = new VectorOfString(GHSwigDllWrapperPINVOKE.Run_GetVariableNames__SWIG_0(swigCPtr, removeDuplicates), true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public VectorOfString GetVariableNames() {
    // Calls a separate native entry point rather than the overload above with a default argument,
    // so the native side decides whether duplicates are kept.
    VectorOfString ret = new VectorOfString(GHSwigDllWrapperPINVOKE.Run_GetVariableNames__SWIG_1(swigCPtr), true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void ClearGroupBuffers() {
    // Returns nothing, so the only visible sign of failure is the rethrown pending exception.
    GHSwigDllWrapperPINVOKE.Run_ClearGroupBuffers(swigCPtr);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
  }

  public static string TERMINATION_FILE_EXTENSION {
    get {
      // Static, so no instance handle is involved. Each read calls the native side again; nothing
      // is cached in managed code.
      string ret = GHSwigDllWrapperPINVOKE.Run_TERMINATION_FILE_EXTENSION_get();
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public static string VERIFICATION_FILE_EXTENSION {
    get {
      string ret = GHSwigDllWrapperPINVOKE.Run_VERIFICATION_FILE_EXTENSION_get();
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public static string MESSAGE_FILE_EXTENSION {
    get {
      string ret = GHSwigDllWrapperPINVOKE.Run_MESSAGE_FILE_EXTENSION_get();
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  /// <summary>
  /// Typed lookups come in pairs: one takes a variable name, the other takes an already fetched
  /// Variable, whose handle comes from Variable.getCPtr. Both return null for a zero native
  /// pointer; otherwise they return a wrapper built with ownership true.
  /// </summary>
  public Variable1D_Float32 GetVariable1D_Float32(string variableName) {
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.Run_GetVariable1D_Float32__SWIG_0(swigCPtr, variableName);
    Variable1D_Float32 ret = (cPtr == IntPtr.Zero) ? null : new Variable1D_Float32(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Variable1D_Float32 GetVariable1D_Float32(Variable variable) {
    // The Variable's native handle is passed instead of a name; this Run's own handle still
    // selects which run is searched.
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.Run_GetVariable1D_Float32__SWIG_1(swigCPtr, Variable.getCPtr(variable));
    Variable1D_Float32 ret = (cPtr == IntPtr.Zero) ? null : new Variable1D_Float32(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Variable1D_Float64 GetVariable1D_Float64(string variableName) {
    // Float64 counterpart of the name-based Float32 lookup, with the same null and ownership
    // handling.
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.Run_GetVariable1D_Float64__SWIG_0(swigCPtr, variableName);
    Variable1D_Float64 ret = (cPtr == IntPtr.Zero) ? null : new Variable1D_Float64(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Variable1D_Float64 GetVariable1D_Float64(Variable variable) {
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.Run_GetVariable1D_Float64__SWIG_1(swigCPtr, Variable.getCPtr(variable));
    Variable1D_Float64 ret = (cPtr == IntPtr.Zero) ? null : new Variable1D_Float64(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Variable1D_Int32 GetVariable1D_Int32(string variableName) {
    // Int32 counterpart, with the same null and ownership handling.
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.Run_GetVariable1D_Int32__SWIG_0(swigCPtr, variableName);
    Variable1D_Int32 ret = (cPtr == IntPtr.Zero) ? null : new Variable1D_Int32(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Variable1D_Int32 GetVariable1D_Int32(Variable variable) {
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.Run_GetVariable1D_Int32__SWIG_1(swigCPtr, Variable.getCPtr(variable));
    Variable1D_Int32 ret = (cPtr == IntPtr.Zero) ? null : new Variable1D_Int32(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Variable1D_Float32 GetVariable1DFromSpecificGroup_Float32(string variableName, string specificGroupName) {
    // The group-restricted typed lookups come only in a name form; there is no overload that takes
    // a Variable.
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.Run_GetVariable1DFromSpecificGroup_Float32(swigCPtr, variableName, specificGroupName);
    Variable1D_Float32 ret = (cPtr == IntPtr.Zero) ? null : new Variable1D_Float32(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Variable1D_Float64 GetVariable1DFromSpecificGroup_Float64(string variableName, string specificGroupName) {
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.Run_GetVariable1DFromSpecificGroup_Float64(swigCPtr, variableName, specificGroupName);
    Variable1D_Float64 ret = (cPtr == IntPtr.Zero) ? null : new Variable1D_Float64(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Variable1D_Int32 GetVariable1DFromSpecificGroup_Int32(string variableName, string specificGroupName) {
    // Both strings go to the native side unchecked; a zero result becomes null.
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.Run_GetVariable1DFromSpecificGroup_Int32(swigCPtr, variableName, specificGroupName);
    Variable1D_Int32 ret = (cPtr == IntPtr.Zero) ? null : new Variable1D_Int32(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Variable2D_Float32 GetVariable2D_Float32(string variableName) {
    // The 2D lookups mirror the 1D set: name and Variable overloads for each element type, each
    // returning null for a zero pointer.
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.Run_GetVariable2D_Float32__SWIG_0(swigCPtr, variableName);
    Variable2D_Float32 ret = (cPtr == IntPtr.Zero) ? null : new Variable2D_Float32(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Variable2D_Float32 GetVariable2D_Float32(Variable variable) {
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.Run_GetVariable2D_Float32__SWIG_1(swigCPtr, Variable.getCPtr(variable));
    Variable2D_Float32 ret = (cPtr == IntPtr.Zero) ? null : new Variable2D_Float32(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Variable2D_Float64 GetVariable2D_Float64(string variableName) {
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.Run_GetVariable2D_Float64__SWIG_0(swigCPtr, variableName);
    Variable2D_Float64 ret = (cPtr == IntPtr.Zero) ? null : new Variable2D_Float64(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Variable2D_Float64 GetVariable2D_Float64(Variable variable) {
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.Run_GetVariable2D_Float64__SWIG_1(swigCPtr, Variable.getCPtr(variable));
    Variable2D_Float64 ret = (cPtr == IntPtr.Zero) ? null : new Variable2D_Float64(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Variable2D_Int32 GetVariable2D_Int32(string variableName) {
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.Run_GetVariable2D_Int32__SWIG_0(swigCPtr, variableName);
    Variable2D_Int32 ret = (cPtr == IntPtr.Zero) ? null : new Variable2D_Int32(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Variable2D_Int32 GetVariable2D_Int32(Variable variable) {
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.Run_GetVariable2D_Int32__SWIG_1(swigCPtr, Variable.getCPtr(variable));
    Variable2D_Int32 ret = (cPtr == IntPtr.Zero) ? null : new Variable2D_Int32(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Variable2D_Float32 GetVariable2DFromSpecificGroup_Float32(string variableName, string specificGroupName) {
    // Group-restricted 2D lookup; like the 1D versions, it comes only in a name form.
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.Run_GetVariable2DFromSpecificGroup_Float32(swigCPtr, variableName, specificGroupName);
    Variable2D_Float32 ret = (cPtr == IntPtr.Zero) ? null : new Variable2D_Float32(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Variable2D_Float64 GetVariable2DFromSpecificGroup_Float64(string variableName, string specificGroupName) {
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.Run_GetVariable2DFromSpecificGroup_Float64(swigCPtr, variableName, specificGroupName);
    Variable2D_Float64 ret = (cPtr == IntPtr.Zero) ? null : new Variable2D_Float64(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Variable2D_Int32 GetVariable2DFromSpecificGroup_Int32(string variableName, string specificGroupName) {
    // Int32 group-restricted 2D lookup, the last of the typed set, with the same null and
    // ownership handling.
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.Run_GetVariable2DFromSpecificGroup_Int32(swigCPtr, variableName, specificGroupName);
    Variable2D_Int32 ret = (cPtr == IntPtr.Zero) ? null : new Variable2D_Int32(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}
