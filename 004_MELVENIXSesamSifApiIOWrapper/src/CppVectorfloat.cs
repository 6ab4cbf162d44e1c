/*
 * Wraps a native vector of floats so it can be enumerated, converted to managed arrays and lists,
 * or filled from managed data. The static constructor binds begin, end, resize, construction and
 * destruction once. After that, element access reads or writes memory directly between the begin
 * and end addresses, stepping 4 bytes per float. Dispose destroys the vector only when
 * deleteHandle is true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using MELVENIX.Sesam.Marshalling;

namespace MELVENIX.Sesam.SifApi.IO.Wrapper
{
    internal class CppVectorfloat : IEnumerable<float>, IDisposable
    {
        private static CppInvokableMethod _begin;
        private static CppInvokableMethod _end;
        private static CppInvokableMethod _resize;
        private static CppInvokableMethod _constructor;
        private static CppInvokableMethod _destructor;
        internal long handle;
        bool deleteHandle;

        static internal void EnsureRegistered(){}
        static CppVectorfloat()
        {
            CppType type = ModuleInitializer.typeLibrary.GetTypeFromCppTypeName(
            "class std::vector<float,class std::allocator<float> >");
            _begin = type.GetNamedMethod("begin", 1).CreateInvokableMethod();
            _end = type.GetNamedMethod("end", 1).CreateInvokableMethod();
            _resize = type.GetNamedMethod("resize", 0).CreateInvokableMethod();
            _constructor = type.GetNamedMethod("__Vector__", 0).CreateInvokableMethod();
            _destructor = type.CreateDestructor();
        }

        /// <summary>
        /// Here begin and end are raw element addresses, so the loop steps by 4 bytes and
        /// reinterprets each 32-bit read as a float.
        /// </summary>
        internal static IEnumerable<float> CreateEnumerableForReference(long handle)
        {
            var dereferencedHandle = _begin.Invoke(handle);
            var end = _end.Invoke(handle);
            for (var it = dereferencedHandle; it != end; it += 4)
                yield return BitConverter.Int32BitsToSingle(Marshal.ReadInt32((IntPtr)it));
        }


        /// <summary>
        /// Enumerates the sequence twice, once for Count and once to write, so it must yield the
        /// same elements both times. Resizing first makes room for the direct 4-byte writes. An
        /// empty sequence leaves an empty vector.
        /// </summary>
        internal static long CreateHandle(IEnumerable<float> enumerable)
        {
            var handle = _constructor.Invoke();
            var nElements = enumerable.Count();
            if (nElements > 0) {
                _resize.Invoke(handle, nElements);
                var dereferencedHandle = _begin.Invoke(handle);
                foreach (var iter in enumerable) {
                    // Writes the float's bit pattern as a 32-bit integer, so the value is stored
                    // unchanged.
                    Marshal.WriteInt32((IntPtr)dereferencedHandle, (int)(long)BitConverter.SingleToInt32Bits(iter));
                    dereferencedHandle += 4;
                }
            }
            return handle;
        }

        internal CppVectorfloat(IEnumerable<float> enumerable, bool deleteHandle=true)
        {
            this.deleteHandle = deleteHandle;
            this.handle = CreateHandle(enumerable);
        }

        internal static long CreateHandle(float [] array)
        {
            var handle = _constructor.Invoke();
            PopulateHandle(handle,array);
            return handle;
        }
        /// <summary>
        /// Resizes the existing vector to array.Length and block-copies the array into its buffer.
        /// An empty array leaves the vector unchanged.
        /// </summary>
        internal static void PopulateHandle(long handle, float [] array)
        {
            var nElements = array.Length;
            if (nElements > 0) {
                _resize.Invoke(handle, nElements);
                var dereferencedHandle = _begin.Invoke(handle);
				Marshal.Copy(array,0,(IntPtr)dereferencedHandle,(int)nElements);
            }
        }
        internal CppVectorfloat(float [] array, bool deleteHandle=true)
        {
            this.deleteHandle = deleteHandle;
            this.handle = CreateHandle(array);
        }

        /// <summary>
        /// The element count is the byte span divided by 4. For example, begin 2000 and end 2016
        /// give 4 floats.
        /// </summary>
        public static implicit operator float [] (CppVectorfloat container)
        {
            var begin = _begin.Invoke(container.handle);
            var end = _end.Invoke(container.handle);
            var array = new float [(end - begin)/4];
            Marshal.Copy((IntPtr)begin,array,0,array.Length);
            return array;
        }
        public static implicit operator List<float> (CppVectorfloat container)
        {
            return CreateEnumerableForReference(container.handle).ToList();
        }
        internal CppVectorfloat(long handle, bool deleteHandle)
        {
            this.handle = handle;
            this.deleteHandle = deleteHandle;
        }
        internal static long GetHandle(IEnumerable<float> collection)
        {
            if (collection is CppVectorfloat cppCollection)
                return cppCollection.handle;
            else 
                throw new Exception("Unable to cast collection to CppVectorfloat");
        }
        public void Dispose()
        {
            if (deleteHandle) _destructor.Invoke(handle);
        }
        public IEnumerator<float> GetEnumerator()
        {
            return new CppVectorfloatEnumerator(handle);
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// The it field starts at end, which marks "not started", so the first MoveNext moves to
        /// begin.
        /// </summary>
        internal class CppVectorfloatEnumerator : IEnumerator<float>
        {
            private long handle;
            private long it;
            private long end;
            internal CppVectorfloatEnumerator(long handle)
            {
                this.handle = handle;
                this.end = _end.Invoke(handle);
                this.it = end;
            }
            public float Current
            {
                get
                {
                    return BitConverter.Int32BitsToSingle(Marshal.ReadInt32((IntPtr)it));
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
                    it += 4;
                return it != end;
            }

            public void Reset()
            {
                it = end;
            }
        }
    }
}
