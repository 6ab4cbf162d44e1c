// Missing own code of namespace OBBEBEX.One.Geometry (no part holds it), written from its callers
// (031 VisualizationView and the 126 gesture handlers): positions and rectangles on a view's surface.
namespace OBBEBEX.One.Geometry
{
    /// <summary>A position on the view's surface, in pixels from its top left.</summary>
    public struct Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }

    /// <summary>A screen rectangle from its left, top, right and bottom edges.</summary>
    public readonly record struct Rectangle(double Left, double Top, double Right, double Bottom)
    {
        public double Width => Right - Left;

        public double Height => Bottom - Top;
    }
}
