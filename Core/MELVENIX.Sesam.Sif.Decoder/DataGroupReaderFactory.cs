/*
 * Returns a new DataGroupReader on each call, exposed only through its interface.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

public static class DataGroupReaderFactory
{
    public static IDataGroupReader Create()
    {
        return new DataGroupReader();
    }
}
