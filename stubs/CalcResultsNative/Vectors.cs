// Stand-in for the SWIG std::vector wrappers of 055's results-library wrapper that hold plain values
// (VectorOfString, VectorOfDouble, VectorOfFloat, VectorOfInt, VectorOfVectorOfFloat and the unsigned-int
// vector), written from 055's and 080's calls: a wrapper over the list behind a GCHandle (see ResultsStore.cs),
// read by count, index and enumeration. The vectors of 055's own classes (VectorOfRun...) sit beside 055.
using System.Runtime.InteropServices;
using CalcResultsNative;

/// <summary>
/// Offers only count, index and enumeration; SWIG's generated std::vector wrappers also have a
/// parameterless constructor and list methods such as Add, Insert and Clear.
/// </summary>
public abstract class NativeVector<T> : IDisposable, IEnumerable<T>
{
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;
  protected readonly IList<T> items;

  protected NativeVector(IntPtr cPtr, bool cMemoryOwn)
  {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
    items = NativeHandle.Of<IList<T>>(cPtr) ?? new List<T>();
  }

  protected NativeVector(IList<T> values) => items = values;

  protected static HandleRef getCPtr(NativeVector<T> obj) => obj == null ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;

  ~NativeVector() => Dispose(false);

  public void Dispose()
  {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing)
  {
    lock (this)
    {
      if (swigCPtr.Handle != IntPtr.Zero)
      {
        if (swigCMemOwn)
        {
          swigCMemOwn = false;
          // Frees the GCHandle behind the pointer, where SWIG's wrappers call the native delete of
          // the vector.
          NativeHandle.Delete(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public int Count => items.Count;

  /// <summary>
  /// Read-only here, unlike SWIG's std::vector wrappers, whose indexer also sets an element.
  /// </summary>
  public T this[int index] => items[index];

  public IEnumerator<T> GetEnumerator() => items.GetEnumerator();

  IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public class VectorOfString(IntPtr cPtr, bool cMemoryOwn) : NativeVector<string>(cPtr, cMemoryOwn)
{
  public static HandleRef getCPtr(VectorOfString obj) => NativeVector<string>.getCPtr(obj);
}

public class VectorOfDouble(IntPtr cPtr, bool cMemoryOwn) : NativeVector<double>(cPtr, cMemoryOwn)
{
  public static HandleRef getCPtr(VectorOfDouble obj) => NativeVector<double>.getCPtr(obj);
}

public class VectorOfFloat : NativeVector<float>
{
  public VectorOfFloat(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) { }

  internal VectorOfFloat(IList<float> values) : base(values) { }

  public static HandleRef getCPtr(VectorOfFloat obj) => NativeVector<float>.getCPtr(obj);
}

public class VectorOfInt(IntPtr cPtr, bool cMemoryOwn) : NativeVector<int>(cPtr, cMemoryOwn);

/// <summary>One VectorOfFloat per value of a 2-D variable's secondary axis.</summary>
public class VectorOfVectorOfFloat : IDisposable, IEnumerable<VectorOfFloat>
{
  private HandleRef swigCPtr;
  private bool swigCMemOwn;
  private readonly List<VectorOfFloat> rows;

  public VectorOfVectorOfFloat(IntPtr cPtr, bool cMemoryOwn)
  {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
    rows = (NativeHandle.Of<List<List<float>>>(cPtr) ?? new()).Select(r => new VectorOfFloat(r)).ToList();
  }

  ~VectorOfVectorOfFloat() => Dispose(false);

  public void Dispose()
  {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing)
  {
    lock (this)
    {
      if (swigCPtr.Handle != IntPtr.Zero)
      {
        if (swigCMemOwn)
        {
          swigCMemOwn = false;
          NativeHandle.Delete(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public int Count => rows.Count;

  public VectorOfFloat this[int index] => rows[index];

  public IEnumerator<VectorOfFloat> GetEnumerator() => rows.GetEnumerator();

  IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

/// <summary>The opaque unsigned-int vector of Run.GetGroupNumbers.</summary>
public class SWIGTYPE_p_std__vectorT_unsigned_int_t
{
  private HandleRef swigCPtr;

  public SWIGTYPE_p_std__vectorT_unsigned_int_t(IntPtr cPtr, bool futureUse) => swigCPtr = new HandleRef(this, cPtr);
}
