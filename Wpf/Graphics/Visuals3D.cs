// Missing renderer internals of 031 (screen-space lines and points, 3D texts, cut planes), written
// from their callers (the Line/Point/OrientedText model implementors, CutPlanesImplementor).
// A renderer is not rebuilt: these are plain stand-ins that hold what the implementors set and give
// the implementors an empty WPF model to tag; they draw nothing and cut nothing.
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace OBBEBEX.One.Graphics.Desktop.Wpf
{
    /// <summary>Line segments (two points each) drawn at a fixed screen thickness.</summary>
    public class LinesVisual3D : ModelVisual3D
    {
        public LinesVisual3D() => Content = new Model3DGroup();

        public Point3DCollection Points { get; set; } = new Point3DCollection();
        public System.Windows.Media.Color Color { get; set; } = System.Windows.Media.Colors.Black;
        public double Thickness { get; set; } = 1;
        public double DepthOffset { get; set; }
    }

    /// <summary>Points drawn as squares of a fixed screen size.</summary>
    public class PointsVisual3D : ModelVisual3D
    {
        public PointsVisual3D() => Content = new Model3DGroup();

        public Point3DCollection Points { get; set; } = new Point3DCollection();
        public System.Windows.Media.Color Color { get; set; } = System.Windows.Media.Colors.Black;
        public double Size { get; set; } = 1;
        public double DepthOffset { get; set; }
    }

    /// <summary>A text lying in 3D along its text and up directions.</summary>
    public class SpatialTextItem
    {
        public string Text { get; set; }
        public System.Windows.Media.Media3D.Point3D Position { get; set; }
        public System.Windows.Media.Media3D.Vector3D TextDirection { get; set; }
        public System.Windows.Media.Media3D.Vector3D UpDirection { get; set; }
        public double HorizontalAlignment { get; set; }
        public double VerticalAlignment { get; set; }
    }

    /// <summary>Texts lying in 3D, sharing one style.</summary>
    public class TextGroupVisual3D : ModelVisual3D
    {
        public TextGroupVisual3D() => Content = new Model3DGroup();

        public double Height { get; set; }
        public double FontSize { get; set; }
        public Brush Foreground { get; set; }
        public Brush Background { get; set; }
        public Brush BorderBrush { get; set; }
        public Thickness Padding { get; set; }
        public Thickness BorderThickness { get; set; }
        public bool IsDoubleSided { get; set; }
        public bool IsFlipped { get; set; }
        public IList<SpatialTextItem> Items { get; set; } = new List<SpatialTextItem>();
    }

    /// <summary>A plane through a position, facing along its normal.</summary>
    public struct Plane3D
    {
        public Plane3D(System.Windows.Media.Media3D.Point3D position, System.Windows.Media.Media3D.Vector3D normal)
        {
            Position = position;
            Normal = normal;
        }

        public System.Windows.Media.Media3D.Point3D Position { get; }
        public System.Windows.Media.Media3D.Vector3D Normal { get; }
    }

    /// <summary>Whether a pixel is cut by any plane (Or) or only by all of them (And).</summary>
    public enum CuttingOperation
    {
        Or,
        And,
    }

    /// <summary>Holds the visuals that its cutting planes cut.</summary>
    public class CuttingPlaneGroup : ModelVisual3D
    {
        public IList<Plane3D> CuttingPlanes { get; set; } = new List<Plane3D>();
        public CuttingOperation Operation { get; set; }
        public bool IsEnabled { get; set; }
    }
}

namespace OBBEBEX.One.Graphics.Desktop.Wpf.Extensions
{
    /// <summary>Draws its transparent children back to front; the depth sort is the renderer's, so children keep their order here.</summary>
    public class SortingVisual3D : ModelVisual3D
    {
    }

    /// <summary>Texts that face the camera, sharing one style.</summary>
    public class BillboardTextGroupVisual3D : ModelVisual3D
    {
        public BillboardTextGroupVisual3D() => Content = new Model3DGroup();

        public double FontSize { get; set; }
        public Brush Foreground { get; set; }
        public Brush Background { get; set; }
        public Brush BorderBrush { get; set; }
        public Thickness BorderThickness { get; set; }
        public Thickness Padding { get; set; }
        public System.Windows.Vector Offset { get; set; }
        public Brush PinBrush { get; set; }
        public IList<BillboardTextItem> Items { get; set; } = new List<BillboardTextItem>();
    }
}

namespace OBBEBEX.One.Graphics.Desktop.Wpf
{
    /// <summary>A text facing the camera at a 3D position.</summary>
    public class BillboardTextItem
    {
        public string Text { get; set; }
        public System.Windows.Media.Media3D.Point3D Position { get; set; }
        public double DepthOffset { get; set; }
        public double WorldDepthOffset { get; set; }
        public double HorizontalAlignment { get; set; }
        public double VerticalAlignment { get; set; }
    }
}
