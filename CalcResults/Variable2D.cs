// The two-dimensional variables of this SWIG wrapper, beside the Variable1D_* of
// GH_Interface_TypeWrapped.cs, and the P/Invoke helper that wraps a variable by its type; used by Run,
// Group and the Bladed run readers MotionsFromRun and ForcesFromRun.
using System;
using System.Runtime.InteropServices;
using gh.CalcResults;

/// <summary>
/// Typed 2D float32 view of a native variable; it keeps its own pointer and ownership flag beside
/// the base wrapper's, and Dispose releases each of them.
/// </summary>
public class Variable2D_Float32 : Variable {
  private HandleRef swigCPtr;
  private bool swigCMemOwnDerived;

  /// <summary>
  /// The base class gets the pointer returned by the upcast call and always owns it, while this
  /// class deletes cPtr only when cMemoryOwn is true, so the two are released separately.
  /// </summary>
  internal Variable2D_Float32(IntPtr cPtr, bool cMemoryOwn) : base(GHSwigDllWrapperPINVOKE.Variable2D_Float32_SWIGSmartPtrUpcast(cPtr), true) {
    swigCMemOwnDerived = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      // A zero handle means this part was already disposed, so a repeated call skips the delete
      // and only reaches base.Dispose.
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwnDerived) {
          // The flag is cleared before the native delete, and the lock keeps two callers from both
          // getting past it.
          swigCMemOwnDerived = false;
          GHSwigDllWrapperPINVOKE.delete_Variable2D_Float32(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      // This runs whether or not this part still had a pointer, so the base's owned pointer is
      // released too.
      base.Dispose(disposing);
    }
  }

  /// <summary>One row per value of the secondary axis, each over the primary axis.</summary>
  public VectorOfVectorOfFloat GetDataForAllIndependentVariableValues() {
    // The returned vector wrapper owns its native vector (true).
    VectorOfVectorOfFloat ret = new VectorOfVectorOfFloat(GHSwigDllWrapperPINVOKE.Variable2D_Float32_GetDataForAllIndependentVariableValues(swigCPtr), true);
    // A native error is recorded during the call and rethrown here, after the call has returned.
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>The primary (time) axis, or the secondary one.</summary>
  public IndependentVariable GetIndependentVariable(IndependentVariableId independentVariableId = IndependentVariableId.Primary) {
    // The enum goes to the native side as its int value.
    IntPtr cPtr = GHSwigDllWrapperPINVOKE.Variable2D_Float32_GetIndependentVariable(swigCPtr, (int)independentVariableId);
    // A zero pointer from the native side gives null rather than a wrapper around nothing.
    IndependentVariable ret = (cPtr == IntPtr.Zero) ? null : new IndependentVariable(cPtr, true);
    if (GHSwigDllWrapperPINVOKE.SWIGPendingException.Pending) throw GHSwigDllWrapperPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }
}

public class Variable2D_Float64 : Variable {
  private HandleRef swigCPtr;
  private bool swigCMemOwnDerived;

  /// <summary>
  /// Same split as the float32 wrapper: the base owns the upcast pointer, and this class owns cPtr
  /// only when cMemoryOwn says so.
  /// </summary>
  internal Variable2D_Float64(IntPtr cPtr, bool cMemoryOwn) : base(GHSwigDllWrapperPINVOKE.Variable2D_Float64_SWIGSmartPtrUpcast(cPtr), true) {
    swigCMemOwnDerived = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwnDerived) {
          swigCMemOwnDerived = false;
          GHSwigDllWrapperPINVOKE.delete_Variable2D_Float64(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }
}

public class Variable2D_Int32 : Variable {
  private HandleRef swigCPtr;
  private bool swigCMemOwnDerived;

  /// <summary>
  /// Same ownership split as the other 2D wrappers, for Int32 data.
  /// </summary>
  internal Variable2D_Int32(IntPtr cPtr, bool cMemoryOwn) : base(GHSwigDllWrapperPINVOKE.Variable2D_Int32_SWIGSmartPtrUpcast(cPtr), true) {
    swigCMemOwnDerived = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwnDerived) {
          swigCMemOwnDerived = false;
          GHSwigDllWrapperPINVOKE.delete_Variable2D_Int32(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }
}

public static class GHSwigDllWrapperPINVOKEWrap {
  /// <summary>
  /// The C# extension block adds a static member to GHSwigDllWrapperPINVOKE, so callers write
  /// GHSwigDllWrapperPINVOKE.WrapVariableDeleteOnDispose(ptr).
  /// </summary>
  extension(GHSwigDllWrapperPINVOKE) {
    /// <summary>The variable behind the pointer as the typed wrapper of its dimensions and data type, owning the pointer; null for a zero pointer.</summary>
    public static Variable WrapVariableDeleteOnDispose(IntPtr cPtr) {
      if (cPtr == IntPtr.Zero) return null;
      // This HandleRef has no wrapper object and serves only the two property queries; the wrapper
      // made below takes cPtr itself.
      HandleRef h = new HandleRef(null, cPtr);
      bool oneDimensional = GHSwigDllWrapperPINVOKE.Variable_PROPERTY_READONLY_PREFIX_IsOneDimensional(h);
      // Example: a two-dimensional Float64 variable gives a Variable2D_Float64, and a
      // one-dimensional Int32 variable gives a Variable1D_Int32.
      switch ((VariableDataType)GHSwigDllWrapperPINVOKE.Variable_PROPERTY_READONLY_PREFIX_DataType(h)) {
        case VariableDataType.Float64: return oneDimensional ? new Variable1D_Float64(cPtr, true) : new Variable2D_Float64(cPtr, true);
        case VariableDataType.Int32: return oneDimensional ? new Variable1D_Int32(cPtr, true) : new Variable2D_Int32(cPtr, true);
        // Float32, and any data type other than Float64 and Int32, lands here.
        default: return oneDimensional ? new Variable1D_Float32(cPtr, true) : new Variable2D_Float32(cPtr, true);
      }
    }
  }
}
