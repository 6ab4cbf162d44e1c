using MELVENIX.Sesam.Sif.FiniteElement.Base;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace Tests.FiniteElement;

public class MaterialTests
{
    [Fact]
    public void OrthotropicMaterialTurnedAQuarterTurnSwapsItsStiffnesses()
    {
        // Stiff direction (D11 = 100) along the material axis Q, which points along global y.
        var morsmel = new Morsmel();
        morsmel.InitializeSif([1, 0, 1, 0, 7850, 100, 30, 50, 0, 0, 20, 0, 0, 0, 0, 0, 0]);
        List<Gcoord> element = [new(1, 0, 0), new(2, 1, 0), new(3, 1, 1), new(4, 0, 1)];

        var d = new ElasticityMatrix(morsmel).AnIsotropicPlaneStress(out double angle, element);

        Assert.Equal(Math.PI / 2, angle, 12);
        Assert.Equal(50, d[0], 9);
        Assert.Equal(100, d[4], 9);
        Assert.Equal(30, d[1], 9);
        Assert.Equal(20, d[8], 9);
    }
}
