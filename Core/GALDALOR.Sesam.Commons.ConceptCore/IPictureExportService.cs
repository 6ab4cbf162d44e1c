using System.IO;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Exports a view as a picture.
/// </summary>
public interface IPictureExportService
{
    /// <summary>
    /// Writes a PNG of the view described by viewSettings to the stream, at the given pixel size
    /// and resolution.
    /// </summary>
    void ExportPng(Stream stream, ViewSetting viewSettings, int width, int height, int resolution);
}
