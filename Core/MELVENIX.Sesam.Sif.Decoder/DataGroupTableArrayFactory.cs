using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

/// <summary>
/// DataGroupTableArrayFactory class
/// </summary>
public static class DataGroupTableArrayFactory
{
    /// <summary>
    /// Create - creates an instance of a IDataGroupTableArray class
    /// </summary>
    /// <returns>IDataGroupTableArray </returns>
    public static IDataGroupTableArray Create()
    {
        // The return object type matches the interface type IDataGroupTableArray(from core dll)
        return new DataGroupTableArray();
    }
}
