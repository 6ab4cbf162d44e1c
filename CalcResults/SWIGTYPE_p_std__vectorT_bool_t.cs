/// <summary>
/// Wraps an opaque native pointer in a HandleRef. getCPtr and swigRelease both return that handle,
/// or a zero handle for null. Nothing here frees the pointer.
/// </summary>
public class SWIGTYPE_p_std__vectorT_bool_t {
  private System.Runtime.InteropServices.HandleRef swigCPtr;

  /// <summary>
  /// futureUse is ignored. The HandleRef keeps this wrapper reachable while its pointer is passed
  /// to native code.
  /// </summary>
  internal SWIGTYPE_p_std__vectorT_bool_t(global::System.IntPtr cPtr, bool futureUse) {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  protected SWIGTYPE_p_std__vectorT_bool_t() {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero);
  }

  internal static System.Runtime.InteropServices.HandleRef getCPtr(SWIGTYPE_p_std__vectorT_bool_t obj) {
    return (obj == null) ? new System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero) : obj.swigCPtr;
  }

  internal static System.Runtime.InteropServices.HandleRef swigRelease(SWIGTYPE_p_std__vectorT_bool_t obj) {
    // Returns the same result as getCPtr and leaves the stored pointer unchanged.
    return (obj == null) ? new System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero) : obj.swigCPtr;
  }
}
