/*
 * Holds a handle to an unmanaged beam-element load-input object and forwards every getter and
 * setter to the matching EllibCppSwigPINVOKE function, passing swigCPtr first. The public
 * constructors create the object through EllibCppSwigPINVOKE and take ownership, so Dispose or the
 * finalizer deletes it. The internal constructor wraps an existing pointer with or without
 * ownership. Getters that return addresses wrap them in SWIGTYPE_p_double, Section or Material
 * with an ownership flag of false. After disposal the handle is zero, and later accessor calls
 * pass that zero handle on.
 */
namespace MELVENIX.Sesam.Sif.Ellib.Cpp {

using System;
using System.Runtime.InteropServices;

public class LoadInputDataBeamElements : IDisposable {
  /// <summary>
  /// HandleRef ties the raw address to this wrapper, which keeps the wrapper reachable until each
  /// interop call that receives it returns. It is replaced by a zero handle once the object is
  /// disposed.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// True while this wrapper is responsible for deleting the unmanaged object. It is cleared before
  /// deletion so that the delete runs at most once. swigRelease also clears it when ownership
  /// passes elsewhere.
  /// </summary>
  protected bool swigCMemOwn;

  internal LoadInputDataBeamElements(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// Null maps to a zero handle. The constructors and setters below rely on this through
  /// Material.getCPtr and Section.getCPtr to pass an absent object.
  /// </summary>
  internal static HandleRef getCPtr(LoadInputDataBeamElements obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Transfers the pointer to another owner. It throws if this wrapper does not own the pointer.
  /// Otherwise it clears ownership first, so Dispose only zeroes the handle and deletes nothing,
  /// and then returns the original handle. Null gives a zero handle.
  /// </summary>
  internal static HandleRef swigRelease(LoadInputDataBeamElements obj) {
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

  /// <summary>
  /// Runs only when Dispose was never called, because Dispose suppresses finalization.
  /// </summary>
  ~LoadInputDataBeamElements() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// The lock and the zero check make repeated disposal harmless. The first call deletes the object
  /// if it is owned and zeroes the handle. Later calls find zero and do nothing.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EllibCppSwigPINVOKE.delete_LoadInputDataBeamElements(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// Creates a default unmanaged object and owns it.
  /// </summary>
  public LoadInputDataBeamElements() : this(EllibCppSwigPINVOKE.new_LoadInputDataBeamElements__SWIG_0(), true) {
  }

  /// <summary>
  /// Arrays arrive as raw addresses. The pending-exception check rethrows, as a managed exception,
  /// any error recorded during the unmanaged constructor call.
  /// </summary>
  public LoadInputDataBeamElements(int id, Material material, IntPtr x, IntPtr y, IntPtr z, IntPtr eccx, IntPtr eccy, IntPtr eccz, IntPtr gunivecx, IntPtr gunivecy, IntPtr gunivecz, IntPtr p, Section section, IntPtr distances, int lineLoadSwitch) : this(EllibCppSwigPINVOKE.new_LoadInputDataBeamElements__SWIG_1(id, Material.getCPtr(material), x, y, z, eccx, eccy, eccz, gunivecx, gunivecy, gunivecz, p, Section.getCPtr(section), distances, lineLoadSwitch), true) {
    if (EllibCppSwigPINVOKE.SWIGPendingException.Pending) throw EllibCppSwigPINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Same as the previous overload, but it takes no material and no distances address.
  /// </summary>
  public LoadInputDataBeamElements(int id, IntPtr x, IntPtr y, IntPtr z, IntPtr eccx, IntPtr eccy, IntPtr eccz, IntPtr gunivecx, IntPtr gunivecy, IntPtr gunivecz, IntPtr p, Section section, int lineLoadSwitch) : this(EllibCppSwigPINVOKE.new_LoadInputDataBeamElements__SWIG_2(id, x, y, z, eccx, eccy, eccz, gunivecx, gunivecy, gunivecz, p, Section.getCPtr(section), lineLoadSwitch), true) {
    if (EllibCppSwigPINVOKE.SWIGPendingException.Pending) throw EllibCppSwigPINVOKE.SWIGPendingException.Retrieve();
  }

  public int GetId() {
    return EllibCppSwigPINVOKE.LoadInputDataBeamElements_GetId(swigCPtr);
  }

  public int GetLineLoadSwitch() {
    return EllibCppSwigPINVOKE.LoadInputDataBeamElements_GetLineLoadSwitch(swigCPtr);
  }

  /// <summary>
  /// A zero address gives null. Any other address gives a non-owning wrapper. Every other
  /// SWIGTYPE_p_double getter below follows this pattern.
  /// </summary>
  public SWIGTYPE_p_double GetX() {
    IntPtr cPtr = EllibCppSwigPINVOKE.LoadInputDataBeamElements_GetX(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_double(cPtr, false);
  }

  public SWIGTYPE_p_double GetY() {
    IntPtr cPtr = EllibCppSwigPINVOKE.LoadInputDataBeamElements_GetY(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_double(cPtr, false);
  }

  public SWIGTYPE_p_double GetZ() {
    IntPtr cPtr = EllibCppSwigPINVOKE.LoadInputDataBeamElements_GetZ(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_double(cPtr, false);
  }

  public SWIGTYPE_p_double GetEccX() {
    IntPtr cPtr = EllibCppSwigPINVOKE.LoadInputDataBeamElements_GetEccX(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_double(cPtr, false);
  }

  public SWIGTYPE_p_double GetEccY() {
    IntPtr cPtr = EllibCppSwigPINVOKE.LoadInputDataBeamElements_GetEccY(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_double(cPtr, false);
  }

  public SWIGTYPE_p_double GetEccZ() {
    IntPtr cPtr = EllibCppSwigPINVOKE.LoadInputDataBeamElements_GetEccZ(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_double(cPtr, false);
  }

  public SWIGTYPE_p_double GetGunivecX() {
    IntPtr cPtr = EllibCppSwigPINVOKE.LoadInputDataBeamElements_GetGunivecX(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_double(cPtr, false);
  }

  public SWIGTYPE_p_double GetGunivecY() {
    IntPtr cPtr = EllibCppSwigPINVOKE.LoadInputDataBeamElements_GetGunivecY(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_double(cPtr, false);
  }

  public SWIGTYPE_p_double GetGunivecZ() {
    IntPtr cPtr = EllibCppSwigPINVOKE.LoadInputDataBeamElements_GetGunivecZ(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_double(cPtr, false);
  }

  public SWIGTYPE_p_double GetLoadIntensities() {
    IntPtr cPtr = EllibCppSwigPINVOKE.LoadInputDataBeamElements_GetLoadIntensities(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_double(cPtr, false);
  }

  /// <summary>
  /// Unlike the address getters, this has no zero check, so a non-owning Section wrapper is always
  /// created. GetMaterialRef behaves the same way.
  /// </summary>
  public Section GetSectionRef() {
    return new Section(EllibCppSwigPINVOKE.LoadInputDataBeamElements_GetSectionRef(swigCPtr), false);
  }

  public Material GetMaterialRef() {
    return new Material(EllibCppSwigPINVOKE.LoadInputDataBeamElements_GetMaterialRef(swigCPtr), false);
  }

  public SWIGTYPE_p_double GetDistances() {
    IntPtr cPtr = EllibCppSwigPINVOKE.LoadInputDataBeamElements_GetDistances(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new SWIGTYPE_p_double(cPtr, false);
  }

  public void SetId(int id) {
    EllibCppSwigPINVOKE.LoadInputDataBeamElements_SetId(swigCPtr, id);
  }

  /// <summary>
  /// A null material becomes a zero handle. The pending check turns any recorded unmanaged error
  /// into a managed exception, as it does in SetSection.
  /// </summary>
  public void SetMaterial(Material material) {
    EllibCppSwigPINVOKE.LoadInputDataBeamElements_SetMaterial(swigCPtr, Material.getCPtr(material));
    if (EllibCppSwigPINVOKE.SWIGPendingException.Pending) throw EllibCppSwigPINVOKE.SWIGPendingException.Retrieve();
  }

  public void SetSection(Section section) {
    EllibCppSwigPINVOKE.LoadInputDataBeamElements_SetSection(swigCPtr, Section.getCPtr(section));
    if (EllibCppSwigPINVOKE.SWIGPendingException.Pending) throw EllibCppSwigPINVOKE.SWIGPendingException.Retrieve();
  }

  public void SetX(IntPtr x) {
    EllibCppSwigPINVOKE.LoadInputDataBeamElements_SetX(swigCPtr, x);
  }

  public void SetY(IntPtr y) {
    EllibCppSwigPINVOKE.LoadInputDataBeamElements_SetY(swigCPtr, y);
  }

  public void SetZ(IntPtr z) {
    EllibCppSwigPINVOKE.LoadInputDataBeamElements_SetZ(swigCPtr, z);
  }

  public void SetEccX(IntPtr eccx) {
    EllibCppSwigPINVOKE.LoadInputDataBeamElements_SetEccX(swigCPtr, eccx);
  }

  public void SetEccY(IntPtr eccy) {
    EllibCppSwigPINVOKE.LoadInputDataBeamElements_SetEccY(swigCPtr, eccy);
  }

  public void SetEccZ(IntPtr eccz) {
    EllibCppSwigPINVOKE.LoadInputDataBeamElements_SetEccZ(swigCPtr, eccz);
  }

  public void SetGunivecX(IntPtr gunivecx) {
    EllibCppSwigPINVOKE.LoadInputDataBeamElements_SetGunivecX(swigCPtr, gunivecx);
  }

  public void SetGunivecY(IntPtr gunivecy) {
    EllibCppSwigPINVOKE.LoadInputDataBeamElements_SetGunivecY(swigCPtr, gunivecy);
  }

  public void SetGunivecZ(IntPtr gunivecz) {
    EllibCppSwigPINVOKE.LoadInputDataBeamElements_SetGunivecZ(swigCPtr, gunivecz);
  }

  public void SetLoadIntensities(IntPtr p) {
    EllibCppSwigPINVOKE.LoadInputDataBeamElements_SetLoadIntensities(swigCPtr, p);
  }

  public void SetDistances(IntPtr distances) {
    EllibCppSwigPINVOKE.LoadInputDataBeamElements_SetDistances(swigCPtr, distances);
  }

  public void SetLineLoadSwitch(int lineLoadSwitch) {
    EllibCppSwigPINVOKE.LoadInputDataBeamElements_SetLineLoadSwitch(swigCPtr, lineLoadSwitch);
  }

}

}
