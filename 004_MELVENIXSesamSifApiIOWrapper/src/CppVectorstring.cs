/*
 * Exposes a native vector of strings to .NET, with the native begin, end, Add, element
 * dereference, constructor and destructor resolved once in the static constructor. Writing
 * converts each .NET string to a native string handle through CppString and appends it with Add.
 * Reading walks iterator addresses in 32-byte steps and converts each dereferenced element back to
 * a .NET string. The deleteHandle flag decides whether Dispose destroys the vector.
 */
using MELVENIX.Sesam.Marshalling;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;

namespace MELVENIX.Sesam.SifApi.IO.Wrapper
{
  internal class CppVectorstring : IEnumerable<string>, IDisposable
  {
    private static CppInvokableMethod _begin;
    private static CppInvokableMethod _end;
    private static CppInvokableMethod _add;
    private static CppInvokableMethod _dereference;
    private static CppInvokableMethod _constructor;
    private static CppInvokableMethod _destructor;

    static CppVectorstring()
    {
      var type = ModuleInitializer.typeLibrary.GetTypeFromCppTypeName("class std::vector<class std::basic_string<char,struct std::char_traits<char>,class std::allocator<char> >,class std::allocator<class std::basic_string<char,struct std::char_traits<char>,class std::allocator<char> > > >");
      _begin = type.GetNamedMethod("begin", 1).CreateInvokableMethod();
      _end = type.GetNamedMethod("end", 1).CreateInvokableMethod();
      _add = type.GetNamedMethod("Add", 0).CreateInvokableMethod();
      _dereference = ModuleInitializer.typeLibrary.GetTypeFromCppTypeName("class std::_Vector_const_iterator<class std::_Vector_val<struct std::_Simple_types<class std::basic_string<char,struct std::char_traits<char>,class std::allocator<char> > > > >").GetNamedMethod("__Dereference__", 0).CreateInvokableMethod();
      _constructor = type.GetNamedMethod("__Vector__", 0).CreateInvokableMethod();
      _destructor = type.CreateDestructor();
    }

    internal static void EnsureRegistered() { }

    /// <summary>
    /// Lazy: begin and end are read when enumeration starts, so the vector must remain alive and
    /// unchanged until the loop finishes.
    /// </summary>
    internal static IEnumerable<string> CreateEnumerableForReference(long handle)
    {
      long i;
      long end;
      // With begin 3000 and end 3064, the loop reads elements at 3000 and 3032.
      for (i = _begin.Invoke(handle), end = _end.Invoke(handle); i != end; i += 32) {
        yield return CppString.StringFromHandle(_dereference.Invoke(i), false);;
      }
    }
    /// <summary>
    /// Appends one element per input string through Add, so an empty input gives an empty vector.
    /// Unlike the numeric wrappers, there is no resize step.
    /// </summary>
    internal static long CreateHandle(IEnumerable<string> enumerable)
    {
      var handle = _constructor.Invoke();
      foreach (var value in enumerable) {
        _add.Invoke(handle, CppString.HandleFromString(value));
      }
      return handle;
    }

    internal readonly long handle;
    private readonly bool deleteHandle;
    internal CppVectorstring(IEnumerable<string> enumerable, bool deleteHandle = true)
    {
      this.deleteHandle = deleteHandle;
      handle = CreateHandle(enumerable);
    }

    #region List<List<string>> Support for marshalling
    /// <summary>
    /// ToList converts every element at once, so later changes to the native vector do not alter
    /// the list's length.
    /// </summary>
    public static implicit operator List<string>(CppVectorstring container)
    {
      return CreateEnumerableForReference(container.handle).ToList();
    }
    #endregion

    internal CppVectorstring(long handle, bool deleteHandle)
    {
      this.handle = handle;
      this.deleteHandle = deleteHandle;
    }

    /// <summary>
    /// Throws for any collection that is not this wrapper, because only it holds a native handle.
    /// </summary>
    internal static long GetHandle(IEnumerable<string> collection)
    {
      if (collection is CppVectorstring cppVector) {
        return cppVector.handle;
      } else {
        throw new Exception("Unable to cast collection to CppVectorstring");
      }
    }


    public void Dispose()
    {
      if (deleteHandle) {
        _destructor.Invoke(handle);
      }
    }

    public IEnumerator<string> GetEnumerator()
    {
      return new CppVectorstringEnumerator(handle);
    }
    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
    internal class CppVectorstringEnumerator : IEnumerator<string>
    {
      private long handle;
      private long it;
      private long end;

      internal CppVectorstringEnumerator(long handle)
      {
        this.handle = handle;
        this.end = _end.Invoke(handle);
        // Starting at end marks not started. The first MoveNext jumps to begin, which equals end
        // on an empty vector.
        this.it = this.end;
      }

      /// <summary>
      /// Each read converts the current element again through CppString.
      /// </summary>
      public string Current => CppString.StringFromHandle(_dereference.Invoke(it), false);
      object IEnumerator.Current => Current;

      public void Dispose()
      {
      }

      public bool MoveNext()
      {
        if (it == end) {
          it = _begin.Invoke(handle);
        } else {
          it += 32;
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
