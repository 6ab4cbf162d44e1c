using System;

namespace MELVENIX.Sesam.Marshalling
{
    /// <summary>
    /// A raw native object address handed to a wrapper's handle constructor; zero means no object.
    /// </summary>
    public class CppHandle
    {
        public Int64 handle;

        public CppHandle(Int64 handle)
        {
            this.handle = handle;
        }
    }
}
