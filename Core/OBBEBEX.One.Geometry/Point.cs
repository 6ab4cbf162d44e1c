// Positions and rectangles on a view's surface; used by VisualizationView and the visualization's
// gesture handlers.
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
