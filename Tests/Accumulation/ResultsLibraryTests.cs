extern alias calcresults;
using calcresults::Bentley.GH.CalcResults;
using Variable1D_Float32 = calcresults::Variable1D_Float32;

namespace Tests.Accumulation;

/// <summary>055: a small results set read through the wrapper's classes, from the plain file of its results-library stand-in.</summary>
public sealed class ResultsLibraryTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory("calcresults").FullName;

    public void Dispose() => Directory.Delete(_folder, true);

    [Fact]
    public void RunsGroupsAndSeriesOfASmallResultsSetAreRead()
    {
        // GetRuns reads calcresults.json from the folder it is given. The axis starts at 0 with
        // step 0.5 over three data points.
        File.WriteAllText(Path.Combine(_folder, "calcresults.json"), """
            { "runs": [ { "name": "dlc1", "calculationType": 10, "completionState": 1,
                "groups": [ { "name": "Tower base loads", "axes": [ { "name": "Time", "siUnit": "s", "start": 0, "step": 0.5 } ],
                              "variables": [ { "name": "Mx", "siUnit": "Nm", "data": [[1, 3, 2]] },
                                             { "name": "Fy", "siUnit": "N", "data": [[5, 4, 6]] } ] } ] } ] }
            """);

        using var runs = ResultsApi.GetRuns(_folder);
        var run = Assert.Single(runs);
        // A completionState of 1 reads back as WasSuccessful.
        Assert.Equal(("dlc1", true), (run.Name, run.WasSuccessful));
        Assert.NotNull(run.GetGroup("Tower base loads"));

        var mx = run.GetVariable1D_Float32("Mx");
        Assert.Equal([1f, 3f, 2f], mx.GetData());
        // The independent variable is start plus index times step: 0, 0.5 and 1.
        Assert.Equal([0, 0.5, 1], mx.GetIndependentVariable().GetValuesAsNumber());
        // Mx where Fy is largest (the third point).
        Assert.Equal(2f, mx.GetMaximumContemporaneous("Fy"));
        Assert.IsType<Variable1D_Float32>(run.GetVariable("Fy"));
        // A 1D variable asked for as 2D gives null rather than throwing.
        Assert.Null(run.GetVariable2D_Float32("Mx"));
    }
}
