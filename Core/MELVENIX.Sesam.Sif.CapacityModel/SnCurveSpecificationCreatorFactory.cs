using System.Globalization;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

public static class SnCurveSpecificationCreatorFactory
{
    /// <summary>
    /// Reads an S-N curve specification file (see EngineDefinedSnCurves.txt) and builds its curves
    /// in the unit system of <paramref name="unitAdapter"/>.
    /// </summary>
    public static ISnCurveSpecificationCreator Create(Stream snCurveData, IUnitAdapter unitAdapter)
    {
        return new SnCurveSpecificationCreator(SnCurvePreparatorFactory.Create(snCurveData), unitAdapter);
    }
}

/// <summary>
/// Turns the curve lines of a specification file into curve specifications. A curve named
/// "Institution-Name" (split at the first hyphen) is filed under its institution; the first curve
/// of a name is kept.
/// </summary>
public class SnCurveSpecificationCreator : ISnCurveSpecificationCreator
{
    public SnCurveSpecificationCreator(List<ISnCurveSpecificationStringCreator> snCurveLines, IUnitAdapter unitAdapter)
    {
        SnCurveSpecificationsSorted = new SortedDictionary<string, SortedDictionary<string, ISnCurveSpecification>>();
        foreach (var line in snCurveLines)
        {
            var parts = line.SnCurveName.Split('-', 2);
            if (parts.Length != 2 || parts[0].Trim().Length == 0 || parts[1].Trim().Length == 0)
                throw new ApplicationException("SnCurveSpecificationCreator -- S-N curve name must be Institution-Name: " + line.SnCurveName);
            var values = line.SnCurveValues.Select(v => double.Parse(v, NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray();
            var specification = new SnCurveSpecification(parts[0].Trim(), parts[1].Trim(), values, unitAdapter);
            if (!SnCurveSpecificationsSorted.TryGetValue(specification.Institution, out var curves))
            {
                curves = new SortedDictionary<string, ISnCurveSpecification>();
                SnCurveSpecificationsSorted.Add(specification.Institution, curves);
            }
            curves.TryAdd(specification.Name, specification);
        }
    }

    public SortedDictionary<string, SortedDictionary<string, ISnCurveSpecification>> SnCurveSpecificationsSorted { get; }
}

/// <summary>
/// An S-N curve N = a·S^-m with up to three segments, read from the 15 values of a specification
/// line (stress in MPa, thickness in mm):
/// 1 m1, 2 log a1, 3 m2, 4 log a2, 5 m3, 6 log a3 (NaN where the curve has fewer segments),
/// 7 fatigue limit: the stress range below which cycles add no damage (0 = none),
/// 8 reference thickness, 9 cut-off thickness (the largest thickness corrected for; 0 = none),
/// 10 thickness exponent k; values 11-15 are not read.
/// The segments meet where their lines cross; every value is converted to the calculation units.
/// </summary>
public class SnCurveSpecification : ISnCurveSpecification, ISnCurveComputeSpecification
{
    public SnCurveSpecification(string institution, string name, double[] values, IUnitAdapter unitAdapter)
    {
        Institution = institution;
        Name = name;
        if (values.Length < 10 || double.IsNaN(values[0]) || double.IsNaN(values[1]))
            throw new ApplicationException("SnCurveSpecification -- S-N curve " + institution + "-" + name + " needs at least m1 and log a1");
        // Stress in the calculation units is c times the stress in MPa, so log a grows by m log c.
        double logC = Math.Log10(unitAdapter.ConvertStress(new QuantityTypes.Stress_(1.0e6)));
        double Thickness(double mm) => unitAdapter.ConvertLength(new QuantityTypes.Length(mm * 1.0e-3));

        SnCurveType = double.IsNaN(values[2]) ? 1 : double.IsNaN(values[4]) ? 2 : 3;
        Cm0 = values[0];
        CLogA0 = values[1] + Cm0 * logC;
        if (SnCurveType >= 2)
        {
            Cm1 = values[2];
            CLogA1 = values[3] + Cm1 * logC;
            CS0 = Math.Pow(10.0, (CLogA0 - CLogA1) / (Cm0 - Cm1));
        }
        if (SnCurveType == 3)
        {
            Cm2 = values[4];
            CLogA2 = values[5] + Cm2 * logC;
            CS1 = Math.Pow(10.0, (CLogA1 - CLogA2) / (Cm1 - Cm2));
        }
        CutOffStress = double.IsNaN(values[6]) ? 0.0 : values[6] * Math.Pow(10.0, logC);
        TheReferenceThickness = double.IsNaN(values[7]) ? 0.0 : Thickness(values[7]);
        TheCutOffThickness = double.IsNaN(values[8]) ? 0.0 : Thickness(values[8]);
        TheThicknessCorrectionExponent = double.IsNaN(values[9]) ? 0.0 : values[9];
    }

    public string Institution { get; }
    public string Name { get; }
    public int SnCurveType { get; }
    public double TheReferenceThickness { get; }
    public double TheCutOffThickness { get; }
    public double TheThicknessCorrectionExponent { get; }
    public double CLogA0 { get; }
    public double CLogA1 { get; }
    public double CLogA2 { get; }
    public double Cm0 { get; }
    public double Cm1 { get; }
    public double Cm2 { get; }
    public double CS0 { get; }
    public double CS1 { get; }
    public double CutOffStress { get; }
}
