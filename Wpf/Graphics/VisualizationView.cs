using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;

using OBBEBEX.One.Geometry;
using OBBEBEX.One.Graphics.Desktop.Wpf;
using OBBEBEX.One.Graphics.Desktop.Wpf.AttachedProperties;

using Point = OBBEBEX.One.Geometry.Point;
using Point3D = System.Windows.Media.Media3D.Point3D;
using Rectangle = OBBEBEX.One.Geometry.Rectangle;
using GestureKey = OBBEBEX.One.Graphics.GestureManager.GestureKey;
using ModifierKeys = OBBEBEX.One.Graphics.GestureManager.ModifierKeys;
using MouseButton = OBBEBEX.One.Graphics.GestureManager.MouseButton;

namespace OBBEBEX.One.Graphics.Desktop.Wpf
{
    /// <summary>
    ///     The visualization view.
    /// </summary>
    [TemplatePart(Name = PartViewport, Type = typeof(Viewport3D))]
    [TemplatePart(Name = PartCoordinateSystemViewport, Type = typeof(Viewport3D))]
    [TemplatePart(Name = PartHeadLight, Type = typeof(DirectionalLight))]
    [TemplatePart(Name = PartEventSurface, Type = typeof(Grid))]
    [TemplatePart(Name = PartRectangle, Type = typeof(Rectangle))]
    public class VisualizationView : Control, IVisualizationView, IViewport, IAnnotatedVisualizationView, ICoordinateInspector
    {
        /// <summary>Viewport part Name</summary>
        private const string PartViewport = "PART_Viewport";

        /// <summary>Coordinate system viewport part Name</summary>
        private const string PartCoordinateSystemViewport = "PART_CoordinateSystemViewport";

        /// <summary>Head light part Name</summary>
        private const string PartHeadLight = "PART_HeadLight";

        /// <summary>Rectangle part Name</summary>
        private const string PartRectangle = "PART_Rectangle";

        /// <summary>Event surface part Name</summary>
        private const string PartEventSurface = "PART_EventSurface";

        /// <summary>Identifies the <see cref="Factory" /> dependency property.</summary>
        public static readonly DependencyProperty FactoryProperty = DependencyProperty.Register(
            "Factory",
            typeof(IGraphicsFactory),
            typeof(VisualizationView),
            new FrameworkPropertyMetadata(new WpfGraphicsFactory()));

        /// <summary>The current visual.</summary>
        private Visual3D currentVisual;

        /// <summary>The current cutplane visual.</summary>
        private ModelVisual3D currentCutPlaneVisual;

        /// <summary>The viewport.</summary>
        private Viewport3D viewport;

        /// <summary>The rectangle overlay used for showing selection rectangles.</summary>
        private System.Windows.Shapes.Rectangle rectangleOverlay;

        /// <summary>The head light.</summary>
        private DirectionalLight headLight;

        /// <summary>The coordinate system viewport.</summary>
        private Viewport3D coordinateSystemViewport;

        /// <summary>
        ///     The deferred actions that are executed once the template is applied.
        /// </summary>
        private readonly IList<System.Action> deferredActions = new List<System.Action>();

        /// <summary>Identifies the GestureManagerProperty dependency property.</summary>
        public static readonly DependencyProperty GestureManagerProperty = DependencyProperty.Register(
            "GestureManager",
            typeof(GestureManager.GestureManager),
            typeof(VisualizationView),
            new FrameworkPropertyMetadata((GestureManager.GestureManager)null));
        
        /// <summary>
        /// Identifies the Camera dependency property.
        /// </summary>
        public static readonly DependencyProperty CameraProperty = DependencyProperty.Register(
            "Camera",
            typeof(Camera),
            typeof(VisualizationView),
            new FrameworkPropertyMetadata(
                null,
                (s, e) =>
                    {
                        ExecuteOrDefer(s, d => d.UpdateCamera());
                    }));

        /// <summary>Identifies the BackgroundTopColor dependency property.</summary>
        public static readonly DependencyProperty BackgroundTopColorProperty = DependencyProperty.Register(
            "BackgroundTopColor", 
            typeof(Color),
            typeof(VisualizationView), 
            new FrameworkPropertyMetadata(
                Colors.DarkGray, 
                (s, e) =>
                    {
                        ExecuteOrDefer(s, d => d.UpdateBackground());
                    }));

        /// <summary>Identifies the BackgroundBottomColor dependency property.</summary>
        public static readonly DependencyProperty BackgroundBottomColorProperty = DependencyProperty.Register(
            "BackgroundBottomColor",
            typeof(Color),
            typeof(VisualizationView),
            new FrameworkPropertyMetadata(
                Colors.LightGray,
                (s, e) =>
                    {
                        ExecuteOrDefer(s, d => d.UpdateBackground());
                    }));

        /// <summary>Identifies the SelectionManager dependency property.</summary>
        public static readonly DependencyProperty SelectionManagerProperty
            = DependencyProperty.Register("SelectionManager", typeof(ISelectionManager), typeof(VisualizationView));

        /// <summary>
        ///     Identifies the <see cref="CoordinateSystemLabelColor" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty CoordinateSystemLabelColorProperty = DependencyProperty.Register(
            "CoordinateSystemLabelColor",
            typeof(Color),
            typeof(VisualizationView),
            new FrameworkPropertyMetadata(Colors.White, (s, e) => { ExecuteOrDefer(s, x => x.UpdateCoordinateSystemLabelColor()); }));

        /// <summary>Identifies the <see cref="Model" /> dependency property.</summary>
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(
            "Model", 
            typeof(Model), 
            typeof(VisualizationView), 
            new UIPropertyMetadata(null, (s, e) => { ExecuteOrDefer(s, x => x.UpdateModel()); }));

        /// <summary>Identifies the <see cref="Model2D" /> dependency property.</summary>
        public static readonly DependencyProperty Model2DProperty = DependencyProperty.Register(
            "Model2D",
            typeof(Model),
            typeof(VisualizationView),
            new UIPropertyMetadata(null, (s, e) => { ExecuteOrDefer(s, x => x.UpdateModel2D()); }));

        /// <summary>Identifies the <see cref="ShowCoordinateSystem" /> dependency property.</summary>
        public static readonly DependencyProperty ShowCoordinateSystemProperty = DependencyProperty.Register(
            "ShowCoordinateSystem", 
            typeof(bool), 
            typeof(VisualizationView), 
            new UIPropertyMetadata(true, (s, e) => { ExecuteOrDefer(s, x => x.UpdateCoordinateSystem()); }));

        /// <summary>
        ///     Identifies the <see cref="ShowMousePosition" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowMousePositionProperty = DependencyProperty.Register(
            "ShowMousePosition", 
            typeof(bool), 
            typeof(VisualizationView), 
            new UIPropertyMetadata(false, (s, e) => { ExecuteOrDefer(s, x => x.UpdateMousePositionVisibility()); }));

        /// <summary>
        ///     Identifies the <see cref="OverlayOptions" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty OverlayOptionsProperty = DependencyProperty.Register(
            "OverlayOptions",
            typeof(CoordinateOverlayOptions),
            typeof(VisualizationView),
            new UIPropertyMetadata(null, (s, e) => { ExecuteOrDefer(s, x => x.UpdateOverlayOptions()); }));

        /// <summary>
        ///     Identifies the <see cref="Subtitle" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty SubtitleProperty = DependencyProperty.Register(
            "Subtitle", 
            typeof(string), 
            typeof(VisualizationView), 
            new UIPropertyMetadata(null, (s, e) => { ExecuteOrDefer(s, x => x.UpdateSubtitle()); }));

        /// <summary>Identifies the <see cref="Title" /> dependency property.</summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title",
            typeof(string),
            typeof(VisualizationView),
            new UIPropertyMetadata(null, (s, e) => { ExecuteOrDefer(s, x => x.UpdateTitle()); }));

        /// <summary>Identifies the <see cref="TitleColor" /> dependency property.</summary>
        public static readonly DependencyProperty TitleColorProperty = DependencyProperty.Register(
            "TitleColor", 
            typeof(Color), 
            typeof(VisualizationView), 
            new UIPropertyMetadata(Colors.Black, (s, e) => { ExecuteOrDefer(s, x => x.UpdateTitleColor()); }));

        /// <summary>Identifies the <see cref="CutPlanes" /> dependency property.</summary>
        public static readonly DependencyProperty CutPlanesProperty = DependencyProperty.Register(
            "CutPlanes",
            typeof(CutPlanes),
            typeof(VisualizationView),
            new UIPropertyMetadata(null, (s, e) => { ExecuteOrDefer(s, x => x.UpdateCutPlanes()); }));

        /// <summary>Identifies the <see cref="IsVisualizationViewVisible" /> dependency property.</summary>
        public static readonly DependencyProperty IsVisualizationViewVisibleProperty =
            DependencyProperty.Register(
                "IsVisualizationViewVisible", 
                typeof(bool), 
                typeof(VisualizationView), 
                new UIPropertyMetadata(true, (s, e) => { ExecuteOrDefer(s, x => x.UpdateViewVisibility()); }));

        /// <summary>Identifies the <see cref="EnableAntiAliasing" /> dependency property.</summary>
        public static readonly DependencyProperty EnableAntiAliasingProperty = DependencyProperty.Register(
            "EnableAntiAliasing", 
            typeof(bool), 
            typeof(VisualizationView), 
            new PropertyMetadata(true));

        /// <summary>Identifies the <see cref="AntiAliasingSamples" /> dependency property.</summary>
        public static readonly DependencyProperty AntiAliasingSamplesProperty = DependencyProperty.Register(
            "AntiAliasingSamples", 
            typeof(int), 
            typeof(VisualizationView), 
            new PropertyMetadata(4));

        /// <summary>Identifies the <see cref="RenderRecoveryMessage" /> dependency property.</summary>
        public static readonly DependencyProperty RenderRecoveryMessageProperty = DependencyProperty.Register(
            "RenderRecoveryMessage",
            typeof(string),
            typeof(VisualizationView),
            new PropertyMetadata(
                "The 3D view encountered a rendering error and cannot recover.\n\nPlease save your work and reopen it.",
                (s, e) => { ExecuteOrDefer(s, x => x.UpdateRenderRecoveryMessage()); }));

        /// <summary>Identifies the <see cref="ColorBitsCount" /> dependency property.</summary>
        public static readonly DependencyProperty ColorBitsCountProperty = DependencyProperty.Register(
            "ColorBitsCount", 
            typeof(byte), 
            typeof(VisualizationView), 
            new PropertyMetadata((byte)0));

        /// <summary>Initializes static members of the <see cref="VisualizationView" /> class.</summary>
        static VisualizationView()
        {
            // The default style is looked up by this type, so the template that supplies the PART_
            // elements has to be keyed to VisualizationView.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(VisualizationView), 
                new FrameworkPropertyMetadata(typeof(VisualizationView)));
        }

        /// <summary>Initializes a new instance of the <see cref="VisualizationView" /> class.</summary>
        public VisualizationView()
        {
            // Defaults are set in the constructor, before any template exists, so the Camera and
            // CutPlanes change callbacks fired here only queue their updates until
            // OnApplyTemplate.
            this.SetDefaults();
            VisualizationCommands.BindVisualizationCommands(this, 200);

            // Visuals are connected to the viewport only while the control is loaded. Removing the
            // control from the tree detaches the model so it can be attached to another view.
            Loaded += this.ControlLoaded;
            Unloaded += this.ControlUnloaded;
        }

        /// <summary>Gets the export filter.</summary>
        public static string ExportFilter
        {
            get
            {
                return "Bitmap Files (*.png;*.jpg)|*.png;*.jpg|Wavefront Files (*.obj)|*.obj";
            }
        }

        /// <summary>Gets the viewport.</summary>
        public Viewport3D Viewport
        {
            get
            {
                return viewport;
            }
        }

        /// <summary>Gets the width.</summary>
        double IViewport.Width
        {
            get
            {
                return ActualWidth;
            }
        }

        /// <summary>Gets the height.</summary>
        double IViewport.Height
        {
            get
            {
                return ActualHeight;
            }
        }

        /// <summary>Updates the background.</summary>
        public void UpdateBackground()
        {
            // When both colors are equal, a solid brush is used instead of a gradient.
            if (BackgroundTopColor == BackgroundBottomColor)
            {
                Background = new SolidColorBrush(BackgroundTopColor.ToMediaColor());
            }
            else
            {
                // The gradient runs vertically, from the top color at y = 0 to the bottom color at
                // y = 1, in relative coordinates.
                Background = new LinearGradientBrush(
                        BackgroundTopColor.ToMediaColor(),
                        BackgroundBottomColor.ToMediaColor(),
                        new System.Windows.Point(0, 0),
                        new System.Windows.Point(0, 1));
            }
        }

        /// <summary>Called after the template is applied.</summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Only the viewport is required; every other part is looked up with a soft cast and
            // may end up null.
            viewport = GetTemplateChild(PartViewport) as Viewport3D;
            if (viewport == null)
            {
                throw new InvalidOperationException("Missing PART_Viewport in template.");
            }

            this.headLight = GetTemplateChild(PartHeadLight) as DirectionalLight;
            this.coordinateSystemViewport = GetTemplateChild(PartCoordinateSystemViewport) as Viewport3D;

            // The event surface is cast directly, so a template whose PART_EventSurface is not a
            // Grid throws here before gestures are bound and before deferred actions run.
            var eventSurface = (Grid)this.GetTemplateChild(PartEventSurface);
            this.rectangleOverlay = this.GetTemplateChild(PartRectangle) as System.Windows.Shapes.Rectangle;

            this.BindGestureRecognizers(eventSurface);

            // Deferred actions run last, after every template part and the gesture bindings are in
            // place, because the queued updates for camera, model and background read those parts.
            this.InvokeDeferredActions();
        }

        /// <summary>Exports the 3D visualization.</summary>
        /// <param name="fileName">The file name.</param>
        public void Export(string fileName)
        {
            // Before the template is applied, the export quietly does nothing.
            if (!VerifyInitialized())
            {
                return;
            }

            Viewport3DExtensions.Export(this.viewport, fileName, null);
        }

        /// <summary>Exports the bitmap.</summary>
        /// <param name="fileName">The file name.</param>
        /// <param name="options">The options.</param>
        public void ExportBitmap(string fileName, ExportBitmapOptions options)
        {
            // The options argument is checked before initialization, so passing null throws even
            // while the view is not yet ready.
            if (options == null)
            {
                throw new ArgumentNullException("options");
            }

            if (!VerifyInitialized())
            {
                return;
            }

            var exporter = new BitmapExporter
                {
                    OversamplingMultiplier = options.OversamplingMultiplier, Background = this.Background
                };
            // File.Create replaces any existing file of that name.
            using (var fileStream = System.IO.File.Create(fileName))
            {
                exporter.Export(this.viewport, fileStream);
            }
        }

        /// <summary>
        /// Hit test parts. Needed for clash management, that compares 2D views with 3D.
        /// </summary>
        /// <returns>A list of hit test results.</returns>
        /// <param name="rect">The rectangle. coodinate system does not matter.</param>
        /// <param name="options">Hit test options.</param>
        public IEnumerable<PartHitTestResult> PartHitTest(Rectangle rect, HitTestOptions options = null)
        {
            // Not Supported list empty.
            return new List<PartHitTestResult>();
        }

        /// <summary>Invalidates this instance.</summary>
        public void Invalidate()
        {
        }

        /// <summary>Shows the rectangle.</summary>
        /// <param name="rectangle">The rectangle.</param>
        public void ShowRectangle(Rectangle rectangle)
        {
            // The overlay is expected to sit in a Canvas, because only the Canvas attached
            // position properties move it.
            Canvas.SetLeft(this.rectangleOverlay, rectangle.Left);
            Canvas.SetTop(this.rectangleOverlay, rectangle.Top);
            this.rectangleOverlay.Width = rectangle.Width;
            this.rectangleOverlay.Height = rectangle.Height;
            this.rectangleOverlay.Visibility = Visibility.Visible;
        }

        /// <summary>Hides the rectangle.</summary>
        public void HideRectangle()
        {
            // The overlay is set to Hidden rather than Collapsed, so it keeps its place in the
            // layout.
            this.rectangleOverlay.Visibility = Visibility.Hidden;
        }

        /// <summary>Sets the error logger.</summary>
        /// <param name="errorLogger">The error logger.</param>
        public void SetErrorLogger(Action<string> errorLogger)
        {
        }

        /// <summary>Finds the model.</summary>
        /// <param name="model3D">The model 3 to find.</param>
        /// <returns>The model.</returns>
        private Model FindModel(Model3D model3D)
        {
            if (model3D == null)
            {
                return null;
            }

            // Returns the Model that was stored with the WPF model through an attached property.
            // Models built elsewhere give null.
            return ImplementorProperties.GetModel(model3D);
        }

        /// <summary>
        /// Performs a hit test on a point given in screen coordinates relative to the control origo.
        /// </summary>
        /// <param name="point">
        /// The point.
        /// </param>
        /// <param name="options">Configuration of hit testing.</param>
        /// <returns>
        /// A list of hit test results.
        /// </returns>
        public IEnumerable<PointHitTestResult> HitTest(Point point, HitTestOptions options = null)
        {
            // Because this is an iterator, the check runs only when the caller first enumerates
            // the results, not when HitTest is called.
            if (!VerifyInitialized())
            {
                yield break;
            }

            var results = Viewport3DExtensions.FindHits(this.Viewport, point.ToMedia3D());
            foreach (var r in results)
            {
                // Hits without a model are skipped. A hit whose model has no Model attached still
                // yields a result, with Model set to null.
                if (r == null || r.Model == null)
                {
                    continue;
                }

                yield return new PointHitTestResult
                    {
                        Position = r.Position.ToOne(), 
                        Model = this.FindModel(r.Model), 
                        VertexIndices = new[] { r.RayHit.VertexIndex1, r.RayHit.VertexIndex2, r.RayHit.VertexIndex3 }
                    };
            }
        }

        /// <summary>
        /// Performs a hit test on a rectangle given in screen coordinates relative to the control origo.
        /// </summary>
        /// <param name="rectangle">
        /// The rectangle.
        /// </param>
        /// <param name="options">Configuration of hit testing.</param>
        /// <returns>
        /// A list of hit test results.
        /// </returns>
        public IEnumerable<HitTestResult> HitTest(Rectangle rectangle, HitTestOptions options = null)
        {
            // A degenerate rectangle, such as the one made by a plain click, returns no results
            // instead of asking the viewport.
            if (rectangle.Width == 0 || rectangle.Height == 0)
            {
                yield break;
            }

            options = options ?? new HitTestOptions();
            // TouchesMeshes is mapped to a bounding-box test, which is coarser. Every other mode
            // uses the per-primitive test.
            var hitMode = options.RectangleHitMode == RectangleHitMode.TouchesMeshes
                              ? SelectionHitMode.BoundingBox
                              : SelectionHitMode.Primitive;

            // Unlike the point hit test, this one has no initialization check, so it reads the
            // Viewport property even before the template is applied.
            var results = Viewport3DExtensions.FindHits(this.Viewport, rectangle.ToRect(), hitMode);

            foreach (var r in results)
            {
                if (r == null || r.Model == null)
                {
                    continue;
                }

                yield return new HitTestResult { Model = this.FindModel(r.Model) };
            }
        }

        /// <summary>Updates the model.</summary>
        protected void UpdateModel()
        {
            // The old visual is detached before currentVisual is replaced. If the order were
            // swapped, Disconnect would look for the new visual under the cut-plane root and leave
            // the old one attached.
            this.DisconnectCurrentVisual();
            if (this.Model != null)
            {
                this.currentVisual = ((ModelImplementor)this.Model.Implementor).VisualElement;
                // While the control is not loaded, the visual is only remembered; ControlLoaded
                // attaches it later.
                if (this.IsLoaded)
                {
                    this.ConnectCurrentVisual();
                }
            }
            else
            {
                this.currentVisual = null;
            }
        }

        /// <summary>Updates the 2D model.</summary>
        protected void UpdateModel2D()
        {
            // Model and Model2D share the single currentVisual slot, so whichever of them was set
            // last is the one shown. Setting one to null also clears the visual the other one put
            // there.
            this.DisconnectCurrentVisual();
            if (this.Model2D != null)
            {
                this.currentVisual = ((ModelImplementor)this.Model2D.Implementor).VisualElement;
                if (this.IsLoaded)
                {
                    this.ConnectCurrentVisual();
                }
            }
            else
            {
                this.currentVisual = null;
            }
        }

        /// <summary>Updates the camera.</summary>
        private void UpdateCamera()
        {
            var implementor = (CameraImplementor)this.Camera?.Implementor;
            if (implementor != null)
            {
                // The handler is attached every time the camera updates and is never detached in
                // this method, so the view reacts to each implementor it has been given.
                implementor.CameraChanged += this.HandleCameraChanged;
                // The implementor is given the viewport so it can drive the viewport camera. This
                // is why UpdateCamera is deferred until the template has supplied the viewport.
                implementor.Initialize(this.viewport);
            }

            // The head light and the axis view are refreshed right away, even when there is no
            // implementor, so they match whatever camera the viewport holds.
            this.HandleCameraChanged(this, new System.EventArgs());
        }

        /// <summary>Handles the camera changed.</summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void HandleCameraChanged(object sender, System.EventArgs e)
        {
            // This method assumes that the viewport holds a ProjectionCamera and that the head
            // light and axis viewport parts exist; otherwise the cast or the member access throws.
            var camera = (ProjectionCamera)this.viewport.Camera;

            // Update the headlight, to make it always point where the camera is pointing.
            this.headLight.Direction = camera.LookDirection;

            // Update the coordinate system viewport.
            var axisCamera = new PerspectiveCamera();
            var cameraDirection = camera.LookDirection;
            // Only the direction of the main camera is copied, not its distance or position. This
            // way the axis view keeps a fixed size while the user zooms.
            cameraDirection.Normalize();

            // The axis camera sits 30 units from the origin and looks back at it. For example, a
            // look direction of (0, 0, -5) becomes (0, 0, -1), then (0, 0, -30), and the position
            // becomes (0, 0, 30).
            axisCamera.LookDirection = cameraDirection * 30;
            axisCamera.Position = new Point3D(0, 0, 0) - axisCamera.LookDirection;

            // The up vector is shared with the main camera, so the axis view rolls together with
            // the model.
            axisCamera.UpDirection = camera.UpDirection;

            this.coordinateSystemViewport.Camera = axisCamera;
        }

        /// <summary>Updates the cut planes.</summary>
        public void UpdateCutPlanes()
        {
            // Changing cut planes rebuilds the model connection, because the model visual is
            // hosted as a child of the cut-plane root element. A new CutPlanes object means a new
            // root has to wrap the current visual.
            this.UpdateModel();
        }

        /// <summary>Updates the subtitle.</summary>
        private void UpdateSubtitle()
        {
        }

        /// <summary>Updates the title.</summary>
        private void UpdateTitle()
        {
        }

        /// <summary>Updates the title color.</summary>
        private void UpdateTitleColor()
        {
        }

        /// <summary>Updates the render recovery message.</summary>
        private void UpdateRenderRecoveryMessage()
        {
        }

        /// <summary>Updates the coordinate system.</summary>
        private void UpdateCoordinateSystem()
        {
        }

        /// <summary>Updates the mouse position visibility.</summary>
        private void UpdateMousePositionVisibility()
        {
        }

        /// <summary>Updates the overlay options.</summary>
        private void UpdateOverlayOptions()
        {
        }

        /// <summary>
        ///     Updates the coordinate system label color.
        /// </summary>
        private void UpdateCoordinateSystemLabelColor()
        {
        }

        /// <summary>Connects the current visual.</summary>
        private void ConnectCurrentVisual()
        {
            if (this.currentVisual != null && this.viewport != null)
            {
                // A root that is still attached is removed first, so the viewport never holds two
                // cut-plane roots at the same time.
                if (this.currentCutPlaneVisual != null)
                {
                    // Clean up previously connected model.
                    this.DisconnectCurrentVisual();
                }

                // The root model.
                this.currentCutPlaneVisual = ((CutPlanesImplementor)this.CutPlanes?.Implementor)?.ModelElement;

                if (this.currentCutPlaneVisual != null)
                {
                    // If the root is already in the viewport, the connect is only traced and
                    // nothing is changed. This keeps the same visual from being added a second
                    // time.
                    if (!this.viewport.Children.Contains(this.currentCutPlaneVisual))
                    {
                        // The model is added to the root only once, because a Visual3D can have
                        // just one parent.
                        if (!this.currentCutPlaneVisual.Children.Contains(this.currentVisual))
                        {
                            this.currentCutPlaneVisual.Children.Add(this.currentVisual);
                        }

                        this.viewport.Children.Add(this.currentCutPlaneVisual);
                    }
                    else
                    {
                        Trace.WriteLine("Connect error in VisualizationView.");
                    }
                }
            }
        }

        /// <summary>Disconnects the current visual.</summary>
        private void DisconnectCurrentVisual()
        {
            // All three references must be set. Before any connect, currentCutPlaneVisual is null
            // and the call does nothing.
            if (this.currentVisual == null || this.viewport == null || this.currentCutPlaneVisual == null)
            {
                return;
            }

            // The root reference is cleared only when the root was actually found in the viewport.
            // Otherwise the reference is kept and a trace is written.
            if (this.viewport.Children.Contains(this.currentCutPlaneVisual))
            {
                this.viewport.Children.Remove(this.currentCutPlaneVisual);
                if (this.currentCutPlaneVisual.Children.Contains(this.currentVisual))
                {
                    this.currentCutPlaneVisual.Children.Remove(this.currentVisual);
                }
                
                this.currentCutPlaneVisual = null;
            }
            else
            {
                Trace.WriteLine("Disconnect error in VisualizationView.");
            }
        }

        /// <summary>
        ///     Verifies the visualization view has been initialized.
        /// </summary>
        /// <returns>Boolean flag indicating whether the visualization view is initialized.</returns>
        private bool VerifyInitialized()
        {
            return this.viewport != null;
        }

        /// <summary>Gets the view.</summary>
            public object GetView()
        {
            return null;
        }

        /// <summary>Gets the current mouse position.</summary>
        public OBBEBEX.One.Geometry.Point3D? GetCurrentMousePosition()
        {
            return null;
        }

        /// <summary>Sets the selected point.</summary>
        public void SetSelectedPoint(OBBEBEX.One.Geometry.Point3D? point)
        {
        }

        /// <summary>
        /// Creates default camera.
        /// Depending on inheritors func can create different cameras
        /// </summary>
        /// <returns>Created camera instance.</returns>
        protected Camera CreateDefaultCamera()
        {
            // A null factory gives a null camera, and UpdateCamera accepts that case.
            if (this.Factory == null)
            {
                return null;
            }

            return new Camera(this.Factory);
        }

        /// <summary>Sets the defaults.</summary>
        private void SetDefaults()
        {
            this.Camera = this.CreateDefaultCamera();
            this.GestureManager = new DefaultGestureManager(true);
            // Cut planes are created with the same factory as the camera and selection, so their
            // implementors come from the same source.
            this.CutPlanes = new CutPlanes(this.Factory);
            this.SelectionManager = new DefaultSelectionManager(this.Factory, Colors.Yellow);
        }

        /// <summary>
        ///     Binds GestureRecognizers to a FrameworkElement.
        /// </summary>
        /// <param name="source">
        ///     The bind target
        /// </param>
        private void BindGestureRecognizers(FrameworkElement source)
        {
            source.MouseDown += (_, e) =>
                {
                    // A null gesture manager counts as not handled, so the mouse is not captured.
                    var handled = this.GestureManager?.HandleEvent(
                            this,
                            new GestureManager.MouseDownArgs(
                                Convert(e.ChangedButton), 
                                Convert(e.GetPosition(source)),
                                Convert(Keyboard.Modifiers),
                                e.ClickCount)) ?? false;

                    if (handled)
                    {
                        // The mouse is captured only when the manager accepts the press. A drag
                        // that leaves the control still sends its move and up events here.
                        source.CaptureMouse();
                    }
                };

            source.MouseMove += (_, e) => this.GestureManager?.HandleEvent(
                    this, 
                    new GestureManager.MouseMoveArgs(Convert(e.GetPosition(source)), Convert(Keyboard.Modifiers)));

            source.MouseUp += (_, e) =>
                {
                    var handled = this.GestureManager?.HandleEvent(
                            this, 
                            new GestureManager.MouseUpArgs(
                                Convert(e.ChangedButton), 
                                Convert(e.GetPosition(source)),
                                Convert(Keyboard.Modifiers))) ?? false;
                    if (handled)
                    {
                        // The capture taken on mouse down is released only when the manager
                        // reports the up event as handled.
                        source.ReleaseMouseCapture();
                    }

                    // Mouse up is always marked handled, whatever the gesture manager returned, so
                    // it does not bubble to the parent.
                    e.Handled = true;
                };

            source.MouseEnter += (_, __) => this.GestureManager?.HandleEvent(this, new GestureManager.MouseEnterArgs());
            source.MouseLeave += (_, __) => this.GestureManager?.HandleEvent(this, new GestureManager.MouseLeaveArgs());

            source.MouseWheel += (_, e) =>
                {
                    var p = e.GetPosition(source);

                    // Wheel events can still arrive while the mouse is captured, even with the
                    // pointer outside the surface. Any position outside zero to ActualWidth or
                    // ActualHeight is dropped, with both edges counted as inside.
                    if (p.X < 0 || p.X > source.ActualWidth || p.Y < 0 || p.Y > source.ActualHeight)
                    {
                        // Ignore scrolling outside the control.
                        return;
                    }

                    this.GestureManager?.HandleEvent(
                            this,
                            new GestureManager.MouseWheelArgs(Convert(p), e.Delta, Convert(Keyboard.Modifiers)));
                };

            // The surface must be focusable, or it would never receive KeyDown.
            source.Focusable = true;
            // Keys other than Escape, Delete and Enter reach the manager as GestureKey.None.
            source.KeyDown += (_, e) => this.GestureManager?.HandleEvent(this, new GestureManager.KeyDownArgs(Convert(e.Key)));
        }

        /// <summary>
        /// Handles the Loaded event of the ctor control.
        /// </summary>
        /// <param name="sender">The <see cref="object"/> sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void ControlLoaded(object sender, RoutedEventArgs e)
        {
            this.ConnectCurrentVisual();
            // The per-frame hook is attached while the control is loaded and removed on unload.
            // This keeps the static rendering event from holding on to an unloaded view.
            System.Windows.Media.CompositionTarget.Rendering += this.HandleRendering;
        }

        /// <summary>
        /// Handles the Unloaded event of the ctor control.
        /// </summary>
        /// <param name="sender">The <see cref="object"/> sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void ControlUnloaded(object sender, RoutedEventArgs e)
        {
            this.DisconnectCurrentVisual();
            System.Windows.Media.CompositionTarget.Rendering -= this.HandleRendering;
        }

        /// <summary>Handles the rendering.</summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void HandleRendering(object sender, System.EventArgs e)
        {
            // The gesture manager receives a callback on every rendered frame, which it can use
            // for work that continues between input events.
            this.GestureManager?.OnFrame(this);
        }

        #region Dependency properties

        /// <summary>Gets or sets the color of the coordinate system label.</summary>
        /// <value>The color of the coordinate system label.</value>
        public Color CoordinateSystemLabelColor
        {
            get
            {
                return (Color)this.GetValue(CoordinateSystemLabelColorProperty);
            }

            set
            {
                this.SetValue(CoordinateSystemLabelColorProperty, value);
            }
        }

        /// <summary>Gets the factory.</summary>
        /// <value>The factory.</value>
        public IGraphicsFactory Factory
        {
            get
            {
                return (IGraphicsFactory)this.GetValue(FactoryProperty);
            }

            set
            {
                // The setter always throws. The factory can come only from the property metadata
                // default, which is one WpfGraphicsFactory instance shared by every view that has
                // not set the property some other way.
                throw new InvalidOperationException("The factory is set internally.");
            }
        }

        /// <summary>Gets or sets the camera.</summary>
        /// <value>The camera.</value>
        public Camera Camera
        {
            get
            {
                return (Camera)this.GetValue(CameraProperty);
            }

            set
            {
                this.SetValue(CameraProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the gesture manager.
        /// </summary>
        public GestureManager.GestureManager GestureManager
        {
            get
            {
                return (GestureManager.GestureManager)this.GetValue(GestureManagerProperty);
            }

            set
            {
                this.SetValue(GestureManagerProperty, value);
            }
        }
        
        /// <summary>Gets or sets the model.</summary>
        /// <value>The model.</value>
        public Model Model
        {
            get
            {
                return (Model)this.GetValue(ModelProperty);
            }

            set
            {
                this.SetValue(ModelProperty, value);
            }
        }

        /// <summary>Gets or sets the 2D model.</summary>
        /// <value>The 2D model.</value>
        public Model Model2D
        {
            get
            {
                return (Model)this.GetValue(Model2DProperty);
            }

            set
            {
                this.SetValue(Model2DProperty, value);
            }
        }

        /// <summary>Gets or sets the cut planes.</summary>
        /// <value>The cut planes.</value>
        public CutPlanes CutPlanes
        {
            get
            {
                return (CutPlanes)this.GetValue(CutPlanesProperty);
            }

            set
            {
                this.SetValue(CutPlanesProperty, value);
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether to show the coordinate system.
        /// </summary>
        public bool ShowCoordinateSystem
        {
            get
            {
                return (bool)this.GetValue(ShowCoordinateSystemProperty);
            }

            set
            {
                this.SetValue(ShowCoordinateSystemProperty, value);
            }
        }

        /// <summary>Gets or sets a value indicating whether show mouse position.</summary>
        public bool ShowMousePosition
        {
            get
            {
                return (bool)this.GetValue(ShowMousePositionProperty);
            }

            set
            {
                this.SetValue(ShowMousePositionProperty, value);
            }
        }

        /// <summary>Gets or sets the overlay options.</summary>
        public CoordinateOverlayOptions OverlayOptions
        {
            get
            {
                return (CoordinateOverlayOptions)this.GetValue(OverlayOptionsProperty);
            }

            set
            {
                this.SetValue(OverlayOptionsProperty, value);
            }
        }

        /// <summary>Gets or sets the subtitle.</summary>
        public string Subtitle
        {
            get
            {
                return (string)this.GetValue(SubtitleProperty);
            }

            set
            {
                this.SetValue(SubtitleProperty, value);
            }
        }

        /// <summary>Gets or sets the title.</summary>
        public string Title
        {
            get
            {
                return (string)this.GetValue(TitleProperty);
            }

            set
            {
                this.SetValue(TitleProperty, value);
            }
        }

        /// <summary>Gets or sets the color of the title.</summary>
        public Color TitleColor
        {
            get
            {
                return (Color)this.GetValue(TitleColorProperty);
            }

            set
            {
                this.SetValue(TitleColorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the selection manager.
        /// </summary>
        public ISelectionManager SelectionManager
        {
            get
            {
                return (ISelectionManager)this.GetValue(SelectionManagerProperty);
            }

            set
            {
                this.SetValue(SelectionManagerProperty, value);
            }
        }

        /// <summary>Gets or sets the background top color.</summary>
        public Color BackgroundTopColor
        {
            get
            {
                return (Color)this.GetValue(BackgroundTopColorProperty);
            }

            set
            {
                this.SetValue(BackgroundTopColorProperty, value);
            }
        }

        /// <summary>Gets or sets the background bottom color.</summary>
        public Color BackgroundBottomColor
        {
            get
            {
                return (Color)this.GetValue(BackgroundBottomColorProperty);
            }

            set
            {
                this.SetValue(BackgroundBottomColorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [is visualization view visible].
        /// </summary>
        public bool IsVisualizationViewVisible
        {
            get
            {
                return (bool)this.GetValue(IsVisualizationViewVisibleProperty);
            }

            set
            {
                this.SetValue(IsVisualizationViewVisibleProperty, value);
            }
        }

        /// <summary>Gets or sets a value indicating whether [enable anti aliasing].</summary>
        public bool EnableAntiAliasing
        {
            get
            {
                return (bool)this.GetValue(EnableAntiAliasingProperty);
            }

            set
            {
                this.SetValue(EnableAntiAliasingProperty, value);
            }
        }

        /// <summary>Gets or sets the anti aliasing samples.</summary>
        public int AntiAliasingSamples
        {
            get
            {
                return (int)this.GetValue(AntiAliasingSamplesProperty);
            }

            set
            {
                this.SetValue(AntiAliasingSamplesProperty, value);
            }
        }

        /// <summary>Gets or sets the number of bits used for defining single color in a texture.
        /// Has to be either 0, 24, 32. When is set to 0 the system-default depth is used. Otherwise 24 for R8G8B8. Or 32 for R8G8B8A8.</summary>
        /// <value>The color bits count.</value>
        public byte ColorBitsCount
        {
            get
            {
                // Only 0, 24 and 32 are described as valid values. This property does not check or
                // clamp the value it is given.
                return (byte)(this.GetValue(ColorBitsCountProperty));
            }

            set
            {
                this.SetValue(ColorBitsCountProperty, value);
            }
        }

        /// <summary>Gets or sets the message to display when the 3D view is unable to
        /// recover a presentation source after losing the D3D device.</summary>
        /// <value>The render recovery message.</value>
        public string RenderRecoveryMessage
        {
            get
            {
                return (string)this.GetValue(RenderRecoveryMessageProperty);
            }

            set
            {
                this.SetValue(RenderRecoveryMessageProperty, value);
            }
        }

        #endregion Dependency properties

        /// <summary>Updates the view visibility.</summary>
        private void UpdateViewVisibility()
        {
            // Hidden keeps the control's layout space, so hiding the view does not cause the
            // surrounding layout to reflow.
            this.Visibility = this.IsVisualizationViewVisible ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>Executes the or defer.</summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="action">The action.</param>
        private static void ExecuteOrDefer(DependencyObject d, Action<VisualizationView> action)
        {
            var vc = (VisualizationView)d;
            // Every property-changed callback ends up here, so any change made before
            // OnApplyTemplate has found the viewport is queued rather than run against null
            // template parts. The wrapper closes over the cast instance, so the queued action
            // keeps pointing at this control.
            vc.ExecuteOrDeferAction(() => action(vc));
        }

        /// <summary>Executes the or defer action.</summary>
        /// <param name="action">The action.</param>
        private void ExecuteOrDeferAction(Action action)
        {
            // Readiness means only that the viewport part has been found. Head light, axis
            // viewport and overlay are not checked, so a deferred or immediate action that touches
            // them relies on the template supplying those parts as well.
            if (!this.VerifyInitialized())
            {
                // Actions are queued in the order the properties changed and are not merged, so
                // setting the same property three times before the template is applied queues
                // three runs of its update method.
                this.deferredActions.Add(action);
            }
            else
            {
                action();
            }
        }

        /// <summary>Invokes the deferred actions.</summary>
        private void InvokeDeferredActions()
        {
            // Deferred updates run in the order they were queued. The list must not be changed
            // while this loop runs, so a deferred action must not itself call
            // ExecuteOrDeferAction; at this point the viewport is set and such a call runs at
            // once.
            foreach (var action in this.deferredActions)
            {
                action();
            }

            // Clearing happens after every action has run. If one action throws, the rest are
            // skipped and the whole list stays queued for the next template application.
            this.deferredActions.Clear();
        }

        /// <summary>Converts the specified point.</summary>
        /// <param name="point">The point to convert.</param>
        /// <returns>The converted point.</returns>
        private static Point Convert(System.Windows.Point point)
        {
            return new Point(point.X, point.Y);
        }

        /// <summary>Converts the specified button.</summary>
        /// <param name="button">The button to convert.</param>
        /// <returns>The converted button.</returns>
        private static MouseButton Convert(System.Windows.Input.MouseButton button)
        {
            switch (button)
            {
                case System.Windows.Input.MouseButton.Left:
                    return MouseButton.Left;
                case System.Windows.Input.MouseButton.Middle:
                    return MouseButton.Middle;
                case System.Windows.Input.MouseButton.Right:
                    return MouseButton.Right;

                // These two are external mouse buttons: Forward and backward buttons.
                case System.Windows.Input.MouseButton.XButton1:
                    return MouseButton.XButton1;
                case System.Windows.Input.MouseButton.XButton2:
                    return MouseButton.XButton2;
                default:
                    // Any button not listed above is reported as Left.
                    return MouseButton.Left;
            }
        }

        /// <summary>Converts the specified modifier keys.</summary>
        /// <param name="modifierKeys">The modifier keys to convert.</param>
        /// <returns>The converted modifier keys.</returns>
        private static ModifierKeys Convert(System.Windows.Input.ModifierKeys modifierKeys)
        {
            var result = ModifierKeys.None;
            // Each modifier is copied on its own, so combinations such as Ctrl+Shift keep both
            // flags, and flags that are not listed here are dropped.
            if ((modifierKeys & System.Windows.Input.ModifierKeys.Control) == System.Windows.Input.ModifierKeys.Control)
            {
                result |= ModifierKeys.Control;
            }

            if ((modifierKeys & System.Windows.Input.ModifierKeys.Shift) == System.Windows.Input.ModifierKeys.Shift)
            {
                result |= ModifierKeys.Shift;
            }

            if ((modifierKeys & System.Windows.Input.ModifierKeys.Alt) == System.Windows.Input.ModifierKeys.Alt)
            {
                result |= ModifierKeys.Alt;
            }

            if ((modifierKeys & System.Windows.Input.ModifierKeys.Windows) == System.Windows.Input.ModifierKeys.Windows)
            {
                result |= ModifierKeys.Windows;
            }

            return result;
        }

        /// <summary>Converts the specified key.</summary>
        /// <param name="key">The key.</param>
        /// <returns>The converted key.</returns>
        private static GestureKey Convert(System.Windows.Input.Key key)
        {
            switch (key)
            {
                case System.Windows.Input.Key.Escape:
                    return GestureKey.Escape;
                case System.Windows.Input.Key.Delete:
                    return GestureKey.Delete;
                case System.Windows.Input.Key.Enter:
                    return GestureKey.Enter;
                default:
                    return GestureKey.None;
            }
        }
    }
}
