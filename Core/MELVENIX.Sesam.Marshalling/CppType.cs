/*
 * Wraps a native type handle from Reflection.Marshalling.dll and exposes its reflection data by
 * forwarding each property read to a native export: name, kind flags, methods, base type,
 * interfaces, embedded types and conversion helpers. Each instance pairs the handle with the
 * CppTypeLibrary that produced it, and exports that need a library handle fetch it from that
 * library on every call. Nothing is cached, so every property access crosses into native code
 * again. Native failures come back as sentinel values (mostly -1, or null for strings) and become
 * CppException. Each sequence is a lazy iterator built on a count property plus an index accessor.
 */
using System.Runtime.InteropServices;
using System;

namespace MELVENIX.Sesam.Marshalling
{
    public class CppType : IEquatable<CppType>
    {
        /// <summary>
        /// Native type handle; the only value used for equality and hashing.
        /// </summary>
        private long typeHandle;
        /// <summary>
        /// Owning library; it supplies the library handle for exports that take one and is passed
        /// on to every CppType and CppMethod this instance creates.
        /// </summary>
        private CppTypeLibrary typeLibrary;

        /// <summary>
        /// Exports whose first argument is a library handle get it from typeLibrary at call time;
        /// the rest need only the type handle.
        /// </summary>
        [DllImport("Reflection.Marshalling.dll")]        static extern Int64 Type_GetMethodCount(Int64 typeHandle);
        [DllImport("Reflection.Marshalling.dll")]        static extern Int64 Type_GetMethod(Int64 typeHandle, Int64 index);
        [DllImport("Reflection.Marshalling.dll")]        static extern string Type_GetName(Int64 typeHandle);
	    [DllImport("Reflection.Marshalling.dll")]        static extern string Type_GetCppTypeName(Int64 typeHandle);
        [DllImport("Reflection.Marshalling.dll")]        static extern string Type_GetDLLName(Int64 typeHandle);
        [DllImport("Reflection.Marshalling.dll")]        static extern Int64 Type_GetNamedMethodCount(Int64 typeHandle, [MarshalAs(UnmanagedType.LPStr)]string name);
        [DllImport("Reflection.Marshalling.dll")]        static extern Int64 Type_GetNamedMethod(Int64 typeHandle, [MarshalAs(UnmanagedType.LPStr)]string name, Int64 index);
        [DllImport("Reflection.Marshalling.dll")]        static extern Int64 Type_GetBaseType(Int64 typeLibraryHandle, Int64 typeHandle);
        [DllImport("Reflection.Marshalling.dll")]        static extern bool Type_IsClass(Int64 typeHandle);
        [DllImport("Reflection.Marshalling.dll")]        static extern bool Type_IsEnum(Int64 typeHandle);
        [DllImport("Reflection.Marshalling.dll")]        static extern bool Type_IsSmartPointer(Int64 typeHandle);
        [DllImport("Reflection.Marshalling.dll")]        static extern bool Type_IsInterface(Int64 typeHandle);
        [DllImport("Reflection.Marshalling.dll")]        static extern bool Type_IsEmbedded(Int64 typeHandle);
	    [DllImport("Reflection.Marshalling.dll")]        static extern bool Type_IsSmallValueType(Int64 typeLibraryHandle, Int64 typeHandle);
        [DllImport("Reflection.Marshalling.dll")]        static extern bool Type_IsInterfaceCallback(Int64 typeHandle);
        [DllImport("Reflection.Marshalling.dll")]        static extern Int64 Type_GetInterfaceCount(Int64 typeLibraryHandle, Int64 typeHandle);
        [DllImport("Reflection.Marshalling.dll")]        static extern Int64 Type_GetInterfaceType(Int64 typeLibraryHandle, Int64 typeHandle, Int64 index);
        [DllImport("Reflection.Marshalling.dll")]        static extern Int64 Type_GetEmbeddedCount(Int64 typeLibraryHandle, Int64 typeHandle);
        [DllImport("Reflection.Marshalling.dll")]        static extern Int64 Type_GetEmbeddedType(Int64 typeLibraryHandle, Int64 typeHandle, Int64 index);
        [DllImport("Reflection.Marshalling.dll")]        static extern bool Type_IsConvertible(Int64 typeLibraryHandle, Int64 typeHandleFrom, Int64 typeHandleTo);

        [DllImport("Reflection.Marshalling.dll")]        static extern string EnumType_GetFormattedEnumValueName(Int64 typeHandle, Int64 enumValue);
        // MARSHALLING
        [DllImport("Reflection.Marshalling.dll")]        static extern string Type_GetMarshallingType(Int64 typeHandle);


        /// <summary>
        /// Collection kinds are recognised by Name equalling a fixed marker string, so each of
        /// these reads Name from native code and can throw CppException if the name is null.
        /// </summary>
        public bool IsVector { get  { return Name == "__Vector__"; } }
        public bool IsList { get { return Name == "__List__"; } }
        public bool IsMap { get { return Name == "__Map__"; } }
        public bool IsSet { get { return Name == "__Set__"; } }
        public bool IsMultiMap { get { return Name == "__MultiMap__"; } }
        public bool IsMultiSet { get { return Name == "__MultiSet__"; } }
        /// <summary>
        /// Short-circuits at the first match, so it may query Name up to six times.
        /// </summary>
        public bool IsCollection { get { return IsVector || IsList || IsMap || IsSet || IsMultiMap || IsMultiSet; } }
        /// <summary>
        /// Returns the native formatted name for an enum value; a null result is treated as failure
        /// and throws CppException.
        /// </summary>
        public string EnumValueName(Int64 enumValue)
        {
            var strnum = EnumType_GetFormattedEnumValueName(typeHandle, enumValue);
            if (strnum == null)
            {
                throw new CppException();
            }
            return strnum;
        }
       
	    public bool IsEnum
        {
            get
            {
                return Type_IsEnum(typeHandle);
            }
        }
        public bool IsClass
        {
            get
            {
                return Type_IsClass(typeHandle);
            }
        }
        public bool IsSmartPointer
        {
            get
            {
                return Type_IsSmartPointer(typeHandle);
            }
        }
        public bool IsInterface
        {
            get
            {
                return Type_IsInterface(typeHandle);
            }
        }
        public bool IsEmbedded
        {
            get
            {
                return Type_IsEmbedded(typeHandle);
            }
        }
        public bool IsInterfaceCallback
        {
            get
            {
                return Type_IsInterfaceCallback(typeHandle);
            }
        }
	    /// <summary>
	    /// Unlike the other kind flags, this check also needs the library handle.
	    /// </summary>
	    public bool IsSmallValueType
        {
            get
            {
                return Type_IsSmallValueType(typeLibrary.GetTypeLibraryHandle(), typeHandle);
            }
        }

        /// <summary>
        /// Builds a CppInvokableMethod that destroys instances of this type, bound to this library
        /// and type handle.
        /// </summary>
        public CppInvokableMethod CreateDestructor()
        {
            return CppInvokableMethod.CreateDestructor(
                typeLibrary.GetTypeLibraryHandle(),
                typeHandle
                );
        }
        /// <summary>
        /// Builds a conversion from this type to baseType; baseType's handle is read directly, so a
        /// null argument throws NullReferenceException.
        /// </summary>
        public CppInvokableMethod CreateUpCastConversion(CppType baseType)
        {
            return CppInvokableMethod.CreateUpCastConvesion(
                typeLibrary.GetTypeLibraryHandle(),
                typeHandle,
                baseType.typeHandle
                );
        }
        /// <summary>
        /// Same as the up-cast but toward derivedType, which is likewise dereferenced without a
        /// null check.
        /// </summary>
        public CppInvokableMethod CreateDownCastConversion(CppType derivedType)
        {
            return CppInvokableMethod.CreateDownCastConvesion(
                typeLibrary.GetTypeLibraryHandle(),
                typeHandle,
                derivedType.typeHandle
                );
        }

        /// <summary>
        /// Internal, so instances come from CppTypeLibrary or from another CppType, which keeps
        /// each handle paired with its library.
        /// </summary>
        internal CppType(Int64 typeHandle, CppTypeLibrary typeLibrary)
        {
            this.typeHandle = typeHandle;
            this.typeLibrary = typeLibrary;
        }
        internal CppTypeLibrary GetTypeLibrary()
        {
            return typeLibrary;
        }
        internal Int64 GetTypeHandle()
        {
            return typeHandle;
        }

        /// <summary>
        /// Native count of all methods; -1 means failure and throws CppException. It is read again
        /// on every access.
        /// </summary>
        public Int64 MethodCount
        {
            get
            {
                Int64 cnt = Type_GetMethodCount(typeHandle);
                if (cnt == -1)
                {
                    throw new CppException();
                }
                return cnt;
            }
        }

        /// <summary>
        /// This count and EmbeddedCount below both pass the library handle and use the same -1
        /// failure sentinel.
        /// </summary>
        public Int64 InterfaceCount
        {
            get
            {
                Int64 cnt = Type_GetInterfaceCount(typeLibrary.GetTypeLibraryHandle(), typeHandle);
                if (cnt == -1)
                {
                    throw new CppException();
                }
                return cnt;
            }
        }

        public Int64 EmbeddedCount
        {
            get
            {
                Int64 cnt = Type_GetEmbeddedCount(typeLibrary.GetTypeLibraryHandle(), typeHandle);
                if (cnt == -1)
                {
                    throw new CppException();
                }
                return cnt;
            }
        }

        /// <summary>
        /// Any negative handle, not only -1, is treated as failure. The local shadows the field, so
        /// this.typeHandle is the one sent to native code. The result shares this type's library.
        /// </summary>
        public CppType GetInterfaceAtIndex(Int64 index)
        {
            Int64 typeHandle = Type_GetInterfaceType(typeLibrary.GetTypeLibraryHandle(), this.typeHandle, index);
            if (typeHandle < 0)
            {
                throw new CppException();
            }
            return new CppType(typeHandle, this.typeLibrary);
        }

        /// <summary>
        /// Mirrors GetInterfaceAtIndex for embedded types, with the same negative-handle check.
        /// </summary>
        public CppType GetEmbeddedAtIndex(Int64 index)
        {
            Int64 typeHandle = Type_GetEmbeddedType(typeLibrary.GetTypeLibraryHandle(), this.typeHandle, index);
            if (typeHandle < 0)
            {
                throw new CppException();
            }
            return new CppType(typeHandle, this.typeLibrary);
        }


        // MARSHALLING
        public string MarshallingType
        {
            get
            {
                // Unlike Name and CppTypeName, a null result is not an error here; it yields an
                // empty string instead of throwing.
                string res = Type_GetMarshallingType(typeHandle);
                if (res == null)
                {
                    return "";
                }
                return res;
            }
        }

        /// <summary>
        /// Two sentinels: 0 means the index is outside the method list and throws a plain Exception
        /// naming the index, while -1 is a native failure and throws CppException.
        /// </summary>
        public CppMethod GetMethodAtIndex(Int64 index)
        {
            Int64 methodHandle = Type_GetMethod(typeHandle ,index);
            if (methodHandle == 0)
            {
                throw new System.Exception("Index out of bounds " + index.ToString());
            }
            if(methodHandle == -1)
            {
                throw new CppException();
            }
            return new CppMethod(methodHandle, typeLibrary);
        }
        /// <summary>
        /// Lazy sequence; MethodCount is re-read on each loop test, so a full pass over a type with
        /// 3 methods makes 4 count calls and 3 GetMethodAtIndex calls.
        /// </summary>
        public System.Collections.Generic.IEnumerable<CppMethod> Methods
        {
            get
            {
                for (int i = 0; i < MethodCount; ++i)
                {
                    yield return GetMethodAtIndex(i);
                }
            }
        }

        /// <summary>
        /// A handle of 0 means the type has no base type and yields null; -1 is a native failure.
        /// </summary>
        public CppType? BaseType
        {
            get
            {
                Int64 baseTypeHandle = Type_GetBaseType(typeLibrary.GetTypeLibraryHandle(), typeHandle);
                if (baseTypeHandle == 0)
                {
                    return null;
                }
                if (baseTypeHandle == -1)
                {
                    throw new CppException();
                }
                return new CppType(baseTypeHandle, typeLibrary);
            }
        }

        /// <summary>
        /// Counts the methods sharing name; the string is marshalled as an ANSI C string (LPStr).
        /// </summary>
        public Int64 GetNamedMethodCount(string name)
        {
            Int64 cnt = Type_GetNamedMethodCount(typeHandle, name);
            if (cnt == -1)
            {
                throw new CppException();
            }
            return cnt;
        }

        /// <summary>
        /// Same sentinels as GetMethodAtIndex; the not-found message includes Name, which itself
        /// calls native code and can throw CppException.
        /// </summary>
        public CppMethod GetNamedMethod(string name, Int64 index)
        {
            Int64 methodHandle = Type_GetNamedMethod(typeHandle, name, index);
            if (methodHandle == 0)
            {
                throw new System.Exception("Method " + name + " with index " + index.ToString() + " not found for type " + this.Name);
            }
            if (methodHandle == -1)
            {
                throw new CppException();
            }
            return new CppMethod(methodHandle, typeLibrary);
        }
        /// <summary>
        /// Iterates the methods called name, re-querying the count each step: with a count of 2 it
        /// fetches indices 0 and 1, then the third count check ends the loop.
        /// </summary>
        public System.Collections.Generic.IEnumerable<CppMethod> GetNamedMethods(string name)
        {
            for (int i = 0; i < GetNamedMethodCount(name); ++i)
            {
                yield return GetNamedMethod(name, i);
            }
        }

        /// <summary>
        /// Asks the native library whether this type converts to the given type; that argument's
        /// handle is read directly, so it must not be null.
        /// </summary>
        public bool IsConvertibleTo(CppType to)
        {
            return Type_IsConvertible(typeLibrary.GetTypeLibraryHandle(), typeHandle, to.typeHandle);

        }

        public System.Collections.Generic.IEnumerable<CppType> InterfaceTypes
        {
            get
            {
                for (int i = 0; i < InterfaceCount; ++i)
                {
                    yield return GetInterfaceAtIndex(i);
                }
            }
        }

        public System.Collections.Generic.IEnumerable<CppType> EmbeddedTypes
        {
            get
            {
                for (int i = 0; i < EmbeddedCount; ++i)
                {
                    yield return GetEmbeddedAtIndex(i);
                }
            }
        }

        /// <summary>
        /// Equality compares only type handles and ignores which library an instance came from;
        /// GetHashCode hashes the same handle, so hashing agrees with equality.
        /// </summary>
        public bool Equals(CppType? other)
        {
            return other != null && typeHandle == other.typeHandle;
        }
        public override bool Equals(object obj)
        {
            return (obj is CppType type) && typeHandle == type.typeHandle;
        }
        /// <summary>
        /// Two nulls are equal and one null is not; otherwise the handles decide, matching Equals.
        /// </summary>
        public static bool operator ==(CppType obj1, CppType obj2)
        {
            if (obj1 is null && obj2 is null)
            {
                return true;
            }
            if (obj1 is null || obj2 is null)
            {
                return false;
            }

            return obj1.typeHandle == obj2.typeHandle;
        }
        public static bool operator !=(CppType obj1, CppType obj2)
        {
            return !(obj1 == obj2);
        }
        public override int GetHashCode()
        {
            return typeHandle.GetHashCode();
        }

        /// <summary>
        /// Read from a different export than Name; null throws CppException.
        /// </summary>
        public string CppTypeName
        {
            get
            {
                string cppTypeName = Type_GetCppTypeName(typeHandle);
                if (cppTypeName == null)
                {
                    throw new CppException();
                }
                return cppTypeName;
            }
        }

        public CppTypeLibrary TypeLibrary
        {
            get { return typeLibrary; }
        }

        /// <summary>
        /// Used by the collection checks and by GetNamedMethod's error text; null throws
        /// CppException.
        /// </summary>
        public string Name
        {
            get
            {
                var name = Type_GetName(typeHandle);
                if (name == null)
                {
                    throw new CppException();
                }
                return name;
            }
        }
        /// <summary>
        /// DLL name the native side reports for this type; null throws CppException.
        /// </summary>
        public string DllName
        {
            get
            {
                var dllName = Type_GetDLLName(typeHandle);
                if (dllName == null)
                {
                    throw new CppException();
                }
                return dllName;
            }
        }
    }
}
