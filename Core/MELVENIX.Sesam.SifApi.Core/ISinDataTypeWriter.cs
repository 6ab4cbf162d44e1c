/*
 * Writes bytes at long addresses. It accepts one buffer, several buffers at one address, or a
 * sequence of address and data tuples, and one overload returns bytes through prevAddress.
 */
namespace MELVENIX.Sesam.SifApi.Core
{
    using System.Collections.Generic;

    public interface ISinDataTypeWriter
    {
        void Write(long address, List<byte> data);
        void Write(IEnumerable<(long address, byte[] data)> addressList);
        void Write(long address, List<List<byte>> listOfData);
        void Write(long address, List<byte[]> listOfData);
        void Write(long address, byte[] data);
        void Write(long address, byte[] data, out byte[] prevAddress);
    }
}
