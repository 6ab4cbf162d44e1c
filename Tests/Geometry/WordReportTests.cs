using System.Reflection;
using DocumentFormat.OpenXml.Packaging;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.ConceptCore.ReportGenerator;
using OBBEBEX.Sigma.ApplicationCore;
using Xunit;

namespace Tests.Geometry;

[Collection("UnitProvider.Default")]
public class WordReportTests
{
    [Fact]
    public void ReportWithTextGeneratesAWordDocumentFromTheDefaultTemplate()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        var workspace = new Workspace { Name = "Ws" };
        ((IWorkspace)workspace).SetFileName(Path.Combine(folder, "Ws.hydx"));
        var report = new Report { Name = "Summary" };
        workspace.Add(report);
        new Text(report, "Intro") { Content = "Heave stays below one metre." };
        var workspaces = DispatchProxy.Create<IWorkspaceService, CurrentWorkspace>();
        ((CurrentWorkspace)(object)workspaces).Workspace = workspace;

        new WordReportGenerator(null, workspaces, new ExceptionService(new EventAggregator())).GenerateReport(report);

        var file = Directory.GetFiles(folder, "*.docx", SearchOption.AllDirectories).Single();
        using var document = WordprocessingDocument.Open(file, false);
        Assert.Contains("Heave stays below one metre.", document.MainDocumentPart!.Document.Body!.InnerText);
    }

    /// <summary>The workspace service of a test: it only knows the current workspace.</summary>
    public class CurrentWorkspace : DispatchProxy
    {
        public IWorkspace Workspace { get; set; }

        protected override object Invoke(MethodInfo targetMethod, object[] args) =>
            targetMethod.Name == nameof(IWorkspaceService.GetCurrentWorkspace) ? Workspace : null;
    }
}
