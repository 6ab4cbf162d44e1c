using GALDALOR.Sesam.Commons.ConceptCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    /// <summary>
    /// Implementation of the <see cref="IPlotExportService"/> interface.
    /// </summary>
    public class PlotExportService : IPlotExportService
    {
        /// <summary>Writes the plot model as a PDF page of the given size (points).</summary>
        public void ExportPdf(System.IO.Stream stream, object model, double width, double height) =>
            new OxyPlot.PdfExporter { Width = width, Height = height }.Export((OxyPlot.IPlotModel)model, stream);

        /// <summary>Writes the plot model as a PNG image of the given size (pixels) and resolution (dpi).</summary>
        public void ExportPng(System.IO.Stream stream, object model, int width, int height, int resolution) =>
            new OxyPlot.SkiaSharp.PngExporter { Width = width, Height = height, Dpi = resolution }.Export((OxyPlot.IPlotModel)model, stream);

        /// <summary>Writes the plot model as an SVG document of the given size.</summary>
        public void ExportSvg(System.IO.Stream stream, object model, double width, double height) =>
            new OxyPlot.SvgExporter { Width = width, Height = height }.Export((OxyPlot.IPlotModel)model, stream);
    }
}
