/*
 * Wraps a native vector of doubles so it can be enumerated, converted to managed arrays and lists,
 * or filled from managed data. The static constructor binds begin, end, resize, construction and
 * destruction once. After that, element access skips the native calls and reads or writes memory
 * directly between the begin and end addresses, stepping 8 bytes per double. Dispose destroys the
 * vector only when deleteHandle is true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using MELVENIX.Sesam.Marshalling;

namespace MELVENIX.Sesam.SifApi.IO.Wrapper
{
    /// <summary>
    /// Reading through this type does not copy the data; only the conversion operators produce
    /// managed copies.
    /// </summary>
    internal class CppVectordouble : IEnumerable<double>, IDisposable
    {
        private static CppInvokableMethod _begin;
        private static CppInvokableMethod _end;
        private static CppInvokableMethod _resize;
        private static CppInvokableMethod _constructor;
        private static CppInvokableMethod _destructor;
        internal long handle;
        bool deleteHandle;

        static internal void EnsureRegistered(){}
        static CppVectordouble()
        {
            CppType type = ModuleInitializer.typeLibrary.GetTypeFromCppTypeName(
            "class std::vector<double,class std::allocator<double> >");
            _begin = type.GetNamedMethod("begin", 1).CreateInvokableMethod();
            _end = type.GetNamedMethod("end", 1).CreateInvokableMethod();
            _resize = type.GetNamedMethod("resize", 0).CreateInvokableMethod();
            _constructor = type.GetNamedMethod("__Vector__", 0).CreateInvokableMethod();
            _destructor = type.CreateDestructor();
        }

        /// <summary>
        /// Here begin and end are raw element addresses, so the loop steps by 8 bytes and
        /// reinterprets each 64-bit read as a double.
        /// </summary>
        internal static IEnumerable<double> CreateEnumerableForReference(long handle)
        {
            var dereferencedHandle = _begin.Invoke(handle);
            var end = _end.Invoke(handle);
            for (var it = dereferencedHandle; it != end; it += 8)
                yield return BitConverter.Int64BitsToDouble(Marshal.ReadInt64((IntPtr)it));
        }


        /// <summary>
        /// Enumerates the sequence twice, once for Count and once to write, so it must yield the
        /// same elements both times. Resizing first makes the native buffer large enough for the
        /// direct writes that follow. An empty sequence leaves an empty vector.
        /// </summary>
        internal static long CreateHandle(IEnumerable<double> enumerable)
        {
            var handle = _constructor.Invoke();
            var nElements = enumerable.Count();
            if (nElements > 0) {
                _resize.Invoke(handle, nElements);
                var dereferencedHandle = _begin.Invoke(handle);
                foreach (var iter in enumerable) {
                    Marshal.WriteInt64((IntPtr)dereferencedHandle, (long)BitConverter.DoubleToInt64Bits(iter));
                    dereferencedHandle += 8;
                }
            }
            return handle;
        }

        internal CppVectordouble(IEnumerable<double> enumerable, bool deleteHandle=true)
        {
            this.deleteHandle = deleteHandle;
            this.handle = CreateHandle(enumerable);
        }

        internal static long CreateHandle(double [] array)
        {
            var handle = _constructor.Invoke();
            PopulateHandle(handle,array);
            return handle;
        }
        /// <summary>
        /// Resizes the existing vector to array.Length and block-copies the array into its buffer.
        /// An empty array leaves the vector unchanged.
        /// </summary>
        internal static void PopulateHandle(long handle, double [] array)
        {
            var nElements = array.Length;
            if (nElements > 0) {
                _resize.Invoke(handle, nElements);
                var dereferencedHandle = _begin.Invoke(handle);
				Marshal.Copy(array,0,(IntPtr)dereferencedHandle,(int)nElements);
            }
        }
        internal CppVectordouble(double [] array, bool deleteHandle=true)
        {
            this.deleteHandle = deleteHandle;
            this.handle = CreateHandle(array);
        }

        /// <summary>
        /// The element count is the byte span divided by 8. For example, begin 1000 and end 1024
        /// give 3 doubles.
        /// </summary>
        public static implicit operator double [] (CppVectordouble container)
        {
            var begin = _begin.Invoke(container.handle);
            var end = _end.Invoke(container.handle);
            var array = new double [(end - begin)/8];
            Marshal.Copy((IntPtr)begin,array,0,array.Length);
            return array;
        }
        public static implicit operator List<double> (CppVectordouble container)
        {
            return CreateEnumerableForReference(container.handle).ToList();
        }
        internal CppVectordouble(long handle, bool deleteHandle)
        {
            this.handle = handle;
            this.deleteHandle = deleteHandle;
        }
        internal static long GetHandle(IEnumerable<double> collection)
        {
            if (collection is CppVectordouble cppCollection)
                return cppCollection.handle;
            else 
                throw new Exception("Unable to cast collection to CppVectordouble");
        }
        public void Dispose()
        {
            if (deleteHandle) _destructor.Invoke(handle);
        }
        public IEnumerator<double> GetEnumerator()
        {
            return new CppVectordoubleEnumerator(handle);
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// The it field starts at end, which marks "not started", so the first MoveNext moves to
        /// begin.
        /// </summary>
        internal class CppVectordoubleEnumerator : IEnumerator<double>
        {
            private long handle;
            private long it;
            private long end;
            internal CppVectordoubleEnumerator(long handle)
            {
                this.handle = handle;
                this.end = _end.Invoke(handle);
                this.it = end;
            }
            public double Current
            {
                get
                {
                    return BitConverter.Int64BitsToDouble(Marshal.ReadInt64((IntPtr)it));
                }
            }
            object IEnumerator.Current
            {
                get
                {
                    return Current;
                }
            }
            public void Dispose()
            {
            }

            /// <summary>
            /// For an empty vector begin equals end, so the first call returns false. After the
            /// last element, a further call restarts from begin.
            /// </summary>
            public bool MoveNext()
            {
                if (it == end)
                    it = _begin.Invoke(handle);
                else
                    it += 8;
                return it != end;
            }

            public void Reset()
            {
                it = end;
            }
        }
    }
}
