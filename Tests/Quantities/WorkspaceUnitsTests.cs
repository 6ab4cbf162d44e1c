/*
 * Checks four things. The Workspace's LengthUnit setting reaches parsing and formatting through
 * its unit provider. The ScriptingService combines quantities of different kinds into the matching
 * product or quotient type. The Multiply factories build product quantities. An unknown unit
 * symbol leaves the display unit unchanged.
 */
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.Quantities;
using QuantityTypes;
using Xunit;

namespace Tests.Quantities;

// The workspace installs its unit provider as the process-wide default, so the tests that read that
// default run one after another.
[Collection("UnitProvider.Default")]
public class WorkspaceUnitsTests
{
    [Fact]
    public void WorkspaceLengthUnitDrivesParsingAndFormattingOfLengths()
    {
        var workspace = new Workspace();
        var units = workspace.GetUnitProvider();

        // Setting "mm" changes the display unit reported for Length and the unit ToString uses,
        // while parsed values are still held in metres: 2500 mm gives 2.5.
        workspace.LengthUnit = "mm";

        Assert.Equal("mm", workspace.GetDisplayUnit(typeof(Length)));
        Assert.Equal(2.5, Length.Parse("2500 mm", units).Value, 12);
        Assert.Equal(0.3048, Length.Parse("1 ft", units).Value, 12);
        Assert.Equal("1500 mm", new Length(1.5).ToString(null, units));
        // 1000 kN*m gives 1e6 in base units. 1 slug*ft^2 is about 14.594 kg × 0.092903 m², which
        // is about 1.35582.
        Assert.Equal(1e6, Torque.Parse("1000 kN*m", units).Value, 6);
        Assert.Equal(1.3558179, MassMomentOfInertia.Parse("1 slug*ft^2", units).Value, 6);
    }

    [Fact]
    public void ScriptsMultiplyDivideAndRaiseQuantitiesOfDifferentKinds()
    {
        // The scripting service takes its own QuantityProvider rather than a workspace's unit
        // provider.
        var scripting = new ScriptingService(new QuantityProvider());

        // 2 kN × 3 m gives a Torque of 6000 in base units, and Equal compares the typed quantity
        // rather than a bare number.
        Assert.Equal(new Torque(6000), scripting.Execute("var F = 2 kN; var arm = 3 m; F * arm"));
        Assert.Equal(new Area(4), scripting.Execute("4 m^2"));
        // No unit "kN*m" is registered, so the units side by side are multiplied.
        Assert.Equal(new Torque(5000), scripting.Execute("5 kN m"));

        // Products in the other order, and the quotients that undo them.
        Assert.Equal(new Volume(10), scripting.Execute("(2.5 m) * (4 m^2)"));
        Assert.Equal(new Length(2), scripting.Execute("4 m^2 / (2 m)"));
        Assert.Equal(new Force(2000), scripting.Execute("(6 kN m) / (3 m)"));
        Assert.Equal(new Length(3), scripting.Execute("(6 kN m) / (2 kN)"));
        Assert.Equal(new Area(5), scripting.Execute("(10 m^3) / (2 m)"));
        Assert.Equal(new Length(2.5), scripting.Execute("(10 m^3) / (4 m^2)"));
        // dpi times a length gives a plain number: 96 per inch over 12 inches is 1152, which is
        // read back as a double.
        Assert.Equal(1152.0, (double)scripting.Execute("(96 dpi) * (1 ft)"), 9);
    }

    [Fact]
    public void ProductQuantitiesAreMadeFromTheirFactors()
    {
        var units = new Workspace().GetUnitProvider();

        Assert.Equal(MassLength.Parse("6 kg*m", units), MassLength.Multiply(new Mass(2), new Length(3)));
        // LengthSquaredTime.Multiply squares its length: 3² × 2 = 18, the same value as parsing
        // "18 m^2*s".
        Assert.Equal(LengthSquaredTime.Parse("18 m^2*s", units), LengthSquaredTime.Multiply(new Length(3), new Time(2)));
    }

    [Fact]
    public void UnknownUnitSymbolIsRefusedAndKeepsTheDisplayUnit()
    {
        var workspace = new Workspace();

        // "furlong" is not a known symbol. The setter leaves the display unit at m rather than
        // throwing, and parsing that symbol raises FormatException.
        workspace.LengthUnit = "furlong";

        Assert.Equal("m", workspace.GetDisplayUnit(typeof(Length)));
        Assert.Throws<FormatException>(() => Length.Parse("3 furlong", workspace.GetUnitProvider()));
    }
}
