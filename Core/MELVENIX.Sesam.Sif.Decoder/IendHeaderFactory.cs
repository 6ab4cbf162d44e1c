/*
 * Creates IEND headers: a reader with no written size, or a writer reporting 32 bytes.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder
{
    public static class IendHeaderFactory
    {
        public static IIendHeader CreateReader()
        {
            return new IendHeader();
        }
        public static IHeaderData CreateWriter()
        {
            return new IendHeader(1);
        }
    }
}
