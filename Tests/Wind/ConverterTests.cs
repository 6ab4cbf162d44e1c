/*
 * Covers two wind converters. A structure with one pipe beam between two nodes and results at two
 * time steps is serialised to XML, converted to a SIN file, and read back through the SIF reader
 * to count its nodes and force records. An XML file with another root is refused by the
 * converter's constructor. A BHawC channel list and data file are converted to a tab-separated
 * wind file, whose rows are checked for unit scaling and axis swapping, including a row in
 * fixed-width columns.
 */
using MELVENIX.Sesam.Sif.Decoder;
using MELVENIX.Sesam.Wind.Helpers.Core;
using StructureWithResults;
using Swr = StructureWithResults.StructureWithResults;

namespace Tests.Wind;

/// <summary>
/// The wind back end: a structure with its results (the XML the Bladed reader writes) turned
/// into a SIN results file.
/// </summary>
public class ConverterTests : IDisposable
{
    private readonly string folder = Directory.CreateTempSubdirectory("wind-convert").FullName;

    public void Dispose() => Directory.Delete(folder, true);

    /// <summary>
    /// Only Fx differs between calls: 10 and 20 at the beam ends in the first time step, 30 and 40
    /// in the second.
    /// </summary>
    private static StructureWithResultsResultsTimeStepsBeamResult Forces(double fx) => new() { Fx = fx, Fy = 1, Fz = 2, Mx = 3, My = 4, Mz = 5 };

    /// <summary>
    /// Offset keeps its defaults and the directional cosine points along X; both time steps carry
    /// results for beam 1 only.
    /// </summary>
    private static Swr TwoNodeTower() => new()
    {
        Node = new[]
        {
            new StructureWithResultsNode { NodeNumber = 1, X = 0, Y = 0, Z = 0 },
            new StructureWithResultsNode { NodeNumber = 2, X = 0, Y = 0, Z = 10 },
        },
        Beam = new[]
        {
            new StructureWithResultsBeam
            {
                BeamNumber = 1, StartNode = 1, EndNode = 2,
                Material = new StructureWithResultsBeamMaterial { Name = "Steel", Density = 7850, PoissonsRatio = 0.3, Young = 2.1e11, Yield = 3.55e8 },
                Pipe = new StructureWithResultsBeamPipe { InnerDiameter = 4.9, OuterDiameter = 5 },
                Offset = new StructureWithResultsBeamOffset(),
                DirectionalCosine = new StructureWithResultsBeamDirectionalCosine { X = 1 },
            },
        },
        Results = new StructureWithResultsResults
        {
            TimeSteps = new[]
            {
                new StructureWithResultsResultsTimeSteps { TimeStepNumber = 0, Time = 0, Beam = new[] { new StructureWithResultsResultsTimeStepsBeam { BeamNumber = 1, StartResult = Forces(10), EndResult = Forces(20) } } },
                new StructureWithResultsResultsTimeSteps { TimeStepNumber = 1, Time = 0.1, Beam = new[] { new StructureWithResultsResultsTimeStepsBeam { BeamNumber = 1, StartResult = Forces(30), EndResult = Forces(40) } } },
            },
        },
    };

    [Fact]
    public void AStructureWithResultsFileBecomesASinFileWithOneForceRecordPerBeamAndTimeStep()
    {
        var xml = Path.Combine(folder, "tower.xml");
        XmlSerialization<Swr>.Serialize(TwoNodeTower(), xml);
        var sin = Path.Combine(folder, "tower_R1.SIN");

        // Convert signals failure as a false flag with a message instead of throwing; the message
        // is shown if the assertion fails.
        var (success, message) = new MELVENIX.Sesam.Wind.StructureWithResultsToSin.Converter(xml, sin).Convert();

        Assert.True(success, message);
        // The reader gets its own subfolder to work in; CreateModel returns 0 on success.
        using var reader = SifDataReaderFactory.Create(Directory.CreateDirectory(Path.Combine(folder, "read")).FullName, sin, false);
        Assert.Equal(0, reader.CreateModel());
        // Each record type is registered with SetFirstTimeReadAll before ReadAll reads it.
        reader.SetFirstTimeReadAll("GNODE");
        Assert.Equal(2, reader.ReadAll("GNODE").Count);
        reader.SetFirstTimeReadAll("RVFORCES");
        var forces = reader.ReadAll("RVFORCES");
        // One beam times two time steps gives two RVFORCES records.
        Assert.Equal(2, forces.Count);
    }

    [Fact]
    public void AFileThatIsNoStructureWithResultsIsRefused()
    {
        var xml = Path.Combine(folder, "other.xml");
        File.WriteAllText(xml, "<Something/>");

        // An XML root other than the structure-with-results type already fails in the constructor,
        // before Convert is ever called.
        Assert.ThrowsAny<Exception>(() => new MELVENIX.Sesam.Wind.StructureWithResultsToSin.Converter(xml, Path.Combine(folder, "x.SIN")));
    }
}

/// <summary>
/// The wind back end: a BHawC time series of tower-top loads turned into a wind load file in
/// Sesam axes and units.
/// </summary>
public class BHawCToWindTests : IDisposable
{
    private readonly string folder = Directory.CreateTempSubdirectory("wind-bhawc").FullName;

    public void Dispose() => Directory.Delete(folder, true);

    [Fact]
    public void ABHawCSeriesBecomesAWindFileInNewtonAndSesamAxes()
    {
        // The channel file names each data column: time first, then three forces and three
        // moments.
        File.WriteAllLines(Path.Combine(folder, "dlc.sel"), new[]
        {
            "Channel  Variable",
            "1        Time t",
            "2        Ft_x e.1n2",
            "3        Ft_y e.1n2",
            "4        Ft_z e.1n2",
            "5        Mt_x e.1n2",
            "6        Mt_y e.1n2",
            "7        Mt_z e.1n2",
        });
        // The last row is laid out in fixed-width columns: runs of spaces separate its fields.
        File.WriteAllLines(Path.Combine(folder, "dlc.dat"), new[] { "0.0 1 2 3 4 5 6", "0.1 1 2 3 4 5 6", "0.2     1     2     3     4     5     6" });
        var wind = Path.Combine(folder, "dlc.wind");

        var message = new MELVENIX.Sesam.Wind.Converters.BHawCToWind.BHawCToWindConverter().Convert(Path.Combine(folder, "dlc.dat"), wind);

        Assert.StartsWith("Converted", message);
        var values = File.ReadAllLines(wind)[1].Split('\t').Select(v => double.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        // Tracing the row '0.1 1 2 3 4 5 6': time stays 0.1 and the other values are multiplied by
        // 1000. The first two forces swap places, as do the first two moments, and the third of
        // each is negated, giving 0.1, 2000, 1000, -3000, 5000, 4000, -6000. Values are rounded to
        // six decimals before comparing.
        Assert.Equal(new[] { 0.1, 2000, 1000, -3000, 5000, 4000, -6000 }, values.Select(v => Math.Round(v, 6)));
        var aligned = File.ReadAllLines(wind)[2].Split('\t').Select(v => double.Parse(v, System.Globalization.CultureInfo.InvariantCulture));
        // The fixed-width row yields the same values as the single-spaced one, so runs of spaces
        // count as one separator.
        Assert.Equal(new[] { 0.2, 2000, 1000, -3000, 5000, 4000, -6000 }, aligned.Select(v => Math.Round(v, 6)));
    }
}
