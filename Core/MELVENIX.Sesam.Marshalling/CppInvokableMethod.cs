/*
 * Wraps a native invokable entry behind a positive handle. Each static factory asks the native
 * layer to build an entry from a type library handle plus a method, a type, or a pair of types. It
 * passes the result to the private constructor, which rejects a non-positive handle. Invoke then
 * hands the argument array and its length to the native call and returns the 64-bit result,
 * throwing when the native layer reports failure.
 */
using System;
using System.Runtime.InteropServices;

namespace MELVENIX.Sesam.Marshalling
{
    /// <summary>
    /// A callable native entry (method, constructor, destructor or cast). Every argument and the
    /// result travel as 64-bit integers: object handles, enum values, and doubles as their bit
    /// patterns.
    /// </summary>
    public class CppInvokableMethod
    {
        /// <summary>
        /// Set only by the constructor, so it is always greater than zero.
        /// </summary>
        private Int64 invokableHandle;

        [DllImport("Reflection.Marshalling.dll")]        static extern Int64 InvokableMethod_Create(Int64 typeLibraryHandle, Int64 methodHandle);
        [DllImport("Reflection.Marshalling.dll")]        static extern Int64 InvokableMethod_CreateDestructor(Int64 typeLibraryHandle, Int64 typeHandle);
        [DllImport("Reflection.Marshalling.dll")]        static extern Int64 InvokableMethod_CreateUpCast(Int64 typeLibraryHandle, Int64 typeHandleFrom, Int64 typeHandleTo);
        [DllImport("Reflection.Marshalling.dll")]        static extern Int64 InvokableMethod_CreateDownCast(Int64 typeLibraryHandle, Int64 typeHandleFrom, Int64 typeHandleTo);
        [DllImport("Reflection.Marshalling.dll")]        static extern bool InvokableMethod_Invoke(Int64 invokableHandle, Int64[] arguments, Int64 argumentCount, out Int64 result);

        private CppInvokableMethod(Int64 invokableHandle)
        {
            // Zero or a negative value is the native layer's failure signal; the parameterless
            // CppException takes its message from the layer's last error.
            if (invokableHandle <= 0)
            {
                throw new CppException();
            }
            this.invokableHandle = invokableHandle;
        }

        internal static CppInvokableMethod CreateFromMethod(Int64 typeLibraryHandle, Int64 methodHandle)
            => new CppInvokableMethod(InvokableMethod_Create(typeLibraryHandle, methodHandle));

        public static CppInvokableMethod CreateDestructor(Int64 typeLibraryHandle, Int64 typeHandle)
            => new CppInvokableMethod(InvokableMethod_CreateDestructor(typeLibraryHandle, typeHandle));

        public static CppInvokableMethod CreateUpCastConvesion(Int64 typeLibraryHandle, Int64 typeHandleFrom, Int64 typeHandleTo)
            => new CppInvokableMethod(InvokableMethod_CreateUpCast(typeLibraryHandle, typeHandleFrom, typeHandleTo));

        public static CppInvokableMethod CreateDownCastConvesion(Int64 typeLibraryHandle, Int64 typeHandleFrom, Int64 typeHandleTo)
            => new CppInvokableMethod(InvokableMethod_CreateDownCast(typeLibraryHandle, typeHandleFrom, typeHandleTo));

        public Int64 Invoke(params Int64[] arguments)
        {
            // Called with no arguments, an empty array and a count of zero are passed; a false
            // return means the call failed and the result is not used.
            if (!InvokableMethod_Invoke(invokableHandle, arguments, arguments.Length, out Int64 result))
            {
                throw new CppException();
            }
            return result;
        }
    }
}
