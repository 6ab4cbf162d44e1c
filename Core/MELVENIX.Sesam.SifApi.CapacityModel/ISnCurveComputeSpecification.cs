namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// The segments of an S-N curve in the form the damage computation uses: log10 of the
    /// intercept and the slope of each segment, the stress ranges where the segments meet, and the
    /// cut-off stress range below which cycles add no damage.
    /// </summary>
    public interface ISnCurveComputeSpecification
    {
        double CLogA0 { get; }
        double CLogA1 { get; }
        double CLogA2 { get; }
        double Cm0 { get; }
        double Cm1 { get; }
        double Cm2 { get; }
        double CS0 { get; }
        double CS1 { get; }
        double CutOffStress { get; }
    }
}
