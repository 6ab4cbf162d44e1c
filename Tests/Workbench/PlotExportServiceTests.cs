/*
 * Exports one titled line-series plot to PDF, PNG and SVG streams through PlotExportService. Each
 * output is checked by its leading bytes or by the title text inside it.
 */
using GALDALOR.Sesam.Commons.Workbench.UI;
using OxyPlot;
using OxyPlot.Series;

namespace Tests.Workbench
{
    // 137's plot export service, which the plot document (053 PlotViewModel) and the workspace hand their
    // plot models to for PDF, PNG and SVG files.
    public class PlotExportServiceTests
    {
        /// <summary>
        /// Each export call gets a model of its own from this method.
        /// </summary>
        private static PlotModel Model()
        {
            var model = new PlotModel { Title = "RAO heave" };
            model.Series.Add(new LineSeries { ItemsSource = new[] { new DataPoint(0, 0), new DataPoint(1, 2), new DataPoint(2, 1) } });
            return model;
        }

        [Fact]
        public void PlotIsWrittenAsPdfPngAndSvg()
        {
            var service = new PlotExportService();
            using var pdf = new MemoryStream();
            using var png = new MemoryStream();
            using var svg = new MemoryStream();

            service.ExportPdf(pdf, Model(), 400, 300);
            service.ExportPng(png, Model(), 400, 300, 96);
            service.ExportSvg(svg, Model(), 400, 300);

            // A PDF starts with "%PDF", and a PNG starts with the signature bytes 0x89 'P' 'N'
            // 'G'.
            Assert.StartsWith("%PDF", Encoding.ASCII.GetString(pdf.ToArray(), 0, 4));
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.ToArray().Take(4));
            // SVG is text, so the plot title appears literally in the output.
            Assert.Contains("RAO heave", Encoding.UTF8.GetString(svg.ToArray()));
        }

    }
}
