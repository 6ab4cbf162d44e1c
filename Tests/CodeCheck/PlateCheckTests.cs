using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Plates;
using MELVENIX.Sesam.CodeCheck.Plates.GirderChecks;
using MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks;
using MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.Criteria;
using MELVENIX.Sesam.CodeCheck.Plates.StiffenerGirderLocalBuckling;
using MELVENIX.Sesam.CodeCheck.Plates.UnstiffenedPlate;
using SectionType = MELVENIX.Sesam.Sif.Json.SectionType;

namespace Tests.CodeCheck;

/// <summary>
/// 140's plate code checks run through 160's rule framework: a plate field between stiffeners in
/// buckling, and the stiffener's characteristic buckling strength, on hand-computed cases.
/// </summary>
public class PlateCheckTests
{
    private static UnstiffenedPlateModel Plate(double width, double thickness) => new()
    {
        PlateWidth = width,
        PlateLength = 2.4,
        Thickness = thickness,
        Material = new Material(2.1e11, 355e6, 0.3),
        CapacityModelId = "P1",
    };

    [Fact]
    public void UnstiffenedPlateUnderUniformLongitudinalCompression_GivesItsBucklingUtilisation()
    {
        // b/t 80: λp = 0.525·80·√(355/210000) = 1.7268, Cx = (λp − 0.22)/λp² = 0.5053,
        // fxRd = Cx·fy/1.15 = 155.99 MPa, so 100 MPa uses 0.641 of it.
        var loads = new LoadsUnstiffenedPlate(100e6, 100e6, 0, 0, 0, 0);
        var result = new UnstiffenedPlateCheck().Check(new EvaluationContext<UnstiffenedPlateModel, LoadsUnstiffenedPlate>(Plate(0.8, 0.01), loads));

        var criterion = Assert.Single(result.CriteriaResults!);
        Assert.Equal("RP-C201, Section 4.2", criterion.Reference);
        Assert.Equal(0.64107, criterion.UsageFactor, 4);
        Assert.True(result.IsSatisfied);

        var overloaded = new UnstiffenedPlateCheck().Check(new EvaluationContext<UnstiffenedPlateModel, LoadsUnstiffenedPlate>(Plate(0.8, 0.01), new LoadsUnstiffenedPlate(170e6, 170e6, 0, 0, 0, 0)));
        Assert.False(overloaded.IsSatisfied);

        // The same stresses set through the properties are still uniform compression.
        var setLater = new UnstiffenedPlateCheck().Check(new EvaluationContext<UnstiffenedPlateModel, LoadsUnstiffenedPlate>(Plate(0.8, 0.01), new LoadsUnstiffenedPlate { SigmaX1Sd = 100e6, SigmaX2Sd = 100e6 }));
        Assert.Equal("RP-C201, Section 4.2", Assert.Single(setLater.CriteriaResults!).Reference);
    }

    [Fact]
    public void UnstiffenedPlateUnderVaryingTransverseStress_TakesAtLeast075OfThePeak()
    {
        // Edges -100 and 100 MPa over l = 2.4, a = min(0.4, 0.6): the stress at l - a is 66.7 MPa,
        // below 0.75 * 100, so the design stress is 75 MPa.
        var loads = new LoadsUnstiffenedPlate(0, 0, -100e6, 100e6, 0, 0);
        var result = new UnstiffenedPlateCheck().Check(new EvaluationContext<UnstiffenedPlateModel, LoadsUnstiffenedPlate>(Plate(0.8, 0.01), loads));

        var criterion = Assert.Single(result.CriteriaResults!);
        Assert.Equal("RP-C201, Section 4.8", criterion.Reference);
        Assert.Equal(75e6, criterion.Value, 0);
    }

    [Fact]
    public void LaterallyLoadedPlate_CornerBeyondYieldGoverns()
    {
        // Corners 3 and 4 carry 400 > fy = 355 N/mm2 and have no capacity left; corners 1 and 2
        // alone would use 0.05 / 0.205 = 0.24.
        var model = new StiffenerCheckModel
        {
            PlateGeometry = new CapacityModelPlateGeometry(800, 800, 10, 10),
            StiffenerLength = 3200,
            Material = new Material(2.1e5, 355, 0.3),
        };
        var loads = new StiffenerLoads { SigmaXSd = [400, 0], Psd = 0.05 };
        double usage = new LateralLoadedPlateCriterionSubCriterion1().Formula(new EvaluationContext<StiffenerCheckModel, StiffenerLoads>(model, loads));

        Assert.True(usage > 1);
    }

    [Fact]
    public void LaterallyLoadedPlateField_PointBeyondYieldFailsTheYieldCheck()
    {
        // Point 1 at 400 MPa is beyond fy = 355 MPa and has no capacity left; point 2 alone would pass.
        var stresses = new List<PointPlateStress> { new(1, 400e6, 0, 0, 0.05e6), new(2, 100e6, 0, 0, 0.05e6) };
        var result = new UnstiffenedPlateYieldCheck().Check(new EvaluationContext<UnstiffenedPlateModel, LoadUnstiffenedPlateYield>(Plate(0.8, 0.01), new LoadUnstiffenedPlateYield([], stresses)));

        Assert.False(result.IsSatisfied);
    }

    [Fact]
    public void StockyPlateField_HasNoBucklingCriterion()
    {
        // b/t 30 is below 42ε = 34.2 for fy 355 MPa: the plate cannot buckle before it yields.
        var loads = new LoadsUnstiffenedPlate(100e6, 100e6, 0, 0, 0, 0);
        var result = new UnstiffenedPlateCheck().Check(new EvaluationContext<UnstiffenedPlateModel, LoadsUnstiffenedPlate>(Plate(0.3, 0.01), loads));

        Assert.Null(result.CriteriaResults);
        Assert.False(result.Checked);
    }

    [Fact]
    public void StiffenerCharacteristicBucklingStrength_FollowsTheColumnCurve()
    {
        // fE = π²E(ie/lk)² = 575.73, λ̄ = √(355/fE) = 0.7852, μ = (0.34 + 0.08·100/50)(λ̄ − 0.2),
        // fk = fr (1 + μ + λ̄² − √((1 + μ + λ̄²)² − 4λ̄²)) / 2λ̄² = 237.07 N/mm².
        double fk = StiffenerCharacteristicBucklingStrength.ComputeLambdaAndFk(2.1e5, 355, 50, 100, 3000, out var barLambda);
        Assert.Equal(0.78525, barLambda, 4);
        Assert.Equal(237.067, fk, 2);

        // A short column (λ̄ ≤ 0.2) keeps the full strength.
        Assert.Equal(355, StiffenerCharacteristicBucklingStrength.ComputeLambdaAndFk(2.1e5, 355, 50, 100, 500, out barLambda));
        Assert.True(barLambda <= 0.2);
    }

    [Fact]
    public void ContinuousStiffenerCheck_WithBothEndsSniped_PassesWithZeroUsageForItsEntity()
    {
        var model = new StiffenerCheckModel
        {
            FirstCrossSectionSupportType = StiffenerCheckModel.StiffenerBoundaryConditionOption.Sniped,
            ThirdCrossSectionSupportType = StiffenerCheckModel.StiffenerBoundaryConditionOption.Sniped,
            EntityReference = "Stiffener 7",
        };
        var result = new ContinuousStiffenerCheckCriterion().Check(new EvaluationContext<StiffenerCheckModel, StiffenerLoads>(model, new StiffenerLoads()));

        Assert.True(result.IsSatisfied);
        Assert.Equal(0, result.UsageFactor);
        Assert.Equal("Stiffener 7", result.EntityReference);
    }

    [Theory]
    [InlineData(SectionType.Rolled, true)]
    [InlineData(SectionType.Welded, false)]
    public void GirderFlangeOutstand_IsLimitedBy15EpsilonRolledAnd14EpsilonWelded(SectionType fabrication, bool flangeHolds)
    {
        // ε = √(235/355) = 0.8136, tf 10: the outstand limit is 122.0 rolled and 113.9 welded; c is 120.
        var model = new StiffenerGirderModel
        {
            SectionType = fabrication, Tf = 10, C = 120, Tw = 10, Hw = 300,
            Material = new Material(2.1e5, 355, 0.3), CapacityModelId = "G1",
        };
        var result = new StiffenerGirderCheckGeometric().Check(new EvaluationContext<StiffenerGirderModel>(model));

        Assert.Equal(2, result.CriteriaResults!.Length);
        var flange = result.CriteriaResults[0];
        Assert.Equal("Equation 8.1", flange.Reference);
        Assert.Equal(flangeHolds, flange.IsSatisfied);
        Assert.Equal(flangeHolds, result.IsSatisfied);
        Assert.True(result.CriteriaResults[1].IsSatisfied); // web: 300 ≤ 42·10·ε = 341.7
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void GirderBeamColumnCheckThatFails_ReportsItsFailingCriterionForEitherSide(bool girderSide)
    {
        // N/NkRd = 100/50 = 2 alone exceeds the limit on either side; no pressure, no shear.
        var model = new GirderResistanceParameterModel
        {
            CheckGirderSide = girderSide, CheckPlateSide = !girderSide, CapacityModelId = "G1",
            NkGRd = 50, NkpRd = 50, NRd = 1000, MGRd = 1, MG2Rd = 1, MpRd = 1,
        };
        var loads = new GirderLoads { NySd = 100, NE = 1000, qSdAction = DesignLateralPressure.Zero };
        var result = new GirderBeamColumnSimplySupportedCheck().Check(new EvaluationContext<GirderResistanceParameterModel, GirderLoads>(model, loads));

        Assert.True(result.Checked);
        Assert.False(result.IsSatisfied);
        Assert.Equal("GirderBeamColumnSimplySupportedCheck", result.RuleId);
        Assert.True(Assert.Single(result.CriteriaResults!).UsageFactor >= 2);
    }

    [Fact]
    public void OldIndependentCrossSectionParameters_KeepTheSectionTypeTheyWereComputedFor()
    {
        // An L profile 200 x 10 web with a 100 x 15 flange on 10 mm plates.
        var general = new MELVENIX.Sesam.SifApi.DataTypes.SectionGeneralProperties { Area = 3500, Ix = 1e5, Iz = 1e7, Sharz = 2000 };
        var parameters = CrossSectionCalculations.IndependentCrossSectionPropertiesCalculationsOld(10, 10, 300, 300,
            MELVENIX.Sesam.Sif.Json.EntSectionTypes.L, 200, 10, 15, 100, 45, general, 90);

        Assert.Equal(MELVENIX.Sesam.Sif.Json.EntSectionTypes.L, parameters.CrossSectionType);
    }

    [Fact]
    public void OldIndependentCrossSectionParameters_CombineThePlatesWithTheFlangeAreaTheyReturn()
    {
        // A general area of 4000 leaves 2000 beside the 200 x 10 web as flange, not the 100 x 15 = 1500 that b and tf give.
        var general = new MELVENIX.Sesam.SifApi.DataTypes.SectionGeneralProperties { Area = 4000, Ix = 1e5, Iz = 1e7, Sharz = 2000 };
        var parameters = CrossSectionCalculations.IndependentCrossSectionPropertiesCalculationsOld(10, 10, 300, 300,
            MELVENIX.Sesam.Sif.Json.EntSectionTypes.L, 200, 10, 15, 100, 45, general, 90);

        Assert.Equal(2000, parameters.AreaFlange);
        Assert.Equal(3000 + 4000, parameters.AreaCombinedCrossSection);
    }

    [Fact]
    public void TSectionWithOnlyATopFlange_IsComputedWithThatFlange()
    {
        // A 300 mm T with a 100 x 15 top flange and no bottom flange (thickness and width 0).
        var section = new MELVENIX.Sesam.Sif.Json.SectionParametersIndependent
        {
            Height = 300, WebThickness = 10, FlangeThicknessTop = 15, FlangeWidthTop = 100, FlangeThicknessBottom = 0, FlangeWidthBottom = 0,
        };
        var general = new MELVENIX.Sesam.SifApi.DataTypes.SectionGeneralProperties { Area = 4350, Ix = 1e5, Iz = 1e7, Sharz = 2000 };
        var parameters = CrossSectionCalculations.IndependentCrossSectionPropertiesCalculationsFromJsonRepresentationOld(section, general,
            MELVENIX.Sesam.Sif.Json.EntSectionTypes.IorH, 10, 10, 300, 300);

        Assert.Equal(15, parameters.FlangeThickness);
        Assert.Equal(100, parameters.FlangeWidth);
    }
}
