// Stand-in for the scene tree that a view renders, and the annotation models drawn over it; used by the
// visualization's measurement and selection handlers. The renderer is not part of this tree; a view
// hands these models to it.
using OBBEBEX.One.Geometry;

namespace OBBEBEX.One.Graphics
{
    public abstract partial class Model
    {
        /// <summary>The composite that holds this model; set by CompositeModel.Add and Remove.</summary>
        public Model Parent { get; internal set; }

        private Matrix3D transform = Matrix3D.Identity;
        private bool isVisible = true;

        /// <summary>Local to parent transform.</summary>
        public Matrix3D Transform { get => transform; set { transform = value; (Implementor as IModelImplementor)?.Transform = value; } }

        public object Tag { get; set; }

        /// <summary>A change (only) is handed to the renderer, which detaches a hidden model's visual and attaches it again.</summary>
        public bool IsVisible
        {
            get => isVisible;
            set
            {
                if (isVisible != value)
                {
                    isVisible = value;
                    (Implementor as IModelImplementor)?.IsVisible = value;
                }
            }
        }

        /// <summary>The renderer's counterpart of this model, made by the renderer's graphics factory.</summary>
        public object Implementor { get; set; }

        /// <summary>Asks the renderer's factory for this model's implementor and ties the two together.</summary>
        protected void CreateImplementor(IGraphicsFactory factory)
        {
            Implementor = factory?.CreateImplementor(this);
            (Implementor as IModelImplementor)?.Model = this;
        }
    }

    /// <summary>A model holding child models.</summary>
    public class CompositeModel : Model
    {
        private readonly List<Model> children = new List<Model>();

        public CompositeModel(IGraphicsFactory factory)
        {
            CreateImplementor(factory);
        }

        public IReadOnlyList<Model> Children => children;

        public void Add(Model model)
        {
            children.Add(model);
            model.Parent = this;
            if (model.Implementor is IModelImplementor child)
            {
                (Implementor as ICompositeModelImplementor)?.Add(child);
            }
        }

        public bool Remove(Model model)
        {
            var removed = children.Remove(model);
            if (removed && model.Parent == this)
            {
                model.Parent = null;
            }
            if (removed && model.Implementor is IModelImplementor child)
            {
                (Implementor as ICompositeModelImplementor)?.Remove(child);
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
            (Implementor as ICompositeModelImplementor)?.Clear();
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

        /// <summary>The renderer's segments of these polylines, two positions a segment.</summary>
        public ILineGeometryImplementor Implementor { get; init; }

        public IReadOnlyList<IReadOnlyList<Point3D>> Polylines { get; }
    }

    public sealed class PointGeometry
    {
        public PointGeometry(IReadOnlyList<Point3D> positions) { Positions = positions; }

        public IPointGeometryImplementor Implementor { get; init; }

        public IReadOnlyList<Point3D> Positions { get; }
    }

    public sealed class LineGeometryBuilder
    {
        private readonly List<IReadOnlyList<Point3D>> polylines = new List<IReadOnlyList<Point3D>>();

        public void AddPolyline(params Point3D[] points) => polylines.Add(points.ToArray());

        public LineGeometry ToLineGeometry(IGraphicsFactory factory)
        {
            var implementor = factory?.CreateImplementor(this) as ILineGeometryImplementor;
            implementor?.Positions = polylines.SelectMany(p => p.Zip(p.Skip(1), (a, b) => new[] { a, b }).SelectMany(s => s)).ToList();
            return new LineGeometry(polylines.ToArray()) { Implementor = implementor };
        }
    }

    public sealed class PointGeometryBuilder
    {
        private readonly List<Point3D> positions = new List<Point3D>();

        public void Add(Point3D position) => positions.Add(position);

        public PointGeometry ToPointGeometry(IGraphicsFactory factory)
        {
            var implementor = factory?.CreateImplementor(this) as IPointGeometryImplementor;
            implementor?.Positions = positions.ToList();
            return new PointGeometry(positions.ToArray()) { Implementor = implementor };
        }
    }

    /// <summary>Lines drawn over the scene at a fixed screen thickness.</summary>
    public class AnnotationLineModel : Model
    {
        private Color color;
        private double thickness;
        private LineGeometry geometry;

        public AnnotationLineModel(IGraphicsFactory factory) => CreateImplementor(factory);

        private ILineModelImplementor Lines => Implementor as ILineModelImplementor;

        public Color Color { get => color; set { color = value; Lines?.Color = value; } }
        public double Thickness { get => thickness; set { thickness = value; Lines?.Thickness = value; } }
        public LineGeometry Geometry { get => geometry; set { geometry = value; Lines?.Geometry = value?.Implementor; } }
    }

    /// <summary>Points drawn over the scene at a fixed screen size.</summary>
    public class AnnotationPointModel : Model
    {
        private Color color;
        private double size;
        private PointGeometry geometry;

        public AnnotationPointModel(IGraphicsFactory factory) => CreateImplementor(factory);

        private IPointModelImplementor Points => Implementor as IPointModelImplementor;

        public Color Color { get => color; set { color = value; Points?.Color = value; } }
        public double Size { get => size; set { size = value; Points?.Size = value; } }
        public PointGeometry Geometry { get => geometry; set { geometry = value; Points?.Geometry = value?.Implementor; } }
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

        /// <summary>Screen depth offset that pulls the text in front of what it labels.</summary>
        public double DepthOffset { get; set; }
        public double WorldDepthOffset { get; set; }

        /// <summary>-1 left, 0 centre, 1 right of the position.</summary>
        public double HorizontalAlignment { get; set; }

        /// <summary>-1 top, 0 centre, 1 bottom at the position.</summary>
        public double VerticalAlignment { get; set; }
    }

    /// <summary>Texts that always face the camera.</summary>
    public class BillboardTextModel : Model
    {
        private Color foreground, background, borderColor;
        private double padding, size;
        private IList<BillboardTextItem> items = new List<BillboardTextItem>();

        public BillboardTextModel(IGraphicsFactory factory) => CreateImplementor(factory);

        private IBillboardTextModelImplementor Texts => Implementor as IBillboardTextModelImplementor;

        public Color Foreground { get => foreground; set { foreground = value; Texts?.Foreground = value; } }
        public Color Background { get => background; set { background = value; Texts?.Background = value; } }
        public Color BorderColor { get => borderColor; set { borderColor = value; Texts?.BorderColor = value; } }
        public double Padding { get => padding; set { padding = value; Texts?.Padding = value; } }
        public double Size { get => size; set { size = value; Texts?.Size = value; } }
        public IList<BillboardTextItem> Items { get => items; set { items = value; Texts?.Items = value; } }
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
        Camera Camera { get; }
        ISelectionManager SelectionManager { get; }
        IEnumerable<PointHitTestResult> HitTest(Point position, HitTestOptions options = null);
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
        Windows = 8,
    }

    public enum MouseButton
    {
        Left,
        Middle,
        Right,
        XButton1,
        XButton2,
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
        public KeyDownArgs()
        {
        }

        public KeyDownArgs(GestureKey key) => Key = key;

        public GestureKey Key { get; set; }
    }

    public abstract class MouseArgs : InputEventArgs
    {
        public Point Position { get; set; }
    }

    public class MouseDownArgs : MouseArgs
    {
        public MouseDownArgs()
        {
        }

        public MouseDownArgs(MouseButton button, Point position, ModifierKeys modifierKeys, int clickCount) =>
            (Button, Position, ModifierKeys, ClickCount) = (button, position, modifierKeys, clickCount);

        public MouseButton Button { get; set; }
        public int ClickCount { get; set; } = 1;
    }

    public class MouseUpArgs : MouseArgs
    {
        public MouseUpArgs()
        {
        }

        public MouseUpArgs(MouseButton button, Point position, ModifierKeys modifierKeys) => (Button, Position, ModifierKeys) = (button, position, modifierKeys);

        public MouseButton Button { get; set; }
    }

    public class MouseMoveArgs : MouseArgs
    {
        public MouseMoveArgs()
        {
        }

        public MouseMoveArgs(Point position, ModifierKeys modifierKeys) => (Position, ModifierKeys) = (position, modifierKeys);
    }

    public class MouseWheelArgs : MouseArgs
    {
        public MouseWheelArgs(Point position, int delta, ModifierKeys modifierKeys) => (Position, Delta, ModifierKeys) = (position, delta, modifierKeys);

        public int Delta { get; }
    }

    public class MouseEnterArgs : InputEventArgs
    {
    }

    public class MouseLeaveArgs : InputEventArgs
    {
    }

    /// <summary>Hands a view's input events to its recognizers in turn, until one acts on it.</summary>
    public class GestureManager
    {
        public IList<GestureRecognizer> Recognizers { get; } = new List<GestureRecognizer>();

        public bool HandleEvent(IVisualizationView view, InputEventArgs args)
        {
            foreach (var recognizer in Recognizers.ToList())
            {
                if (recognizer.Handle(view, args))
                {
                    args.Handled = true;
                    break;
                }
            }
            return args.Handled;
        }

        /// <summary>Called once a rendered frame; camera inertia belongs to the renderer, so nothing moves here.</summary>
        public virtual void OnFrame(IVisualizationView view)
        {
        }
    }
}
