namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// SWIG extension interface for converting a fatigue record to a data array.
    /// </summary>
    /// <remarks>This interface is extended onto Rvfatdam and Rvfatdmg at runtime by the
    /// MELVENIX.Sesam.SifApi.CapacityModel.IConvertToSif.cs file.
    /// </remarks>
    public interface IConvertToSif
    {
        /// <summary>
        /// The identifier selects which record's data is returned. The array layout follows the
        /// record type that implements this interface.
        /// </summary>
        double[] GetDataArray(int identifier);
    }
}
