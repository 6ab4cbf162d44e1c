/*
 * Generates reports from a workspace and reads the files back with the Open XML SDK: a Word
 * document from the default template with text, a section heading and a table; a Word document
 * from the template a report gets when made in a workspace, with its ReportContent bookmark
 * filled; and an Excel workbook with a sheet for the table. The shared helper builds a workspace
 * whose file lies in a fresh temp folder, a concept offering rows and a table on those rows, with
 * a DispatchProxy standing in for the workspace service.
 */
using System.Reflection;
using DocumentFormat.OpenXml.Packaging;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.ConceptCore.ReportGenerator;
using OBBEBEX.Sigma.ApplicationCore;
using Xunit;
using Spreadsheet = DocumentFormat.OpenXml.Spreadsheet;
using Wordprocessing = DocumentFormat.OpenXml.Wordprocessing;

namespace Tests.Geometry;

[Collection("UnitProvider.Default")]
public class WordReportTests
{
    [Fact]
    public void ReportWithTextAndTableGeneratesAWordDocumentFromTheDefaultTemplate()
    {
        var (workspace, workspaces, table) = CreateWorkspaceWithTable();
        var report = new Report { Name = "Summary" };
        workspace.Add(report);
        new Text(report, "Intro") { Content = "Heave stays below one metre." };
        var section = new Section(report, "Results");
        new TableReference(section, "Rao") { Reference = table };

        new WordReportGenerator(null, workspaces, new ExceptionService(new EventAggregator())).GenerateReport(report);

        // Single fails the test on no file or on more than one, wherever below the workspace
        // folder it was written.
        var file = Directory.GetFiles(workspace.GetPhysicalPath(), "*.docx", SearchOption.AllDirectories).Single();
        using var document = WordprocessingDocument.Open(file, false);
        var body = document.MainDocumentPart!.Document.Body!;
        Assert.Contains("Heave stays below one metre.", body.InnerText);
        // The section's heading (a generated "heading 1" style: the default template has none), then the table's title.
        Assert.Contains("ResultsHeave RAO", body.InnerText);
        // The document must hold exactly one table; each row becomes the texts of its cells.
        var rows = body.Descendants<Wordprocessing.Table>().Single().Elements<Wordprocessing.TableRow>()
            .Select(r => r.Elements<Wordprocessing.TableCell>().Select(c => c.InnerText).ToArray()).ToArray();
        // A header row plus one row per RaoRow item: 1 + 2 = 3.
        Assert.Equal(3, rows.Length);
        // The header puts Amplitude before Frequency, the reverse of the record's declaration
        // order.
        Assert.Equal(["Amplitude", "Frequency"], rows[0]);
        // The first item, RaoRow(0.5, 1.2), shows in that column order as 1.2 then 0.5.
        Assert.Equal(["1.2", "0.5"], rows[1]);
        // Grid before the rows, widths inside the table's and cells' properties: a document Word opens.
        Assert.Empty(new DocumentFormat.OpenXml.Validation.OpenXmlValidator(DocumentFormat.OpenXml.FileFormatVersions.Office2010).Validate(document));
    }

    [Fact]
    public void ReportCreatedInTheWorkspaceFillsTheReportContentBookmarkOfTheShippedTemplate()
    {
        // Uses the full WorkspaceService built in WorkspaceServiceTests, so the workspace is
        // created on disk in a folder of its own.
        var service = WorkspaceServiceTests.CreateService();
        service.Create(typeof(Workspace), Directory.CreateTempSubdirectory().FullName, "Ws", "Ws", workspaceExtension: ".hydx");
        var workspace = (Workspace)service.GetCurrentWorkspace()!;
        // The constructor the object factory calls: it sets the template to the default one copied out of the program.
        var report = new Report(new ReportsFolder(workspace, "Reports"), "Summary");
        new Text(new Section(report, "Results"), "Intro") { Content = "Heave stays below one metre." };

        new WordReportGenerator(null, service, new ExceptionService(new EventAggregator())).GenerateReport(report);

        using var document = WordprocessingDocument.Open(Directory.GetFiles(workspace.GetPhysicalPath(), "*.docx", SearchOption.AllDirectories).Single(), false);
        var body = document.MainDocumentPart!.Document.Body!;
        // Equality rather than Contains: the body holds only the section heading and the text,
        // with no other template text around the filled bookmark.
        Assert.Equal("ResultsHeave stays below one metre.", body.InnerText);
        Assert.DoesNotContain(body.Descendants<Wordprocessing.BookmarkStart>(), b => b.Name == "ReportContent");
    }

    [Fact]
    public void WorkspaceReportWritesATableAsASpreadsheet()
    {
        var (workspace, workspaces, table) = CreateWorkspaceWithTable();

        // What the browser's export to Excel does (137 WorkspaceExportService.ExportToExcel).
        var localization = new XmlLocalizationService { LocalizationFolder = "Localization" };
        new WorkspaceReportGenerator(localization, workspaces, new ExceptionService(new EventAggregator()))
            .GenerateReport(workspaces.GetCurrentWorkspace(), [table]);

        // The workbook takes the workspace's name and is opened directly in its folder, so another
        // name or a subfolder fails here.
        using var spreadsheet = SpreadsheetDocument.Open(Path.Combine(workspace.GetPhysicalPath(), "Ws.xlsx"), false);
        // One sheet, named after the table concept's name rather than its title "Heave RAO".
        var sheet = spreadsheet.WorkbookPart!.Workbook.Descendants<Spreadsheet.Sheet>().Single();
        Assert.Equal("RaoTable", sheet.Name!.Value);
        // The sheet's Id is the relationship id that leads to its worksheet part.
        var rows = ((WorksheetPart)spreadsheet.WorkbookPart.GetPartById(sheet.Id!)).Worksheet.Descendants<Spreadsheet.Row>()
            .Select(r => r.Elements<Spreadsheet.Cell>().Select(c => c.InnerText).ToArray()).ToArray();
        Assert.Equal(["Amplitude", "Frequency"], rows[0]);
        Assert.Equal(["1.2", "0.5"], rows[1]);
        // The frequency 1.0 is written as "1", with no decimal part.
        Assert.Equal(["0.4", "1"], rows[2]);
    }

    /// <summary>A workspace saved to a temp folder with a table of a host concept's rows, and a workspace service that knows it.</summary>
    private static (Workspace, IWorkspaceService, Table) CreateWorkspaceWithTable()
    {
        // The file name set below puts the workspace file in a fresh temp folder, under which the
        // tests look for the generated files.
        var workspace = new Workspace { Name = "Ws" };
        ((IWorkspace)workspace).SetFileName(Path.Combine(Directory.CreateTempSubdirectory().FullName, "Ws.hydx"));
        var rao = new HeaveRao { Name = "Rao" };
        workspace.Add(rao);
        var tables = new TablesFolder { Name = "Tables" };
        workspace.Add(tables);
        // ItemsSource "Rows" names the DataSource that HeaveRao offers under that name.
        var table = new Table(tables, "RaoTable") { Source = rao, ItemsSource = "Rows", Title = "Heave RAO" };
        // Builds one column per property of the row items, giving the Amplitude and Frequency
        // header seen in the reports.
        table.GenerateAllColumns();
        // DispatchProxy.Create returns an instance derived from CurrentWorkspace, so the cast on
        // the next line reaches its Workspace property.
        var workspaces = DispatchProxy.Create<IWorkspaceService, CurrentWorkspace>();
        ((CurrentWorkspace)workspaces).Workspace = workspace;
        return (workspace, workspaces, table);
    }

    /// <summary>The workspace service of a test: it only knows the current workspace.</summary>
    public class CurrentWorkspace : DispatchProxy
    {
        public IWorkspace Workspace { get; set; }

        protected override object Invoke(MethodInfo targetMethod, object[] args) =>
            targetMethod.Name == nameof(IWorkspaceService.GetCurrentWorkspace) ? Workspace : null;
    }

    /// <summary>A concept of the host application that offers its rows to tables, as its result concepts do.</summary>
    public class HeaveRao : Concept, IDataSourceProvider
    {
        /// <summary>
        /// The items are two RaoRow records: frequencies 0.5 and 1.0 with amplitudes 1.2 and 0.4.
        /// </summary>
        public IEnumerable<DataSource> GetDataSources() =>
            [new DataSource { Name = "Rows", Items = new List<RaoRow> { new(0.5, 1.2), new(1.0, 0.4) } }];
    }

    public record RaoRow(double Frequency, double Amplitude);
}
