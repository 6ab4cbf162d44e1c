using System.IO;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Exports plot models to different formats.
/// </summary>
public interface IPlotExportService
{
    /// <summary>
    /// PDF and SVG take a double width and height, while PNG takes an integer pixel size plus a
    /// resolution.
    /// </summary>
    void ExportPdf(Stream stream, object model, double width, double height);

    void ExportPng(Stream stream, object model, int width, int height, int resolution);

    void ExportSvg(Stream stream, object model, double width, double height);
}
