/*
 * Creates a FatigueResultReader for the named file and returns it through the reader interface.
 */
using MELVENIX.Sesam.SifApi.Storage.Fatigue;

namespace MELVENIX.Sesam.Sif.Storage.Fatigue;

public static class FatigueResultReaderFactory
{
    public static IFatigueResultReader Create(string fileName)
    {
        return new FatigueResultReader(fileName);
    }
}
