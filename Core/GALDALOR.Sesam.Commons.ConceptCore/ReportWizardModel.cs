/*
 * Base for wizards that build a Report from a source concept. CreateReport places the report under
 * the current workspace's valid parent, names it after the source, lets the subclass fill it
 * through CreateReportCore, then selects it.
 */
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ConceptCore.Reporting;

namespace GALDALOR.Sesam.Commons.ConceptCore;

public abstract class ReportWizardModel:ValidatableObject
{
    protected readonly Concept Source;
    protected ReportWizardModel( Concept source )=>Source=source;
    protected abstract void CreateReportCore( Report report,IWorkspaceService workspaceService );
    public void CreateReport( IWorkspaceService workspaceService )
    {
        var reportsFolder=workspaceService.GetCurrentWorkspace().FirstValidParent( typeof(Report) );
        // For example, a source named Beam1 gives a report named Beam1Report.
        string name=Source.Name+"Report";
        
        var report=(Report)workspaceService.CreateConcept( typeof(Report),reportsFolder,name,false );

        CreateReportCore( report,workspaceService );
        workspaceService.SetSelectedConcepts( workspaceService,new[] { report } );
    }
}
