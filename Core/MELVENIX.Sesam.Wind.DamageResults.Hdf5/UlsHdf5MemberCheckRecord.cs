/*
 * One parsed member-check HDF5 row: beam, load case, absolute and relative position, utilization,
 * governing field.
 */
namespace MELVENIX.Sesam.Wind.DamageResults.Hdf5
{
    public readonly record struct UlsHdf5MemberCheckRecord(
        string BeamName,
        string LoadCase,
        double Position,
        double RelativePosition,
        double UtilizationFactor,
        string GoverningCheckFieldName);
}
