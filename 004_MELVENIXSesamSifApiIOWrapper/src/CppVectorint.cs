/*
 * Maps a native vector of int onto .NET int sequences by reading and writing its element memory
 * directly through Marshal, 4 bytes per element. The native begin, end, resize, constructor and
 * destructor are resolved once in the static constructor. Filling constructs an empty vector,
 * resizes it to the input length when that length is non-zero, and writes the values from begin
 * onward. Reads either walk from begin to end or copy the whole range at once. Dispose destroys
 * the native vector only when deleteHandle is set.
 */
using MELVENIX.Sesam.Marshalling;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Collections;

namespace MELVENIX.Sesam.SifApi.IO.Wrapper
{
  internal class CppVectorint : IEnumerable<int>, IDisposable
  {
    private static CppInvokableMethod _begin;
    private static CppInvokableMethod _end;
    private static CppInvokableMethod _resize;
    private static CppInvokableMethod _constructor;
    private static CppInvokableMethod _destructor;

    static CppVectorint()
    {
      var type = ModuleInitializer.typeLibrary.GetTypeFromCppTypeName("class std::vector<int,class std::allocator<int> >");
      _begin = type.GetNamedMethod("begin", 1).CreateInvokableMethod();
      _end = type.GetNamedMethod("end", 1).CreateInvokableMethod();
      _resize = type.GetNamedMethod("resize", 0).CreateInvokableMethod();
      _constructor = type.GetNamedMethod("__Vector__", 0).CreateInvokableMethod();
      _destructor = type.CreateDestructor();
    }

    /// <summary>
    /// Has no body. Calling it forces the static constructor to resolve the native methods.
    /// </summary>
    internal static void EnsureRegistered() { }

    /// <summary>
    /// Reads each value live from native memory as the caller enumerates, so the vector must not be
    /// freed or resized meanwhile.
    /// </summary>
    internal static IEnumerable<int> CreateEnumerableForReference(long handle)
    {
      long i;
      long end;
      for (i = _begin.Invoke(handle), end = _end.Invoke(handle); i != end; i += 4) {
        yield return Marshal.ReadInt32((IntPtr)i);
      }
    }
    internal static long CreateHandle(IEnumerable<int> enumerable)
    {
      var handle = _constructor.Invoke();
      // The input is enumerated twice, to count and to write, so it must produce the same values
      // both times. Zero items skips resize and leaves an empty vector.
      var size = enumerable.Count();
      if (size > 0) {
        _resize.Invoke(handle, size);
        var begin = _begin.Invoke(handle);
        foreach (var value in enumerable) {
          Marshal.WriteInt32((IntPtr)begin, (int)value);
          begin += 4;
        }
      }
      return handle;
    }

    internal readonly long handle;
    private readonly bool deleteHandle;
    internal CppVectorint(IEnumerable<int> enumerable, bool deleteHandle = true)
    {
      this.deleteHandle = deleteHandle;
      handle = CreateHandle(enumerable);
    }


    #region List<int[]> Support for marshalling
    internal static long CreateHandle(int[] array)
    {
      var handle = _constructor.Invoke();
      PopulateHandle(handle, array);
      return handle;
    }
    /// <summary>
    /// Fills an existing vector handle. An empty array leaves the vector as it was.
    /// </summary>
    internal static void PopulateHandle(long handle, int[] array)
    {
      var size = array.Length;
      if (size > 0) {
        _resize.Invoke(handle, size);
        // begin is read only after resize, because std::vector may move its storage when it grows.
        var begin = _begin.Invoke(handle); // int[] == std::vector< int >
        Marshal.Copy(array, 0, (IntPtr)begin, size);
      }
    }

    internal CppVectorint(int[] array, bool deleteHandle = true)
    {
      this.deleteHandle = deleteHandle;
      handle = CreateHandle(array);
    }
    public static implicit operator int[](CppVectorint container)
    {
      var from = _begin.Invoke(container.handle);
      var to = _end.Invoke(container.handle);
      // The byte distance divided by 4 gives the count. With begin 1000 and end 1012, the array
      // gets 3 ints.
      var result = new int[(to - from) / 4];
      Marshal.Copy((IntPtr)from, result, 0, result.Length);
      return result;
    }
    #endregion

    #region List<List<int>> Support for marshalling
    public static implicit operator List<int>(CppVectorint container)
    {
      return CreateEnumerableForReference(container.handle).ToList();
    }
    #endregion

    internal CppVectorint(long handle, bool deleteHandle)
    {
      this.handle = handle;
      this.deleteHandle = deleteHandle;
    }

    /// <summary>
    /// Throws for any collection that is not an instance of this wrapper.
    /// </summary>
    internal static long GetHandle(IEnumerable<int> collection)
    {
      if (collection is CppVectorint cppVector) {
        return cppVector.handle;
      } else {
        throw new Exception("Unable to cast collection to CppVectorint");
      }
    }


    public void Dispose()
    {
      if (deleteHandle) {
        _destructor.Invoke(handle);
      }
    }

    public IEnumerator<int> GetEnumerator()
    {
      return new CppVectorintEnumerator(handle);
    }
    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
    internal class CppVectorintEnumerator : IEnumerator<int>, IDisposable
    {
      private long handle;
      private long it;
      private long end;

      internal CppVectorintEnumerator(long handle)
      {
        this.handle = handle;
        this.end = _end.Invoke(handle);
        // it starts at end to mark not started. The first MoveNext moves it to begin.
        this.it = this.end;
      }

      public int Current => Marshal.ReadInt32((IntPtr)it);
      object IEnumerator.Current => Current;

      public void Dispose()
      {
      }

      public bool MoveNext()
      {
        if (it == end) {
          it = _begin.Invoke(handle);
        } else {
          it += 4;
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
