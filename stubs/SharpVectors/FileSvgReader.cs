// Stand-in for SharpVectors (see SharpVectors.csproj), written from its caller.
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using SharpVectors.Renderers.Wpf;

namespace SharpVectors.Renderers.Wpf
{
    public sealed class WpfDrawingSettings
    {
        public bool IncludeRuntime { get; set; }
        public bool TextAsGeometry { get; set; }
        public bool OptimizePath { get; set; }
    }
}

namespace SharpVectors.Converters
{
    /// <summary>Reads an SVG document into a drawing: each shape becomes a GeometryDrawing with its fill and stroke.</summary>
    public sealed class FileSvgReader
    {
        /// <summary>
        /// The settings are stored but never read, so IncludeRuntime, TextAsGeometry and
        /// OptimizePath change nothing in this stub, unlike SharpVectors, which honours them.
        /// </summary>
        private readonly WpfDrawingSettings settings;

        public FileSvgReader(WpfDrawingSettings settings, bool isEmbedded)
        {
            this.settings = settings;
        }

        public DrawingGroup Read(Stream stream)
        {
            var root = XDocument.Load(stream).Root;
            var group = new DrawingGroup();
            Read(root, group, "#000000", null);
            return group;
        }

        /// <summary>
        /// Only the fill and stroke attributes are taken and inherited here. The style and
        /// transform attributes, text, and elements other than path, rect, circle, ellipse and
        /// polygon are ignored, whereas SharpVectors renders them.
        /// </summary>
        private static void Read(XElement element, DrawingGroup group, string inheritedFill, string inheritedStroke)
        {
            var fill = (string)element.Attribute("fill") ?? inheritedFill;
            var stroke = (string)element.Attribute("stroke") ?? inheritedStroke;
            var geometry = GeometryOf(element);
            if (geometry != null)
            {
                var width = double.TryParse((string)element.Attribute("stroke-width"), NumberStyles.Float, CultureInfo.InvariantCulture, out var w) ? w : 1;
                group.Children.Add(new GeometryDrawing(BrushOf(fill), stroke == null || stroke == "none" ? null : new Pen(BrushOf(stroke), width), geometry));
            }
            foreach (var child in element.Elements())
            {
                Read(child, group, fill, stroke);
            }
        }

        private static Brush BrushOf(string color) =>
            color == null || color == "none" ? null : (Brush)new BrushConverter().ConvertFromInvariantString(color);

        private static double Number(XElement element, string name) =>
            double.TryParse((string)element.Attribute(name), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : 0;

        private static System.Windows.Media.Geometry GeometryOf(XElement element)
        {
            switch (element.Name.LocalName)
            {
                case "path":
                    return System.Windows.Media.Geometry.Parse((string)element.Attribute("d") ?? string.Empty);
                case "rect":
                    return new RectangleGeometry(new Rect(Number(element, "x"), Number(element, "y"), Number(element, "width"), Number(element, "height")),
                        Number(element, "rx"), Number(element, "ry"));
                case "circle":
                    return new EllipseGeometry(new Point(Number(element, "cx"), Number(element, "cy")), Number(element, "r"), Number(element, "r"));
                case "ellipse":
                    return new EllipseGeometry(new Point(Number(element, "cx"), Number(element, "cy")), Number(element, "rx"), Number(element, "ry"));
                case "polygon":
                    return System.Windows.Media.Geometry.Parse("M" + ((string)element.Attribute("points") ?? string.Empty) + "Z");
                default:
                    return null;
            }
        }
    }
}
