/*
 * Wraps a native one-dimensional output group that holds 32-bit float data, adding variable
 * creation and data appending on top of OutputGroup. The base receives the pointer converted by
 * OutputGroup1D_Float32_SWIGUpcast, while this class keeps the original pointer for its own native
 * calls. Both levels share the inherited swigCMemOwn flag. Disposal deletes through
 * delete_OutputGroup1D_Float32 and then runs the base disposal.
 */
using System;
using System.Runtime.InteropServices;
using gh.CalcResults;

public class OutputGroup1D_Float32 : OutputGroup {
  private HandleRef swigCPtr;

  /// <summary>
  /// The upcast pointer goes to the base so that base-class native calls get a pointer of their own
  /// type. The unconverted pointer is kept here.
  /// </summary>
  internal OutputGroup1D_Float32(IntPtr cPtr, bool cMemoryOwn) : base(GHSwigDllWrapperPINVOKE.OutputGroup1D_Float32_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(OutputGroup1D_Float32 obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Hides the base swigRelease. It clears the shared flag before Dispose so that neither this
  /// class nor the base deletes the native object, and it returns the handle captured before
  /// Dispose zeroes it.
  /// </summary>
  internal new static HandleRef swigRelease(OutputGroup1D_Float32 obj) {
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
        // Clearing the shared flag here means base.Dispose, which runs next inside the same lock,
        // zeroes its handle without issuing a second delete.
        if (swigCMemOwn) {
          swigCMemOwn = false;
          GHSwigDllWrapperPINVOKE.delete_OutputGroup1D_Float32(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public OutputGroup1D_Float32(string path, string name, string dataSource, string config, IndependentVariable independentVariable, VariableDataFormat variableDataFormat) : this(GHSwigDllWrapperPINVOKE.new_OutputGroup1D_Float32__SWIG_0(path, name, dataSource, config, IndependentVariable.getCPtr(independentVariable), (int)variableDataFormat), true) {
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Without the VariableDataFormat argument a separate native constructor is chosen. The
  /// six-argument form above passes the enum as its int value.
  /// </summary>
  public OutputGroup1D_Float32(string path, string name, string dataSource, string config, IndependentVariable independentVariable) : this(GHSwigDllWrapperPINVOKE.new_OutputGroup1D_Float32__SWIG_1(path, name, dataSource, config, IndependentVariable.getCPtr(independentVariable)), true) {
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
  }

  public void AddVariable(string variableName, string siUnit) {
    GHSwigDllWrapperPINVOKE.OutputGroup1D_Float32_AddVariable(swigCPtr, variableName, siUnit);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
  }

  public void AddVariableWithData(string variableName, string siUnit, VectorOfFloat data) {
    GHSwigDllWrapperPINVOKE.OutputGroup1D_Float32_AddVariableWithData(swigCPtr, variableName, siUnit, VectorOfFloat.getCPtr(data));
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
  }

  public void AppendData(string variableName, VectorOfFloat data) {
    GHSwigDllWrapperPINVOKE.OutputGroup1D_Float32_AppendData(swigCPtr, variableName, VectorOfFloat.getCPtr(data));
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
  }

}
