using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

/// <summary>
/// DataGroupTableArrayAdminFactory class
/// </summary>
public static class DataGroupTableArrayAdminFactory
{
    /// <summary>
    /// Returns a new instance on each call, so callers never share administration state.
    /// </summary>
    public static IDataGroupTableArrayAdmin Create()
    {
        // The return object type matches the interface type IDataGroupTableArrayAdmin(from core dll)
        return new DataGroupTableArrayAdmin();
    }
}
