/*
 * Builds a run folder with a JSON results file and a POS position file, then lets
 * HydrodynamicSimulationFactory create the simulation from the folder path and checks its motion
 * and nodal force signals. Every group that the helpers build has a Time axis starting at 10 with
 * step 0.5, and every data row has three values, so each signal has three time instants. Motions
 * come from the global positions group. Forces come from the tower and mooring load groups and are
 * placed at coordinates read from the POS file.
 */
using MELVENIX.Sesam.RecTool.RecTool1;
using MELVENIX.Sesam.RecTool.RecTool1.SimulationReaders;
using Microsoft.Extensions.Logging.Abstractions;

namespace Tests.RecTool;

/// <summary>080: a hydrodynamic run folder read through 055's results library (its stand-in's plain file),
/// as 133's factory creates the simulation for a run path.</summary>
public sealed class HydrodynamicRunTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory("hydsim-run").FullName;

    public void Dispose() => Directory.Delete(_folder, true);

    /// <summary>
    /// For variable k and row r, the three values are scale*(k+1)+r, then 0.5 and 1 more. For
    /// example, Mooring Fx (k = 0, scale 1000) at row 0 gives 1000, 1000.5 and 1001.
    /// </summary>
    private static string Variables(string prefix, string[] names, int rows, double scale) =>
        string.Join(",", names.Select((n, k) => $$"""{ "name": "{{prefix}}{{n}}", "data": [{{string.Join(",", Enumerable.Range(0, rows).Select(r => $"[{scale * (k + 1) + r}, {scale * (k + 1) + r + 0.5}, {scale * (k + 1) + r + 1}]"))}}] }"""));

    private static string Group(string name, int rows, string variables) =>
        $$"""{ "name": "{{name}}", "axes": [ { "name": "Time", "start": 10, "step": 0.5 }, { "name": "Position", "values": [{{string.Join(",", Enumerable.Range(0, rows))}}] } ], "variables": [{{variables}}] }""";

    [Fact]
    public void MotionsAndForcesOfTheRunAreReadOnItsTimeAxisAndPlacedByThePositionFile()
    {
        string[] dofs = ["x-position", "y-position", "z-position", "orientation about x", "orientation about y", "orientation about z"];
        string[] loads = ["Fx", "Fy", "Fz", "Mx", "My", "Mz"];
        File.WriteAllText(Path.Combine(_folder, "calcresults.json"), $$"""
            { "runs": [ { "name": "run1", "calculationType": 10, "groups": [
              {{Group("Support Structure global positions WASIM", 1, Variables("Support Structure global WASIM ", dofs, 1, 1))}},
              {{Group("Tower member loads: body-fixed coordinates", 2, Variables("Tower ", loads, 2, 100))}},
              {{Group("Mooring applied force: body-fixed coordinates", 1, Variables("Mooring ", loads, 1, 1000))}} ] } ] }
            """);
        // After the start time, the POS file has one coordinate line per tower row (two) and one
        // line for the mooring, each under its heading.
        File.WriteAllText(Path.Combine(_folder, "run1.POS"), "# Time to start recording output (seconds)\n10\n# Tower Loads\n0, 0, -20\n0, 0, 10\n# Moorings\n30, 0, -15\n");

        var simulation = HydrodynamicSimulationFactory.Create(new RecToolInput(), new RecToolInputFiles { BladedRunPath = _folder }, NullLogger.Instance);

        Assert.True(simulation.IsMotionDataDefined);
        // No drift motion group is written, so no drift data is defined.
        Assert.False(simulation.IsDriftMotionDataDefined);
        var motions = simulation.MotionData;
        // A start of 10, a step of 0.5 and three values per row end at 11.
        Assert.Equal((10, 11, 0.5, 3), (motions.GetInitialTime(), motions.GetFinalTime(), motions.GetDeltaT(), motions.GetNumberOfTimeInstants()));
        motions.Initialize(10.5, 11);
        // After narrowing to 10.5 to 11, the first sample is dropped: orientation about z (k = 5,
        // scale 1, row 0) holds 6, 6.5 and 7, so 6.5 and 7 remain, unconverted.
        Assert.Equal([6.5, 7], motions.GetSignal(5));

        // Tower positions first, then the mooring; six components each.
        var forces = simulation.NodalForceData;
        Assert.Equal([(0.0, 0.0, -20.0), (0, 0, 10), (30, 0, -15)], forces.GetCoordinates().Select(c => (c[0], c[1], c[2])));
        // The window from 0 to 100 covers the whole run, so all three instants stay.
        forces.Initialize(0, 100);
        Assert.Equal(3, forces.GetNumberOfTimeInstants());
        // Node 1 is tower row 1, time 1 adds 0.5, and component 5 is Mz with k = 5: 100·6 + 1 +
        // 0.5 = 601.5. Likewise, mooring Fx at time 2 is 1000 + 1 = 1001.
        Assert.Equal(601.5, forces.GetSignal(1, 1, 5));
        Assert.Equal(1001, forces.GetSignal(2, 2, 0));
    }
}
