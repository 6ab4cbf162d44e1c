/*
 * Turns SIF result cases into VTFx result blocks and cases. The constructor wires a
 * SifResultsReader into the displacement and block helpers and sizes a scale calculator from the
 * nodes' bounding box. WriteResults groups cases by (Irno, Ieres). A group with several cases is
 * written as a time series with one registered state per case, and a single case is written
 * statically under state key -1. Each group yields displacement and vector blocks, six component
 * scalar blocks and an "All" block, written to the chosen Database. The ids of the displacement
 * and All blocks then go to DatabaseManager, which prepares one case per group.
 */
using Ceetron.CeetronEnvision.VTFx;
using Database = Ceetron.CeetronEnvision.VTFx.Database;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.Vtfx.Model;
using MELVENIX.Sesam.Vtfx.Utilities;
using OBBEBEX.One.Geometry;
using Microsoft.Extensions.Logging;

namespace MELVENIX.Sesam.Vtfx.Writers;

internal class ResultsWriter
{
    /// <summary>
    /// Percentage handed to the scale calculator, together with every state's displacements, when
    /// the default displacement scale factor is computed.
    /// </summary>
    private readonly int DISP_SCALE_PERCENT = 5;
    /// <summary>
    /// Gnodes with any other Odof are skipped when values are read; in static single cases their
    /// Odof is collected for one warning at the end of WriteResults.
    /// </summary>
    private readonly int[] SupportedOdofs = new[] { 123, 123456 }; //123456 represents ALL

    /// <summary>
    /// Source both of the gnodes iterated for results and of the coordinates used for the bounding
    /// box.
    /// </summary>
    private readonly GnodesCache nodeCache;
    /// <summary>
    /// Passed unchanged to every values block that ResultsBlockCreator builds.
    /// </summary>
    private readonly int nodeId;
    private readonly ILogger logger;
    /// <summary>
    /// Registers one state per time step; the returned ids key the per-state dictionaries.
    /// </summary>
    private readonly StateManager states;
    private readonly DatabaseManager databaseManager;
    private readonly DisplacementReader displacementReader;
    private readonly SifResultsReader sifReader;
    private readonly ResultsBlockCreator blockCreator;
    private readonly ScaleCalculator displacementScaleCalculator;

    public ResultsWriter(
        GnodesCache nodeCache,
        int nodeId,
        ISifDataReader sifDataReader,
        ILogger logger,
        StateManager states,
        DatabaseManager databaseManager)
    {
        this.nodeCache = nodeCache;
        this.nodeId = nodeId;
        this.logger = logger;
        this.states = states;
        this.databaseManager = databaseManager;
        sifReader = new SifResultsReader(sifDataReader);
        displacementReader = new DisplacementReader(sifReader);
        blockCreator = new ResultsBlockCreator(sifReader);
        // The bounding box is computed once, here, from the node cache used as an INodeModel; a
        // cache with no coordinates makes the constructor throw ArgumentException.
        var boundingBox = ModelBoundingBox.CalculateBoundingBox(nodeCache);
        displacementScaleCalculator = new ScaleCalculator(boundingBox);
    }

    /// <summary>
    /// Returns false when there are no result cases; otherwise it returns whether every group was a
    /// time series.
    /// </summary>
    internal bool WriteResults()
    {
        var resultCases = sifReader.GetAllResultCases();
        if (!resultCases.Any())
        {
            return false;
        }

        var unsupportedOdofs = new System.Collections.Generic.HashSet<int>();
        // More than one distinct run number switches the block creator into multiple-run mode
        // before any block is created.
        var hasMultipleRuns = resultCases.GroupBy(p => p.Irno).Count() > 1;
        blockCreator.SetMultipleRuns(hasMultipleRuns);
        // Anonymous-type keys compare by value, so cases that share Irno and Ieres land in one
        // group.
        var timeCaseGroups = resultCases.GroupBy(p => new { p.Irno, p.Ieres });
        //If all sub cases has same number of IRENOs it probably is a transient result with time steps
        var createdfirstDatabase = false;
        // Group sizes {3,3} give true and {3,1} give false; resultCases is non-empty here, so
        // there is at least one group.
        var isTimeCaseResult = timeCaseGroups.Select(p => p.Count()).All(p => p > 1);

        foreach (var timeCase in timeCaseGroups)
        {
            Database db;
            ResultBlock? displacementBlock;
            ResultBlock? scalarBlock;
            int? state = null;
            var rdresref = timeCase.First();
            var isTimeCase = timeCase.Count() > 1;
            if (isTimeCase)
            {
                // When every group is a time series, the first group writes into the first
                // database and each later group into a fresh clone of it. In a mixed result such
                // as sizes {3,1}, the time group gets a clone and the single case uses the first
                // database.
                if (isTimeCaseResult && !createdfirstDatabase)
                {
                    db = databaseManager.GetFirstDatabase();
                    createdfirstDatabase = true;
                }
                else
                {
                    db = databaseManager.CloneDatabase(databaseManager.GetFirstDatabase());
                }

                (displacementBlock, scalarBlock, var stateValue) = CreateResultValuesFromTimeCases(db, timeCase.ToList());
                // The first state of the series becomes the case's State; static cases leave it
                // null.
                state = stateValue;
            }
            else
            {
                db = databaseManager.GetFirstDatabase();
                (displacementBlock, scalarBlock) = CreateResultValuesFromStaticCase(db, rdresref, unsupportedOdofs);
            }

            // Name and description come from the group's first case in source order, which for a
            // time series is not necessarily the one with the lowest Ires.
            var name = blockCreator.GetResultName(rdresref);
            var caseDescription = GetCaseDescription(rdresref);
            var displacementResultId = displacementBlock?.ResultId;
            var scalarResultId = scalarBlock?.ResultId;
            // The case refers to the database holding the blocks, plus the ids of the displacement
            // block and of the scalar "All" block.
            var resultCase = databaseManager.PrepareCaseForCreation(db.Id, name, caseDescription, displacementResultId, scalarResultId);
            resultCase.State = state;
        }

        // Only the static single-case path fills this set; time steps collect into their own sets,
        // which are not reported here.
        if (unsupportedOdofs.Any())
        {
            var unsupportedOdofsMessage = string.Join(",", unsupportedOdofs.ToArray());
            logger.LogWarning($"Skipping GNodes with not supported ODOFs: {unsupportedOdofsMessage}");
        }

        return isTimeCaseResult;
    }

    /// <summary>
    /// Complex cases are labelled as magnitude; all other cases get an empty description.
    /// </summary>
    private string GetCaseDescription(Rdresref rdresref)
    {
        if (!rdresref.ComplexResultCase)
        {
            return "";
        }

        return "magnitude";
    }

    /// <summary>
    /// A static case has no time states, so its single-case or combined values are stored under
    /// state key -1 and written with the same helpers that time series use.
    /// </summary>
    private System.Tuple<ResultBlock?, ResultBlock?> CreateResultValuesFromStaticCase(
        Database database,
        Rdresref rdresref,
        System.Collections.Generic.HashSet<int> unsupportedOdofs)
    {
        System.Collections.Generic.IList<DisplacementResult> displacements;
        System.Collections.Generic.IList<DisplacementResult> scalars;

        // Only single cases record unsupported Odofs; the combined path skips such gnodes without
        // recording them.
        if (!IsCombinedResultCase(rdresref))
        {
            (displacements, scalars) = GetResultValuesFromSingleCase(rdresref.Ires, rdresref.ComplexResultCase,
                unsupportedOdofs);
        }
        else
        {
            (displacements, scalars) = GetResultValuesFromCombinedCase(rdresref.Ires, rdresref.ComplexResultCase);
        }

        var displacementsOnStates = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.IList<DisplacementResult>>
        {
            { -1, displacements }
        };

        var displacementBlock = CreateDisplacements(database, displacementsOnStates, rdresref);

        var scalarsOnStates = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.IList<DisplacementResult>>
        {
            { -1, scalars }
        };

        var scalarBlock = CreateScalarResults(database, scalarsOnStates, rdresref);

        return System.Tuple.Create(displacementBlock, scalarBlock);
    }

    /// <summary>
    /// Calculation types 100 through 109 inclusive mark combined cases: 105 is combined, 110 is
    /// not.
    /// </summary>
    private static bool IsCombinedResultCase(Rdresref rdresref) => rdresref.Icalty is >= 100 and <= 109;

    /// <summary>
    /// Steps are processed in ascending Ires. Each one registers a state with its description and
    /// its time instant (narrowed to float), and the first registered state is returned as the
    /// series' initial state.
    /// </summary>
    private System.Tuple<ResultBlock?, ResultBlock?, int> CreateResultValuesFromTimeCases(Database database, System.Collections.Generic.IList<Rdresref> resultCases)
    {
        var timeOrderedTiIres = resultCases.OrderBy(p => p.Ires);
        var displacementsOnStates = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.IList<DisplacementResult>>();
        var scalarsOnStates = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.IList<DisplacementResult>>();
        var initialState = -1;
        foreach (var ti in timeOrderedTiIres)
        {
            var timeValue = (float)ti.TimeInstant;
            var stateDescription = IreftyParser.GetStateDescription(ti);
            var state = states.AddTimeResultsStateInfo(database.Id, stateDescription, timeValue);
            if (initialState == -1)
            {
                initialState = state;
            }

            var ires = ti.Ires;
            var unsupportedOdofs = new System.Collections.Generic.HashSet<int>();
            var (displacements, scalars) = GetResultValuesFromSingleCase(ires, ti.ComplexResultCase, unsupportedOdofs);
            // Dictionary.Add throws if the state manager returns the same state twice within one
            // series.
            displacementsOnStates.Add(state, displacements);
            scalarsOnStates.Add(state, scalars);
        }

        // timeOrderedTiIres is a lazy OrderBy, so this sorts again and yields the lowest-Ires
        // case, which is the one passed to the block creators.
        var firstResult = timeOrderedTiIres.First();
        var displacementBlock = CreateDisplacements(database, displacementsOnStates, firstResult);
        if (displacementBlock == null)
        {
            return null;
        }
        var scalarBlock = CreateScalarResults(database, scalarsOnStates, firstResult);
        return System.Tuple.Create(displacementBlock, scalarBlock, initialState);
    }

    /// <summary>
    /// Gnodes with an unsupported Odof are recorded and skipped, and gnodes for which no
    /// displacement is read are skipped silently. Every other value goes into both lists, so
    /// displacements and scalars hold the same entries in the same node order.
    /// </summary>
    private System.Tuple<System.Collections.Generic.IList<DisplacementResult>, System.Collections.Generic.IList<DisplacementResult>>
        GetResultValuesFromSingleCase(int ires, bool isComplexResult,
            System.Collections.Generic.HashSet<int> unsupportedOdofs)
    {
        var displacements = new System.Collections.Generic.List<DisplacementResult>();
        var scalars = new System.Collections.Generic.List<DisplacementResult>();
        foreach (var gnode in nodeCache.GetAllGnodes())
        {
            if (!IsSupported(gnode))
            {
                unsupportedOdofs.Add(gnode.Odof);
                continue;
            }

            var displacement = displacementReader.GetDisplacements(ires, gnode, isComplexResult);
            if (displacement is null)
            {
                continue;
            }

            displacements.Add((DisplacementResult)displacement);
            scalars.Add((DisplacementResult)displacement);
        }

        return new System.Tuple<System.Collections.Generic.IList<DisplacementResult>, System.Collections.Generic.IList<DisplacementResult>>(displacements, scalars);
    }

    private System.Tuple<System.Collections.Generic.IList<DisplacementResult>, System.Collections.Generic.IList<DisplacementResult>>
        GetResultValuesFromCombinedCase(int ires, bool isComplexResult)
    {
        var displacements = new System.Collections.Generic.List<DisplacementResult>();
        var scalars = new System.Collections.Generic.List<DisplacementResult>();
        // The combined-case record for this Ires is read once and reused for every supported
        // gnode, and DisplacementReader fills both lists directly.
        var rdrescmb = sifReader.GetCombinedCase(ires);
        foreach (var gnode in nodeCache.GetAllGnodes())
        {
            if (IsSupported(gnode))
            {
                displacementReader.AppendCombinedDisplacements(isComplexResult, rdrescmb, gnode, displacements, scalars);
            }
        }

        return new System.Tuple<System.Collections.Generic.IList<DisplacementResult>, System.Collections.Generic.IList<DisplacementResult>>(displacements, scalars);
    }

    /// <summary>
    /// Writes one ScalarOnNodes block for each component X, Y, Z, Rx, Ry and Rz, each preceded by
    /// its values for every state. Meanwhile it collects the X, Y and Z values per state to build
    /// the "All" block, and that block is what this method returns.
    /// </summary>
    private ResultBlock? CreateScalarResults(
        Database database,
        System.Collections.Generic.IDictionary<int, System.Collections.Generic.IList<DisplacementResult>> scalarsOnNodes,
        Rdresref rdresref)
    {
        if (scalarsOnNodes.Count == 0)
        {
            return null;
        }

        // The All block reuses the first state's node indices for every state, so each state's
        // list must cover the same nodes in the same order.
        var foundNodeIndexes = scalarsOnNodes.First().Value.Select(p => p.NodeIndex);

        string[] scalarComponents = ["X", "Y", "Z", "Rx", "Ry", "Rz"];
        var scalarsPerNodeForAll = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<float>>();
        for (var componentIndex = 0; componentIndex < scalarComponents.Length; componentIndex++)
        {
            var scalarComponent = scalarComponents[componentIndex];
            var resultBlock = blockCreator.CreateResultBlock(database.Id, rdresref, ResultBlock.ResultType.ScalarOnNodes, scalarComponent);

            foreach (var state in scalarsOnNodes.Keys)
            {
                var displacements = scalarsOnNodes[state];
                // The block's component name and the value read here are paired only through
                // componentIndex.
                var displacementsPerNode = displacements.Select(p => (float)p.GetValueByIndex(componentIndex)).ToList();
                var nodeIndex = displacements.Select(p => p.NodeIndex);
                var results = blockCreator.CreateScalarBlockValues(database.Id, nodeId, displacementsPerNode, nodeIndex, resultBlock, state);
                // A failed write aborts the whole WriteResults call with an ApplicationException.
                if (!database.writeBlock(results))
                {
                    throw new System.ApplicationException("Error saving result scalar values block to the database");
                }

                // Only indices 0 to 2, the X, Y and Z components, feed the All result.
                if (componentIndex < 3)
                {
                    if (!scalarsPerNodeForAll.ContainsKey(state))
                    {
                        scalarsPerNodeForAll.Add(state, []);
                    }

                    displacementReader.AppendXYZScalars(componentIndex, scalarsPerNodeForAll[state], displacementsPerNode);
                }
            }

            // Each component's result block is written after all of its value blocks.
            if (!database.writeBlock(resultBlock))
            {
                throw new System.ApplicationException("Error saving result block to the database");
            }
        }

        return CreateScalarAllCase(database, rdresref, scalarsPerNodeForAll, foundNodeIndexes);
    }

    /// <summary>
    /// Builds the "All" block by taking the square root of each per-node value accumulated by
    /// AppendXYZScalars; for example, an entry of 25 is written as 5. Returns null when no state
    /// had values.
    /// </summary>
    private ResultBlock? CreateScalarAllCase(
        Database database,
        Rdresref rdresref,
        System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<float>> scalarsOnStates,
        IEnumerable<int> nodeIndexes)
    {
        if (!scalarsOnStates.Any())
        {
            return null;
        }

        var resultBlock = blockCreator.CreateResultBlock(database.Id, rdresref, ResultBlock.ResultType.ScalarOnNodes, "All");
        foreach (var state in scalarsOnStates.Keys)
        {
            var displacementsPerNode = scalarsOnStates[state].Select(p => (float)Math.Sqrt(p));
            var results = blockCreator.CreateScalarBlockValues(database.Id, nodeId, displacementsPerNode, nodeIndexes, resultBlock, state);
            if (!database.writeBlock(results))
            {
                throw new System.ApplicationException("Error saving result scalar values block to the database");
            }
        }

        if (!database.writeBlock(resultBlock))
        {
            throw new System.ApplicationException("Error saving result block to the database");
        }
        return resultBlock;
    }

    /// <summary>
    /// Creates matching DisplacementOnNodes and VectorOnNodes blocks and sets one default scale
    /// factor computed from all states at once, so every time step shares it. It then writes one
    /// values block per state, built against both blocks, writes both blocks, and returns the
    /// displacement block for the case.
    /// </summary>
    private ResultBlock? CreateDisplacements(
        Database database,
        System.Collections.Generic.IDictionary<int, System.Collections.Generic.IList<DisplacementResult>> displacementsOnStates,
        Rdresref rdresref)
    {
        if (displacementsOnStates.Count == 0)
        {
            return null;
        }

        var displacementBlock = blockCreator.CreateResultBlock(database.Id, rdresref, ResultBlock.ResultType.DisplacementOnNodes);
        var vectorBlock = blockCreator.CreateResultBlock(database.Id, rdresref, ResultBlock.ResultType.VectorOnNodes);

        // The factor derives from the bounding box and DISP_SCALE_PERCENT, and it is set before
        // the block is written below.
        var defaultDisplacementScaleFactor = displacementScaleCalculator.CalculateScaleFactorFromMultipleStates(displacementsOnStates, DISP_SCALE_PERCENT);
        displacementBlock.setDefaultDisplacementScaleFactor(defaultDisplacementScaleFactor);

        foreach (var state in displacementsOnStates.Keys)
        {
            var displacements = displacementsOnStates[state];
            var results = blockCreator.CreateDisplacementsBlockValues(database.Id, nodeId, displacements, displacementBlock, vectorBlock, state);
            if (!database.writeBlock(results))
            {
                throw new System.ApplicationException("Error saving result values block to the database");
            }
        }

        if (!database.writeBlock(displacementBlock))
        {
            throw new System.ApplicationException("Error saving result block to the database");
        }

        if (!database.writeBlock(vectorBlock))
        {
            throw new System.ApplicationException("Error saving vector result block to the database");
        }

        return displacementBlock;
    }

    /// <summary>
    /// Exact match only: Odof 123 or 123456 passes, while 12 or 456 does not.
    /// </summary>
    private bool IsSupported(Gnode gnode) => SupportedOdofs.Contains(gnode.Odof);
}
