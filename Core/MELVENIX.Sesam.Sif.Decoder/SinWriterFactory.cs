using System.IO;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder
{
    /// <summary>
    ///     Factory to create an instance of SinWriter
    /// </summary>
    public static class SinWriterFactory
    {
        /// <summary>
        ///     Creates a SinWriter instance.
        /// </summary>
        /// <param name="sinStream"></param>
        /// <returns></returns>
        public static ISinWriter Create(Stream sinStream)
        {
            // The second argument is passed as 1 to every SinWriter made by this factory.
            return new SinWriter(sinStream, 1);
        }
    }
}
