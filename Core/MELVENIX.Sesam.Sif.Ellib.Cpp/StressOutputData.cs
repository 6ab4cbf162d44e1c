/*
 * Wraps a native stress result record built from a caller's stresses pointer and its length.
 * Separate setters then tag it with an id, a result point count and a per-point component count.
 * The public constructor creates an owned record that Dispose or the finalizer deletes at most
 * once. GetStresses hands back only a non-owning pointer wrapper, or null when the native pointer
 * is zero.
 */
namespace MELVENIX.Sesam.Sif.Ellib.Cpp;

public class StressOutputData : System.IDisposable {
  private System.Runtime.InteropServices.HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal StressOutputData(System.IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  internal static System.Runtime.InteropServices.HandleRef getCPtr(StressOutputData obj) {
    return (obj == null) ? new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero) : obj.swigCPtr;
  }

  internal static System.Runtime.InteropServices.HandleRef swigRelease(StressOutputData obj) {
    if (obj != null) {
      if (!obj.swigCMemOwn)
        throw new System.ApplicationException("Cannot release ownership as memory is not owned");
      System.Runtime.InteropServices.HandleRef ptr = obj.swigCPtr;
      obj.swigCMemOwn = false;
      obj.Dispose();
      return ptr;
    } else {
      return new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
    }
  }

  ~StressOutputData() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    System.GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != System.IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EllibCppSwigPINVOKE.delete_StressOutputData(swigCPtr);
        }
        swigCPtr = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// The length is passed alongside the pointer and read back by GetLengthOfStresses. No
  /// pending-exception check follows this native call.
  /// </summary>
  public StressOutputData(System.IntPtr stresses, int lengthOfStresses) : this(EllibCppSwigPINVOKE.new_StressOutputData(stresses, lengthOfStresses), true) {
  }

  public void SetId(int id) {
    EllibCppSwigPINVOKE.StressOutputData_SetId(swigCPtr, id);
  }

  public int GetId() {
    return EllibCppSwigPINVOKE.StressOutputData_GetId(swigCPtr);
  }

  /// <summary>
  /// The result point and component counts are set through their own calls, apart from the length
  /// given at construction.
  /// </summary>
  public void SetNumberOfResultPoints(int numberOfResultPoints) {
    EllibCppSwigPINVOKE.StressOutputData_SetNumberOfResultPoints(swigCPtr, numberOfResultPoints);
  }

  public int GetNumberOfResultPoints() {
    return EllibCppSwigPINVOKE.StressOutputData_GetNumberOfResultPoints(swigCPtr);
  }

  public void SetNumberOfStressComponentsPerResultPoint(int numberOfStressComponentsPerResultPoint) {
    EllibCppSwigPINVOKE.StressOutputData_SetNumberOfStressComponentsPerResultPoint(swigCPtr, numberOfStressComponentsPerResultPoint);
  }

  public int GetNumberOfStressComponentsPerResultPoint() {
    return EllibCppSwigPINVOKE.StressOutputData_GetNumberOfStressComponentsPerResultPoint(swigCPtr);
  }

  public int GetLengthOfStresses() {
    return EllibCppSwigPINVOKE.StressOutputData_GetLengthOfStresses(swigCPtr);
  }

  public SWIGTYPE_p_double GetStresses() {
    System.IntPtr cPtr = EllibCppSwigPINVOKE.StressOutputData_GetStresses(swigCPtr);
    return (cPtr == System.IntPtr.Zero) ? null : new SWIGTYPE_p_double(cPtr, false);
  }

}
