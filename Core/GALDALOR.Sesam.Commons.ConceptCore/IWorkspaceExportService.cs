/*
 * Contract for exporting a set of concepts to Excel, with the localization, workspace and
 * exception services passed in by the caller.
 */
using GALDALOR.Sesam.Commons.ApplicationCore;
using OBBEBEX.Sigma.ApplicationCore;
using System.Collections.Generic;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    /// <summary>
    /// WorkspaceExportService
    /// </summary>
    public interface IWorkspaceExportService
    {
        void ExportToExcel(ILocalizationService localizationService, IWorkspaceService workspaceService, IEnumerable<IConcept> concepts, IExceptionService exceptionService);
    }
}
