// Missing own code of namespace OBBEBEX.One.Graphics (no part holds it), written from its callers
// (126 measurement and selection handlers): the scene tree that a view renders, and the annotation
// models drawn over it. The renderer is not part of this tree; a view hands these models to it.
using OBBEBEX.One.Geometry;

namespace OBBEBEX.One.Graphics
{
    public abstract partial class Model
    {
        /// <summary>The composite that holds this model; set by CompositeModel.Add and Remove.</summary>
        public Model Parent { get; internal set; }

        /// <summary>Local to parent transform.</summary>
        public Matrix3D Transform { get; set; } = Matrix3D.Identity;

        public object Tag { get; set; }

        public bool IsVisible { get; set; } = true;

        /// <summary>The renderer's counterpart of this model, made by the renderer's graphics factory.</summary>
        public object Implementor { get; set; }
    }

    /// <summary>A model holding child models.</summary>
    public class CompositeModel : Model
    {
        private readonly List<Model> children = new List<Model>();

        public CompositeModel(IGraphicsFactory factory)
        {
        }

        public IReadOnlyList<Model> Children => children;

        public void Add(Model model)
        {
            children.Add(model);
            model.Parent = this;
        }

        public bool Remove(Model model)
        {
            var removed = children.Remove(model);
            if (removed && model.Parent == this)
            {
                model.Parent = null;
            }
            return removed;
        }

        public void Clear()
        {
            foreach (var child in children)
            {
                child.Parent = null;
            }
            children.Clear();
        }
    }

    /// <summary>An axis-aligned box.</summary>
    public class CuboidModel : Model
    {
        public Rect3D Rectangle { get; set; } = Rect3D.Empty;
    }

    /// <summary>A planar polygon through its positions.</summary>
    public class PolygonModel : Model
    {
        public IList<Point3D> Positions { get; set; } = new List<Point3D>();
    }

    public class SphereModel : Model
    {
    }

    public class MeshGeometryModel : Model
    {
    }

    /// <summary>Polylines, each a list of points.</summary>
    public sealed class LineGeometry
    {
        public LineGeometry(IReadOnlyList<IReadOnlyList<Point3D>> polylines) { Polylines = polylines; }

        public IReadOnlyList<IReadOnlyList<Point3D>> Polylines { get; }
    }

    public sealed class PointGeometry
    {
        public PointGeometry(IReadOnlyList<Point3D> positions) { Positions = positions; }

        public IReadOnlyList<Point3D> Positions { get; }
    }

    public sealed class LineGeometryBuilder
    {
        private readonly List<IReadOnlyList<Point3D>> polylines = new List<IReadOnlyList<Point3D>>();

        public void AddPolyline(params Point3D[] points) => polylines.Add(points.ToArray());

        public LineGeometry ToLineGeometry(IGraphicsFactory factory) => new LineGeometry(polylines.ToArray());
    }

    public sealed class PointGeometryBuilder
    {
        private readonly List<Point3D> positions = new List<Point3D>();

        public void Add(Point3D position) => positions.Add(position);

        public PointGeometry ToPointGeometry(IGraphicsFactory factory) => new PointGeometry(positions.ToArray());
    }

    /// <summary>Lines drawn over the scene at a fixed screen thickness.</summary>
    public class AnnotationLineModel : Model
    {
        public AnnotationLineModel(IGraphicsFactory factory) { }

        public Color Color { get; set; }
        public double Thickness { get; set; }
        public LineGeometry Geometry { get; set; }
    }

    /// <summary>Points drawn over the scene at a fixed screen size.</summary>
    public class AnnotationPointModel : Model
    {
        public AnnotationPointModel(IGraphicsFactory factory) { }

        public Color Color { get; set; }
        public double Size { get; set; }
        public PointGeometry Geometry { get; set; }
    }

    /// <summary>A text at a 3D position, offset on screen.</summary>
    public sealed class BillboardTextItem
    {
        public BillboardTextItem(string text, Point3D position, double offsetX = 0, double offsetY = 0)
        {
            Text = text;
            Position = position;
            OffsetX = offsetX;
            OffsetY = offsetY;
        }

        public string Text { get; }
        public Point3D Position { get; }
        public double OffsetX { get; }
        public double OffsetY { get; }
    }

    /// <summary>Texts that always face the camera.</summary>
    public class BillboardTextModel : Model
    {
        public BillboardTextModel(IGraphicsFactory factory) { }

        public Color Foreground { get; set; }
        public Color Background { get; set; }
        public Color BorderColor { get; set; }
        public double Padding { get; set; }
        public double Size { get; set; }
        public IList<BillboardTextItem> Items { get; set; } = new List<BillboardTextItem>();
    }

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

    /// <summary>The first models under a screen position, nearest first.</summary>
    public partial class PointHitTestResult
    {
        public Point3D Position { get; set; }
        public double Distance { get; set; }
    }

    public partial class PartHitTestResult
    {
    }

    public enum SelectionModifier
    {
        None,
        Control,
        Shift,

        /// <summary>Flips the picked part in and out of the selection (what Control does).</summary>
        Toggle = Control,
    }

    public interface ISelectionManager
    {
        bool IsSelected(Model model);
        void Select(Model model);
        void DeSelect(Model model);
        void ClearSelection();
    }

    public interface IPartSelection
    {
        object GetSelectedInformation();
    }

    public interface IPointSelection
    {
        Point3D GetSelectedPoint();
        object GetSelectedInformation();
        void ClearPreviewSelection();
    }

    public interface ISelectionHandler
    {
        IPartSelection PartSelection { get; }
        IPointSelection PointSelection { get; }
        void ClearSelection();
    }

    /// <summary>A model that takes part in picking: it selects its parts and highlights points on them.</summary>
    public interface ISelectionHost
    {
        IEnumerable<ISelectionHandler> SelectionHandlers { get; }
        void SelectPart(PointHitTestResult hitTestResult, SelectionModifier modifier, ISelectionManager selectionManager);
        void SelectPart(PartHitTestResult partHitTestResult, SelectionModifier modifier, ISelectionManager selectionManager);
        void SelectPoint(Point3D hitPoint, Model hitModel, ISelectionManager selectionManager);
        Model HighlightPoint(Point3D hitPoint, Model hitModel, ISelectionManager selectionManager);
        void ClearSelection();
    }

    public interface ICamera
    {
        Vector3D LookDirection { get; }

        /// <summary>The ray from the eye through a screen position of the view.</summary>
        Ray3D GetRay(IVisualizationView view, Point position);
    }

    /// <summary>A 3D view: shows a model through a camera and reports what lies under a screen position.</summary>
    public partial interface IVisualizationView
    {
        IGraphicsFactory Factory { get; }
        Model Model { get; }
        ICamera Camera { get; }
        ISelectionManager SelectionManager { get; }
        IEnumerable<PointHitTestResult> HitTest(Point position);
        void Invalidate();
    }

    /// <summary>Takes the view's input events one by one; true when it acted on one.</summary>
    public abstract class GestureRecognizer
    {
        public abstract bool Handle(IVisualizationView sender, GestureManager.InputEventArgs args);
    }

    /// <summary>Follows a drag (or plain move) over the view.</summary>
    public partial class DragGestureHandler
    {
        public partial class Args
        {
            public Point Position { get; set; }
            public Point StartPosition { get; set; }
        }

        public virtual void Delta(IVisualizationView sender, Args args)
        {
        }
    }
}

namespace OBBEBEX.One.Graphics.GestureManager
{
    [Flags]
    public enum ModifierKeys
    {
        None = 0,
        Alt = 1,
        Control = 2,
        Shift = 4,
    }

    public enum MouseButton
    {
        Left,
        Middle,
        Right,
    }

    public enum GestureKey
    {
        None,
        Escape,
        Delete,
        Enter,
    }

    public abstract class InputEventArgs
    {
        public bool Handled { get; set; }
        public ModifierKeys ModifierKeys { get; set; }
    }

    public class KeyDownArgs : InputEventArgs
    {
        public GestureKey Key { get; set; }
    }

    public abstract class MouseArgs : InputEventArgs
    {
        public Point Position { get; set; }
    }

    public class MouseDownArgs : MouseArgs
    {
        public MouseButton Button { get; set; }
    }

    public class MouseUpArgs : MouseArgs
    {
        public MouseButton Button { get; set; }
    }

    public class MouseMoveArgs : MouseArgs
    {
    }
}
