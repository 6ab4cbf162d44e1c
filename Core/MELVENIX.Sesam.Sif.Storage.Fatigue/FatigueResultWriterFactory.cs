/*
 * Creates a FatigueResultWriter on the stream; its constructor immediately writes IDENT and sizes
 * the tables.
 */
using MELVENIX.Sesam.SifApi.Storage.Fatigue;

namespace MELVENIX.Sesam.Sif.Storage.Fatigue;

public static class FatigueResultWriterFactory
{
    public static IFatigueResultWriter Create(Stream stream, int nCheckPoints, int nResultCases)
    {
        return new FatigueResultWriter(stream, nCheckPoints, nResultCases);
    }
}
