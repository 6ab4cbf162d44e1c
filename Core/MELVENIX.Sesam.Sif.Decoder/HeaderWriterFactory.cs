/*
 * Creates an empty header writer to which header records are appended.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder
{
    public static class HeaderWriterFactory
    {
        public static IHeaderWriter Create()
        {
            return new HeaderWriter();
        }
    }
}
