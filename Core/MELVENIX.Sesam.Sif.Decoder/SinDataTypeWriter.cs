/*
 * Writes byte blocks to absolute offsets of a seekable stream, seeking before each write. The list
 * overloads concatenate their parts into one array and issue a single write. The address-list
 * overload seeks only when the stream is not already at the next address, and one overload reads
 * back the bytes it is about to overwrite. The factory wraps the given stream in a new writer on
 * each call.
 */
using System.Collections.Generic;
using System.IO;
using MELVENIX.Sesam.SifApi.Core;
namespace MELVENIX.Sesam.Sif.Decoder;

public class SinDataTypeWriter : ISinDataTypeWriter
{
    private readonly Stream _sinStream;
    private readonly byte[] _buffer;

    public SinDataTypeWriter(Stream sinStream)
    {
        _sinStream = sinStream;
        // BlockSize / 125 gives an 8-byte buffer, which is the amount read back before an
        // overwrite.
        _buffer = new byte[SinDecoderLibOperation.BlockSize / 125];
    }

    public void Write(long address, List<byte> data)
    {
        _sinStream.Seek(address, SeekOrigin.Begin);
        _sinStream.Write(data.ToArray(), 0, data.Count);
    }

    public void Write(IEnumerable<(long address, byte[] data)> addressList)
    {
        foreach (var item in addressList)
        {
            // An entry whose address equals the position left by the previous write is written
            // without a seek.
            if (_sinStream.Position != item.address)
                _sinStream.Seek(item.address, SeekOrigin.Begin);
            _sinStream.Write(item.data, 0, item.data.Length);
        }
    }

    public void Write(long address, List<List<byte>> listOfData)
    {
        // Works in two passes: it sums the part sizes, then copies each part in order into one
        // array, so the stream receives a single contiguous write.
        var count = 0;
        foreach (var item in listOfData)
            count += item.Count;
        var data = new byte[count];
        count = 0;
        foreach (var byteItem in listOfData)
        {
            byteItem.CopyTo(data, count);
            count += byteItem.Count;
        }
        
        _sinStream.Seek(address, SeekOrigin.Begin);
        _sinStream.Write(data, 0, data.Length);
    }

    public void Write(long address, List<byte[]> listOfData)
    {
        long count = 0;
        foreach (var item in listOfData)
            count += item.Length;
        var data = new byte[count];
        count = 0;
        foreach (var byteItem in listOfData)
        {
            byteItem.CopyTo(data, count);
            count += byteItem.Length;
        }

        _sinStream.Seek(address, SeekOrigin.Begin);
        _sinStream.Write(data, 0, data.Length);
    }
    
    /// <summary>
    /// Writes data as a byte array to the sin stream at the given address.
    /// </summary>
    public void Write(long address, byte[] data)
    {
        _sinStream.Seek(address, SeekOrigin.Begin);
        _sinStream.Write(data, 0, data.Length);
    }

    /// <summary>
    /// Reads up to 8 bytes at address, then writes data from that same address. prevAddress is the
    /// shared buffer itself, so its contents change on the next call, and callers must copy it if
    /// they need to keep it.
    /// </summary>
    public void Write(long address, byte[] data, out byte[] prevAddress)
    {
        _sinStream.Seek(address, SeekOrigin.Begin);

        _sinStream.Read(_buffer, 0, _buffer.Length);
        
        _sinStream.Seek(address, SeekOrigin.Begin);
        _sinStream.Write(data, 0, data.Length);

        prevAddress = _buffer;
    }
}

public static class SinDataTypeWriterFactory
{
    public static ISinDataTypeWriter Create(Stream sinStream)
    {
        return new SinDataTypeWriter(sinStream);
    }
}
