using MELVENIX.Sesam.Sif.Ellib.Cpp;
using MELVENIX.Sesam.Sif.Ellib.Hub;

namespace Tests.FiniteElement;

public class EllibBeamTests
{
    private static double[] Forces(double[] displacements, double[] positions)
    {
        using var section = new Section { Area = 0.01, MomentOfInertiaY = 1e-5, MomentOfInertiaZ = 1e-5, StVenantTorsionConstant = 2e-5 };
        using var material = new Material { YoungsModulus = 2e11, PoissonRatio = 0.3 };
        double[] zero = [0.0, 0.0];
        // A 2 m beam along global X, local z towards global Z.
        return BeasDotNet.Beas32Hub(section, material, [0.0, 2.0], [0.0, 0.0], [0.0, 0.0], zero, zero, zero,
            [0.0, 0.0], [0.0, 0.0], [1.0, 1.0], displacements, positions);
    }

    [Fact]
    public void StretchedBeamCarriesEaTimesStrainAlongItsLength()
    {
        var displacements = new double[12];
        displacements[6] = 1e-3;

        var forces = Forces(displacements, [0.0, 0.5, 1.0]);

        // N = E A du / L = 2e11 * 0.01 * 1e-3 / 2, the same at every position.
        Assert.Equal(18, forces.Length);
        Assert.Equal(1e6, forces[0], 3);
        Assert.Equal(1e6, forces[12], 3);
        Assert.Equal(0.0, forces[1], 6);
    }

    [Fact]
    public void EndDeflectionWithoutRotationGivesAntisymmetricBendingMoments()
    {
        var displacements = new double[12];
        displacements[8] = 1e-3;

        var forces = Forces(displacements, [0.0, 0.5, 1.0]);

        // End moments 6 E I d / L^2 = 3000 with opposite signs, zero at mid-span; the shear 12 E I d / L^3.
        Assert.Equal(3000.0, Math.Abs(forces[4]), 6);
        Assert.Equal(0.0, forces[10], 6);
        Assert.Equal(-forces[4], forces[16], 6);
        Assert.Equal(3000.0, Math.Abs(forces[2]), 6);
    }

    [Fact]
    public void BeamAxesNeedTwoDistinctEndsAndAnOffAxisReferencePoint()
    {
        var axes = Dcos30.ComputeDirectionCosines([0, 2, 0], [0, 0, 0], [0, 0, 1]);
        // Local x along global X, local y = z-reference x local x, local z completes the frame.
        Assert.Equal([1, 0, 0, 0, 1, 0, 0, 0, 1], axes.Select(v => Math.Round(v, 12) + 0.0));

        Assert.Throws<InvalidOperationException>(() => Dcos30.ComputeDirectionCosines([1, 1, 0], [0, 0, 0], [0, 0, 1]));
        Assert.Throws<InvalidOperationException>(() => Dcos30.ComputeDirectionCosines([0, 1, 2], [0, 0, 0], [0, 0, 0]));
    }
}
