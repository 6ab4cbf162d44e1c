/*
 * Wraps a native independent variable, given by a name and an SI unit, whose values come from
 * numeric labels, string labels, or a start value and a step. The three public constructors each
 * call a different native constructor and take ownership of the result, so disposing the wrapper
 * deletes the native object. The read-only properties and the two value getters forward to
 * GHSwigDllWrapperPINVOKE and rethrow any pending native exception.
 */
using System;
using System.Runtime.InteropServices;
using gh.CalcResults;

public class IndependentVariable : IDisposable {
  private HandleRef swigCPtr;
  private bool swigCMemOwnBase;

  internal IndependentVariable(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwnBase = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(IndependentVariable obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~IndependentVariable() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// The ownership flag is cleared before the delete call, and the handle is zeroed afterwards, so
  /// a second call finds nothing to free.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwnBase) {
          swigCMemOwnBase = false;
          GHSwigDllWrapperPINVOKE.delete_IndependentVariable(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public System.String Name {
    get {
      string ret = GHSwigDllWrapperPINVOKE.IndependentVariable_PROPERTY_READONLY_PREFIX_Name(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public System.String SIUnit {
    get {
      string ret = GHSwigDllWrapperPINVOKE.IndependentVariable_PROPERTY_READONLY_PREFIX_SIUnit(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public bool HasNumericValues {
    get {
      bool ret = GHSwigDllWrapperPINVOKE.IndependentVariable_PROPERTY_READONLY_PREFIX_HasNumericValues(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public AxisType AxisType {
    get {
      // The native integer is cast directly to AxisType, with no range check.
      AxisType ret = (AxisType)GHSwigDllWrapperPINVOKE.IndependentVariable_PROPERTY_READONLY_PREFIX_AxisType(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public uint NumberOfValues {
    get {
      uint ret = GHSwigDllWrapperPINVOKE.IndependentVariable_PROPERTY_READONLY_PREFIX_NumberOfValues(swigCPtr);
      if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
      return ret;
    } 
  }

  public VectorOfString GetValuesAsString() {
    // The returned vector is created as owner, so disposing it deletes the native vector it wraps.
    VectorOfString ret = new VectorOfString(GHSwigDllWrapperPINVOKE.IndependentVariable_GetValuesAsString(swigCPtr), true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public VectorOfDouble GetValuesAsNumber() {
    VectorOfDouble ret = new VectorOfDouble(GHSwigDllWrapperPINVOKE.IndependentVariable_GetValuesAsNumber(swigCPtr), true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The native constructor runs inside the this(...) chain, so the wrapper already owns the new
  /// object when the pending-exception check runs. A null label vector reaches native code as a
  /// zero pointer.
  /// </summary>
  public IndependentVariable(string name, string siUnit, VectorOfDouble numericLabels) : this(GHSwigDllWrapperPINVOKE.new_IndependentVariable__SWIG_0(name, siUnit, VectorOfDouble.getCPtr(numericLabels)), true) {
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
  }

  public IndependentVariable(string name, string siUnit, VectorOfString stringLabels) : this(GHSwigDllWrapperPINVOKE.new_IndependentVariable__SWIG_1(name, siUnit, VectorOfString.getCPtr(stringLabels)), true) {
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Passes startValue and stepValue to the native constructor in place of a label vector.
  /// </summary>
  public IndependentVariable(string name, string siUnit, double startValue, double stepValue) : this(GHSwigDllWrapperPINVOKE.new_IndependentVariable__SWIG_2(name, siUnit, startValue, stepValue), true) {
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
  }

}
