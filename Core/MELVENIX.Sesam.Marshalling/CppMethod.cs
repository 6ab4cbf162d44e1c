/*
 * Describes one native method overload by its handle and the type library that owns it. Name and
 * ArgumentCount query the native layer on every read and throw CppException when it reports
 * failure. CreateInvokableMethod pairs the method handle with the library's handle to build a
 * callable entry.
 */
using System;
using System.Runtime.InteropServices;

namespace MELVENIX.Sesam.Marshalling
{
    /// <summary>
    /// A native method description of a type library (one overload of a named method).
    /// </summary>
    public class CppMethod
    {
        private Int64 methodHandle;
        private CppTypeLibrary typeLibrary;

        [DllImport("Reflection.Marshalling.dll")]        static extern string Method_GetName(Int64 methodHandle);
        [DllImport("Reflection.Marshalling.dll")]        static extern Int64 Method_GetArgumentCount(Int64 methodHandle);

        internal CppMethod(Int64 methodHandle, CppTypeLibrary typeLibrary)
        {
            this.methodHandle = methodHandle;
            this.typeLibrary = typeLibrary;
        }

        public string Name => Method_GetName(methodHandle) ?? throw new CppException();

        public Int64 ArgumentCount
        {
            get
            {
                Int64 cnt = Method_GetArgumentCount(methodHandle);
                // -1 is the native failure value; any other count is returned unchanged.
                if (cnt == -1)
                {
                    throw new CppException();
                }
                return cnt;
            }
        }

        public CppInvokableMethod CreateInvokableMethod()
        {
            return CppInvokableMethod.CreateFromMethod(typeLibrary.GetTypeLibraryHandle(), methodHandle);
        }
    }
}
