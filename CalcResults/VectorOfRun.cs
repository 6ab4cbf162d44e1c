// The vectors of this SWIG wrapper's own classes; used by ResultsApi, Run, Group, Variable and
// BladedRunParser. Each item is read from the results library as a fresh pointer that its wrapper owns.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// A native vector of runs, readable by index or by foreach; when it owns the native vector and
/// Dispose was never called, the finalizer releases it.
/// </summary>
public class VectorOfRun : IDisposable, IEnumerable<Run> {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal VectorOfRun(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// Dispose(false) from the finalizer still deletes an owned native vector, since the disposing
  /// argument is not read.
  /// </summary>
  ~VectorOfRun() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    // After an explicit Dispose the finalizer has nothing left to release, so it is suppressed.
    GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    lock(this) {
      // A zero handle marks a disposed wrapper, so a second Dispose, or the finalizer after one,
      // does nothing.
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          GHSwigDllWrapperPINVOKE.delete_VectorOfRun(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// This asks the native vector on every read, and the enumerator rereads it at each step.
  /// </summary>
  public int Count => GHSwigDllWrapperPINVOKE.VectorOfRun_size(swigCPtr);

  /// <summary>
  /// Each read wraps a new pointer, so reading the same index twice gives two separate Run objects.
  /// </summary>
  public Run this[int index] => new Run(GHSwigDllWrapperPINVOKE.VectorOfRun_getitem(swigCPtr, index), true);

  public IEnumerator<Run> GetEnumerator() {
    // Items are made lazily, one native call per step of the loop.
    for (int i = 0; i < Count; i++) yield return this[i];
  }

  IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

/// <summary>The groups of a run; handed out without ownership, so the run's list stays.</summary>
public class VectorOfGroup : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal VectorOfGroup(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// This class has no finalizer, so an owned native vector is deleted only here; after the first
  /// call the flag is false and the handle zero, so later calls delete nothing.
  /// </summary>
  public void Dispose() {
    lock(this) {
      if (swigCMemOwn) GHSwigDllWrapperPINVOKE.delete_VectorOfGroup(swigCPtr);
      swigCMemOwn = false;
      swigCPtr = new HandleRef(null, IntPtr.Zero);
    }
  }
}

/// <summary>
/// A vector of variables, released the same way as VectorOfGroup: only through Dispose, and only
/// when owned.
/// </summary>
public class VectorOfVariable : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal VectorOfVariable(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public void Dispose() {
    lock(this) {
      if (swigCMemOwn) GHSwigDllWrapperPINVOKE.delete_VectorOfVariable(swigCPtr);
      swigCMemOwn = false;
      swigCPtr = new HandleRef(null, IntPtr.Zero);
    }
  }
}

/// <summary>
/// Released the same way as the other vectors here: only through Dispose, and only when owned.
/// </summary>
public class VectorOfIndependentVariable : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal VectorOfIndependentVariable(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public void Dispose() {
    lock(this) {
      if (swigCMemOwn) GHSwigDllWrapperPINVOKE.delete_VectorOfIndependentVariable(swigCPtr);
      swigCMemOwn = false;
      swigCPtr = new HandleRef(null, IntPtr.Zero);
    }
  }
}

/// <summary>The group a series belongs to, as ISeries.GetGroup hands it out.</summary>
public class IGroup : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal IGroup(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// The group is deleted only when this wrapper was given ownership; with no finalizer, nothing is
  /// freed without this call.
  /// </summary>
  public void Dispose() {
    lock(this) {
      if (swigCMemOwn) GHSwigDllWrapperPINVOKE.delete_IGroup(swigCPtr);
      swigCMemOwn = false;
      swigCPtr = new HandleRef(null, IntPtr.Zero);
    }
  }
}
