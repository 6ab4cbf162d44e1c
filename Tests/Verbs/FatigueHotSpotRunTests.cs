/*
 * Drives one hot-spot fatigue check from input files to the list file. It writes a two-shell model
 * and four load cases, builds a hot-spot model and validates it against the schema shipped beside
 * FatigueAnalysisRun, parses a JNL, and lets FatigueJnlWorkflowBuilder produce the workflow nodes.
 * It appends displacement handling, result aggregation, a capturing action and a termination rule,
 * then runs the network until the aggregate arrives. Finally it calls the run's non-public
 * SaveDamageResults by reflection to write the list file.
 */
using System.Globalization;
using System.Reflection;
using MELVENIX.Sesam.Core.CLI.Commands.Fatigue;
using MELVENIX.Sesam.Core.Jnl.Parser;
using MELVENIX.Sesam.Core.Messages;
using MELVENIX.Sesam.Core.Sestra;
using MELVENIX.Sesam.Core.Sestra.Shared;
using MELVENIX.Sesam.Core.Workflow.Network;
using MELVENIX.Sesam.Core.Workflow.Network.Nodes;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;
using MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;
using MELVENIX.Sesam.Core.Workflow.Sestra.WorkflowBuilders;
using MELVENIX.Sesam.Sif.CapacityModel;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.CapacityModel;
using Newtonsoft.Json;
using NJsonSchema;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using static Tests.SifText;

namespace Tests.Verbs;

/// <summary>
/// `fatigue -hs` behind its licence check: the hot-spot workflow that FatigueAnalysisRun builds from a hot-spot JNL
/// and a hot-spot model (valid against the run's schema), fed with element displacements by the solver engine (its
/// stand-in), gives the hot spot's damage, which the run writes to SesamCore_&lt;run&gt;.lis.
/// </summary>
public class FatigueHotSpotRunTests
{
    [Fact]
    public async Task HotSpotAtTheEdgeOfTwoShellElementsGivesDamageInTheLisFile()
    {
        var folder = Directory.CreateTempSubdirectory("fatigue-hs-").FullName;
        var fem = Path.Combine(folder, "T1.FEM");
        // Two shells with nodes 0.01 apart; element 1 uses nodes 1-2-5-4 and element 2 uses nodes
        // 2-3-6-5, so they share the edge 2-5.
        File.WriteAllText(fem, TwoShellModel(0.01));
        var load = Path.Combine(folder, "L1.FEM");
        // Four load cases, each one BNDISPL card with a single displacement value whose sign
        // alternates: 1e-5 for odd cases and -1e-5 for even ones.
        File.WriteAllText(load, string.Concat(Enumerable.Range(1, 4).Select(loadCase =>
            Card("BNDISPL", loadCase, 3, 0, 1, 6, loadCase % 2 == 0 ? -1e-5 : 1e-5, 0, 0, 0, 0, 0))));
        // An empty input file, passed as InputFilePath below.
        File.WriteAllText(Path.Combine(folder, "input.inp"), "");

        // The hot spot at node 1 on the weld along y (nodes 1 and 4), its patch the two elements along x.
        var model = new SifHotSpotModelJson
        {
            Header = new SifHeaderJson { TimeStamp = "2026-01-01T00:00:00", Program = "test", Workspace = "ws" },
            Hotspots = [new SifHotSpotJson
            {
                Name = "HS1",
                HotSpot = new HotSpotJson { CheckPointId = 7, Node = 1, Coordinates = new() { X = 0, Y = 0, Z = 0 } },
                HotSpotPatch = new HotSpotPatchJson { PatchType = SesamFatigueHotSpotPatchType._1_x_2_, StartNodes = [1, 4], Elements = [1, 2] },
                WeldNormalLine = new WeldNormalLineJson { Vector = new() { X = 1, Y = 0, Z = 0 } },
                WeldDirection = new WeldNormalLineJson { Vector = new() { X = 0, Y = 1, Z = 0 } },
                HotSpotDefinition = new HotSpotDefinitionJson
                {
                    FatigueCheckPointSide = SesamFatigueCheckPointSide.Both, HotSpotType = SesamFatigueHotSpotType.Plate,
                    HotSpotMethod = SesamFatigueHotSpotEffectiveStressMethodS4341.FourPointSPerSlideExtrapolation,
                    AngularTolerance = new AngularToleranceJson { Unit = SesamFatigueAngleUnit.Degree, Angle = 45 },
                    Alpha = new AlphaJson { Value = 1 },
                    SnCurve = [], SingleSnCurve = new SnCurveJsonBase { Institution = "DEFAULT_REGULAR", Name = "D" }
                }
            }]
        };
        // Serialized with Newtonsoft.Json, checked against the schema file next to the
        // FatigueAnalysisRun assembly, then read back, so the hot spots used below are the ones
        // that passed validation.
        var modelJson = JsonConvert.SerializeObject(model);
        var schema = await JsonSchema.FromFileAsync(Path.Combine(Path.GetDirectoryName(typeof(FatigueAnalysisRun).Assembly.Location)!, "SifHotSpotModelJsonSchema.json"));
        Assert.Empty(schema.Validate(modelJson));
        var hotSpots = JsonConvert.DeserializeObject<SifHotSpotModelJson>(modelJson)!.Hotspots;

        // The JNL defines the fatigue time history and one hot-spot run named hs1, and that name
        // sets the list file SesamCore_hs1.lis.
        var commands = JnlCommandHelper.ParseCommands("""
            DEFINE TIME-HISTORY-FATIGUE-TIME UNIT-TIME 0 3 1
            RUN FATIGUE-CHECK hs1 'Hot spot run' HOTSPOT-PLATE
            """);
        // The command sequence must pass FatigueJnlValidator before the workflow is built from it.
        Assert.True(MELVENIX.Sesam.Core.Workflow.Sestra.Jnl.FatigueJnlValidator.ValidateCommandSequence(false, true, commands).IsValid);

        var input = new SestraElementDisplacementPipelineInput
        {
            InputFilePath = Path.Combine(folder, "input.inp"), FemFilePath = fem, LoadFilePath = load,
            WorkingDirectory = folder, SelectedElements = [1, 2], ValidElementTypes = [SesamFiniteElementType.Shell4],
            SestraPath = SestraGrpcApiTests.EnginePath()
        };
        var elementModel = input.GetElementModel();
        var unitAdapter = UnitAdapterFactory.Create(SettingQuantityTypesFactory.Create());
        var curveFile = Path.Combine(folder, "EngineDefinedSnCurves.txt");
        // Writes an S-N curve library with institution DEFAULT_REGULAR and curve D, the pair named
        // by the hot spot's SingleSnCurve, so the builder can resolve it.
        File.WriteAllText(curveFile, "\\BEGINSNSPEC{DEFAULT_REGULAR}\nD & 3 & 12 & 5 & 15 & NaN & NaN & 0 & 20 & 0 & 0.25 & NaN & NaN & NaN & NaN & NaN \\\\\n\\ENDSNSPEC\n");
        var snCurves = SnCurveLibraryFactory.Create([curveFile], unitAdapter);
        // The same element model is passed for both model arguments of the builder.
        var builder = new FatigueJnlWorkflowBuilder(elementModel, elementModel, null!, hotSpots, snCurves, unitAdapter, false);
        var nodes = builder.BuildWorkflow(commands).ToList();
        AggregatedFatigueCheckResult? results = null;
        // Appended after the built nodes: displacement handling, an aggregator that waits for one
        // result set per hot-spot check node and hot spot, an action that captures the aggregate,
        // and a rule that ends the network once that aggregate is received.
        nodes.AddRange([new SestraElementDisplacementHandlingNode(new SestraFactory()),
            new FatigueResultSetAggregationNode(nodes.Count(n => n is HotSpotFatigueCheckNode) * hotSpots.Count),
            new ActionNode<AggregatedFatigueCheckResult>(r => results = r),
            AnalysisNetwork.TerminateWhen().Received<AggregatedFatigueCheckResult>()]);

        using (var network = new AnalysisNetwork(1))
        {
            await network.Define(nodes!, false);
            // The network is defined, given its single input, told no more input follows, and then
            // awaited for at most 60 seconds.
            await network.PostMessageAsync(input);
            await network.CompleteAsync();
            await network.AwaitNetworkCompletionAsync(TimeSpan.FromSeconds(60));
        }

        Assert.NotNull(results);
        // The largest damage over all evaluations of check point 7, the CheckPointId given to HS1.
        var damage = results.FatigueCheckPointResults.Single(r => r.CheckPointId == 7).ResultEvaluations.SelectMany(e => e.DamageResults).Max(d => d.Damage);
        Assert.True(damage > 0);
        // The run's own writer (SaveDamageResults, as its results node calls it) lists the hot spot's damage.
        using var run = new FatigueAnalysisRun(new FatigueExecutionOptions { CheckHotSpots = true, WorkingDirectory = folder }, new SestraFactory());
        // Called through reflection because the method is not public; it writes into the working
        // folder.
        typeof(FatigueAnalysisRun).GetMethod("SaveDamageResults", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(run, [results, folder]);
        var lis = File.ReadAllText(Path.Combine(folder, "SesamCore_hs1.lis"));
        Assert.Contains("HS1", lis);
        // The damage must appear in the list file formatted as G5 with the invariant culture.
        Assert.Contains(damage.ToString("G5", CultureInfo.InvariantCulture), lis);
    }
}
