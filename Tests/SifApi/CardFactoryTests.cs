using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using Xunit;

namespace Tests.SifApi;

/// <summary>Card round trips through the card factories of the data types.</summary>
public class CardFactoryTests
{
    public static TheoryData<string, double[]> LoadCards => new()
    {
        // Node load, complex: NFIELD LLC LOTYP COMPLX - NODENO NDOF RLOAD(6) ILOAD(6)
        { "bnload", [19, 3, 0, 1, 0, 12, 6, 1, 2, 3, 4, 5, 6, -1, -2, -3, -4, -5, -6] },
        // Prescribed node displacement, real
        { "BNDISPL", [13, 3, 1, 0, 0, 12, 6, 0.1, 0.2, 0.3, 0, 0, 0] },
        // Element line load: ... LAYER ELNO NDOF INTNO LINE SIDE RLOAD(3)
        { "BELLO2", [13, 2, 1, 0, 0, 7, 3, 0, 2, 1, 10, 20, 30] },
        // Element surface load: ... LAYER ELNO NDOF INTNO SIDE RLOAD(4)
        { "BEUSLO", [13, 2, 1, 0, 0, 7, 4, 0, 1, 5, 5, 5, 5] },
        // Gravity: NFIELD LLC MODELNODE - OPT GX GY GZ
        { "BGRAV", [8, 1, 0, 0, 0, 0, 0, -9.81] },
    };

    [Theory]
    [MemberData(nameof(LoadCards))]
    public void LoadCardsRoundTripThroughTheFactory(string name, double[] lfData)
    {
        LoadCard card = BLoadFactory.GetLoadCard(name);
        card.Initialize(lfData);

        Assert.Equal(lfData, card.GetLfData());
        Assert.Equal((int)lfData[1], card.Llc);
    }

    [Fact]
    public void UnknownCardNamesGiveNoCard()
    {
        Assert.Null(BLoadFactory.GetLoadCard("GNODE"));
        Assert.Null(ResultValuesFactory.GetResultValueCard("BNLOAD"));
    }

    public static TheoryData<string, double[]> ResultValueCards => new()
    {
        // Fatigue damage: NFIELD IRES IIELNO IERES IRNO IFATYP IELTYP NPOS NPARAM, the parameters
        // (IPARAM PARAM), then each position (IPOS INAME IJOINT NHOTS and NHOTS times IHOTSPOT
        // DAMAGE CYCLES).
        { "RVFATDAM", [21, 1, 4, 1, 1, 2, 24, 1, 1, 7, 0.5, 1, 3, 0, 2, 1, 0.01, 1e6, 2, 0.02, 2e6] },
        // Element nodal forces: NFIELD IRES IIELNO IRTRANS IRELNF and the forces.
        { "RVELNFOR", [9, 1, 4, 0, 2, 1, 2, 3, 4] },
        // Sum of loads: NFIELD IRES IRLOAD and six components.
        { "RSUMLOAD", [9, 1, 1, 10, 20, 30, 40, 50, 60] },
    };

    [Theory]
    [MemberData(nameof(ResultValueCards))]
    public void ResultValueCardsRoundTrip(string name, double[] lfData)
    {
        RvValuesBase card = ResultValuesFactory.GetResultValueCard(name);
        card.Initialize(lfData);

        Assert.Equal(lfData, card.GetLfData());
        Assert.Equal((int)lfData[1], card.Ires);
    }

    [Fact]
    public void ResultValueCardsRoundTripThroughTheFactory()
    {
        // Nodal displacements, complex: NFIELD IRES IINOD IRDVA ITRANS, then real and imaginary
        // part of each of the six components in turn.
        double[] rvnoddis = [17, 1, 5, 2, 0, 1, -1, 2, -2, 3, -3, 4, -4, 5, -5, 6, -6];
        var displacements = (RvNodalValuesBase)ResultValuesFactory.GetResultValueCard("rvnoddis");
        displacements.SetComplex(1);
        displacements.Initialize(rvnoddis);
        Assert.Equal(rvnoddis, displacements.GetLfData());
        Assert.Equal([1.0, 2, 3, 4, 5, 6], displacements.Real);
        Assert.Equal([-1.0, -2, -3, -4, -5, -6], displacements.Imag);

        // Element stresses in two result points with three components each.
        double[] rvstress = [11, 1, 7, 3, 4, 10, 11, 12, 20, 21, 22];
        var stress = (RvElementResults)ResultValuesFactory.GetResultValueCard("RVSTRESS");
        Assert.IsType<Rvstress>(stress);
        stress.Nsp = 2;
        stress.Lenrec = 3;
        stress.Initialize(rvstress);
        Assert.Equal(rvstress, stress.GetLfData());
        Assert.Equal([20.0, 21, 22], stress.Real[1]);
        Assert.Equal(4, ((Rvstress)stress).Irstrs);
    }

    [Fact]
    public void ElementResultsMissingValuesAreRejected()
    {
        var stress = (RvElementResults)ResultValuesFactory.GetResultValueCard("RVSTRESS");
        stress.Nsp = 2;
        stress.Lenrec = 3;
        Assert.Throws<InvalidOperationException>(() => stress.Initialize([8, 1, 7, 3, 4, 10, 11, 12]));
    }

    [Fact]
    public void NodalCardsAreReadThroughTheirFactories()
    {
        // GCOORD: NFIELD NODENO X Y Z
        INodalCoordinates coordinates = NodalCoordinatesFactory.Create([5, 12, 1.5, -2, 3]);
        Assert.Equal((12, 1.5, -2.0, 3.0), (coordinates.NodeNumber, coordinates.X, coordinates.Y, coordinates.Z));
        Assert.Equal([5, 12, 1.5, -2, 3], ((Card)coordinates).GetLfData());

        // The same card without its field count is SIF data.
        INodalCoordinates sif = NodalCoordinatesFactory.Create([12, 1.5, -2, 3]);
        Assert.Equal(coordinates.X, sif.X);
    }

    [Fact]
    public void ElementCardsAreReadThroughTheirFactories()
    {
        // GELMNT1 of a 4-node shell (ELTYP 24): NFIELD ELNOX ELNO ELTYP ELTYAD NODIN(4)
        double[] gelmnt1 = [9, 101, 1, 24, 0, 11, 12, 13, 14];
        // GELREF1: NFIELD ELNO MATNO ADDNO INTNO MINTNO STRANO STRENO STREPONO GEONO FIXNO ECCNO TRANSNO,
        // with one eccentricity per node (ECCNO -1).
        double[] gelref1 = [17, 1, 3, 0, 0, 0, 0, 0, 0, 2, 0, -1, 0, 5, 6, 7, 8];

        ISifMetaElementData element = SifMetaElementDataFactory.Create(gelmnt1, gelref1);

        Assert.Equal((1, 101, CoreDefinitions.SesamFiniteElementType.FQUS, 4), (element.ElementNumber, element.ExternalElementNumber, element.SesamFiniteElementType, element.NumberOfNodes));
        Assert.Equal([11, 12, 13, 14], element.ElementNodes);
        Assert.Equal(3, element.MaterialNumber);
        Assert.Equal([2], element.GeometryNumbers);
        Assert.Equal([5, 6, 7, 8], element.EccentricityNumbers);
        Assert.Equal(gelref1, ((Card)ReferenceToElementDataFactory.Create(24, 4, gelref1)).GetLfData());
    }

    [Fact]
    public void CornerCheckPointsOfQuadrilateralShellsFollowTheCornerNodes()
    {
        // Corner check point n sits at corner node n, counter-clockwise round the element.
        foreach (var type in new[] { CoreDefinitions.SesamFiniteElementType.FQUS, CoreDefinitions.SesamFiniteElementType.SCQS })
        {
            var corners = FatigueCheckPointElementCheckPoints.GetCheckPoints(type, CoreDefinitions.SesamFatigueElementCheck.CORNER).stressResultPointLayers[0].ResultPoints;
            Assert.Equal(CoreDefinitions.GetNodalPointUnitDomainCornerNodeCoordinates(type).Select(p => (p.X, p.Y)), corners.Select(p => (p.X, p.Y)));
        }
    }

    [Fact]
    public void ResultPointsKeepTheirCoordinatesThroughAnUpdate()
    {
        // RDPOINTS of a beam: NFIELD IRPALT IIELNO ICOREF IELTYP NRP IJKDIM NRPTRA NLAY, then IRP X Y Z
        // per point. IJKDIM 2 has no J or K points.
        var rdpoints = new Rdpoints([17, 1, 4, 1, 15, 2, 2, 0, 0, 1, 0, 0, 0, 2, 1, 0, 0]);
        Assert.Equal(1.0, rdpoints.ResultPointGlobalCoordinates(2).X);

        rdpoints.UpdateCoordinates(1, [3, 0, 0]);
        rdpoints.Update();

        Assert.Equal([17, 1, 4, 1, 15, 2, 2, 0, 0, 1, 0, 0, 0, 2, 3, 0, 0], rdpoints.GetLfData());
        Assert.Equal(3.0, rdpoints.ResultPointGlobalCoordinates(2).X);
    }

    [Fact]
    public void PrincipalStressesSkipResultPointsWithoutValues()
    {
        // PVSTRESS: NFIELD IRES ICHKPT ICOMPL NRESPT NSTRCMP IDIROPT TIME, then IRP and the stress per
        // point, then the direction vectors.
        var pvstress = new Pvstress(1, 7, 0, [(1, [100, 1, 0, 0]), (2, []), (3, [200, 0, 1, 0])]);

        Assert.Equal([18, 1, 7, 0, 2, 1, 1, 0, 1, 100, 3, 200, 1, 0, 0, 0, 1, 0], pvstress.GetLfData());
    }
}
