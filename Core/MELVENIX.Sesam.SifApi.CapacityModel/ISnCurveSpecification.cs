namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// One S-N curve of the library: its institution and name, its type (the number of segments,
    /// 1 to 3) and its thickness correction (reference thickness, cut-off thickness, exponent).
    /// </summary>
    public interface ISnCurveSpecification
    {
        string Institution { get; }
        string Name { get; }
        int SnCurveType { get; }
        double TheReferenceThickness { get; }
        double TheCutOffThickness { get; }
        double TheThicknessCorrectionExponent { get; }
    }
}
