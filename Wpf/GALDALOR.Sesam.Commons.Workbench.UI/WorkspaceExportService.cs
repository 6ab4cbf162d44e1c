/*
 * Builds a WorkspaceReportGenerator from the supplied services and has it produce a report on the
 * given concepts within the currently open workspace.
 */
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.ConceptCore.ReportGenerator;
using GALDALOR.Sesam.Commons.PresentationCore.Actipro;
using System.Collections.Generic;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    public class WorkspaceExportService : IWorkspaceExportService
    {
        public void ExportToExcel(ILocalizationService localizationService, IWorkspaceService workspaceService, IEnumerable<IConcept> concepts, OBBEBEX.Sigma.ApplicationCore.IExceptionService exceptionService)
        {
            var generator = new WorkspaceReportGenerator(localizationService, workspaceService, exceptionService);
            // The current workspace is passed through as returned, null included. Any output or
            // error comes from the generator, and this method returns nothing.
            generator.GenerateReport(workspaceService.GetCurrentWorkspace(), concepts);
        }
    }
}
