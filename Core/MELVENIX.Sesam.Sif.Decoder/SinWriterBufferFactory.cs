using MELVENIX.Sesam.SifApi.Core;
namespace MELVENIX.Sesam.Sif.Decoder
{
    /// <summary>
    ///     Create an instance of a SinWriterBuffer
    /// </summary>
    public static class SinWriterBufferFactory
    {
        /// <summary>
        ///     Create instance
        /// </summary>
        /// <param name="sinDataTypeWriter"></param>
        /// <returns>instance of a SinWriterBuffer with interface ISinWriterBuffer</returns>
        public static ISinWriterBuffer Create(ISinDataTypeWriter sinDataTypeWriter)
        {
            // Returns the buffer through its interface so callers depend only on ISinWriterBuffer.
            return new SinWriterBuffer(sinDataTypeWriter);
        }
    }
}
