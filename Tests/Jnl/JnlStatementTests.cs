/*
 * Parses one journal for each statement family (ASSIGN, CREATE, DEFINE, SELECT, SET, FILE and
 * RUN). Each statement must become an action of the matching kind, carrying a directive whose
 * fields hold the statement's values. ParseFile writes each journal to a temporary file and parses
 * the text read back, and Directive<T> asserts and casts one action's directive. The SET test also
 * checks the static CSV writer options those statements change.
 */
using MELVENIX.Sesam.Core;
using MELVENIX.Sesam.Core.Actions;
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Assign;
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Create;
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Define;
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.File;
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Run;
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Select;
using MELVENIX.Sesam.Core.FatigueAnalysis.Helpers;
using MELVENIX.Sesam.Core.Jnl.Parser;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Assign;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Define;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Run;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Select;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Set;
using Xunit;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace Tests.Jnl;

/// <summary>
/// A journal file of each statement family, parsed through JnlCommandHelper into the actions and
/// directives that 062's command classes build. (One collection with JnlCommandHelperTests: the CSV
/// settings that SET statements write are static.)
/// </summary>
[Collection("JNL")]
public class JnlStatementTests
{
    internal static List<IExecutionAction> ParseFile(string journal)
    {
        // A GUID in the name keeps the files of concurrent runs apart, and the finally deletes the
        // file even when parsing throws.
        var path = Path.Combine(Path.GetTempPath(), $"jnl-{Guid.NewGuid():N}.jnl");
        System.IO.File.WriteAllText(path, journal);
        try
        {
            // The text read back from disk is parsed, rather than the literal, so the journal goes
            // through a file as it would in use.
            return JnlCommandHelper.ParseCommands(System.IO.File.ReadAllText(path));
        }
        finally
        {
            System.IO.File.Delete(path);
        }
    }

    /// <summary>
    /// Fails the test unless the action's directive is exactly of type T, and returns it typed.
    /// </summary>
    private static T Directive<T>(IExecutionAction action) => Assert.IsType<T>(action.Directive);

    [Fact]
    public void AssignStatements()
    {
        // The raw string's shared indentation is removed, so each statement starts its line; the
        // first line is a % comment.
        var actions = ParseFile("""
            % screening template line
            ASSIGN SN-CURVE 12 DNVGLRP-C203-2016_RINA-R7
            ASSIGN SN-CURVE-SORTED SET1 DNV-D MELVENIX C
            ASSIGN HOTSPOT-SN-CURVE low HOTSPOT-MULTIAXIAL DNV-D
            ASSIGN STRESS-TYPE-K-FACTOR DEFAULT 1 1 1 1 1 1 1 1 1 1 1 1 1 1 1.5
            ASSIGN HOTSPOT-STRESS-TYPE-K-FACTOR 101 1 1 1 1 1 1 1 1 1 1 1 1 1 1 2
            ASSIGN MATERIAL-FACTOR 1.15
            ASSIGN BUCKLING-LOAD-FACTORS 1.2 1.3 0.7 1.0 0.9
            ASSIGN YIELD-STRESS-FACTOR PLATES 1.1
            ASSIGN EFFECTIVE-WIDTH-METHOD 2
            ASSIGN ELEMENT-SCREENING-METHOD max-principal-stress
            ASSIGN ELEMENT-SCREENING-SECTOR-METHOD SECTOR
            ASSIGN WELD-NORMAL-LINE-TO-ELEMENT 12 WNL1
            ASSIGN WELD-NORMAL-LINE-TO-ELEMENT-SCREENING-CHECKPOINT-SET CPS1 WNL1
            """);

        // Thirteen statements follow the comment line and give thirteen actions; the comment line
        // gives none.
        Assert.Equal(13, actions.Count);
        Assert.All(actions, a => Assert.IsType<Assign>(a));
        Assert.Equal(2, actions[0].CommandContext.Line);
        Assert.Equal("ASSIGN SN-CURVE 12 DNVGLRP-C203-2016_RINA-R7", actions[0].CommandContext.Statement);

        var snCurve = Directive<SnCurve>(actions[0]);
        // The curve token splits at its first hyphen only: the collection is the part before it,
        // and the id keeps the rest, later hyphens included.
        Assert.Equal((SnCurveSelection.ElementId, 12, "DNVGLRP", "C203-2016_RINA-R7"),
            (snCurve.Selection, snCurve.ElementId, snCurve.SnCurveCollection, snCurve.SnCurveId));
        var sorted = Directive<SnCurveSorted>(actions[1]);
        // Of the tokens after SET1, only the last two are checked, read as selection type and
        // classification.
        Assert.Equal((SnCurveSelection.ElementSet, "SET1", "MELVENIX", "C"),
            (sorted.Selection, sorted.ElementName, sorted.SelectionType, sorted.Classification));
        var hotspotSnCurve = Directive<HotspotSnCurve>(actions[2]);
        // The lower-case "low" must still map to the Low level.
        Assert.Equal((HotspotSnCurveLevel.Low, "DNV", "D"), (hotspotSnCurve.Level, hotspotSnCurve.SnCurveCollection, hotspotSnCurve.SnCurveId));
        var kFactors = Directive<StressTypeKFactors>(actions[3]);
        Assert.Equal(StressTypeKFactorSelection.Default, kFactors.Selection);
        // Index 14 is the fifteenth factor, the 1.5 that ends the statement.
        Assert.Equal(1.5, kFactors.StressConcentrationFactors[14]);
        var hotspotKFactors = Directive<HotSpotStressTypeKFactors>(actions[4]);
        // 101 is read as a node id, followed by fifteen factors.
        Assert.Equal((HotSpotStressTypeKFactorSelection.NodeId, 101, 15), (hotspotKFactors.Selection, hotspotKFactors.NodeId, hotspotKFactors.StressConcentrationFactors.Count));
        Assert.Equal(1.15, Directive<MaterialFactorDirective>(actions[5]).Gamma);
        var loadFactors = Directive<BucklingLoadFactorsDirective>(actions[6]);
        // The five numbers map in order to G, Q, E, D and P.
        Assert.Equal((1.2, 1.3, 0.7, 1.0, 0.9), (loadFactors.G, loadFactors.Q, loadFactors.E, loadFactors.D, loadFactors.P));
        var yieldStressFactor = Directive<YieldStressFactorDirective>(actions[7]);
        // PLATES is a name rather than a number, so it selects an element set.
        Assert.Equal((1.1, YieldStressFactorSelection.ElementSet, "PLATES"), (yieldStressFactor.UsageFactorScaling, yieldStressFactor.Selection, yieldStressFactor.ElementName));
        Assert.Equal(2, Directive<EffectiveWidthMethodDirective>(actions[8]).Method);
        // Hyphenated lower-case keywords map to enum members, e.g. max-principal-stress to
        // MaxPrincipalStress.
        Assert.Equal(SesamFatigueCheckPointElementMethod.MaxPrincipalStress, Directive<ElementScreeningMethod>(actions[9]).Method);
        Assert.Equal(SesamFatigueSectorMethod.Sector, Directive<ElementScreeningSectorMethod>(actions[10]).Method);
        var toElement = Directive<WeldNormalLineToElementDirective>(actions[11]);
        // 12 selects by element id and WNL1 names the weld normal line.
        Assert.Equal((WeldNormalLineToElementSelection.ElementId, 12, "WNL1"), (toElement.Selection, toElement.ElementId, toElement.WnlName));
        var toCheckpointSet = Directive<WeldNormalLineToCheckpointSetDirective>(actions[12]);
        Assert.Equal((WeldNormalLineToCheckpointSetSelection.CheckpointSet, "CPS1", "WNL1"), (toCheckpointSet.Selection, toCheckpointSet.CheckpointSetName, toCheckpointSet.WnlName));
    }

    [Fact]
    public void CreateStatements()
    {
        var actions = ParseFile("""
            CREATE FATIGUE-CHECK-POINTS ELEMENT-CHECK CENTRE-SURFACE-POINTS BOTH-SIDES
            CREATE FATIGUE-CHECK-POINTS HOTSPOT-CHECK ONLY HS1 'Weld A' NODE 10 20 COORDINATES 11 1.0 2.0 3.0 ENTER NODE 30 TOP-LEVEL
            CREATE WELD-NORMAL-LINE WNL1 COORDINATES 0 0 0 1.5 0 -2
            CREATE ELEMENT-SCREENING-CHECKPOINT-SET CPS1 1 2-5 9
            """);

        Assert.All(actions, a => Assert.IsType<Create>(a));
        // ELEMENT-CHECK gives an ElementCheck, and BOTH-SIDES maps to BothSide.
        var elementCheck = Assert.IsType<ElementCheck>(Directive<FatigueCheckPoints>(actions[0]).CheckPoints);
        Assert.Equal((ElementCheckType.CentreSurfacePoints, CheckPointsSelectionType.BothSide),
            (elementCheck.ElementCheckType, elementCheck.CheckPointsSelectionType));

        var hotspot = Assert.IsType<HotspotCheck>(Directive<FatigueCheckPoints>(actions[1]).CheckPoints);
        // The quoted 'Weld A' becomes the description without quotes, and the trailing TOP-LEVEL
        // sets the coordinate system.
        Assert.Equal((HotspotSelectionType.Only, "HS1", "Weld A", CoordinateSystemType.TopLevelSuperElement),
            (hotspot.SelectionType, hotspot.HotspotName, hotspot.Description, hotspot.CoordinateSystemType));
        var node = Assert.IsType<NodeIdentification>(hotspot.HotspotIdentification);
        // NODE 10 20 reads as element 10, then node 20.
        Assert.Equal((10, 20), (node.ExternalElementNumber, node.ExternalNodeNumber));
        var coordinates = Assert.IsType<CoordinatesIdentification>(hotspot.HotspotIdentificationInterpolationPointT2);
        // COORDINATES 11 1.0 2.0 3.0 gives element 11 and float coordinates for the second
        // interpolation point; no third point is given, so T3 stays null.
        Assert.Equal((11, 1f, 2f, 3f), (coordinates.ExternalElementNumber, coordinates.XCoordinate, coordinates.YCoordinate, coordinates.ZCoordinate));
        Assert.Null(hotspot.HotspotIdentificationInterpolationPointT3);
        var auxiliary = Assert.IsType<EnterHotspotAuxiliaryPoint>(hotspot.HotspotAuxiliaryPoint);
        // ENTER NODE 30 becomes the auxiliary point with node 30.
        Assert.Equal(30, Assert.IsType<NodeAuxiliaryPoint>(auxiliary.EnterAuxiliaryPoint).NodeNumber);

        var weldNormalLine = Directive<WeldNormalLineDefinitionDirective>(actions[2]);
        // The six numbers are two points; the fourth and sixth, 1.5 and -2, are X2 and Z2.
        Assert.Equal(("WNL1", 1.5, -2.0), (weldNormalLine.Name, weldNormalLine.X2, weldNormalLine.Z2));

        var checkpointSet = Directive<ElementScreeningCheckpointSetDefinitionDirective>(actions[3]);
        // The tokens keep ranges as text; expanding "2-5" yields 2, 3, 4 and 5, so the set is 1 to
        // 5 plus 9.
        Assert.Equal(new[] { "1", "2-5", "9" }, checkpointSet.CheckpointIdTokens);
        Assert.Equal(new HashSet<int> { 1, 2, 3, 4, 5, 9 }, CheckpointSetTokenExpander.Expand(checkpointSet.CheckpointIdTokens));
    }

    [Fact]
    public void DefineStatements()
    {
        var actions = ParseFile("""
            DEFINE TIME-HISTORY-FATIGUE-TIME UNIT-TIME 0 3600 1
            DEFINE TIME-HISTORY-FATIGUE-TIME USER-TIME 25 10 20 2
            DEFINE TIME-HISTORY-BUCKLING-TIME UNIT-TIME 0 10 2
            DEFINE FATIGUE-DAMAGE-TO-FILE ON '' damage CSV
            DEFINE FATIGUE-RESULTS-DUMP FILE-STATUS NEW
            DEFINE BUCKLING-SUPPORT-TYPE SNIPED
            DEFINE YIELD-ELEMENT-RESULT-POINTS ELEMENT-STRESS-POINTS
            DEFINE ELEMENT-SCREENING-INTERMEDIATE-OUTPUT STRESS-RANGES-ONLY CSV
            DEFINE BEAM-SPLIT STRUCTURE ALL-JOINTS
            """);

        Assert.All(actions, a => Assert.IsType<Define>(a));
        var unitTime = Directive<TimeHistoryFatigueTime>(actions[0]);
        // UNIT-TIME 0 3600 1 reads as start 0, end 3600 and step interval 1.
        Assert.Equal((TimeHistoryFatigueTimeSelection.UnitTime, 0.0, 3600.0, 1), (unitTime.Selection, unitTime.TimeStart, unitTime.TimeEnd, unitTime.TimeStepInterval));
        var userTime = Directive<TimeHistoryFatigueTime>(actions[1]);
        // USER-TIME puts the years first: 25 years, start 10 and step interval 2; the 20 between
        // is not checked here.
        Assert.Equal((TimeHistoryFatigueTimeSelection.UserTime, 25.0, 10.0, 2), (userTime.Selection, userTime.ExposureInYears, userTime.TimeStart, userTime.TimeStepInterval));
        var bucklingTime = Directive<TimeHistoryBucklingTimeDirective>(actions[2]);
        // Buckling time takes the same start, end and interval order as unit time.
        Assert.Equal((0.0, 10.0, 2), (bucklingTime.TimeStart, bucklingTime.TimeEnd, bucklingTime.TimeStepInterval));
        var damageToFile = Directive<FatigueDamageToFile>(actions[3]);
        // ON sets the time-series flag, and the empty quotes give an empty prefix.
        Assert.Equal((true, "", "damage", "CSV"), (damageToFile.TimeSeriesOnFile, damageToFile.FilePrefix, damageToFile.FileName, damageToFile.FileFormat));
        var dump = Directive<FatigueResultsDump>(actions[4]);
        // FILE-STATUS NEW gives the file-status selection with status New.
        Assert.Equal((FatigueResultsDumpSelection.FileStatus, FileStatus.New), (dump.Selection, dump.FileStatus));
        Assert.Equal(BucklingSupportTypeOptions.Sniped, Directive<BucklingSupportTypeDirective>(actions[5]).BucklingSupportTypeOption);
        Assert.Equal(YieldElementResultPointsOptions.ElementStressPoints, Directive<YieldElementResultPointsDirective>(actions[6]).YieldElementResultPointsOptions);
        var output = Directive<ElementScreeningIntermediateOutput>(actions[7]);
        // STRESS-RANGES-ONLY turns stress ranges on and leaves stress histories off.
        Assert.Equal((true, false, IntermediateOutputTextFormat.Csv), (output.Level.WriteStressRanges, output.Level.WriteStressHistories, output.TextFormat));
        Assert.Equal(BeamSplitStructureOptions.AllJoints, Directive<BeamSplitDirective>(actions[8]).BeamSplitStructureOption);
    }

    [Fact]
    public void SelectStatements()
    {
        var actions = ParseFile("""
            SELECT ELEMENTS ONLY GROUP 1 100 2
            SELECT ELEMENTS EXCLUDE VOLUME 0 1 -2 2 0 3.5
            SELECT SET-ELEMENTS S1 INCLUDE SET FLAT
            SELECT LOAD-CASE EXCLUDE LC12
            SELECT CODE-OF-PRACTICE NORSOK
            """);

        Assert.All(actions, a => Assert.IsType<Select>(a));
        var group = Directive<Elements>(actions[0]).ElementsSelectionCriteria;
        Assert.Equal(ElementsFilterType.Only, group.ElementFilterType);
        var elementGroup = Assert.IsType<ElementGroup>(group.ElementsSelection);
        // GROUP 1 100 2 reads as first element 1, last element 100 and step 2.
        Assert.Equal((1, 100, 2), (elementGroup.FirstElement, elementGroup.LastElement, elementGroup.Step));
        var volume = Directive<Elements>(actions[1]).ElementsSelectionCriteria;
        Assert.Equal(ElementsFilterType.Exclude, volume.ElementFilterType);
        // Of VOLUME 0 1 -2 2 0 3.5, the third and fourth numbers, -2 and 2, are expected as the Y
        // pair.
        Assert.Equal((-2f, 2f), Assert.IsType<ElementsContainedInVolume>(volume.ElementsSelection).Y);
        var setElements = Directive<SetElements>(actions[2]);
        Assert.Equal(("S1", ElementsFilterType.Include, "FLAT"),
            (setElements.SelectionName, setElements.ElementsSelectionCriteria.ElementFilterType, Assert.IsType<ElementSet>(setElements.ElementsSelectionCriteria.ElementsSelection).SetName));
        var loadCase = Directive<LoadCase>(actions[3]).LoadCaseSelectionCriteria;
        // LC12 is read as a load-case name under an exclude filter.
        Assert.Equal((LoadCaseFilterType.Exclude, "LC12"), (loadCase.LoadCaseFilterType, Assert.IsType<LoadCaseName>(loadCase.LoadCaseSelection).Name));
        Assert.Equal(CodeOfPractice.Norsok, Directive<CodeOfPracticeDirective>(actions[4]).CodeOfPractice);
    }

    [Fact]
    public void SetStatements()
    {
        var actions = ParseFile("""
            SET CSV-SEPARATOR '|'
            SET WRITE-TO-CSV OFF
            SET ELEMENT-SCREENING-USE-WELD-NORMAL-LINE ON
            SET ELEMENT-SCREENING-SECTOR-ANGLE 22.5
            SET ELEMENT-SCREENING-CHECKPOINT-SET CPS1
            """);

        Assert.All(actions, a => Assert.IsType<Set>(a));
        Assert.Equal('|', Directive<CsvSeparatorDirective>(actions[0]).Separator);
        // The static CsvWriterOptions already hold the new separator and flag after parsing alone,
        // without any action being run.
        Assert.Equal('|', CsvWriterOptions.CsvSeparator);
        // The on/off word is kept as text here, while the static option becomes a bool.
        Assert.Equal("OFF", Directive<WriteToCsvDirective>(actions[1]).Option);
        Assert.False(CsvWriterOptions.WriteToCsv);
        // Unlike WRITE-TO-CSV, this ON is read into a bool.
        Assert.True(Directive<UseWeldNormalLineDirective>(actions[2]).Use);
        // A fractional angle is accepted here, while 90 throws, as JnlCommandHelperTests checks.
        Assert.Equal(22.5, Directive<SectorAngleDirective>(actions[3]).AngleDegrees);
        Assert.Equal("CPS1", Directive<ActiveCheckpointSetDirective>(actions[4]).SetName);
    }

    [Fact]
    public void FileStatements()
    {
        var actions = ParseFile("""
            FILE OPEN SIN-DIRECT-ACCESS 'R1'
            FILE OPEN CAPACITY-MODEL 'run/' capacity.json
            FILE TRANSFER 1 SE1 LS1 'top level'
            FILE EXIT
            """);

        // Fully qualified to tell the action type apart from System.IO.File and the File
        // directives namespace imported above.
        Assert.All(actions, a => Assert.IsType<MELVENIX.Sesam.Core.Actions.File>(a));
        var sin = Directive<OpenFile>(actions[0]);
        // With one quoted argument, that argument is the file name and the prefix stays empty.
        Assert.Equal((FileType.SinDirectAccess, "", "R1"), (sin.FileType, sin.FilePrefix, sin.FileName));
        var capacityModel = Directive<OpenFile>(actions[1]);
        // With two, the quoted one is the prefix and the bare one the name.
        Assert.Equal((FileType.CapacityModel, "run/", "capacity.json"), (capacityModel.FileType, capacityModel.FilePrefix, capacityModel.FileName));
        var transfer = Directive<TransferSuperElement>(actions[2]);
        // TRANSFER 1 SE1 LS1 'top level' reads as super-element 1, its name, the load-set name and
        // a quoted description.
        Assert.Equal((1, "SE1", "LS1", "top level"), (transfer.SuperElement, transfer.SuperElementName, transfer.LoadSetName, transfer.Description));
        // FILE EXIT carries no values, so only the directive type is checked.
        Directive<Exit>(actions[3]);
    }

    [Fact]
    public void RunStatements()
    {
        var actions = ParseFile("""
            RUN FATIGUE-CHECK screeningrun1 'Screening run #1' ELEMENT-SCREENING
            RUN FATIGUE-CHECK hotspotrun1 'Hotspot run 1' HOTSPOT-PLATE-MULTIDIR YES
            RUN BUCKLING-CHECK runname1 description1 SIMPLIFIED PLATE SEL-CON CURRENT
            RUN YIELD-CHECK yield1 NONE
            RUN MEMBER-CHECK members1 'Members' MEMBERS ONLY ALL
            """);

        Assert.All(actions, a => Assert.IsType<Run>(a));
        var screening = Directive<FatigueCheck>(actions[0]);
        // ELEMENT-SCREENING selects the element fatigue check, and with nothing after it, results
        // are not saved.
        Assert.Equal(("screeningrun1", "Screening run #1", RunCalculationType.ElementFatigueCheck, false),
            (screening.RunName, screening.RunDescription, screening.RunCalculationType, screening.SaveResults));
        var hotspot = Directive<FatigueCheck>(actions[1]);
        // HOTSPOT-PLATE-MULTIDIR makes it a hotspot check, and the trailing YES turns saving on.
        Assert.True(hotspot.IsHotspotCheck && hotspot.SaveResults);
        var buckling = Directive<BucklingCheck>(actions[2]);
        Assert.Equal(("runname1", "description1", BucklingCheckOptions.Simplified, BucklingType.Plate, true, RunLoadCaseSelection.Current),
            (buckling.RunName, buckling.RunDescription, buckling.Option, buckling.Type, buckling.HasSelCon, buckling.LoadCaseSelection));
        var yield = Directive<YieldCheck>(actions[3]);
        // Given only NONE after the name, the yield check is expected with an empty description,
        // no SEL-CON and all load cases.
        Assert.Equal(("yield1", "", false, RunLoadCaseSelection.All), (yield.RunName, yield.RunDescription, yield.HasSelCon, yield.LoadCaseSelection));
        var member = Directive<MemberCheckRunDirective>(actions[4]);
        Assert.Equal(("members1", "Members"), (member.RunName, member.RunDescription));
    }
}
