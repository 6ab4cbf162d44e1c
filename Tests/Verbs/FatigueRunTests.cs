using System.Globalization;
using MELVENIX.Sesam.Core.CLI.Commands.Fatigue;
using MELVENIX.Sesam.Core.Jnl.Parser;
using MELVENIX.Sesam.Core.Sestra;
using MELVENIX.Sesam.Core.Sestra.Shared;
using MELVENIX.Sesam.Core.Workflow.Network;
using MELVENIX.Sesam.Core.Workflow.Network.Nodes;
using MELVENIX.Sesam.Core.Workflow.Sestra.Fatigue;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;
using MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;
using MELVENIX.Sesam.Core.Workflow.Sestra.WorkflowBuilders;
using MELVENIX.Sesam.Sif.CapacityModel;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.IO;
using Newtonsoft.Json;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using static Tests.SifText;

namespace Tests.Verbs;

/// <summary>
/// `fatigue -s [-dd | -p] -csv stresses` behind its licence check: the screening workflow that FatigueAnalysisRun
/// builds from a screening JNL, fed with element displacements by the solver engine (its stand-in) or from a
/// results file through SestraFactory, gives damage results that the run's writer lists, and the element
/// stress histories in CSV.
/// </summary>
public class FatigueRunTests
{
    [Theory]
    [InlineData("-dd")] // the check nodes read the displacements the engine's run left in its cache
    [InlineData("")] // the engine's displacement provider compresses each element's stresses to peaks and valleys as they come
    [InlineData("-p")] // the same, with the displacements read from an existing results file instead of an engine run
    public async Task ScreeningOfTwoShellElementsGivesDamageResultsInTheLisFile(string option)
    {
        var peakAndValley = option != "-dd";
        var folder = Directory.CreateTempSubdirectory("fatigue-run-").FullName;
        var fem = Path.Combine(folder, "T1.FEM");
        File.WriteAllText(fem, TwoShellModel(1));
        var load = Path.Combine(folder, "L1.FEM");
        File.WriteAllText(load, string.Concat(Enumerable.Range(1, 4).Select(loadCase =>
            Card("BNDISPL", loadCase, 3, 0, 1, 6, loadCase % 2 == 0 ? -1e-3 : 1e-3, 0, 0, 0, 0, 0))));
        File.WriteAllText(Path.Combine(folder, "input.inp"), "");

        var screeningModel = new SifScreeningModelJson
        {
            ScreeningElements = [.. new[] { 1, 2 }.Select(element => new SifScreeningElementJson
            {
                CheckPointId = element, Element = element, Nodes = [element, element + 1],
                WeldNormalLine = new WeldNormalLineJson { Vector = new() { X = 1, Y = 0, Z = 0 } }
            })]
        };
        var commands = JnlCommandHelper.ParseCommands("""
            ASSIGN SN-CURVE DEFAULT DEFAULT_REGULAR-D
            CREATE FATIGUE-CHECK-POINTS ELEMENT-CHECK ELEMENT-SURFACES BOTH-SIDES
            DEFINE TIME-HISTORY-FATIGUE-TIME UNIT-TIME 0 3 1
            RUN FATIGUE-CHECK screen1 'Screening run' ELEMENT-SCREENING
            """);
        Assert.True(MELVENIX.Sesam.Core.Workflow.Sestra.Jnl.FatigueJnlValidator.ValidateCommandSequence(true, false, commands).IsValid);

        var input = new SestraElementDisplacementPipelineInput
        {
            InputFilePath = Path.Combine(folder, "input.inp"), FemFilePath = fem, LoadFilePath = load,
            WorkingDirectory = folder, SelectedElements = [1, 2], ValidElementTypes = [SesamFiniteElementType.Shell4],
            SestraPath = SestraGrpcApiTests.EnginePath()
        };
        var elementModel = input.GetElementModel();
        var unitAdapter = UnitAdapterFactory.Create(SettingQuantityTypesFactory.Create());
        // A two-slope test curve in the engine library's layout (the standards' curves are not in the tree).
        var curveFile = Path.Combine(folder, "EngineDefinedSnCurves.txt");
        File.WriteAllText(curveFile, "\\BEGINSNSPEC{DEFAULT_REGULAR}\nD & 3 & 12 & 5 & 15 & NaN & NaN & 0 & 20 & 0 & 0.25 & NaN & NaN & NaN & NaN & NaN \\\\\n\\ENDSNSPEC\n");
        var snCurves = SnCurveLibraryFactory.Create([curveFile], unitAdapter);
        var builder = new FatigueJnlWorkflowBuilder(elementModel, elementModel, screeningModel, null!, snCurves, unitAdapter, peakAndValley);
        var nodes = builder.BuildWorkflow(commands).ToList();
        var checkNodes = nodes.Count(n => n is ElementFatigueCheckNode);
        // -csv stresses: the check nodes write each element's principal stress history to the working directory.
        CsvWriterOptions.WriteToCsv = true;
        foreach (var checkNode in nodes.OfType<ElementFatigueCheckNode>()) checkNode.WorkingDirectory = folder;
        AggregatedFatigueCheckResult? results = null;
        object analysisInput = input;
        IAnalysisNetworkNode provider = option switch
        {
            "-dd" => new SestraElementDisplacementHandlingNode(new SestraFactory()),
            "" => new SestraPeakAndValleyMappingNode(new SestraFactory()),
            _ => new FlsReconstructionNode(new SestraFactory())
        };
        if (provider is IFlsDisplacementProviderSettings settings)
        {
            settings.SetProperties(builder.GetFatigueCheckPointSpecificationSestra(), [], null!, snCurves, unitAdapter,
                SesamCoreContext.ScreeningDecimation_and_PostProcessing, 1, builder.GetElementScreeningMethod(), builder.GetSectorMethod(),
                builder.GetTimeHistoryDirective(), folder, ScreeningWeldNormalLineHelper.BuildDictionary(screeningModel, builder.GetSectorMethod(),
                    builder.GetElementScreeningMethod(), builder.GetUseWeldNormalLine(), builder.GetSectorAngleDegrees()));
            settings.PrincipalStressHistoryObserver = new NullPrincipalStressHistoryObserver();
            settings.CheckPointIdLookup = new CheckPointIdLookup(screeningModel.ScreeningElements.ToDictionary(
                se => elementModel.ExternalToInternalElementIds[se.Element], se => (IReadOnlyList<int>)[se.CheckPointId]));
        }
        if (option == "-p")
        {
            // The results file of an earlier engine run: the same displacements, four result cases at times 0 to 3.
            var resultsFile = Path.Combine(folder, "R1.SIN");
            using (var writer = SesamDataFactory.CreateWriter(resultsFile))
            {
                writer.CreateTab("GNODE", [6], 6);
                writer.CreateTab("RDRESREF", [4], 4);
                writer.CreateTab("RVNODDIS", [4, 6], 24);
                for (var node = 1; node <= 6; node++) writer.Write("GNODE", [5, node, node, 6, 123456]);
                for (var resultCase = 1; resultCase <= 4; resultCase++)
                {
                    writer.Write("RDRESREF", [10, resultCase, resultCase, resultCase, 0, 0, 1, 2, 1, resultCase - 1]);
                    for (var node = 1; node <= 6; node++)
                        writer.Write("RVNODDIS", [11, resultCase, node, 0, 0, node == 1 ? (resultCase % 2 == 0 ? -1e-3 : 1e-3) : 0, 0, 0, 0, 0, 0]);
                }
            }
            analysisInput = new FlsReconstructionInput
            {
                WorkingDirectory = folder, ModelFile = fem, SelectedElements = [1, 2], NumberOfReconstructionThreads = 1, NumberOfProcessingThreads = 1,
                Screen = true, ScreeningElementIds = [1, 2], DisplacementResultFile = resultsFile, ReadDisplacementsFromFile = true
            };
        }
        nodes.AddRange([provider,
            new FatigueResultSetAggregationNode(checkNodes * builder.GetEffectiveScreeningElementCount(screeningModel)),
            new ActionNode<AggregatedFatigueCheckResult>(r => results = r),
            AnalysisNetwork.TerminateWhen().Received<AggregatedFatigueCheckResult>()]);

        using (var network = new AnalysisNetwork(1))
        {
            await network.Define(nodes!, false);
            await network.PostMessageAsync(analysisInput);
            await network.CompleteAsync();
            await network.AwaitNetworkCompletionAsync(TimeSpan.FromSeconds(60));
        }
        CsvWriterOptions.WriteToCsv = false;

        Assert.NotNull(results);
        // Only element 1 holds the node whose displacement alternates, so only its check point is damaged.
        double Damage(int checkPoint) => results.FatigueCheckPointResults.Single(r => r.CheckPointId == checkPoint)
            .ResultEvaluations.SelectMany(e => e.DamageResults).Max(d => d.Damage);
        Assert.True(Damage(1) > 0);
        Assert.Equal(0, Damage(2));
        var lis = Path.Combine(folder, "SesamCore_screen1.lis");
        using (var writer = new StreamWriter(lis))
        {
            var specification = results.FatigueCheckPointResults.First().ElementCheckPointSpecification!;
            FatigueAnalysisRunWriter.SaveScreeningResultsToLisFile(writer, results.FatigueCheckPointResults, specification.CheckPointSide, specification.ElementCheck);
        }
        Assert.Contains(Damage(1).ToString("G5", CultureInfo.InvariantCulture), File.ReadAllText(lis));
        Assert.Equal(5, File.ReadAllLines(Path.Combine(folder, "ElementStresses_id_1.csv")).Length); // header and four time steps
    }
}
