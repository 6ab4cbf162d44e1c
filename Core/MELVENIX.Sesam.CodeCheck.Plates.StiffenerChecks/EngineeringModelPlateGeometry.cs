/*
 * Normalises two plate-field widths and thicknesses: by default both sides get the averages,
 * otherwise the inputs are kept as given, and EffectiveArea is derived from the stored values.
 */
namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks;

public readonly struct EngineeringModelPlateGeometry
{
    public EngineeringModelPlateGeometry(
        double se1,
        double se2,
        double t1,
        double t2,
        CapacityModelPlateGeometry.PlateGeometryOptions option =
            CapacityModelPlateGeometry.PlateGeometryOptions.Average)
    {
        if (option == CapacityModelPlateGeometry.PlateGeometryOptions.Average)
        {
            // Example with averaging: se1 = 600 and se2 = 1000 store 800 on both sides, so the
            // area then depends only on the mean values.
            var se = 0.5 * (se1 + se2);
            Se1 = se;
            Se2 = se;
            var t = 0.5 * (t1 + t2);
            T1 = t;
            T2 = t;
        }
        else
        {
            Se1 = se1;
            Se2 = se2;
            T1 = t1;
            T2 = t2;
        }

        // Half of each side's t·s; for example t = 10 and s = 800 on both sides give
        // 0.5·16000 = 8000.
        EffectiveArea = 0.5 * (T1 * Se1 + T2 * Se2);
    }

    public double EffectiveArea { get; }
    public double Se1 { get; }
    public double Se2 { get; }
    public double T1 { get; }
    public double T2 { get; }
}
