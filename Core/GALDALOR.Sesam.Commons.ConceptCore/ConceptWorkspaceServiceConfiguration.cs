/*
 * Extends the workspace service configuration with settable plot export, visualization and
 * rendering services.
 */
namespace GALDALOR.Sesam.Commons.ConceptCore
{
	public class ConceptWorkspaceServiceConfiguration : WorkspaceServiceConfiguration
	{
		public IPlotExportService PlotExportService { get; set; }

		public IVisualizationService VisualizationService { get; set; }

		public IRenderingService RenderingService { get; set; }
	}
}
