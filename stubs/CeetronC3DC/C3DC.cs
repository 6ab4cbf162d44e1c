// Compile-only stand-in for the Ceetron 3D view (C3DC) of the company scene graph, written from its
// callers (086 CeetronVisualizationView and PictureExportService). A renderer is not rebuilt: the view
// holds what it is given, draws nothing, and refuses to export a picture.
using System.IO;
using System.Windows.Controls;
using OBBEBEX.One.Geometry;
using OBBEBEX.One.Graphics.Shared.C3DC;
using Point = OBBEBEX.One.Geometry.Point;

namespace OBBEBEX.One.Graphics.Shared.C3DC
{
    /// <summary>The native scene node that C3DC builds for a scene-graph model.</summary>
    public class ModelImplementor
    {
        public object Model { get; set; }
    }
}

namespace OBBEBEX.One.Graphics.Desktop.C3DC
{
    /// <summary>Creates the C3DC implementors of scene-graph models.</summary>
    public class CeetronGraphicsFactory : IGraphicsFactory
    {
    }

    /// <summary>The C3DC 3D view control.</summary>
    public class VisualizationView : Control, IAnnotatedVisualizationView, ICoordinateInspector, IDisposable
    {
        public bool ShowMousePosition { get; set; }

        public CoordinateOverlayOptions OverlayOptions { get; set; } = CoordinateOverlayOptions.Default;

        /// <summary>Where the mouse points into the scene; the renderer picks it, so none here.</summary>
        public Point3D? GetCurrentMousePosition() => null;

        public void SetSelectedPoint(Point3D? point)
        {
        }

        public Color BackgroundTopColor { get; set; }

        public Color BackgroundBottomColor { get; set; }

        /// <summary>The native model shown.</summary>
        public object Model { get; set; }

        public Camera Camera { get; set; }

        public string Title { get; set; }

        public string Subtitle { get; set; }

        public Color TitleColor { get; set; }

        public Color CoordinateSystemLabelColor { get; set; }

        public bool ShowCoordinateSystem { get; set; }

        public IGraphicsFactory Factory { get; } = new CeetronGraphicsFactory();

        public ISelectionManager SelectionManager { get; set; }

        One.Graphics.Model IVisualizationView.Model => null;

        public IEnumerable<PointHitTestResult> HitTest(Point position, HitTestOptions options = null) => Array.Empty<PointHitTestResult>();

        public void Invalidate() => InvalidateVisual();

        public void ForceRedraw() => InvalidateVisual();

        public void ExportBitmap(Stream stream) => throw new NotSupportedException("The C3DC renderer is not available.");

        public void Dispose()
        {
        }
    }
}
