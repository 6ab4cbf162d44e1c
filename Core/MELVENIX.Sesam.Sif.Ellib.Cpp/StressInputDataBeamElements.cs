/*
 * Wraps a native beam-element stress input record that holds an id, a material, a section and
 * several double arrays with a stress point count. Arrays go in as raw IntPtr and come out as
 * SWIGTYPE_p_double, so the wrapper never copies or sizes them. The filled constructor and the
 * material and section setters rethrow any exception the native call left pending; the other
 * setters do not check. Material and section come back as non-owning wrappers.
 */
using System;
using System.Runtime.InteropServices;

namespace MELVENIX.Sesam.Sif.Ellib.Cpp;

public class StressInputDataBeamElements : IDisposable {
  private HandleRef swigCPtr;
  /// <summary>
  /// Both public constructors set this true. Wrappers built from an existing pointer with false
  /// leave deletion to whoever owns that pointer.
  /// </summary>
  protected bool swigCMemOwn;

  internal StressInputDataBeamElements(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(StressInputDataBeamElements obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Throws if this wrapper does not own the record. Otherwise it clears the flag, disposes to zero
  /// its own handle, and returns the old handle for the caller to own. On null it returns a zero
  /// handle.
  /// </summary>
  internal static HandleRef swigRelease(StressInputDataBeamElements obj) {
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

  ~StressInputDataBeamElements() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    System.GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EllibCppSwigPINVOKE.delete_StressInputDataBeamElements(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public StressInputDataBeamElements() : this(EllibCppSwigPINVOKE.new_StressInputDataBeamElements__SWIG_0(), true) {
  }

  /// <summary>
  /// Material and section are passed by their handles via getCPtr, so a null argument becomes a
  /// null native pointer. nsp travels as a separate count alongside sp. After the native
  /// constructor returns, the pending-exception check throws any error it recorded. By then the
  /// constructor chain has already wrapped the returned pointer as owned.
  /// </summary>
  public StressInputDataBeamElements(int id, Material material, IntPtr x, IntPtr y, IntPtr z, IntPtr eccx, IntPtr eccy, IntPtr eccz, IntPtr gunivecx, IntPtr gunivecy, IntPtr gunivecz, IntPtr sp, int nsp, Section section, IntPtr displacements) : this(EllibCppSwigPINVOKE.new_StressInputDataBeamElements__SWIG_1(id, Material.getCPtr(material), x, y, z, eccx, eccy, eccz, gunivecx, gunivecy, gunivecz, sp, nsp, Section.getCPtr(section), displacements), true) {
    if (EllibCppSwigPINVOKE.SWIGPendingException.Pending) throw EllibCppSwigPINVOKE.SWIGPendingException.Retrieve();
  }

  public int GetId() {
    return EllibCppSwigPINVOKE.StressInputDataBeamElements_GetId(swigCPtr);
  }

  /// <summary>
  /// Each array getter returns null when the native pointer is zero and otherwise a non-owning
  /// wrapper, so callers must test for null before use.
  /// </summary>
  public SWIGTYPE_p_double GetX() {
    IntPtr cPtr = EllibCppSwigPINVOKE.StressInputDataBeamElements_GetX(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_double(cPtr, false);
  }

  public SWIGTYPE_p_double GetY() {
    IntPtr cPtr = EllibCppSwigPINVOKE.StressInputDataBeamElements_GetY(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_double(cPtr, false);
  }

  public SWIGTYPE_p_double GetZ() {
    IntPtr cPtr = EllibCppSwigPINVOKE.StressInputDataBeamElements_GetZ(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_double(cPtr, false);
  }

  public SWIGTYPE_p_double GetEccX() {
    IntPtr cPtr = EllibCppSwigPINVOKE.StressInputDataBeamElements_GetEccX(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_double(cPtr, false);
  }

  public SWIGTYPE_p_double GetEccY() {
    IntPtr cPtr = EllibCppSwigPINVOKE.StressInputDataBeamElements_GetEccY(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_double(cPtr, false);
  }

  public SWIGTYPE_p_double GetEccZ() {
    IntPtr cPtr = EllibCppSwigPINVOKE.StressInputDataBeamElements_GetEccZ(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_double(cPtr, false);
  }

  public SWIGTYPE_p_double GetGunivecX() {
    IntPtr cPtr = EllibCppSwigPINVOKE.StressInputDataBeamElements_GetGunivecX(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_double(cPtr, false);
  }

  public SWIGTYPE_p_double GetGunivecY() {
    IntPtr cPtr = EllibCppSwigPINVOKE.StressInputDataBeamElements_GetGunivecY(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_double(cPtr, false);
  }

  public SWIGTYPE_p_double GetGunivecZ() {
    IntPtr cPtr = EllibCppSwigPINVOKE.StressInputDataBeamElements_GetGunivecZ(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_double(cPtr, false);
  }

  /// <summary>
  /// The count comes from its own native call, separate from GetStressPoints, and the wrapper keeps
  /// no link between the two.
  /// </summary>
  public int GetNumberOfStressPoints() {
    return EllibCppSwigPINVOKE.StressInputDataBeamElements_GetNumberOfStressPoints(swigCPtr);
  }

  public SWIGTYPE_p_double GetStressPoints() {
    IntPtr cPtr = EllibCppSwigPINVOKE.StressInputDataBeamElements_GetStressPoints(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_double(cPtr, false);
  }

  public SWIGTYPE_p_double GetDisplacements() {
    IntPtr cPtr = EllibCppSwigPINVOKE.StressInputDataBeamElements_GetDisplacements(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_double(cPtr, false);
  }

  /// <summary>
  /// The returned wrapper is built with ownership false, so disposing it never deletes the section.
  /// A new wrapper is created on each call, even for the same native pointer.
  /// </summary>
  public Section GetSectionRef() {
    return new Section(EllibCppSwigPINVOKE.StressInputDataBeamElements_GetSectionRef(swigCPtr), false);
  }

  public Material GetMaterialRef() {
    return new Material(EllibCppSwigPINVOKE.StressInputDataBeamElements_GetMaterialRef(swigCPtr), false);
  }

  public void SetId(int id) {
    EllibCppSwigPINVOKE.StressInputDataBeamElements_SetId(swigCPtr, id);
  }

  /// <summary>
  /// Passes the material's handle rather than a managed copy. The pending-exception check turns a
  /// native failure into a managed throw.
  /// </summary>
  public void SetMaterial(Material material) {
    EllibCppSwigPINVOKE.StressInputDataBeamElements_SetMaterial(swigCPtr, Material.getCPtr(material));
    if (EllibCppSwigPINVOKE.SWIGPendingException.Pending) throw EllibCppSwigPINVOKE.SWIGPendingException.Retrieve();
  }

  public void SetSection(Section section) {
    EllibCppSwigPINVOKE.StressInputDataBeamElements_SetSection(swigCPtr, Section.getCPtr(section));
    if (EllibCppSwigPINVOKE.SWIGPendingException.Pending) throw EllibCppSwigPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The coordinate, eccentricity, gunivec, stress point and displacement setters pass raw pointers
  /// straight through with no pending-exception check.
  /// </summary>
  public void SetX(IntPtr x) {
    EllibCppSwigPINVOKE.StressInputDataBeamElements_SetX(swigCPtr, x);
  }

  public void SetY(IntPtr y) {
    EllibCppSwigPINVOKE.StressInputDataBeamElements_SetY(swigCPtr, y);
  }

  public void SetZ(IntPtr z) {
    EllibCppSwigPINVOKE.StressInputDataBeamElements_SetZ(swigCPtr, z);
  }

  public void SetEccX(IntPtr eccx) {
    EllibCppSwigPINVOKE.StressInputDataBeamElements_SetEccX(swigCPtr, eccx);
  }

  public void SetEccY(IntPtr eccy) {
    EllibCppSwigPINVOKE.StressInputDataBeamElements_SetEccY(swigCPtr, eccy);
  }

  public void SetEccZ(IntPtr eccz) {
    EllibCppSwigPINVOKE.StressInputDataBeamElements_SetEccZ(swigCPtr, eccz);
  }

  public void SetGunivecX(IntPtr gunivecx) {
    EllibCppSwigPINVOKE.StressInputDataBeamElements_SetGunivecX(swigCPtr, gunivecx);
  }

  public void SetGunivecY(IntPtr gunivecy) {
    EllibCppSwigPINVOKE.StressInputDataBeamElements_SetGunivecY(swigCPtr, gunivecy);
  }

  public void SetGunivecZ(IntPtr gunivecz) {
    EllibCppSwigPINVOKE.StressInputDataBeamElements_SetGunivecZ(swigCPtr, gunivecz);
  }

  public void SetStressPoints(IntPtr sp) {
    EllibCppSwigPINVOKE.StressInputDataBeamElements_SetStressPoints(swigCPtr, sp);
  }

  /// <summary>
  /// The count goes through its own native call, separate from SetStressPoints.
  /// </summary>
  public void SetNumberOfStressPoints(int nsp) {
    EllibCppSwigPINVOKE.StressInputDataBeamElements_SetNumberOfStressPoints(swigCPtr, nsp);
  }

  public void SetDisplacements(IntPtr displacements) {
    EllibCppSwigPINVOKE.StressInputDataBeamElements_SetDisplacements(swigCPtr, displacements);
  }

}
