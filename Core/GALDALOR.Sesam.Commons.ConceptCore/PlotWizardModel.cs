/*
 * Creates a Plot under the current workspace's first valid parent, named with the source's name
 * plus "Plot". A subclass then fills it through CreatePlotCore, and the plot is selected and
 * opened.
 */
using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

public abstract class PlotWizardModel(Concept source) : ValidatableObject
{
    protected readonly Concept Source = source;
    protected abstract void CreatePlotCore(Plot plot, IWorkspaceService workspaceService);

    public void CreatePlot(IWorkspaceService workspaceService)
    {
        var parent = ((WorkspaceBase)workspaceService.GetCurrentWorkspace()).FirstValidParent(typeof(Plot));
        string plotName = Source.Name + "Plot";
        var plot = (Plot)workspaceService.CreateConcept(typeof(Plot), parent, plotName);

        this.CreatePlotCore(plot, workspaceService);

        workspaceService.SetSelectedConcepts(null, new[] { plot });
        plot.Open();
    }
}
