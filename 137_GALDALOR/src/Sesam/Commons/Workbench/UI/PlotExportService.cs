using GALDALOR.Sesam.Commons.ConceptCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    /// <summary>
    /// Implementation of the <see cref="IPlotExportService"/> interface.
    /// </summary>
    public class PlotExportService : IPlotExportService
    {
    }
}
