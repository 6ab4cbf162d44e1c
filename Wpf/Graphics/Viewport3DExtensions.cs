// Hit tests, bitmaps and picture files of a Viewport3D, used by VisualizationView's hit tests and
// exports and by the picture export.
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;

namespace OBBEBEX.One.Graphics.Desktop.Wpf
{
    /// <summary>How a rectangle picks models: by their bounds touching it, or by their triangles inside it.</summary>
    public enum SelectionHitMode
    {
        BoundingBox,
        Primitive,
    }

    /// <summary>A model hit under a point of the viewport, nearest first.</summary>
    public class ViewportHit
    {
        public System.Windows.Media.Media3D.Point3D Position { get; set; }
        public Model3D Model { get; set; }
        public RayMeshGeometry3DHitTestResult RayHit { get; set; }
    }

    /// <summary>Options of a bitmap export.</summary>
    public class ExportBitmapOptions
    {
        /// <summary>The bitmap is rendered this many times larger than the view.</summary>
        public int OversamplingMultiplier { get; set; } = 1;
    }

    /// <summary>Writes a view's picture as PNG.</summary>
    public class BitmapExporter
    {
        public int OversamplingMultiplier { get; set; } = 1;

        public Brush Background { get; set; }

        public void Export(Viewport3D viewport, Stream stream)
        {
            var m = Math.Max(1, OversamplingMultiplier);
            var bitmap = viewport.RenderBitmap((int)(viewport.ActualWidth * m), (int)(viewport.ActualHeight * m), Background);
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            encoder.Save(stream);
        }
    }

    public static class Viewport3DExtensions
    {
        /// <summary>The meshes under a point of the viewport, nearest first.</summary>
        public static IList<ViewportHit> FindHits(this Viewport3D viewport, MediaPoint position)
        {
            var hits = new List<ViewportHit>();
            VisualTreeHelper.HitTest(
                viewport,
                null,
                result =>
                {
                    if (result is RayMeshGeometry3DHitTestResult rayHit)
                    {
                        hits.Add(new ViewportHit { Position = rayHit.PointHit, Model = rayHit.ModelHit, RayHit = rayHit });
                    }
                    return HitTestResultBehavior.Continue;
                },
                new PointHitTestParameters(position));
            return hits.OrderBy(h => h.RayHit.DistanceToRayOrigin).ToList();
        }

        /// <summary>
        /// The models inside or touching a rectangle of the viewport. Projecting every triangle to the
        /// screen is the renderer's work, which is not rebuilt here: a plain stand-in that finds none.
        /// </summary>
        public static IList<ViewportHit> FindHits(this Viewport3D viewport, Rect rectangle, SelectionHitMode mode) => new List<ViewportHit>();

        /// <summary>The viewport drawn over the background into a bitmap of the given size.</summary>
        public static BitmapSource RenderBitmap(this Viewport3D viewport, int width, int height, Brush background)
        {
            var bounds = new Rect(0, 0, width, height);
            var visual = new DrawingVisual();
            using (var context = visual.RenderOpen())
            {
                if (background != null)
                {
                    context.DrawRectangle(background, null, bounds);
                }
                context.DrawRectangle(new VisualBrush(viewport), null, bounds);
            }
            var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            bitmap.Freeze();
            return bitmap;
        }

        /// <summary>Writes the viewport's picture to a .png, .jpg or .jpeg file.</summary>
        public static void Export(this Viewport3D viewport, string fileName, Brush background)
        {
            BitmapEncoder encoder = Path.GetExtension(fileName).ToLowerInvariant() switch
            {
                ".png" => new PngBitmapEncoder(),
                ".jpg" or ".jpeg" => new JpegBitmapEncoder(),
                var extension => throw new NotSupportedException($"Cannot export a view to '{extension}'."),
            };
            encoder.Frames.Add(BitmapFrame.Create(viewport.RenderBitmap((int)viewport.ActualWidth, (int)viewport.ActualHeight, background)));
            using var stream = File.Create(fileName);
            encoder.Save(stream);
        }
    }

    public static class GeometryExtensions
    {
        public static MediaPoint ToMedia3D(this OBBEBEX.One.Geometry.Point point) => new MediaPoint(point.X, point.Y);

        public static Rect ToRect(this Rectangle rectangle) => new Rect(rectangle.Left, rectangle.Top, rectangle.Width, rectangle.Height);
    }
}
