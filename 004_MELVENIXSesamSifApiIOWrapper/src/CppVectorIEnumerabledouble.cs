/*
 * Bridges a native vector of double vectors to .NET. The static constructor resolves the native
 * begin, end, resize, Add, element dereference, constructor and destructor once, and each instance
 * holds a raw handle to one native vector. A handle is built in one of two ways: by appending
 * temporary inner vectors through Add, or by resizing the vector and filling each slot in place.
 * Reading walks iterator addresses from begin to end in 24-byte steps and wraps each dereferenced
 * inner handle as a non-owning CppVectordouble. The deleteHandle flag decides whether Dispose
 * destroys the native vector.
 */
using MELVENIX.Sesam.Marshalling;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;

namespace MELVENIX.Sesam.SifApi.IO.Wrapper
{
  internal class CppVectorIEnumerabledouble : IEnumerable<IEnumerable<double>>, IDisposable
  {
    private static CppInvokableMethod _begin;
    private static CppInvokableMethod _end;
    private static CppInvokableMethod _resize;
    private static CppInvokableMethod _add;
    private static CppInvokableMethod _dereference;
    private static CppInvokableMethod _constructor;
    private static CppInvokableMethod _destructor;

    static CppVectorIEnumerabledouble()
    {
      var type = ModuleInitializer.typeLibrary.GetTypeFromCppTypeName("class std::vector<class std::vector<double,class std::allocator<double> >,class std::allocator<class std::vector<double,class std::allocator<double> > > >");
      _begin = type.GetNamedMethod("begin", 1).CreateInvokableMethod();
      _end = type.GetNamedMethod("end", 1).CreateInvokableMethod();
      _resize = type.GetNamedMethod("resize", 0).CreateInvokableMethod();
      _add = type.GetNamedMethod("Add", 0).CreateInvokableMethod();
      _dereference = ModuleInitializer.typeLibrary.GetTypeFromCppTypeName("class std::_Vector_const_iterator<class std::_Vector_val<struct std::_Simple_types<class std::vector<double,class std::allocator<double> > > > >").GetNamedMethod("__Dereference__", 0).CreateInvokableMethod();
      _constructor = type.GetNamedMethod("__Vector__", 0).CreateInvokableMethod();
      _destructor = type.CreateDestructor();
    }

    /// <summary>
    /// Has no body. A call only forces the static constructor to run, so the native methods are
    /// resolved before first use.
    /// </summary>
    internal static void EnsureRegistered() { }

    /// <summary>
    /// Lazy: begin and end are read when enumeration starts. The yielded inner wrappers point into
    /// the outer vector's memory, so that vector must stay alive and unchanged while they are used.
    /// </summary>
    internal static IEnumerable<IEnumerable<double>> CreateEnumerableForReference(long handle)
    {
      long i;
      long end;
      // Each step moves the iterator address by 24 bytes. With begin 1000 and end 1072, this
      // yields elements at 1000, 1024 and 1048.
      for (i = _begin.Invoke(handle), end = _end.Invoke(handle); i != end; i += 24) {
        yield return new CppVectordouble(_dereference.Invoke(i), false); ;
      }
    }
    internal static long CreateHandle(IEnumerable<IEnumerable<double>> enumerable)
    {
      var handle = _constructor.Invoke();
      foreach (var value in enumerable) {
        // The temporary inner vector is disposed as soon as Add returns, so the outer vector must
        // not refer to its handle afterwards.
        using (var wrappedValue = new CppVectordouble(value)) {
          _add.Invoke(handle, CppVectordouble.GetHandle(wrappedValue));
        }
      }
      return handle;
    }

    internal readonly long handle;
    private readonly bool deleteHandle;
    internal CppVectorIEnumerabledouble(IEnumerable<IEnumerable<double>> enumerable, bool deleteHandle = true)
    {
      this.deleteHandle = deleteHandle;
      handle = CreateHandle(enumerable);
    }


    #region List<double[]> Support for marshalling
    /// <summary>
    /// Enumerates the input twice, once by Count and once by foreach, so it must yield the same
    /// items both times. For a non-empty input the vector is first resized to the count, then each
    /// slot's inner vector is dereferenced and filled in place. An empty input leaves a freshly
    /// constructed empty vector.
    /// </summary>
    internal static long CreateHandle(IEnumerable<double[]> array)
    {
      var handle = _constructor.Invoke();
      var size = array.Count();
      if (size > 0) {
        _resize.Invoke(handle, size);
        var begin = _begin.Invoke(handle); // double[] == std::vector< double >
        foreach (var value in array) {
          CppVectordouble.PopulateHandle(_dereference.Invoke(begin), value);
          begin += 24;
        }

      }
      return handle;
    }

    internal CppVectorIEnumerabledouble(IEnumerable<double[]> array, bool deleteHandle = true)
    {
      this.deleteHandle = deleteHandle;
      handle = CreateHandle(array);
    }
    public static implicit operator List<double[]>(CppVectorIEnumerabledouble container)
    {
      var from = _begin.Invoke(container.handle);
      var to = _end.Invoke(container.handle);
      var result = new List<double[]>();
      for (var i = from; i != to; i += 24) {
        // Each element is wrapped without ownership and then converted through CppVectordouble's
        // double[] conversion.
        result.Add((double[])new CppVectordouble(_dereference.Invoke(i), false));
      }
      return result;
    }
    #endregion

    #region List<List<double>> Support for marshalling
    public static implicit operator List<IEnumerable<double>>(CppVectorIEnumerabledouble container)
    {
      return CreateEnumerableForReference(container.handle).ToList();
    }
    #endregion

    /// <summary>
    /// Wraps an existing native vector. Passing deleteHandle false makes Dispose leave that vector
    /// alone.
    /// </summary>
    internal CppVectorIEnumerabledouble(long handle, bool deleteHandle)
    {
      this.handle = handle;
      this.deleteHandle = deleteHandle;
    }

    /// <summary>
    /// Only instances of this class carry a native handle, so any other collection, such as a plain
    /// List, throws.
    /// </summary>
    internal static long GetHandle(IEnumerable<IEnumerable<double>> collection)
    {
      if (collection is CppVectorIEnumerabledouble cppVector) {
        return cppVector.handle;
      } else {
        throw new Exception("Unable to cast collection to CppVectorIEnumerabledouble");
      }
    }


    public void Dispose()
    {
      if (deleteHandle) {
        _destructor.Invoke(handle);
      }
    }

    public IEnumerator<IEnumerable<double>> GetEnumerator()
    {
      return new CppVectorIEnumerabledoubleEnumerator(handle);
    }
    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
    internal class CppVectorIEnumerabledoubleEnumerator : IEnumerator<IEnumerable<double>>
    {
      private long handle;
      private long it;
      private long end;

      internal CppVectorIEnumerabledoubleEnumerator(long handle)
      {
        this.handle = handle;
        this.end = _end.Invoke(handle);
        // Starting at end marks the enumerator as not yet started. The first MoveNext jumps to
        // begin, which on an empty vector equals end, so it returns false.
        this.it = this.end;
      }

      public IEnumerable<double> Current => new CppVectordouble(_dereference.Invoke(it), false);
      object IEnumerator.Current => Current;

      public void Dispose()
      {
      }

      public bool MoveNext()
      {
        if (it == end) {
          it = _begin.Invoke(handle);
        } else {
          it += 24;
        }
        return !(it == end);
      }

      public void Reset()
      {
        it = end;
      }
    }
  }
}
