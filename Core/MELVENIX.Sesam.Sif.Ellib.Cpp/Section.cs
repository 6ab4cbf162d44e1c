/*
 * Wraps a native cross-section record: area, torsion constant, moments and product of inertia,
 * shear areas and shear centre. Each property reads or writes the native field directly, with no
 * managed copy. Wrappers made by the public constructor own the record. Wrappers handed out by an
 * element's GetSectionRef are built with ownership false, so disposing them never deletes it.
 */
using System;
using System.Runtime.InteropServices;

namespace MELVENIX.Sesam.Sif.Ellib.Cpp;

public class Section : IDisposable {
  private HandleRef swigCPtr;
  /// <summary>
  /// When true, this wrapper is the one that passes the pointer to delete_Section. swigRelease and
  /// Dispose clear the flag before anything else, so the delete can happen at most once.
  /// </summary>
  protected bool swigCMemOwn;

  internal Section(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// A null section maps to a zero handle, so passing null to a native call sends a null pointer
  /// instead of throwing here.
  /// </summary>
  internal static HandleRef getCPtr(Section obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  internal static HandleRef swigRelease(Section obj) {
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

  ~Section() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    System.GC.SuppressFinalize(this);
  }

  /// <summary>
  /// Runs under a lock on the wrapper and zeroes the handle afterwards. A second Dispose, or the
  /// finalizer after an explicit Dispose, then finds a zero handle and does nothing.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EllibCppSwigPINVOKE.delete_Section(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public double Area { 
    get {
      return EllibCppSwigPINVOKE.Section_Area_get(swigCPtr);
    } 
    set {
      EllibCppSwigPINVOKE.Section_Area_set(swigCPtr, value);
    } 
  }

  public double StVenantTorsionConstant { 
    get {
      return EllibCppSwigPINVOKE.Section_StVenantTorsionConstant_get(swigCPtr);
    } 
    set {
      EllibCppSwigPINVOKE.Section_StVenantTorsionConstant_set(swigCPtr, value);
    } 
  }

  public double MomentOfInertiaY { 
    get {
      return EllibCppSwigPINVOKE.Section_MomentOfInertiaY_get(swigCPtr);
    } 
    set {
      EllibCppSwigPINVOKE.Section_MomentOfInertiaY_set(swigCPtr, value);
    } 
  }

  public double MomentOfInertiaZ { 
    get {
      return EllibCppSwigPINVOKE.Section_MomentOfInertiaZ_get(swigCPtr);
    } 
    set {
      EllibCppSwigPINVOKE.Section_MomentOfInertiaZ_set(swigCPtr, value);
    } 
  }

  public double ProductOfInertia { 
    get {
      return EllibCppSwigPINVOKE.Section_ProductOfInertia_get(swigCPtr);
    } 
    set {
      EllibCppSwigPINVOKE.Section_ProductOfInertia_set(swigCPtr, value);
    } 
  }

  public double ShearAreaY { 
    get {
      return EllibCppSwigPINVOKE.Section_ShearAreaY_get(swigCPtr);
    } 
    set {
      EllibCppSwigPINVOKE.Section_ShearAreaY_set(swigCPtr, value);
    } 
  }

  public double ShearAreaZ { 
    get {
      return EllibCppSwigPINVOKE.Section_ShearAreaZ_get(swigCPtr);
    } 
    set {
      EllibCppSwigPINVOKE.Section_ShearAreaZ_set(swigCPtr, value);
    } 
  }

  public double ShearCenterY { 
    get {
      return EllibCppSwigPINVOKE.Section_ShearCenterY_get(swigCPtr);
    } 
    set {
      EllibCppSwigPINVOKE.Section_ShearCenterY_set(swigCPtr, value);
    } 
  }

  public double ShearCenterZ { 
    get {
      return EllibCppSwigPINVOKE.Section_ShearCenterZ_get(swigCPtr);
    } 
    set {
      EllibCppSwigPINVOKE.Section_ShearCenterZ_set(swigCPtr, value);
    } 
  }

  public Section() : this(EllibCppSwigPINVOKE.new_Section(), true) {
  }

}
