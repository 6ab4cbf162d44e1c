/*
 * Creates a header reader that decodes the header area of a SIN file.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder
{
    public static class HeaderReaderFactory
    {
        public static IHeaderReader Create()
        {
            return new HeaderReader();
        }
    }
}
