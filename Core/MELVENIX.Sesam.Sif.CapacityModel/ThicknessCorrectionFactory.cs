using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

public static class ThicknessCorrectionFactory
{
    public static ThicknessCorrection Create(IThicknessCorrectionData thicknessCorrectionData)
    {
        return new ThicknessCorrection(thicknessCorrectionData);
    }
}

/// <summary>
/// The thickness effect on the stress range: (t / t_ref)^k for t above the reference thickness,
/// with t taken no larger than the cut-off thickness when one is given, else 1.
/// </summary>
public class ThicknessCorrection
{
    private readonly IThicknessCorrectionData _data;

    public ThicknessCorrection(IThicknessCorrectionData thicknessCorrectionData)
    {
        _data = thicknessCorrectionData;
    }

    public double Factor(double thickness)
    {
        if (_data.t_ref <= 0.0 || _data.t_exp == 0.0)
            return 1.0;
        double t = _data.t_cut > _data.t_ref ? Math.Min(thickness, _data.t_cut) : thickness;
        return t > _data.t_ref ? Math.Pow(t / _data.t_ref, _data.t_exp) : 1.0;
    }

    /// <summary>Writes the factor of each thickness into the same index of <paramref name="factors"/>.</summary>
    public void SetTheThicknessCorrectionFactors(double[] factors, List<double> thicknesses)
    {
        for (int i = 0; i < factors.Length; i++)
            factors[i] = Factor(thicknesses[i]);
    }
}
