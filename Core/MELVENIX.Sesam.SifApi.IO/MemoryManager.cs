/*
 * Generic holder whose Create call replaces Buffer with a new array.
 */
using System;

namespace MELVENIX.Sesam.SifApi.IO
{
    public class MemoryManager<T> where T : new()
    {
        public T[] Buffer;

        public void Create(int lengthOfBuffer)
        {
            Buffer = new T[lengthOfBuffer];
        }
    }
}
