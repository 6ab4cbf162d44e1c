/*
 * One parsed joint-check HDF5 row: brace, joint, chord, load case, utilization, governing field.
 */
namespace MELVENIX.Sesam.Wind.DamageResults.Hdf5
{
    public readonly record struct UlsHdf5JointCheckRecord(
        string BraceName,
        string JointName,
        string ChordName,
        string LoadCase,
        double UtilizationFactor,
        string GoverningCheckFieldName);
}
