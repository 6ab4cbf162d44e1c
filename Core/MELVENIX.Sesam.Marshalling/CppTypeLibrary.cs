/*
 * Owns a native type library handle that is created in the constructor and released in Dispose. It
 * is the entry point for looking up CppType objects by C++ type name, by name or by index. Every
 * CppType it returns keeps a reference to this instance and uses its handle for library-dependent
 * queries. Plugin and layout setup calls are forwarded to native code, and InitializePlugin is the
 * throwing form of TryInitializePlugin.
 */
using System.Runtime.InteropServices;
using System;

namespace MELVENIX.Sesam.Marshalling
{
    public class CppTypeLibrary : IDisposable
    {
        private Int64 typeLibraryHandle;

        /// <summary>
        /// Windows API import that sets an extra directory for DLL loading; DllImport loads a
        /// native DLL on its first call, so this must run before any Reflection.Marshalling.dll
        /// export is called to affect where that DLL is found.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetDllDirectory(string lpPathName);

        [DllImport("Reflection.Marshalling.dll")]        static extern Int64 TypeLibrary_Create();
        [DllImport("Reflection.Marshalling.dll")]        static extern bool TypeLibrary_Destroy(Int64 typeLibraryHandle);
        [DllImport("Reflection.Marshalling.dll")]        static extern Int64 TypeLibrary_GetTypeCount(Int64 typeLibraryHandle);
        [DllImport("Reflection.Marshalling.dll")]        static extern Int64 TypeLibrary_GetTypeFromCppTypeName(Int64 typeLibraryHandle, [MarshalAs(UnmanagedType.LPStr)]string cppTypeName);
        [DllImport("Reflection.Marshalling.dll")]        static extern Int64 TypeLibrary_GetTypeFromName(Int64 typeLibraryHandle, [MarshalAs(UnmanagedType.LPStr)]string name);
        [DllImport("Reflection.Marshalling.dll")]        static extern Int64 TypeLibrary_GetType(Int64 typeLibraryHandle, Int64 index);
        [DllImport("Reflection.Marshalling.dll")]        static extern bool Typelibrary_InitializePlugin(Int64 typeLibraryHandle, [MarshalAs(UnmanagedType.LPStr)]string pluginName);
        [DllImport("Reflection.Marshalling.dll")]        static extern bool Typelibrary_InitializeLayout(Int64 typeLibraryHandle);
        [DllImport("Reflection.Marshalling.dll")]        static extern Int64 Typelibrary_CreateLayout(Int64 typeLibraryHandle, Int64 typeHandle);

        public CppTypeLibrary()
        {
            // A zero handle means creation failed and is reported as NullReferenceException rather
            // than CppException.
            typeLibraryHandle = TypeLibrary_Create();
            if (typeLibraryHandle == 0)
            {
                throw new NullReferenceException("Unable to construct C++ type library");
            }
        }

        /// <summary>
        /// Destroys the native library; a false result throws CppException.
        /// </summary>
        public void Dispose()
        {
            if (!TypeLibrary_Destroy(typeLibraryHandle))
            {
                throw new CppException();
            }
        }

        internal Int64 GetTypeLibraryHandle()
        {
            return typeLibraryHandle;
        }

        /// <summary>
        /// Only -1 is treated as failure; the name is marshalled as an ANSI C string.
        /// </summary>
        public CppType GetTypeFromCppTypeName(string cppTypeName)
        {
            var typeHandle = TypeLibrary_GetTypeFromCppTypeName(typeLibraryHandle, cppTypeName);
            if (typeHandle == -1)
            {
                throw new CppException();
            }
            return new CppType(typeHandle, this);
        }
        public CppType GetTypeFromName(string name)
        {
            var typeHandle = TypeLibrary_GetTypeFromName(typeLibraryHandle, name);
            if (typeHandle == -1)
            {
                throw new CppException();
            }
            return new CppType(typeHandle, this);
        }

        public CppType GetTypeAtIndex(Int64 index)
        {
            Int64 typeHandle = TypeLibrary_GetType(typeLibraryHandle, index);
            if (typeHandle == -1)
            {
                throw new CppException();
            }
            return new CppType(typeHandle, this);
        }

        public Int64 TypeCount
        {
            get
            {
                Int64 cnt = TypeLibrary_GetTypeCount(typeLibraryHandle);
                if (cnt == -1)
                {
                    throw new CppException();
                }
                return cnt;
            }
        }

        /// <summary>
        /// Lazy sequence over indices 0 to TypeCount-1, re-reading TypeCount on each loop test.
        /// </summary>
        public System.Collections.Generic.IEnumerable<CppType> Types
        {
            get
            {
                for (int i = 0; i < TypeCount; ++i)
                {
                    yield return GetTypeAtIndex(i);
                }
            }
        }

        /// <summary>
        /// Returns the native success flag without throwing.
        /// </summary>
        public bool TryInitializePlugin(string pluginName)
        {
            return Typelibrary_InitializePlugin(typeLibraryHandle, pluginName);
        }

        public bool TryInitializeLayout()
        {
            return Typelibrary_InitializeLayout(typeLibraryHandle);
        }
        /// <summary>
        /// Returns the native layout value unchanged, with no sentinel check.
        /// </summary>
        public Int64 CreateLayout(CppType type)
        {
            return Typelibrary_CreateLayout(typeLibraryHandle, type.GetTypeHandle());
        }

        public void InitializePlugin(string pluginName)
        {
            if (!TryInitializePlugin(pluginName))
            {
                throw new CppException();
            }
        }
    }
}
