/*
 * Checks JnlCommandHelper from several sides. Parsed statements rendered with ToString must parse
 * back to the same directive types and text, and rendering must not depend on the current culture.
 * Syntax and value errors must surface either as JnlParserException, with line and position, or as
 * argument exceptions. The JSON form must round-trip ids and text, and the fluent builders and
 * ElementSetParser must agree with parsed input. RenderableJournal feeds both round-trip tests.
 */
using MELVENIX.Sesam.Core;
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Assign;
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Select;
using MELVENIX.Sesam.Core.Jnl.Parser;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Set;
using Xunit;

namespace Tests.Jnl;

/// <summary>
/// The text, JSON and error forms of parsed commands, and the builders that give the same directives.
/// </summary>
[Collection("JNL")]
public class JnlCommandHelperTests
{
    // Statements whose directives render every value the command classes read.
    private const string RenderableJournal = """
        ASSIGN SN-CURVE DEFAULT MELVENIX2010-D-SEAFC
        ASSIGN HOTSPOT-SN-CURVE LOW HOTSPOT-MULTIAXIAL DNV-D
        ASSIGN STRESS-TYPE-K-FACTOR SET1 1 1 1 1 1 1 1 1 1 1 1 1 1 1 1.5
        ASSIGN MATERIAL-FACTOR 1.15
        ASSIGN BUCKLING-LOAD-FACTORS 1.2 1.3 0.7 1 0.9
        ASSIGN EFFECTIVE-WIDTH-METHOD 1
        CREATE WELD-NORMAL-LINE WNL1 COORDINATES 0 0 0 1.5 0 -2
        CREATE ELEMENT-SCREENING-CHECKPOINT-SET CPS1 1 2-5
        DEFINE FATIGUE-DAMAGE-TO-FILE OFF '' damage CSV
        DEFINE BUCKLING-SUPPORT-TYPE SNIPED
        DEFINE YIELD-ELEMENT-RESULT-POINTS ELEMENT-STRESS-POINTS
        SET CSV-SEPARATOR ';'
        SET WRITE-TO-CSV ON
        SET ELEMENT-SCREENING-USE-WELD-NORMAL-LINE OFF
        SET ELEMENT-SCREENING-SECTOR-ANGLE 30
        SET ELEMENT-SCREENING-CHECKPOINT-SET CPS1
        FILE OPEN CAPACITY-MODEL 'run' model
        FILE TRANSFER 2 SE2 LS1 'upper part'
        """;

    [Fact]
    public void RenderedCommandsParseBackToTheSameActions()
    {
        var actions = JnlCommandHelper.ParseCommands(RenderableJournal);
        var rendered = string.Join(Environment.NewLine, actions.Select(a => a.ToString()));

        var reparsed = JnlCommandHelper.ParseCommands(rendered);

        // Types alone would miss a changed value, and text alone a different directive that
        // renders the same; both must match.
        Assert.Equal(actions.Select(a => a.Directive.GetType()), reparsed.Select(a => a.Directive.GetType()));
        Assert.Equal(actions.Select(a => a.ToString()), reparsed.Select(a => a.ToString()));
    }

    [Fact]
    public void AFractionalSectorAngleRendersWithADecimalPointOnACommaLocale()
    {
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // On de-DE the decimal separator is a comma, so expecting "22.5" shows that rendering
        // ignores the current culture.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            Assert.EndsWith(" 22.5", new SectorAngleDirective { AngleDegrees = 22.5 }.ToString());
        }
        finally
        {
            // Restored in finally so a failed assertion cannot leave the changed culture for later
            // tests on this thread.
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void ATimeHistoryFatigueTimeRendersItsYearsTimeWindowAndStepIntervalAsTheJournalGivesThem()
    {
        // From the DEFINE test's reading, 25 is the years, 10 the start and 2 the step interval;
        // each must render as written, 20.5 keeping its decimal point and the others none.
        const string statement = "DEFINE TIME-HISTORY-FATIGUE-TIME USER-TIME 25 10 20.5 2";

        Assert.Equal(statement, Assert.Single(JnlCommandHelper.ParseCommands(statement)).ToString());
    }

    [Fact]
    public void SyntaxErrorGivesLineAndPosition()
    {
        var exception = Assert.Throws<JnlParserException>(() => JnlCommandHelper.ParseCommands(
            "ASSIGN MATERIAL-FACTOR 1.15\n  PRINT RESULTS\nSET WRITE-TO-CSV ON\n"));

        var error = Assert.Single(exception.ParserErrors);
        Assert.Equal((2, 2, "PRINT"), (error.Line, error.Position, error.Token.Text));
        // The statements around the error are still handed back with the exception.
        Assert.Equal(new[] { "ASSIGN MATERIAL-FACTOR 1.15", "SET WRITE-TO-CSV ON" }, exception.Commands.Select(c => c.ToString()));
    }

    [Fact]
    public void ValueRulesRaiseTheCommandErrors()
    {
        // The 12 selects the element and leaves three factors, while the K-factor statements in
        // RenderableJournal give fifteen.
        var scfCount = Assert.Throws<JnlParserException>(() => JnlCommandHelper.ParseCommands("ASSIGN STRESS-TYPE-K-FACTOR 12 1 1 1"));
        Assert.Equal("Command ASSIGN STRESS-TYPE-K-FACTORS: Illegal number of SCFs = 3.", Assert.Single(scfCount.ParserErrors).Message);
        // The faulty command is still returned, holding its three factors.
        Assert.Equal(3, Assert.IsType<StressTypeKFactors>(Assert.Single(scfCount.Commands).Directive).StressConcentrationFactors.Count);

        // Fourteen factors of 1 and a last one of 0.95, below 1.0.
        var scfBelowOne = Assert.Throws<JnlParserException>(() => JnlCommandHelper.ParseCommands("ASSIGN HOTSPOT-STRESS-TYPE-K-FACTOR DEFAULT 1 1 1 1 1 1 1 1 1 1 1 1 1 1 0.95"));
        Assert.Contains("less than 1.0", Assert.Single(scfBelowOne.ParserErrors).Message);

        var widthMethod = Assert.Throws<JnlParserException>(() => JnlCommandHelper.ParseCommands("SET WRITE-TO-CSV ON\n  ASSIGN EFFECTIVE-WIDTH-METHOD 3"));
        // Position 9 is where EFFECTIVE-WIDTH-METHOD starts, after two spaces and "ASSIGN ", so
        // the error points at the command name rather than at the value 3.
        Assert.Equal((2, 9), (Assert.Single(widthMethod.ParserErrors).Line, widthMethod.ParserErrors.Single().Position));

        // These two rules throw directly instead of being collected as parser errors.
        Assert.Throws<ArgumentOutOfRangeException>(() => JnlCommandHelper.ParseCommands("SET ELEMENT-SCREENING-SECTOR-ANGLE 90"));
        Assert.Throws<ArgumentException>(() => JnlCommandHelper.ParseCommands("SET ELEMENT-SCREENING-USE-WELD-NORMAL-LINE"));
    }

    [Fact]
    public void JsonFormRoundTrips()
    {
        // The added SELECT statement checks that a nested element-set selection is restored as
        // well.
        var actions = JnlCommandHelper.ParseCommands(RenderableJournal + "SELECT ELEMENTS INCLUDE SET FLAT\n");

        var json = JnlCommandHelper.SerializeCommandsInJsonFormat(actions);
        var restored = JnlCommandHelper.DeserializeCommandsFromJsonFormat(json);

        Assert.Equal(actions.Select(a => a.Id), restored.Select(a => a.Id));
        Assert.Equal(actions.Select(a => a.ToString()), restored.Select(a => a.ToString()));
        var selection = Assert.IsType<Elements>(restored.Last().Directive).ElementsSelectionCriteria;
        Assert.Equal("FLAT", Assert.IsType<ElementSet>(selection.ElementsSelection).SetName);
    }

    [Fact]
    public void ElementSetParserAndBuildersMatchTheParser()
    {
        var actions = JnlCommandHelper.ParseCommands("""
            SELECT ELEMENTS INCLUDE ALL
            SELECT SET-ELEMENTS S1 INCLUDE SET FLAT
            SELECT SET-ELEMENTS S2 ONLY ALL
            ASSIGN SN-CURVE 12 DNVGLRP-C203
            SET CSV-SEPARATOR ','
            """);

        // With INCLUDE ALL, the given element ids come back unchanged.
        Assert.Equal(new[] { 7, 8 }, ElementSetParser.GetElements(actions, new[] { 7, 8 }));
        // The set named in SELECT SET-ELEMENTS is expected ahead of the sets passed in.
        Assert.Equal(new[] { "FLAT", "DECK", "BOTTOM" }, ElementSetParser.GetElementSets(actions, new[] { "DECK", "BOTTOM" }));

        // The builder joins collection and id with a hyphen, giving the same text as the parsed
        // fourth statement.
        var built = Commands.Assign(a => new SnCurve("DNVGLRP", "C203").AppliesToElement(12));
        Assert.Equal(actions[3].ToString(), built.ToString());
        var separator = Commands.Set(s => new CsvSeparatorDirective { Separator = ',' });
        Assert.Equal(actions[4].ToString(), separator.ToString());
    }
}
