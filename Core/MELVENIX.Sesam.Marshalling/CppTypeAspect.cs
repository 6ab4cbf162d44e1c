/*
 * Wraps a native type-aspect handle and reads its size, trivial-destructibility flag and pointer
 * flag through Reflection.Marshalling.dll exports, querying the native side on every access.
 */
using System.Runtime.InteropServices;
using System;

namespace MELVENIX.Sesam.Marshalling
{
    public class CppTypeAspect
    {
        private Int64 typeAspect;

        [DllImport("Reflection.Marshalling.dll")]        static extern Int64 TypeAspect_GetSize(Int64 typeAspect);
        [DllImport("Reflection.Marshalling.dll")]        static extern bool TypeAspect_IsTriviallyDestructible(Int64 typeAspect);
        [DllImport("Reflection.Marshalling.dll")]        static extern bool TypeAspect_IsPointer(Int64 typeAspect);

        /// <summary>
        /// Accepts any handle value without checking it.
        /// </summary>
        public CppTypeAspect(Int64 typeAspect)
        {
            this.typeAspect = typeAspect;
        }

        public int Size
        {
            get
            {
                // The 64-bit result is narrowed to int before the -1 check, so a native -1 still
                // maps to CppException.
                int size = (int)TypeAspect_GetSize(typeAspect);
                if (size == -1)
                {
                    throw new CppException();
                }
                return size;
            }
        }

        public bool IsTriviallyDestructible
        {
            get
            {
                return TypeAspect_IsTriviallyDestructible(typeAspect);
            }
        }
        public bool IsPointer
        {
            get
            {
                return TypeAspect_IsPointer(typeAspect);
            }
        }
    }
}
