/*
 * Hands out FILENAME headers: an empty one for decoding, or one built from a name for writing.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder
{
    public static class FileNameHeaderFactory
    {
        public static IFileNameHeader CreateReader()
        {
            return new FileNameHeader();
        }
        public static IHeaderData CreateWriter(long nextPositionAtSinFile, string fileName)
        {
            return new FileNameHeader(nextPositionAtSinFile, fileName);
        }
    }
}
