/*
 * Exposes a native vector of shared pointers to ISifData as a .NET enumerable, with the native
 * begin, end, Add, dereference, constructor and destructor resolved once in the static
 * constructor. Writing wraps each .NET ISifData for the native side and appends its handle with
 * Add. Reading walks iterator addresses in 16-byte steps and turns each dereferenced element into
 * an ISifData through CppClassHandler. The deleteHandle flag decides whether Dispose destroys the
 * native vector.
 */
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.Marshalling;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;

namespace MELVENIX.Sesam.SifApi.IO.Wrapper
{
  internal class CppVectorISifData : IEnumerable<ISifData>, IDisposable
  {
    private static CppInvokableMethod _begin;
    private static CppInvokableMethod _end;
    private static CppInvokableMethod _add;
    private static CppInvokableMethod _dereference;
    private static CppInvokableMethod _constructor;
    private static CppInvokableMethod _destructor;

    static CppVectorISifData()
    {
      var type = ModuleInitializer.typeLibrary.GetTypeFromCppTypeName("class std::vector<class std::shared_ptr<class MELVENIX::Sesam::SifApi::IO::ISifData>,class std::allocator<class std::shared_ptr<class MELVENIX::Sesam::SifApi::IO::ISifData> > >");
      _begin = type.GetNamedMethod("begin", 1).CreateInvokableMethod();
      _end = type.GetNamedMethod("end", 1).CreateInvokableMethod();
      _add = type.GetNamedMethod("Add", 0).CreateInvokableMethod();
      _dereference = ModuleInitializer.typeLibrary.GetTypeFromCppTypeName("class std::_Vector_const_iterator<class std::_Vector_val<struct std::_Simple_types<class std::shared_ptr<class MELVENIX::Sesam::SifApi::IO::ISifData> > > >").GetNamedMethod("__Dereference__", 0).CreateInvokableMethod();
      _constructor = type.GetNamedMethod("__Vector__", 0).CreateInvokableMethod();
      _destructor = type.CreateDestructor();
    }

    internal static void EnsureRegistered() { }

    /// <summary>
    /// Lazy: begin and end are captured when enumeration starts, so the vector must stay alive and
    /// unchanged until the loop ends. With begin 2000 and end 2032, it yields two items.
    /// </summary>
    internal static IEnumerable<ISifData> CreateEnumerableForReference(long handle)
    {
      long i;
      long end;
      for (i = _begin.Invoke(handle), end = _end.Invoke(handle); i != end; i += 16) {
        yield return CppClassHandler<ISifData>.CreateFromHandle(_dereference.Invoke(i));
      }
    }
    internal static long CreateHandle(IEnumerable<ISifData> enumerable)
    {
      var handle = _constructor.Invoke();
      foreach (var value in enumerable) {
        ISifData wrappedValue = CppInterfaceHandler<ISifData>.WrapInterface(value);
        // A using over a null value is allowed, so wrappers that are not IDisposable pass through
        // untouched. Disposable ones are released once Add has returned.
        using (wrappedValue as IDisposable) {
          _add.Invoke(handle, CppInterfaceHandler<ISifData>.GetHandle(wrappedValue));
        }
      }
      return handle;
    }

    internal readonly long handle;
    private readonly bool deleteHandle;
    internal CppVectorISifData(IEnumerable<ISifData> enumerable, bool deleteHandle = true)
    {
      this.deleteHandle = deleteHandle;
      handle = CreateHandle(enumerable);
    }

    #region List<List<ISifData>> Support for marshalling
    /// <summary>
    /// ToList reads all items at once, so the list's length does not follow later changes to the
    /// native vector.
    /// </summary>
    public static implicit operator List<ISifData>(CppVectorISifData container)
    {
      return CreateEnumerableForReference(container.handle).ToList();
    }
    #endregion

    internal CppVectorISifData(long handle, bool deleteHandle)
    {
      this.handle = handle;
      this.deleteHandle = deleteHandle;
    }

    /// <summary>
    /// Any collection that is not this wrapper throws, because only this wrapper carries a native
    /// handle.
    /// </summary>
    internal static long GetHandle(IEnumerable<ISifData> collection)
    {
      if (collection is CppVectorISifData cppVector) {
        return cppVector.handle;
      } else {
        throw new Exception("Unable to cast collection to CppVectorISifData");
      }
    }


    public void Dispose()
    {
      if (deleteHandle) {
        _destructor.Invoke(handle);
      }
    }

    public IEnumerator<ISifData> GetEnumerator()
    {
      return new CppVectorISifDataEnumerator(handle);
    }
    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
    internal class CppVectorISifDataEnumerator : IEnumerator<ISifData>
    {
      private long handle;
      private long it;
      private long end;

      internal CppVectorISifDataEnumerator(long handle)
      {
        this.handle = handle;
        this.end = _end.Invoke(handle);
        // Setting it to end means not started. The first MoveNext jumps to begin, and an empty
        // vector reports false straight away.
        this.it = this.end;
      }

      /// <summary>
      /// Each read makes a new CppClassHandler call for the current element, so repeated reads of
      /// Current are separate calls.
      /// </summary>
      public ISifData Current => CppClassHandler<ISifData>.CreateFromHandle(_dereference.Invoke(it));
      object IEnumerator.Current => Current;

      public void Dispose()
      {
      }

      public bool MoveNext()
      {
        if (it == end) {
          it = _begin.Invoke(handle);
        } else {
          it += 16;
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
