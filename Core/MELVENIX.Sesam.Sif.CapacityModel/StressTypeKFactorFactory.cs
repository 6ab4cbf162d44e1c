using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

public static class StressTypeKFactorFactory
{
    /// <summary>K-factors of 1.0 for every stress type (no stress concentration).</summary>
    public static IStressTypeKFactor Create()
    {
        return new StressTypeKFactor(new KFactors(), new KFactors(), new KFactors());
    }

    public static IStressTypeKFactor Create(IKFactors axialStress, IKFactors bendingStress, IKFactors shearStress)
    {
        return new StressTypeKFactor(axialStress, bendingStress, shearStress);
    }
}

/// <summary>The k-factors of the axial, bending and shear stress of a check point.</summary>
public class StressTypeKFactor(IKFactors axialStress, IKFactors bendingStress, IKFactors shearStress) : IStressTypeKFactor
{
    public IKFactors AxialStress { get; } = axialStress;
    public IKFactors BendingStress { get; } = bendingStress;
    public IKFactors ShearStress { get; } = shearStress;
}
