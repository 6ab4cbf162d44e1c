/*
 * Wraps a native one-dimensional output group that holds 64-bit double data, adding variable
 * creation and appending on top of OutputGroup. The constructor gives the base an upcast pointer
 * from OutputGroup1D_Float64_SWIGUpcast and keeps the original pointer for this class's own native
 * calls. The inherited swigCMemOwn flag is shared by both levels. Disposal deletes through
 * delete_OutputGroup1D_Float64 and then lets the base clear its handle.
 */
using System;
using System.Runtime.InteropServices;
using gh.CalcResults;

public class OutputGroup1D_Float64 : OutputGroup {
  private HandleRef swigCPtr;

  internal OutputGroup1D_Float64(IntPtr cPtr, bool cMemoryOwn) : base(GHSwigDllWrapperPINVOKE.OutputGroup1D_Float64_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(OutputGroup1D_Float64 obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Hands ownership to the caller, throwing when the wrapper does not own the native group.
  /// Otherwise it clears the shared flag so Dispose releases no memory, and returns the handle
  /// taken before Dispose zeroes it.
  /// </summary>
  internal new static HandleRef swigRelease(OutputGroup1D_Float64 obj) {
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

  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        // Only an owning wrapper deletes. Clearing swigCMemOwn first makes the following
        // base.Dispose skip its own delete, so the native group is freed once.
        if (swigCMemOwn) {
          swigCMemOwn = false;
          GHSwigDllWrapperPINVOKE.delete_OutputGroup1D_Float64(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public OutputGroup1D_Float64(string path, string name, string dataSource, string config, IndependentVariable independentVariable, VariableDataFormat variableDataFormat) : this(GHSwigDllWrapperPINVOKE.new_OutputGroup1D_Float64__SWIG_0(path, name, dataSource, config, IndependentVariable.getCPtr(independentVariable), (int)variableDataFormat), true) {
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The five-argument form leaves the data format to the native overload, while the six-argument
  /// form above sends VariableDataFormat as an int.
  /// </summary>
  public OutputGroup1D_Float64(string path, string name, string dataSource, string config, IndependentVariable independentVariable) : this(GHSwigDllWrapperPINVOKE.new_OutputGroup1D_Float64__SWIG_1(path, name, dataSource, config, IndependentVariable.getCPtr(independentVariable)), true) {
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
  }

  public void AddVariable(string variableName, string siUnit) {
    GHSwigDllWrapperPINVOKE.OutputGroup1D_Float64_AddVariable(swigCPtr, variableName, siUnit);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Data arrives as VectorOfDouble, matching the 64-bit element type. A null vector is passed as a
  /// zero pointer through getCPtr.
  /// </summary>
  public void AddVariableWithData(string variableName, string siUnit, VectorOfDouble data) {
    GHSwigDllWrapperPINVOKE.OutputGroup1D_Float64_AddVariableWithData(swigCPtr, variableName, siUnit, VectorOfDouble.getCPtr(data));
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
  }

  public void AppendData(string variableName, VectorOfDouble data) {
    GHSwigDllWrapperPINVOKE.OutputGroup1D_Float64_AppendData(swigCPtr, variableName, VectorOfDouble.getCPtr(data));
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
  }

}
