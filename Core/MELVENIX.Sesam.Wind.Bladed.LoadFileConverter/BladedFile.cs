extern alias calcresults;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using calcresults::Bentley.GH.CalcResults;
using StructureWithResults;
using Run = calcresults::Run;

namespace MELVENIX.Sesam.Wind.Bladed.LoadFileConverter;

/// <summary>
/// A results file of one simulation run, read through the simulator's results library (055's ResultsApi,
/// as 080 reads its runs): the run is the one named after the file, in the file's folder. Its tower member
/// loads hold forces and moments over time, one series a member end on the group's second axis: member k
/// (the k-th ELSTNS row of the project file) has end 1 at position 2k-2 and end 2 at 2k-1.
/// </summary>
public class BladedFile
{
    private const string TowerMemberLoads = "Tower member loads: body-fixed coordinates";

    private static readonly string[] ForcesAndMoments = { "Tower Fx", "Tower Fy", "Tower Fz", "Tower Mx", "Tower My", "Tower Mz" };

    private readonly string bladedProjectFile;

    public BladedFile(string bladedResultFile, string bladedProjectFile)
    {
        BladedResultFile = bladedResultFile;
        this.bladedProjectFile = bladedProjectFile;
    }

    public string BladedResultFile { get; }

    /// <summary>The member loads at each time step, both ends of every member of the project file.</summary>
    public StructureWithResultsResults GetLoadDataResultsTimeStepFromBladedLoadFile()
    {
        var (times, loads) = ReadMemberLoads();
        var members = MemberCount(bladedProjectFile);
        if (loads[0].Length < 2 * members)
            throw new InvalidDataException($"{BladedResultFile}: member loads for {loads[0].Length} member ends, the project file has {members} members.");

        return new StructureWithResultsResults
        {
            TimeSteps = times.Select((time, t) => new StructureWithResultsResultsTimeSteps
            {
                TimeStepNumber = t,
                Time = time,
                Beam = Enumerable.Range(1, members).Select(beam => new StructureWithResultsResultsTimeStepsBeam
                {
                    BeamNumber = beam,
                    StartResult = LoadsAt(loads, 2 * beam - 2, t),
                    EndResult = LoadsAt(loads, 2 * beam - 1, t)
                }).ToArray()
            }).ToArray()
        };
    }

    /// <summary>
    /// Writes one member end's loads over time as an interface file (time, Fx, Fy, Fz, Mx, My, Mz a line);
    /// a folder given as the file gets a file named after the results file. False when the project file has
    /// no such member, or the results no such member end.
    /// </summary>
    public bool ConvertLoads(Tuple<int, int> memberEnd, ref string windFile, string bladedProjectFile, bool overwrite)
    {
        var (times, loads) = ReadMemberLoads();
        var members = MemberCount(bladedProjectFile);
        var position = 2 * (memberEnd.Item1 - 1) + memberEnd.Item2 - 1;
        if (memberEnd.Item1 < 1 || memberEnd.Item1 > members || memberEnd.Item2 is not (1 or 2) || position >= loads[0].Length)
            return false;

        if (Directory.Exists(windFile))
            windFile = Path.Combine(windFile, Path.GetFileNameWithoutExtension(BladedResultFile) + ".interface");
        using var writer = new StreamWriter(new FileStream(windFile, overwrite ? FileMode.Create : FileMode.CreateNew));
        for (int t = 0; t < times.Length; t++)
        {
            var values = loads.Select(component => component[position][t]).Prepend(times[t]);
            writer.WriteLine(string.Join("\t", values.Select(v => v.ToString("E8", CultureInfo.InvariantCulture))));
        }

        return true;
    }

    /// <summary>The run's time axis and its six member-load series (member end, time) in Fx..Mz order, read out before the run is closed.</summary>
    private (double[] times, List<double[][]> loads) ReadMemberLoads()
    {
        using Run run = ResultsApi.GetRun(Path.GetDirectoryName(Path.GetFullPath(BladedResultFile)), Path.GetFileNameWithoutExtension(BladedResultFile))
                        ?? throw new FileNotFoundException($"No results of the run '{Path.GetFileNameWithoutExtension(BladedResultFile)}' beside {BladedResultFile}.");
        var variables = ForcesAndMoments.Select(name => run.GetVariable2DFromSpecificGroup_Float32(name, TowerMemberLoads)
                                                        ?? throw new InvalidDataException($"{BladedResultFile}: no '{name}' in '{TowerMemberLoads}'.")).ToList();
        var times = variables[0].GetIndependentVariable().GetValuesAsNumber().ToArray();
        return (times, variables.Select(variable => variable.GetDataForAllIndependentVariableValues().Select(end => end.Select(value => (double)value).ToArray()).ToArray()).ToList());
    }

    /// <summary>The members of the project file: its ELSTNS rows.</summary>
    private static int MemberCount(string bladedProjectFile) => ReadInputFile.GetListOfDoubleTuples(bladedProjectFile, "ELSTNS", 2)?.Count ?? 0;

    private static StructureWithResultsResultsTimeStepsBeamResult LoadsAt(List<double[][]> loads, int position, int time) => new()
    {
        Fx = loads[0][position][time],
        Fy = loads[1][position][time],
        Fz = loads[2][position][time],
        Mx = loads[3][position][time],
        My = loads[4][position][time],
        Mz = loads[5][position][time]
    };
}
