/*
 * Reads and writes a stream as raw 8-byte doubles with no header, copying bytes in the machine's
 * byte order via Buffer.BlockCopy. The readers and writers are not disposed, so the stream stays
 * open.
 */
namespace MELVENIX.Sesam.Sif.Storage.Fatigue;

public static class SCoreFlatFile
{
    private const int SizeOfDouble = 8;

    public static double[] Read(Stream stream)
    {
        var l = (int)stream.Length;

        // A 24-byte stream gives 3 doubles, and a 20-byte one throws, since a partial double
        // cannot be copied.
        if ((l % SizeOfDouble) == 0)
        {
            var binaryReader = new BinaryReader(stream);
            var bytes = binaryReader.ReadBytes(l);
            var doubles = new double[l / SizeOfDouble];
            Buffer.BlockCopy(bytes, 0, doubles, 0, bytes.Length);
            return doubles;
        }

        throw new ApplicationException("SCoreFlatFile.Read - Likely corrupt data. Length of the file (stream.Length) is not modulo sizeof(double).");
    }

    /// <summary>
    /// dataToRead must hold lengthOfDataToRead doubles; if the stream ends early, only the bytes
    /// read are copied and the rest of the array is left unchanged.
    /// </summary>
    public static void Read(Stream stream, int lengthOfDataToRead, double[] dataToRead)
    {
        var binaryReader = new BinaryReader(stream);
        var bytes = binaryReader.ReadBytes(lengthOfDataToRead * SizeOfDouble);
        Buffer.BlockCopy(bytes, 0, dataToRead, 0, bytes.Length);
    }

    public static void Write(Stream stream, int lengthOfDataToWrite, double[] dataToWrite)
    {
        var data = new byte[lengthOfDataToWrite * SizeOfDouble];
        Buffer.BlockCopy(dataToWrite, 0, data, 0, data.Length);
        var binaryWriter = new BinaryWriter(stream);
        binaryWriter.Write(data);
    }
}
