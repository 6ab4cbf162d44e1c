// Stand-in for the 3D scene graph (a renderer, not rebuilt): the implementor interfaces through which a
// scene model hands its state to a renderer, and the factory hook that makes them; the WPF back end
// (OBBEBEX.One.Graphics.Desktop.Wpf) implements them. A renderer's graphics factory
// creates one implementor per model, camera, material, cut-plane set and geometry; a factory that
// creates none (the C3DC stand-in, tests) leaves the models as plain data.
using System.IO;
using OBBEBEX.One.Geometry;

namespace OBBEBEX.One.Graphics
{
    public partial interface IGraphicsFactory
    {
        /// <summary>The renderer's counterpart of a model, camera, material, geometry or cut-plane set; null where it draws none.</summary>
        object CreateImplementor(object owner) => null;
    }

    public interface IModelImplementor
    {
        Matrix3D Transform { get; set; }
        bool IsSelectable { get; set; }
        bool IsEyeLiftSet { get; set; }
        bool IsVisible { set; }
        bool IncludeInBounds { get; set; }
        Model Model { get; set; }
        Rect3D GetBounds();
        Rect3D GetBoundsWithTransformation();
        bool IsTransparent();
        void BeginInit();
        void EndInit();
    }

    public interface ICompositeModelImplementor : IModelImplementor
    {
        void Add(IModelImplementor model);
        void Remove(IModelImplementor model);
        void Clear();
        IModelImplementor GetChild(int index);
        IEnumerable<IModelImplementor> GetChildren();
    }

    public interface IMaterialImplementor
    {
        bool IsTransparent();
        bool LightingEnabled { get; set; }
    }

    public interface IColorMaterialImplementor : IMaterialImplementor
    {
        Color Color { set; }
    }

    public interface IPhongMaterialImplementor : IMaterialImplementor
    {
        Color Ambient { set; }
        Color Diffuse { set; }
        Color Specular { set; }
        double Shininess { set; }
    }

    public interface IContourMaterialImplementor : IMaterialImplementor
    {
        Dictionary<double, Color> Colors { set; }
        bool IsGradient { get; set; }
    }

    public interface IImageMaterialImplementor : IMaterialImplementor
    {
        bool Tile { get; set; }
        Stream Source { set; }
    }

    public interface ICameraImplementor
    {
        Point3D Position { get; }
        Vector3D LookDirection { get; }
        Vector3D UpDirection { get; }
        double NearPlaneDistance { get; }
        double FarPlaneDistance { get; }
        bool Orthographic { get; }
        double FieldOfView { get; }
        double Width { get; }
        event EventHandler CameraChanged;
        void EnableAutoClipWithNearDistance(double nearPlaneDistance);
        void DisableAutoClip();
        void SetOrthographicProjection(double width, double nearPlaneDistance, double farPlaneDistance);
        void SetPerspectiveProjection(double fieldOfView, double nearPlaneDistance, double farPlaneDistance);
        void SetView(Point3D position, Vector3D lookDirection, Vector3D upDirection);
    }

    public interface ICutPlanesImplementor
    {
        IList<Plane> Planes { get; set; }
        int MinimumNumberOfPlanesRequiredForPixelToBeRejected { get; set; }
        bool IsEnabled { get; set; }
        void BeginInit();
        void EndInit();
        void UpdatePlanes();
    }

    /// <summary>Positions, normals and texture coordinates of a mesh.</summary>
    public interface IVertexCollectionImplementor
    {
        IList<Vector3D> Normals { set; }
        IList<Point3D> Positions { set; }
        IList<Point> TextureCoordinates { set; }
    }

    /// <summary>A triangle mesh: its vertices and the three vertex indices of each triangle.</summary>
    public interface IMeshGeometryImplementor
    {
        IVertexCollectionImplementor Vertices { set; }
        IList<int> TriangleIndices { set; }
    }

    /// <summary>Line segments, two positions each.</summary>
    public interface ILineGeometryImplementor
    {
        IList<Point3D> Positions { set; }
    }

    public interface IPointGeometryImplementor
    {
        IList<Point3D> Positions { set; }
    }

    public interface IMeshGeometryModelImplementor : IModelImplementor
    {
        IMaterialImplementor Material { set; }
        IMaterialImplementor BackMaterial { set; }
        IMeshGeometryImplementor Geometry { get; set; }
    }

    public interface ILineModelImplementor : IModelImplementor
    {
        Color Color { set; }
        double Thickness { set; }
        ILineGeometryImplementor Geometry { get; set; }
    }

    public interface IPointModelImplementor : IModelImplementor
    {
        Color Color { set; }
        double Size { set; }
        IPointGeometryImplementor Geometry { set; }
    }

    public interface IAnnotationLineModelImplementor : ILineModelImplementor
    {
    }

    public interface IAnnotationPointModelImplementor : IPointModelImplementor
    {
    }

    public interface IBillboardTextModelImplementor : IModelImplementor
    {
        Color Foreground { set; }
        Color Background { set; }
        Color PinColor { set; }
        Color BorderColor { set; }
        double Padding { set; }
        Vector Offset { set; }
        bool IsFlipped { set; }
        bool IsDoubleSided { set; }
        double Size { set; }
        IEnumerable<BillboardTextItem> Items { set; }
    }

    public interface IOrientedTextModelImplementor : IModelImplementor
    {
        Color Foreground { set; }
        Color Background { set; }
        Color PinColor { set; }
        Color BorderColor { set; }
        double Padding { set; }
        Vector Offset { set; }
        bool IsFlipped { set; }
        bool IsDoubleSided { set; }
        double Size { set; }
        IEnumerable<OrientedTextItem> Items { set; }
    }

    public interface ITextModel2DImplementor : IModelImplementor
    {
        Color Foreground { set; }
        Color Background { set; }
        Color PinColor { set; }
        Color BorderColor { set; }
        double Padding { set; }
        Point Offset { set; }
        bool IsFlipped { set; }
        double Size { set; }
        IEnumerable<TextItem2D> Items { set; }
        bool GetTextExtents(string text, int fontSize, out int textWidth, out int textHeight);
        void SetFixedWidthAndHeight(uint width, uint height);
    }

    public interface ILineModel2DImplementor : IModelImplementor
    {
        Color Color { set; }
        double Thickness { set; }
        LineGeometry2D Geometry { set; }
    }

    public interface IPointModel2DImplementor : IModelImplementor
    {
        Color Color { set; }
        double Size { set; }
        PointGeometry2D Geometry { set; }
    }

    public interface IMeshGeometryModel2DImplementor : IModelImplementor
    {
        Material Material { set; }
        Material BackMaterial { set; }
        MeshGeometry2D Geometry { set; }
    }

    public interface IExtrusionSetModelImplementor : IModelImplementor
    {
        IMaterialImplementor Material { set; }
        ExtrusionSection Section { set; }
        Point3D[] Positions { set; }
        Vector3D[] UpVectors { set; }
        double[] TextureCoordinates { set; }
    }

    public interface IPipeSetModelImplementor : IModelImplementor
    {
        IMaterialImplementor Material { set; }
        int Divisions { set; }
        IList<double> InnerDiameters { set; }
        IList<double> OuterDiameters { set; }
        IList<Point3D> Positions { set; }
        IList<double> TextureCoordinates { set; }
    }

    /// <summary>The cross-section an extrusion sweeps: its 2D outline, the outline's edges and the cap triangles.</summary>
    public class ExtrusionSection
    {
        public IList<Point> Positions { get; set; } = new List<Point>();
        public IList<int> EdgeIndices { get; set; } = new List<int>();
        public IList<int> CapIndices { get; set; } = new List<int>();
    }

    /// <summary>A text placed in 3D with its own reading and up directions.</summary>
    public class OrientedTextItem
    {
        public OrientedTextItem(Point3D position, string text)
        {
            Position = position;
            Text = text;
        }

        public Point3D Position { get; }
        public string Text { get; }
        public Vector3D TextDirection { get; set; } = Vector3D.UnitX;
        public Vector3D UpDirection { get; set; } = Vector3D.UnitZ;

        /// <summary>-1 left, 0 centre, 1 right of the position.</summary>
        public double HorizontalAlignment { get; set; }

        /// <summary>-1 top, 0 centre, 1 bottom at the position.</summary>
        public double VerticalAlignment { get; set; }
    }

    /// <summary>A text at a position on the view's surface.</summary>
    public class TextItem2D
    {
    }

    /// <summary>Lines on the view's surface (drawn by a renderer's 2D layer).</summary>
    public class LineGeometry2D
    {
    }

    /// <summary>Points on the view's surface (drawn by a renderer's 2D layer).</summary>
    public class PointGeometry2D
    {
    }

    /// <summary>A mesh on the view's surface (drawn by a renderer's 2D layer).</summary>
    public class MeshGeometry2D
    {
    }

    /// <summary>Planes that cut the scene; what lies on their positive side is not drawn.</summary>
    public class CutPlanes
    {
        public CutPlanes(IGraphicsFactory factory) => Implementor = factory?.CreateImplementor(this);

        public object Implementor { get; }
    }

    /// <summary>The size of the surface a view draws on.</summary>
    public interface IViewport
    {
        double Width { get; }
        double Height { get; }
    }
}
