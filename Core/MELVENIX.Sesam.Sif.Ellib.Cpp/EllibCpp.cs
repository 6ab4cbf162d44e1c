/*
 * Wraps a native object handle and offers static calls that pass the native pointers of stress or
 * load input and output objects to native routines. After each call, any exception the native side
 * left pending is rethrown. A wrapper built by the public constructor owns its native object.
 * Dispose or the finalizer deletes that object at most once, and swigRelease gives ownership to
 * the caller instead.
 */
using System;
using System.Runtime.InteropServices;

namespace MELVENIX.Sesam.Sif.Ellib.Cpp
{
  public class EllibCpp : IDisposable
  {
    /// <summary>
    /// The wrapper is paired with the native pointer so the GC keeps this object alive during a
    /// P/Invoke call. The pointer is reset to zero after disposal.
    /// </summary>
    private HandleRef swigCPtr;
    /// <summary>
    /// True when this wrapper must delete the native object. It is cleared on release or disposal
    /// so deletion happens once.
    /// </summary>
    protected bool swigCMemOwn;

    internal EllibCpp(IntPtr cPtr, bool cMemoryOwn) {
      swigCMemOwn = cMemoryOwn;
      swigCPtr = new HandleRef(this, cPtr);
    }

    internal static HandleRef getCPtr(EllibCpp obj) {
      // A null wrapper maps to a zero pointer, so native code receives a null argument.
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    internal static HandleRef swigRelease(EllibCpp obj) {
      if (obj != null) {
        if (!obj.swigCMemOwn)
          throw new ApplicationException("Cannot release ownership as memory is not owned");
        HandleRef ptr = obj.swigCPtr;
        // Clearing ownership first makes Dispose zero the handle without deleting, so the returned
        // pointer stays valid for the new owner.
        obj.swigCMemOwn = false;
        obj.Dispose();
        return ptr;
      } else {
        return new HandleRef(null, IntPtr.Zero);
      }
    }

    ~EllibCpp() {
      Dispose(false);
    }

    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing) {
      // Serializes concurrent Dispose calls so delete_EllibCpp runs at most once.
      lock(this) {
        // A zero handle means the object was already disposed or released, so repeated calls do
        // nothing.
        if (swigCPtr.Handle != IntPtr.Zero) {
          if (swigCMemOwn) {
            swigCMemOwn = false;
            EllibCppSwigPINVOKE.delete_EllibCpp(swigCPtr);
          }
          swigCPtr = new HandleRef(null, IntPtr.Zero);
        }
      }
    }

    public static void fqus32Hub(StressInputDataShellElements input, StressOutputData output) {
      EllibCppSwigPINVOKE.EllibCpp_fqus32Hub(StressInputDataShellElements.getCPtr(input), StressOutputData.getCPtr(output));
      // Native errors are recorded during the call and only surface here as managed exceptions.
      if (EllibCppSwigPINVOKE.SWIGPendingException.Pending) throw EllibCppSwigPINVOKE.SWIGPendingException.Retrieve();
    }

    public static void ftrs32Hub(StressInputDataShellElements input, StressOutputData output) {
      EllibCppSwigPINVOKE.EllibCpp_ftrs32Hub(StressInputDataShellElements.getCPtr(input), StressOutputData.getCPtr(output));
      if (EllibCppSwigPINVOKE.SWIGPendingException.Pending) throw EllibCppSwigPINVOKE.SWIGPendingException.Retrieve();
    }

    public static void scts32Hub(StressInputDataShellElements input, StressOutputData output) {
      EllibCppSwigPINVOKE.EllibCpp_scts32Hub(StressInputDataShellElements.getCPtr(input), StressOutputData.getCPtr(output));
      if (EllibCppSwigPINVOKE.SWIGPendingException.Pending) throw EllibCppSwigPINVOKE.SWIGPendingException.Retrieve();
    }

    public static void scqs32Hub(StressInputDataShellElements input, StressOutputData output) {
      EllibCppSwigPINVOKE.EllibCpp_scqs32Hub(StressInputDataShellElements.getCPtr(input), StressOutputData.getCPtr(output));
      if (EllibCppSwigPINVOKE.SWIGPendingException.Pending) throw EllibCppSwigPINVOKE.SWIGPendingException.Retrieve();
    }

    public static void btss32Hub(StressInputDataBeamElements input, StressOutputData output) {
      EllibCppSwigPINVOKE.EllibCpp_btss32Hub(StressInputDataBeamElements.getCPtr(input), StressOutputData.getCPtr(output));
      if (EllibCppSwigPINVOKE.SWIGPendingException.Pending) throw EllibCppSwigPINVOKE.SWIGPendingException.Retrieve();
    }

    public static void beas33Hub(LoadInputDataBeamElements input, LoadOutputData output) {
      EllibCppSwigPINVOKE.EllibCpp_beas33Hub(LoadInputDataBeamElements.getCPtr(input), LoadOutputData.getCPtr(output));
      if (EllibCppSwigPINVOKE.SWIGPendingException.Pending) throw EllibCppSwigPINVOKE.SWIGPendingException.Retrieve();
    }

    public static void btss33Hub(LoadInputDataBeamElements input, LoadOutputData output) {
      EllibCppSwigPINVOKE.EllibCpp_btss33Hub(LoadInputDataBeamElements.getCPtr(input), LoadOutputData.getCPtr(output));
      if (EllibCppSwigPINVOKE.SWIGPendingException.Pending) throw EllibCppSwigPINVOKE.SWIGPendingException.Retrieve();
    }

    /// <summary>
    /// Creates the native object and takes ownership, so disposing this wrapper deletes it.
    /// </summary>
    public EllibCpp() : this(EllibCppSwigPINVOKE.new_EllibCpp(), true) {
    }

  }
}
