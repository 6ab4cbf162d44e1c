/*
 * Wraps a native material record holding Young's modulus and Poisson's ratio. The wrapper keeps
 * only a handle, and every property access goes through EllibCppSwigPINVOKE. The swigCMemOwn flag
 * decides whether Dispose or the finalizer passes the pointer to delete_Material, and swigRelease
 * hands that ownership away.
 */
using System;
using System.Runtime.InteropServices;

namespace MELVENIX.Sesam.Sif.Ellib.Cpp;

/// <summary>
/// This is a class representing data for YoungsModulus and PoissonRatio
/// </summary>
public class Material : IDisposable {
  /// <summary>
  /// HandleRef keeps this wrapper reachable for the length of each native call, so the finalizer
  /// cannot run in the middle of one.
  /// </summary>
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal Material(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(Material obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Clears ownership before calling Dispose, so Dispose only zeroes the handle and skips
  /// delete_Material. It then returns the saved handle to the caller as the new owner.
  /// </summary>
  internal static HandleRef swigRelease(Material obj) {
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

  ~Material() {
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
          EllibCppSwigPINVOKE.delete_Material(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public double YoungsModulus { 
    get {
      return EllibCppSwigPINVOKE.Material_YoungsModulus_get(swigCPtr);
    } 
    set {
      EllibCppSwigPINVOKE.Material_YoungsModulus_set(swigCPtr, value);
    } 
  }

  public double PoissonRatio { 
    get {
      return EllibCppSwigPINVOKE.Material_PoissonRatio_get(swigCPtr);
    } 
    set {
      EllibCppSwigPINVOKE.Material_PoissonRatio_set(swigCPtr, value);
    } 
  }

  public Material() : this(EllibCppSwigPINVOKE.new_Material(), true) {
  }

}
