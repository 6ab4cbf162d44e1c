/*
 * Tests how time series are merged into fixed-format structural load files. A wind force series
 * becomes node load cards in a wave load file, and a wind series that is too short is refused with
 * the wind file named. The discretization writer rewrites a time card, file names are derived from
 * a structure file name, and a seismic acceleration series becomes prescribed-motion cards. Each
 * fixture writes its input files into a temporary folder of its own, runs the merger or writer,
 * and reads the result file back.
 */
using System.Globalization;
using MELVENIX.Sesam.Wind.NewDataMerger.Wind;

namespace Tests.Wind;

/// <summary>
/// The wind back end: a wind time series merged into the Sestra load file that Wajac wrote.
/// </summary>
public class DataMergerTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets an empty folder, and Dispose
    /// deletes it with everything in it.
    /// </summary>
    private readonly string folder = Directory.CreateTempSubdirectory("wind-merge").FullName;

    public void Dispose() => Directory.Delete(folder, true);

    /// <summary>
    /// Gives one fixed-width field of ten characters with between one and four decimals and an
    /// invariant '.' decimal point. For example, 0.5 becomes "0.5" padded on the left to ten
    /// characters, and 2 becomes "2.0".
    /// </summary>
    private static string Field(double value) => value.ToString("0.0###", CultureInfo.InvariantCulture).PadLeft(10);

    /// <summary>
    /// A Wajac S-file with loads at 0, 0.5 ... 2 s (TILO option 2) and load cases 1 to 5, and its L-file.
    /// </summary>
    private WindOperatorConfiguration WaveFilesAndConfiguration(string windLines, double simulationLength = 2.0)
    {
        // The time card runs from 0 to 2 in steps of 0.5, which gives five times (0, 0.5, 1, 1.5,
        // 2). The LCOM line gives the five load cases that match them.
        File.WriteAllLines(Path.Combine(folder, "Jacket_withWave_S1.FEM"), new[]
        {
            "TILO    1.        0.        2." + Field(0) + Field(0.5) + Field(2),
            "LCOM    1.        0.        2." + Field(1) + Field(1) + Field(5),
        });
        // The load file has one BELOAD1 card and the closing IEND. The first test checks that both
        // stay in place around the inserted cards.
        File.WriteAllLines(Path.Combine(folder, "Jacket_withWave_L1.FEM"), new[]
        {
            "BELOAD1  1.00000000E+00  1.00000000E+00  0.00000000E+00  0.00000000E+00",
            "IEND",
        });
        // The wind text is written exactly as given, so each test controls its header and its
        // rows.
        File.WriteAllText(Path.Combine(folder, "turbine.wind"), windLines);
        // Increment 0.5 matches the time card's step. With the default SimulationLength of 2.0,
        // the wind series has to reach 2 s.
        return new WindOperatorConfiguration
        {
            Prefix = "Jacket_withWave_L1",
            WorkingDirectory = folder,
            ExternalNodeId = 7,
            WindDataFile = Path.Combine(folder, "turbine.wind"),
            Increment = 0.5,
            SimulationLength = simulationLength,
        };
    }

    [Fact]
    public void WindLoadsAreAddedToTheWaveLoadFileAsNodeLoadCards()
    {
        // A '#' header, then a time and six force and moment columns at 1 s spacing from 0 to 2 s.
        // This is coarser than the 0.5 s increment the output uses.
        var windLines = string.Join(Environment.NewLine,
            "# time Fx Fy Fz Mx My Mz",
            "0.0 100 0 0 0 0 0",
            "1.0 200 0 0 0 0 0",
            "2.0 300 0 0 0 0 0");
        var merger = new WindMerger(WaveFilesAndConfiguration(windLines));

        // outputFile is a name relative to the working folder, so it is joined with the folder
        // before reading.
        var (success, outputFile, message) = merger.Execute();

        // The merger's message is passed as the failure text, so a failing run shows the merger's
        // reason.
        Assert.True(success, message);
        var lines = File.ReadAllLines(Path.Combine(folder, outputFile));
        Assert.StartsWith("BELOAD1", lines[0]);
        // One BNLOAD card per output time: (2.0 − 0) / 0.5 + 1 = 5.
        Assert.Equal(5, lines.Count(l => l.StartsWith("BNLOAD")));
        Assert.StartsWith("IEND", lines.Last());
    }

    [Fact]
    public void AWindSeriesShorterThanTheSimulationIsRefused()
    {
        // The series ends at 1.0 s, but SimulationLength is 2.0 s.
        var windLines = "0.0 100 0 0 0 0 0" + Environment.NewLine + "1.0 200 0 0 0 0 0";
        var merger = new WindMerger(WaveFilesAndConfiguration(windLines));

        var (success, _, message) = merger.Execute();

        Assert.False(success);
        // The refusal has to name the wind file that fell short.
        Assert.Contains("turbine.wind", message);
    }

    [Fact]
    public void AnOptionOneTimeCardIsRewrittenUpToItsLastTime()
    {
        var sFile = Path.Combine(folder, "Jacket_withWave_S1.FEM");
        // The S-file holds nothing but one option-1 time card. The writer has to replace it from
        // the discretization it is given.
        File.WriteAllLines(sFile, new[] { "TILO    1.    0.0000 1.000          0." });
        // Times 0 to 1.2 in steps of 0.1 and indices 1 to 13 in steps of 1. Both give 13 entries,
        // since (1.2 − 0) / 0.1 + 1 = 13.
        var merged = new Discretization(new Discretization.IncrementedTime(0, 0.1, 1.2), new Discretization.IncrementedIndex(1, 1, 13));

        // Write reports success as a bool rather than by throwing.
        Assert.True(DiscretizationWriter.Write(sFile, Path.Combine(folder, "merged_S1.FEM"), merged));

        // Times 0 to 1.2 s: five on the card's first line, seven on the next, the last on a third.
        var lines = File.ReadAllLines(Path.Combine(folder, "merged_S1.FEM"));
        // 5 + 7 + 1 = 13 times, split over three lines.
        Assert.Equal(3, lines.Length);
        // The last time is written with two decimals, as "1.20".
        Assert.Equal("1.20", lines.Last().Split(' ', StringSplitOptions.RemoveEmptyEntries).Last());
    }
}

/// <summary>
/// The Sesam file names the steps hand to each other, built from the structure file's name.
/// </summary>
public class FileNameTests
{
    [Fact]
    public void FileNamesCarryTheSymbolLettersOfTheStructureFile()
    {
        // The structure file name gives the prefix "Jacket_" with its trailing underscore kept,
        // and the number 2 taken from "T2".
        Assert.Equal(("Jacket_", 2), MELVENIX.Sesam.Wind.Helpers.File.FileNames.GetStructureFilePrefixAndNumber("Jacket_T2.FEM"));
        // The output names put "withWave_" plus the file letter in place of the structure file's
        // letter, and they take the number passed in.
        Assert.Equal("Jacket_withWave_L1.FEM", MELVENIX.Sesam.Wind.Helpers.File.FileNames.GetWajacOutputL("Jacket_T1.FEM", 1));
        Assert.Equal("Jacket_withWave_S1.FEM", MELVENIX.Sesam.Wind.Helpers.File.FileNames.GetWajacOutputS("Jacket_T1.FEM", 1));
        // With an empty first argument, the merged prefix gets two underscores in a row before the
        // number, as asserted.
        MELVENIX.Sesam.Wind.NewDataMerger.Wind.WindMerger.GetPrefixes("", "Jacket_T1.FEM", 1, out var merged);
        Assert.Equal("Jacket_withWave__1", merged);
    }
}

/// <summary>
/// The wind back end: a seismic acceleration series merged into the load file as prescribed
/// support motions (BNDISPL cards).
/// </summary>
public class SeismicMergerTests : IDisposable
{
    /// <summary>
    /// Same per-test folder lifetime as the wind merger fixture.
    /// </summary>
    private readonly string folder = Directory.CreateTempSubdirectory("wind-seismic").FullName;

    public void Dispose() => Directory.Delete(folder, true);

    /// <summary>
    /// A card line: the name padded to eight characters, then each value in E notation with eight
    /// decimals, padded to sixteen characters. For example, 1 gives "1.00000000E+00" with two
    /// leading blanks.
    /// </summary>
    private static string Card(string name, params double[] values)
        => name.PadRight(8) + string.Concat(values.Select(v => v.ToString("0.00000000E+00", CultureInfo.InvariantCulture).PadLeft(16)));

    private MELVENIX.Sesam.Wind.NewDataMerger.Seismic.SeismicDataConfiguration Configuration(string accelerationLines)
    {
        // Two GNODE cards pair node 11 with 1 and node 12 with 2, at z = −30 and z = 10. The
        // configuration selects internal node 1.
        var structure = Path.Combine(folder, "Jacket_T1.FEM");
        File.WriteAllLines(structure, new[]
        {
            Card("IDENT", 1, 1, 3, 0),
            Card("GNODE", 11, 1, 6, 123456), Card("GNODE", 12, 2, 6, 123456),
            Card("GCOORD", 11, 0, 0, -30), Card("GCOORD", 12, 0, 0, 10),
            Card("IEND", 0, 0, 0, 0),
        });
        var loads = Path.Combine(folder, "Jacket_withWave_new_L1.FEM");
        // The BNLOAD card and its blank-named continuation line share one array element joined by
        // a newline. WriteAllLines therefore writes them as two lines.
        File.WriteAllLines(loads, new[] { Card("BNLOAD", 1, 1, 0, 0) + Environment.NewLine + Card("", 2, 6, 1, 0), Card("IEND", 0, 0, 0, 0) });
        File.WriteAllText(Path.Combine(folder, "quake.quakeAcc"), accelerationLines);
        // An increment of 0.5 over a length of 1.0 needs samples at 0, 0.5 and 1.0.
        return new()
        {
            LoadCaseWorkingDirectory = folder,
            StructureFilePath = structure,
            LFileToUpdate = loads,
            SeismicAccelerationDataFile = Path.Combine(folder, "quake.quakeAcc"),
            InternalNodeNumbersToApplySeismicLoadsTo = new List<int> { 1 },
            Increment = 0.5,
            SimulationLength = 1.0,
        };
    }

    [Fact]
    public void SupportAccelerationsBecomePrescribedMotionCards()
    {
        // Three samples, exactly at 0, 0.5 and 1.0 s, cover the whole simulation.
        var configuration = Configuration("0.0 0.1 0 0 0 0 0\n0.5 0.2 0 0 0 0 0\n1.0 0.3 0 0 0 0 0\n");

        var (success, message) = new MELVENIX.Sesam.Wind.NewDataMerger.Seismic.SeismicMerger(configuration).Execute();

        Assert.True(success, message);
        var lines = File.ReadAllLines(configuration.LFileToUpdate);
        Assert.Contains(lines, l => l.StartsWith("BNDISPL"));
        Assert.StartsWith("IEND", lines.Last());
    }

    [Fact]
    public void AnAccelerationSeriesNotStartingAtZeroIsRefused()
    {
        // The first sample is at 0.5 s, so the series does not start at zero. The refusal names
        // the acceleration file.
        var configuration = Configuration("0.5 0.2 0 0 0 0 0\n1.0 0.3 0 0 0 0 0\n");

        var (success, message) = new MELVENIX.Sesam.Wind.NewDataMerger.Seismic.SeismicMerger(configuration).Execute();

        Assert.False(success);
        Assert.Contains("quake.quakeAcc", message);
    }
}
