using MELVENIX.Sesam.Sif.FiniteElement;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace Tests.FiniteElement;

/// <summary>
/// A two-node beam (SIF type BEAS) as the engine's model listener hands it on: section and orientation
/// records in their card layout, the element from the element factory, stresses from nodal displacements.
/// </summary>
public class BeamElementTests
{
    private const double E = 2.1e11, Nu = 0.3, Area = 0.01;

    [Fact]
    public void StretchedBeamCarriesTheAxialStressOfItsStrain()
    {
        // GBEAMG with its leading field count: geono, comp, area, Ix, Iy, Iz, ...; GUNIVEC: local z along global Z.
        double[] gbeamg = [20, 1, 0, Area, 2e-5, 1e-5, 1e-5, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0];
        var beam = FiniteElementBeamPropertiesFactory.Create([NodalSectionFactory.Create(gbeamg)],
            [NodalBeamOrientationFactory.Create([5, 1, 0, 0, 1])], [], 0.16);
        var nodes = new List<Point> { new(1, 0, 0, 0), new(2, 2, 0, 0) };
        var element = SesamCoreElementFactory.CreateSpecific(SesamFiniteElementType.BEAS, nodes, [], beam, SesamCoreContext.Sestra);
        var material = SesamCoreMaterialFactory<IIsotropicMaterial>.Create(SesamFiniteElementType.BEAS, [1, E, Nu, 7850, 0, 1.2e-5]);
        var computer = SesamCoreElementStressComputerFactory.Create(element, material);

        const double strain = 5e-4;
        var displacements = nodes.Select(n => NodeResultFactory.CreateDisplacement(SifIndexFactory.Create(n.Id), [strain * n.X, 0, 0, 0, 0, 0])).ToList();
        var stresses = computer.ResultPointStresses([new Point(-1, 0, 0), new Point(0, 0, 0), new Point(1, 0, 0)], displacements);

        Assert.Equal(3, stresses.Count);
        Assert.All(stresses, s => Assert.Equal(E * strain, s.StressReal[0], 1.0));
    }
}
