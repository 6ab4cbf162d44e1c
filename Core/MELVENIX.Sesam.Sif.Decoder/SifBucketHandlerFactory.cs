/*
 * Creates a SifBucketHandler, passing both arguments straight through.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

public static class SifBucketHandlerFactory
{
    public static ISifBucketHandler Create(string userFolder, int indexCodeDivisor)
    {
        return new SifBucketHandler(userFolder: userFolder, indexCodeDivisor: indexCodeDivisor);
    }
}
