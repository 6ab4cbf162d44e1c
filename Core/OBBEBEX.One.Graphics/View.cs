// Stand-in for the camera, the gesture and selection managers of a 3D view; used by
// VisualizationViewModel and its gesture and selection handlers. The renderer that moves the camera,
// hit-tests and draws is not part of this tree; these types only carry what the view models set and read.
using OBBEBEX.One.Geometry;
using OBBEBEX.One.Graphics.GestureManager;

namespace OBBEBEX.One.Graphics
{
    public class HitTestResult
    {
        public Model Model { get; set; }

        /// <summary>The vertices of the hit model that were hit (the triangle's, or those inside the rectangle).</summary>
        public int[] VertexIndices { get; set; }
    }

    public partial class PointHitTestResult : HitTestResult
    {
    }

    public partial class PartHitTestResult : HitTestResult
    {
    }

    public enum RectangleHitMode
    {
        ContainsMeshes,
        TouchesMeshes,
    }

    public class HitTestOptions
    {
        public RectangleHitMode RectangleHitMode { get; set; }
        public int MaximumRectangleHits { get; set; } = int.MaxValue;
    }

    public static class SelectionUtils
    {
        /// <summary>Control toggles, Shift adds; no key replaces the selection.</summary>
        public static SelectionModifier GetModifier(ModifierKeys keys) =>
            keys.HasFlag(ModifierKeys.Control) ? SelectionModifier.Control : keys.HasFlag(ModifierKeys.Shift) ? SelectionModifier.Shift : SelectionModifier.None;

        public static RectangleHitMode GetHitMode(RectangleSelectionMode mode, Point start, Point end) =>
            mode == RectangleSelectionMode.Intersecting ? RectangleHitMode.TouchesMeshes : RectangleHitMode.ContainsMeshes;
    }

    public partial class DragGestureHandler
    {
        public partial class Args
        {
            public ModifierKeys Modifiers { get; set; }
        }

        public Point StartPosition { get; private set; }

        public event EventHandler GestureCompleted;

        public virtual void Starting(IVisualizationView sender, Args args) => StartPosition = args.Position;

        public virtual void Completed(IVisualizationView sender, Args args) => GestureCompleted?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Acts on a click on the view.</summary>
    public class ClickGestureHandler
    {
        public class Args
        {
            public Point Position { get; set; }
            public ModifierKeys Modifiers { get; set; }
        }

        public virtual void Completed(IVisualizationView sender, Args args)
        {
        }
    }

    /// <summary>Selects the parts a click hits.</summary>
    public class ClickSelectionHandler : ClickGestureHandler
    {
    }

    /// <summary>Selects the parts inside a dragged rectangle.</summary>
    public class RectangleSelectionHandler : DragGestureHandler
    {
    }

    /// <summary>Zooms to a dragged rectangle.</summary>
    public class ZoomRectangleGestureHandler : DragGestureHandler
    {
    }

    public enum RectangleSelectionMode
    {
        CompletelyContained,
        Intersecting,
    }

    public enum CameraManipulationMode
    {
        Orbit,
        Pan,
        Zoom,
        ZoomRectangle,
        SetTarget,
    }

    /// <summary>Hands clicks to a click handler.</summary>
    public class MouseClickGestureRecognizer
    {
        public ClickGestureHandler Handler { get; set; }
    }

    /// <summary>Hands drags to a drag handler.</summary>
    public class MouseDragGestureRecognizer
    {
        public DragGestureHandler Handler { get; set; }
    }

    /// <summary>Hands mouse moves with no button down to a drag handler.</summary>
    public class MouseHoverGestureRecognizer : GestureRecognizer
    {
        public DragGestureHandler Handler { get; set; }

        public override bool Handle(IVisualizationView sender, GestureManager.InputEventArgs args) => false;
    }

    /// <summary>The recognizers and handlers a view starts with; the view runs them.</summary>
    public class DefaultGestureManager : GestureManager.GestureManager
    {
        public DefaultGestureManager(bool enableDefaultGestures)
        {
        }

        public class UpdateOptions
        {
            public bool IsInertiaEnabled { get; set; }
            public Vector3D RotationAxis { get; set; }
            public CameraManipulationMode PrimaryCameraManipulationMode { get; set; } = CameraManipulationMode.Orbit;
        }

        public UpdateOptions Options { get; private set; } = new UpdateOptions();

        public ZoomRectangleGestureHandler ZoomRectangleGestureHandler { get; } = new ZoomRectangleGestureHandler();

        public ClickSelectionHandler ClickSelectionHandler { get; } = new ClickSelectionHandler();

        public MouseClickGestureRecognizer MouseClickRecognizer { get; } = new MouseClickGestureRecognizer();
        public MouseClickGestureRecognizer ShiftMouseClickRecognizer { get; } = new MouseClickGestureRecognizer();
        public MouseClickGestureRecognizer ControlMouseClickRecognizer { get; } = new MouseClickGestureRecognizer();
        public MouseClickGestureRecognizer AltMouseClickRecognizer { get; } = new MouseClickGestureRecognizer();
        public MouseDragGestureRecognizer LeftMouseButtonDragRecognizer { get; } = new MouseDragGestureRecognizer();
        public MouseDragGestureRecognizer ShiftLeftMouseButtonDragRecognizer { get; } = new MouseDragGestureRecognizer();

        public void Update(UpdateOptions options) => Options = options;
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public IList<Model> AddedToSelection { get; set; }
        public IList<Model> RemovedFromSelection { get; set; }
        public bool ClearAllSelections { get; set; }
    }

    /// <summary>Keeps the selected models of a view.</summary>
    public class DefaultSelectionManager : ISelectionManager
    {
        private readonly List<Model> selected = new List<Model>();

        public DefaultSelectionManager()
        {
        }

        public DefaultSelectionManager(IGraphicsFactory factory, Color selectionColor)
        {
            SelectionColor = selectionColor;
            SelectionMaterial = new ColorMaterial(factory, selectionColor);
        }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public ColorMaterial SelectionMaterial { get; set; }

        public Color SelectionColor { get; set; }

        public IReadOnlyList<Model> GetSelectedModels() => selected.ToList();

        public bool IsSelected(Model model) => selected.Contains(model);

        public void Select(Model model) => Select(new[] { model });

        public void DeSelect(Model model) => DeSelect(new[] { model });

        public void Select(IEnumerable<Model> models)
        {
            var added = models.Where(m => !selected.Contains(m)).ToList();
            selected.AddRange(added);
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs { AddedToSelection = added });
        }

        public void DeSelect(IEnumerable<Model> models)
        {
            var removed = models.Where(selected.Remove).ToList();
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs { RemovedFromSelection = removed });
        }

        public void ClearSelection()
        {
            selected.Clear();
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs { ClearAllSelections = true });
        }
    }

    public class CameraViewChangedEventArgs : EventArgs
    {
    }

    public class CameraProjectionChangedEventArgs : EventArgs
    {
    }

    /// <summary>Where the eye stands and how it projects; the view's renderer moves it.</summary>
    public class Camera : ICamera
    {
        private Point3D position;
        private Vector3D lookDirection = new Vector3D(0, 0, -1);
        private Vector3D upDirection = Vector3D.UnitZ;

        /// <summary>A new camera projects in perspective (its defaults) until told otherwise.</summary>
        public Camera(IGraphicsFactory factory)
        {
            Implementor = factory?.CreateImplementor(this) as ICameraImplementor;
            Implementor?.SetPerspectiveProjection(FieldOfView, NearPlaneDistance, FarPlaneDistance);
        }

        /// <summary>The renderer's camera, made by the renderer's graphics factory.</summary>
        public ICameraImplementor Implementor { get; }

        public event EventHandler<CameraViewChangedEventArgs> ViewChanged;

        public event EventHandler<CameraProjectionChangedEventArgs> ProjectionChanged;

        public Point3D Position { get => position; set { position = value; OnViewChanged(); } }

        public Vector3D LookDirection { get => lookDirection; set { lookDirection = value; OnViewChanged(); } }

        public Vector3D UpDirection { get => upDirection; set { upDirection = value; OnViewChanged(); } }

        private void OnViewChanged()
        {
            Implementor?.SetView(position, lookDirection, upDirection);
            ViewChanged?.Invoke(this, new CameraViewChangedEventArgs());
        }

        public double FieldOfView { get; set; } = 45;

        public double Width { get; set; } = 100;

        public double NearPlaneDistance { get; set; } = 0.1;

        public double FarPlaneDistance { get; set; } = double.PositiveInfinity;

        public bool IsPerspective { get; set; } = true;

        public void SetPerspectiveProjection(double fieldOfView, double nearPlaneDistance, double farPlaneDistance)
        {
            (IsPerspective, FieldOfView, NearPlaneDistance, FarPlaneDistance) = (true, fieldOfView, nearPlaneDistance, farPlaneDistance);
            Implementor?.SetPerspectiveProjection(fieldOfView, nearPlaneDistance, farPlaneDistance);
            NotifyProjectionChanged();
        }

        public void SetOrthographicProjection(double width, double nearPlaneDistance, double farPlaneDistance)
        {
            (IsPerspective, Width, NearPlaneDistance, FarPlaneDistance) = (false, width, nearPlaneDistance, farPlaneDistance);
            Implementor?.SetOrthographicProjection(width, nearPlaneDistance, farPlaneDistance);
            NotifyProjectionChanged();
        }

        public void SetView(Point3D position, Vector3D lookDirection, Vector3D upDirection)
        {
            this.position = position;
            this.lookDirection = lookDirection;
            UpDirection = upDirection;
        }

        /// <summary>The projection changed (perspective, field of view, width, clip planes).</summary>
        public void NotifyProjectionChanged() => ProjectionChanged?.Invoke(this, new CameraProjectionChangedEventArgs());

        /// <summary>The ray through the view's centre; screen projection belongs to the renderer.</summary>
        public Ray3D GetRay(IVisualizationView view, Point position) => new Ray3D(Position, LookDirection);
    }

    /// <summary>Which coordinate overlays a view draws.</summary>
    public class CoordinateOverlayOptions
    {
        /// <summary>The text a copied coordinate takes; {X}, {Y} and {Z} stand for the values.</summary>
        public string CopyFormat { get; set; } = "{X}, {Y}, {Z}";

        public static CoordinateOverlayOptions Default => new CoordinateOverlayOptions();
    }

    /// <summary>A view that reports coordinates under the cursor.</summary>
    public interface ICoordinateInspector
    {
        CoordinateOverlayOptions OverlayOptions { get; set; }

        Point3D? GetCurrentMousePosition();

        void SetSelectedPoint(Point3D? point);
    }

    /// <summary>A view that can show the mouse position over the scene.</summary>
    public interface IAnnotatedVisualizationView : IVisualizationView
    {
        bool ShowMousePosition { get; set; }
    }

    /// <summary>A surface material.</summary>
    public abstract class Material
    {
        /// <summary>The renderer's counterpart of this material, made by the renderer's graphics factory.</summary>
        public object Implementor { get; protected set; }
    }

    /// <summary>A surface material of one colour.</summary>
    public class ColorMaterial : Material
    {
        public ColorMaterial(IGraphicsFactory factory, Color color)
        {
            Color = color;
            Implementor = factory?.CreateImplementor(this);
            (Implementor as IColorMaterialImplementor)?.Color = color;
        }

        public Color Color { get; }
    }

    /// <summary>The three labelled axes at the origin.</summary>
    public class CoordinateSystemModel : Model
    {
        public CoordinateSystemModel(IGraphicsFactory factory)
        {
        }

        public double Length { get; set; }
        public double Diameter { get; set; }
        public Color TextColor { get; set; }
        public Color Background { get; set; }
        public double TextSize { get; set; }
        public string TextX { get; set; }
        public string TextY { get; set; }
        public string TextZ { get; set; }
        public string Title { get; set; }
    }

    /// <summary>A plane grid of major and minor lines.</summary>
    public class GridModel : Model
    {
        public GridModel(IGraphicsFactory factory)
        {
        }

        public ColorMaterial Material { get; set; }
        public ColorMaterial BackMaterial { get; set; }
        public double Width { get; set; }
        public double Length { get; set; }
        public Vector3D LengthDirection { get; set; }
        public Vector3D UpDirection { get; set; }
        public double Thickness { get; set; }
        public double MajorDistance { get; set; }
        public double MinorDistance { get; set; }
    }

    public partial interface IVisualizationView
    {
        // What only a renderer does; a view that draws (031) gives these their work.
        IEnumerable<PartHitTestResult> PartHitTest(Rectangle rectangle, HitTestOptions options = null) => Array.Empty<PartHitTestResult>();

        void ShowRectangle(Rectangle rectangle)
        {
        }

        void HideRectangle()
        {
        }

        // The camera moves at once: animating it is the renderer's.
        void SetView(Point3D position, Vector3D lookDirection, Vector3D upDirection, double animationTime) =>
            Camera?.SetView(position, lookDirection, upDirection);

        void SetPerspectiveProjection(double fieldOfView, double nearPlaneDistance, double farPlaneDistance, double animationTime) =>
            Camera?.SetPerspectiveProjection(fieldOfView, nearPlaneDistance, farPlaneDistance);

        void SetOrthographicProjection(double width, double nearPlaneDistance, double farPlaneDistance, double animationTime) =>
            Camera?.SetOrthographicProjection(width, nearPlaneDistance, farPlaneDistance);

        void FitModelToView(double animationTime)
        {
            if (Camera != null)
            {
                FitModelToView(Camera.LookDirection, Camera.UpDirection, animationTime);
            }
        }

        /// <summary>Looks along the direction at the centre of the visible models, from where their bounding sphere fills the view.</summary>
        void FitModelToView(Vector3D lookDirection, Vector3D upDirection, double animationTime)
        {
            var bounds = Model == null ? Rect3D.Empty : GetBounds(Model);
            if (Camera == null || bounds.IsEmpty || lookDirection.LengthSquared == 0)
            {
                return;
            }

            var radius = Math.Max(new Vector3D(bounds.SizeX, bounds.SizeY, bounds.SizeZ).Length / 2, 1e-6);
            var distance = Camera.IsPerspective ? radius / Math.Sin(Camera.FieldOfView * Math.PI / 360) : radius * 2;
            var direction = lookDirection.Normalized() * distance;
            Camera.SetView(bounds.Center - direction, direction, upDirection);
            if (!Camera.IsPerspective)
            {
                Camera.SetOrthographicProjection(radius * 2, Camera.NearPlaneDistance, Camera.FarPlaneDistance);
            }
        }

        /// <summary>The box around a model's visible parts, as the renderer measures them, in its parent's coordinates.</summary>
        private static Rect3D GetBounds(Model model)
        {
            if (!model.IsVisible)
            {
                return Rect3D.Empty;
            }
            var bounds = Rect3D.Empty;
            if (model is CompositeModel composite)
            {
                foreach (var child in composite.Children)
                {
                    bounds.Join(GetBounds(child));
                }
            }
            else if (model.Implementor is IModelImplementor implementor)
            {
                bounds = implementor.GetBounds();
            }
            return model.Transform.Transform(bounds);
        }

        /// <summary>Writes the rendered picture to a file.</summary>
        void Export(string fileName) => throw new NotSupportedException("This view does not render pictures.");
    }
}
