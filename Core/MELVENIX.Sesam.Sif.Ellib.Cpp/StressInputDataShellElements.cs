/*
 * Wraps a native shell-element stress input record with an id, a material and several double
 * arrays. It also holds case-independent data and two flags: one for the first load case and one
 * for whether that data is present. Every getter and setter goes straight to the native record, so
 * the wrapper itself holds only the handle and the ownership flag. Only the last of the three
 * public constructors takes the case-independent pointer and the first-load-case flag; each also
 * has its own setter.
 */
using System;
using System.Runtime.InteropServices;

namespace MELVENIX.Sesam.Sif.Ellib.Cpp;

public class StressInputDataShellElements : IDisposable {
  private HandleRef swigCPtr;
  /// <summary>
  /// Decides whether Dispose or the finalizer passes the pointer to
  /// delete_StressInputDataShellElements.
  /// </summary>
  protected bool swigCMemOwn;

  internal StressInputDataShellElements(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(StressInputDataShellElements obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Throws when ownership is not held. Otherwise it clears the flag first, so the following
  /// Dispose zeroes the handle without deleting, and returns the old handle.
  /// </summary>
  internal static HandleRef swigRelease(StressInputDataShellElements obj) {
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

  ~StressInputDataShellElements() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    System.GC.SuppressFinalize(this);
  }

  /// <summary>
  /// The first call that finds a nonzero handle deletes the record only if it is owned, then zeroes
  /// the handle. Later calls, including the finalizer's, skip it.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EllibCppSwigPINVOKE.delete_StressInputDataShellElements(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public StressInputDataShellElements() : this(EllibCppSwigPINVOKE.new_StressInputDataShellElements__SWIG_0(), true) {
  }

  public StressInputDataShellElements(int id, Material material, IntPtr x, IntPtr y, IntPtr z, IntPtr sp, IntPtr thickness, IntPtr displacements) : this(EllibCppSwigPINVOKE.new_StressInputDataShellElements__SWIG_1(id, Material.getCPtr(material), x, y, z, sp, thickness, displacements), true) {
    if (EllibCppSwigPINVOKE.SWIGPendingException.Pending) throw EllibCppSwigPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Like the constructor above, but also passes the case-independent data pointer and the
  /// first-load-case flag. A native error left pending is rethrown after the wrapper already holds
  /// the owned pointer.
  /// </summary>
  public StressInputDataShellElements(int id, Material material, IntPtr x, IntPtr y, IntPtr z, IntPtr sp, IntPtr thickness, IntPtr displacements, IntPtr data_from_first_case, bool first_load_case) : this(EllibCppSwigPINVOKE.new_StressInputDataShellElements__SWIG_2(id, Material.getCPtr(material), x, y, z, sp, thickness, displacements, data_from_first_case, first_load_case), true) {
    if (EllibCppSwigPINVOKE.SWIGPendingException.Pending) throw EllibCppSwigPINVOKE.SWIGPendingException.Retrieve();
  }

  public int GetId() {
    return EllibCppSwigPINVOKE.StressInputDataShellElements_GetId(swigCPtr);
  }

  public SWIGTYPE_p_double GetX() {
    IntPtr cPtr = EllibCppSwigPINVOKE.StressInputDataShellElements_GetX(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_double(cPtr, false);
  }

  public SWIGTYPE_p_double GetY() {
    IntPtr cPtr = EllibCppSwigPINVOKE.StressInputDataShellElements_GetY(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_double(cPtr, false);
  }

  public SWIGTYPE_p_double GetZ() {
    IntPtr cPtr = EllibCppSwigPINVOKE.StressInputDataShellElements_GetZ(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_double(cPtr, false);
  }

  public SWIGTYPE_p_double GetStressPoint() {
    IntPtr cPtr = EllibCppSwigPINVOKE.StressInputDataShellElements_GetStressPoint(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_double(cPtr, false);
  }

  /// <summary>
  /// Returns the thickness array as an opaque pointer, or null for a zero pointer.
  /// GetFirstThickness below returns a plain double instead.
  /// </summary>
  public SWIGTYPE_p_double GetThickness() {
    IntPtr cPtr = EllibCppSwigPINVOKE.StressInputDataShellElements_GetThickness(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_double(cPtr, false);
  }

  /// <summary>
  /// Gets a first thickness
  /// </summary>
  /// <returns>the first thickness</returns>
  public double GetFirstThickness() {
    return EllibCppSwigPINVOKE.StressInputDataShellElements_GetFirstThickness(swigCPtr);
  }

  /// <summary>
  /// Gets displacements
  /// </summary>
  /// <returns>displacements</returns>
  public SWIGTYPE_p_double GetDisplacements() {
    IntPtr cPtr = EllibCppSwigPINVOKE.StressInputDataShellElements_GetDisplacements(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_double(cPtr, false);
  }

  /// <summary>
  /// Gets the case-independent data
  /// </summary>
  /// <returns>case-independent data</returns>
  public SWIGTYPE_p_double GetCaseIndependentData() {
    IntPtr cPtr = EllibCppSwigPINVOKE.StressInputDataShellElements_GetCaseIndependentData(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_double(cPtr, false);
  }

  public void SetId(int id) {
    EllibCppSwigPINVOKE.StressInputDataShellElements_SetId(swigCPtr, id);
  }

  public void SetMaterial(Material material) {
    EllibCppSwigPINVOKE.StressInputDataShellElements_SetMaterial(swigCPtr, Material.getCPtr(material));
    if (EllibCppSwigPINVOKE.SWIGPendingException.Pending) throw EllibCppSwigPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// These raw pointer setters have no pending-exception test, unlike the constructors and
  /// SetMaterial.
  /// </summary>
  public void SetX(IntPtr x) {
    EllibCppSwigPINVOKE.StressInputDataShellElements_SetX(swigCPtr, x);
  }

  public void SetY(IntPtr y) {
    EllibCppSwigPINVOKE.StressInputDataShellElements_SetY(swigCPtr, y);
  }

  public void SetZ(IntPtr z) {
    EllibCppSwigPINVOKE.StressInputDataShellElements_SetZ(swigCPtr, z);
  }

  public void SetStressPoint(IntPtr sp) {
    EllibCppSwigPINVOKE.StressInputDataShellElements_SetStressPoint(swigCPtr, sp);
  }

  public void SetThickness(IntPtr thickness) {
    EllibCppSwigPINVOKE.StressInputDataShellElements_SetThickness(swigCPtr, thickness);
  }

  public void SetDisplacements(IntPtr displacements) {
    EllibCppSwigPINVOKE.StressInputDataShellElements_SetDisplacements(swigCPtr, displacements);
  }

  /// <summary>
  /// Only passes the pointer. The presence flag goes through its own call,
  /// SetHasCaseIndependentData, and this wrapper never sets one from the other.
  /// </summary>
  public void SetCaseIndependentData(IntPtr p) {
    EllibCppSwigPINVOKE.StressInputDataShellElements_SetCaseIndependentData(swigCPtr, p);
  }

  public void SetFirstLoadCase(bool firstLoadCase) {
    EllibCppSwigPINVOKE.StressInputDataShellElements_SetFirstLoadCase(swigCPtr, firstLoadCase);
  }

  public void SetHasCaseIndependentData(bool has) {
    EllibCppSwigPINVOKE.StressInputDataShellElements_SetHasCaseIndependentData(swigCPtr, has);
  }

  /// <summary>
  /// Returns a freshly created non-owning wrapper for the material, so disposing it leaves the
  /// native material in place.
  /// </summary>
  public Material GetMaterialRef() {
    return new Material(EllibCppSwigPINVOKE.StressInputDataShellElements_GetMaterialRef(swigCPtr), false);
  }

  public bool HasCaseIndependentData() {
    return EllibCppSwigPINVOKE.StressInputDataShellElements_HasCaseIndependentData(swigCPtr);
  }

  public bool IsFirstLoadCase() {
    return EllibCppSwigPINVOKE.StressInputDataShellElements_IsFirstLoadCase(swigCPtr);
  }

}
