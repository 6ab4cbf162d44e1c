/*
 * Drives a 3D document view that keeps a composite scene in step with a ViewSetting concept, the
 * workspace selection and other views. The scene holds concept geometry, view-setting decorations
 * (input coordinate system and grid) and measurements. Event-aggregator messages turn into concept
 * refresh requests on a static background worker shared by all instances. That worker sends each
 * message back to its target view, which checks that the graphics factory and render context are
 * available, then shows or hides the concept on the dispatcher. Selection flows both ways:
 * SelectionManager changes are mapped to concepts through model tags and published, and incoming
 * selection messages are replayed onto models with the change handler detached so they are not
 * echoed. The Model getter must run once a graphics factory is set before measurement tools work,
 * and Cleanup tears everything down when the document or its workspace closes.
 */
using OBBEBEX.One.Geometry;
using GALDALOR.Belvara.Commons.Workbench.UI.Visualization;
using OBBEBEX.One.Graphics;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.ConceptCore.Reporting;
using GALDALOR.Sesam.Commons.PresentationCore;
using GALDALOR.Sesam.Commons.Workbench.UI.Visualization.Measurement;
using OBBEBEX.Sigma.ApplicationCore;
using OBBEBEX.Sigma.ConceptCore.ViewSettings;
using OBBEBEX.Sigma.ConceptCore.ViewSettings.Messages;
using QuantityTypes;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using System.Globalization;
using Color = OBBEBEX.One.Graphics.Color;
using Colors = OBBEBEX.One.Graphics.Colors;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Visualization;

public abstract partial class VisualizationViewModel : DocumentViewModel, IViewSettingsProvider
{
    /// <summary>
    /// Names used as localization keys: RenderingException formats the trace line written when a
    /// concept refresh fails, and Title formats the document title from the concept name.
    /// </summary>
    private enum LocalizationKeys
    {
        RenderingException,

        Title
    }

    /// <summary>
    /// Tracks whether the view may render 3D content. The members are compared with &lt;, so their
    /// declared order matters: HandleRenderRequest ignores requests until the state reaches Ready.
    /// </summary>
    enum VisualizationModelState
    {
        Undetermined,

        Prepared,

        Ready
    }

    private readonly ISaveFileDialogService saveFileDialogService;
    private readonly IScriptingEnvironment scriptingEnvironment;

    private readonly IExceptionService? exceptionService;

    /// <summary>
    /// Per-view worker that receives external selection messages from HandleSelectionChanged and
    /// runs ProcessSelectionChanged; Cleanup stops it so no queued message runs against a torn-down
    /// view.
    /// </summary>
    private readonly NotificationWorker<SelectionChangedMessage> selectionChangedNotificationWorker;

    private readonly IEventAggregator eventAggregator;

    private readonly IWorkspaceService workspaceService;

    private Cursor cursor;
    private string renderingStatusMessage;
    private RightButtonMode rightButtonMode;
    private bool spin;
    private bool syncSelection;
    private bool synchronizeCamera;
    /// <summary>
    /// Root of the scene, built lazily by the Model getter; UpdateTransformCore sets its Transform,
    /// so the loading-condition transform applies to all three child models below.
    /// </summary>
    private CompositeModel? model;
    /// <summary>
    /// Child of model holding the concept geometry produced by the subclass; exposed to subclasses
    /// as RootModel.
    /// </summary>
    private CompositeModel? conceptsContentModel;

    /// <summary>
    /// Child of model that UpdateViewSettingsContentCore clears and rebuilds each time a grid or
    /// coordinate-system setting changes.
    /// </summary>
    private CompositeModel? viewSettingsContentModel;
    /// <summary>
    /// Child of model that the MeasurementManager draws into; SetMeasurementsVisible drives its
    /// IsVisible.
    /// </summary>
    private CompositeModel? measurementsContentModel;
    /// <summary>
    /// Recognizer of the distance tool while it is active, null otherwise; kept so unit changes and
    /// deactivation can reach it. At most one of this and the angle recognizer is non-null, because
    /// ActivateMeasurementTool removes both before creating one.
    /// </summary>
    private MeasurementGestureRecognizer? activeMeasurementRecognizer;
    private AngleMeasurementGestureRecognizer? activeAngleMeasurementRecognizer;
    /// <summary>
    /// Single source for the two measurement-tool toggle properties; None means neither recognizer
    /// is installed.
    /// </summary>
    private MeasurementToolType activeMeasurementToolType = MeasurementToolType.None;

    /// <summary>
    /// Static lock registry for per-concept thread safety.
    /// Uses ValueTuple key (Concept, ViewId) for automatic null safety.
    /// </summary>
    protected static readonly ConcurrentDictionary<(Concept Concept, Guid ViewId), object> ConceptLocks = new ConcurrentDictionary<(Concept Concept, Guid ViewId), object>();
    
    /// <summary>
    /// Workspace whose PropertyChanged currently feeds HandleWorkspacePropertyChanged; remembered
    /// so the handler is attached once and can be detached when the workspace changes or on
    /// Cleanup.
    /// </summary>
    private WorkspaceBase? subscribedWorkspace;

    /// <summary>
    /// Static, so one queue serves every visualization view. Each ConceptVisibilityMessage carries
    /// its Target view, and ProcessConceptVisibilityMessage hands it to that view's RefreshConcept
    /// on the worker's thread.
    /// </summary>
    private static readonly ConcurrentNotificationWorker<ConceptVisibilityMessage> RefreshWorker = new((concept1, _) => ProcessConceptVisibilityMessage(concept1), null, 100);

    // Selected concepts.
    private readonly HashSet<Concept> selectedConcepts = [];

    /// <summary>
    /// Added to the gesture manager once in the constructor; UpdateGestureManager only swaps its
    /// Handler, giving it a point preview in point selection mode and no handler otherwise.
    /// </summary>
    private readonly MouseHoverGestureRecognizer hoverRecognizer = new MouseHoverGestureRecognizer();

    /// <summary>
    /// Created on the first read of Camera, which needs GraphicsFactory to be set by then.
    /// </summary>
    private Camera? camera;
    /// <summary>
    /// Cleared briefly while a camera received from another view is applied. The resulting camera
    /// events are then not published back, so views do not bounce updates between each other.
    /// </summary>
    private bool isCameraSynchronizationEnabled = true;
    /// <summary>
    /// Cleared while SetCameraState writes camera values into the ViewSetting.
    /// ConceptPropertyChanged then ignores those echoes instead of pushing each half-written value
    /// back into the control.
    /// </summary>
    private bool isViewSettingsSynchronizationEnabled = true;

    /// <summary>
    /// Starts Undetermined; HandleActiveViewChanged and HandleDefaultViewActivated advance it, and
    /// nothing in this class moves it back.
    /// </summary>
    private VisualizationModelState visualizationModelState = VisualizationModelState.Undetermined;

    /// <summary>
    /// Concept that owns the objects in HighlightedWorkspaceObjects; kept so the previous owner can
    /// be refreshed when the highlight moves or is cleared.
    /// </summary>
    private Concept? highlightedWorkspaceObjectsConcept;

    // keep the plus/minus states to enable a repeated switching between the 3 standard views

    private bool isNegativeYView = true;
    private bool isNegativeXView = true;
    private bool isNegativeZView = true;

    /// <summary>
    /// Every change in this class replaces it with a new set instead of modifying it in place, so a
    /// reader sees either the old set or the new one as a whole.
    /// </summary>
    protected volatile HashSet<IWorkspaceObject> HighlightedWorkspaceObjects = new HashSet<IWorkspaceObject>();

    /// <summary>
    /// Wires the services, then builds selection and gesture handling, then subscribes to messages.
    /// RightButtonMode is assigned before GestureManager exists, which is why UpdateGestureManager
    /// tolerates a null GestureManager; the explicit call after the recognizers are set up does the
    /// real wiring.
    /// </summary>
    protected VisualizationViewModel(
        ILocalizationService localizationService,
        IViewManager viewManager,
        IEventAggregator eventAggregator,
        IPreferencesService preferencesService,
        IApplicationConstants applicationConstants,
        IWorkspaceService workspaceService,
        ISaveFileDialogService saveFileDialogService,
        IDispatcherService dispatcherService,
        IScriptingEnvironment scriptingEnvironment,
        IExceptionService exceptionService)
        : base(localizationService, viewManager, eventAggregator)
    {
        this.PreferencesService = preferencesService;
        this.ApplicationConstants = applicationConstants;
        this.workspaceService = workspaceService;
        this.saveFileDialogService = saveFileDialogService;
        this.DispatcherService = dispatcherService;
        this.scriptingEnvironment = scriptingEnvironment;
        this.exceptionService = exceptionService;
        this.eventAggregator = eventAggregator;

        // Requests are funnelled through the worker instead of handled inline;
        // ProcessSelectionChanged then marshals the model changes to the dispatcher.
        this.selectionChangedNotificationWorker = new NotificationWorker<SelectionChangedMessage>((m, _) => ProcessSelectionChanged(m), null, null, 100);

        // Control properties.
        Spin = false;

        // View properties.
        RightButtonMode = RightButtonMode.Rotate;

        // Model components.
        this.SelectionManager = new SelectionManager();
        // Any selection change invalidates the view. This handler stays attached, unlike
        // HandleSelectedModelsCollectionChanged, which is detached while selections are replayed.
        this.SelectionManager.SelectionChanged += this.HandleSelectionChanged;
        this.SubscribeToSelectedModelsChanged();

        this.GestureManager = new DefaultGestureManager(true);
        // A zoom rectangle is one-shot: once it has been drawn, the right button goes back to
        // rotating.
        this.GestureManager.ZoomRectangleGestureHandler.GestureCompleted += (_, _) => { this.RightButtonMode = RightButtonMode.Rotate; };
        this.GestureManager.Recognizers.Add(hoverRecognizer);
        // Wires the click, drag and hover handlers for the stored selection mode, and applies the
        // rotation, inertia and right-button settings.
        this.UpdateGestureManager();
        IsVisualizationViewVisible = true;

        // Message handling.
        Subscribe<PreferencesChangedMessage>(HandlePreferencesChanged);
        Subscribe<CameraChangedMessage>(HandleCameraChanged);
        Subscribe<SelectionChangedMessage>(this.HandleSelectionChanged);
        Subscribe<HighlightWorkspaceObjectsMessage>(HandleHighlightWorkspaceObjects);
        Subscribe<RenderRequestMessage>(HandleRenderRequest);
        Subscribe<Invalidate3DViewMessage>(HandleInvalidate3DView);
        Subscribe<ActiveViewChangedMessage>(HandleActiveViewChanged);
        Subscribe<DefaultViewSelectedMessage>(HandleDefaultViewActivated);
        Subscribe<ConceptVisibilityChangedMessage>(HandleConceptVisibilityChanged);
        Subscribe<HideAllConceptsMessage>(HandleHideAllConcepts);
        Subscribe<ConceptDeletedMessage>(HandleConceptDeleted);
        Subscribe<DocumentClosedMessage>(HandleDocumentClosed);
        Subscribe<GetSelectedItemsMessage>(HandleGetSelectedItemsMessage);
        Subscribe<SetSelectedModelsMessage>(HandleSetSelectedModelsMessage);
        Subscribe<ShowVisualizationViewMessage>(HandleShowVisualizationView);
        Subscribe<PointSelected>(HandlePointSelected);
        Subscribe<PointDeselected>(HandlePointDeselected);
    }

    /// <summary>
    /// Tracks render contexts and their state (for example Locked) per concept and view id;
    /// refresh, hide and selection all check it before touching a concept's models.
    /// </summary>
    protected RenderContextManager RenderContextManager { get; } = new();

    /// <summary>
    /// The three arrays are parallel: entry i of each forms one part. assemblyIndices sets the
    /// count, so the other two arrays must be at least as long. Example: elements [5, 7],
    /// assemblies [0, 1] and super elements [1, 1] give (5, 0, 1) and (7, 1, 1).
    /// </summary>
    public void SetSelectedParts(int[] elementNumbers, int[] assemblyIndices, int[] superElementNumbers)
    {
        List<(int elementNumber, int assemblyIndex, int SuperElementNumber)> workspaceObjects = assemblyIndices
            .Select((assemblyIndex, listIndex) => (elementNumbers[listIndex], assemblyIndex, superElementNumbers[listIndex]))
            .ToList();
        this.workspaceService.SetSelectedParts(workspaceObjects);
    }

    public void ClearSelectedParts()
    {
        // An empty list clears the part selection held by the workspace service.
        this.workspaceService.SetSelectedParts([]);
    }

    #region IVisualizationView

    /// <summary>
    /// Casts whatever the service reports as current; null when no workspace is open.
    /// </summary>
    public WorkspaceBase? Workspace => (WorkspaceBase?)this.workspaceService.GetCurrentWorkspace();

    #region Selection manager

    public SelectionManager SelectionManager { get; }

    #endregion Selection manager

    protected MeasurementManager? MeasurementManager { get; private set; }

    public DefaultGestureManager GestureManager { get; }

    /// <summary>
    /// Reading this creates and stores the camera on first use, so GraphicsFactory must already be
    /// set.
    /// </summary>
    public Camera Camera => this.camera ?? CreateCamera();

    /// <summary>
    /// Labels follow the bottom background color: an HSV value above 0.5 gives black, otherwise
    /// white. A white bottom (value 1.0) gets black labels; a black one (0.0) gets white.
    /// </summary>
    public Color CoordinateSystemLabelColor =>
        this.GetBackgroundBottomColor().ToHsv().Value > 0.5
            ? Colors.Black
            : Colors.White;

    /// <summary>
    /// With no ViewSetting the coordinate system is shown.
    /// </summary>
    public bool ShowCoordinateSystem => this.ViewSettings == null || this.ViewSettings.ShowCoordinateSystem;

    public bool IsInertiaEnabled
    {
        // Defaults to false when no preference is stored. Setting it rewires the gesture manager
        // so the inertia change takes effect at once.
        get => this.PreferencesService.Get(PreferenceKeys.IsInertiaEnabled, false);
        set
        {
            this.PreferencesService.Set(PreferenceKeys.IsInertiaEnabled, value);
            this.RaisePropertyChanged(nameof(IsInertiaEnabled));
            UpdateGestureManager();
        }
    }

    /// <summary>
    /// Get or set the rotation mode.
    /// When rotation mode is InputZUp: primary rotation is around the Z-axis (global Z-axis that belongs to the L3D input),
    /// which results in an overall navigational feel more in line with e.g. the SESAM model editor and FEView.
    /// When the rotation mode is Arcball: free rotation where rotating around any viewing axes is possible.
    /// </summary>
    public RotationMode RotationMode
    {
        // When the application hides rotation modes, this reports Trackball whatever is stored;
        // otherwise the default is Turntable. The setter compares against this effective value, so
        // a stored Turntable never shows through while the modes are hidden.
        get => this.ApplicationConstants.HideVisualizationViewRotationModes 
            ? RotationMode.Trackball 
            : this.PreferencesService.Get(PreferenceKeys.RotationMode, RotationMode.Turntable);
        set
        {
            if (this.RotationMode != value)
            {
                this.PreferencesService.Set(PreferenceKeys.RotationMode, value);
                this.RaisePropertyChanged(nameof(RotationMode));
                UpdateGestureManager();
                if (value == RotationMode.Turntable) // Make sure up vector is Z if necessary
                {
                    // In UpdateGestureManager, Turntable rotation uses Z as its axis.
                    // MakeSureUpVectorIsZ keeps the camera position and look direction, animates
                    // only the up vector, and expects VisualizationControl to be set.
                    MakeSureUpVectorIsZ();
                }
            }
        }
    }

    /// <summary>
    /// Get or set the selection mode.
    /// "Entire Structure": Selection is based on the whole model.
    /// "Selected Parts": Selection is based on using element numbers.
    /// "Points": Point selection mode for picking individual coordinates.
    /// </summary>
    public SelectionMode SelectionMode
    {
        // Defaults to ConceptSelection when no preference is stored.
        get => this.PreferencesService.Get(PreferenceKeys.SelectionMode, SelectionMode.ConceptSelection);
        set
        {
            if (this.SelectionMode != value)
            {
                // Clearing first means nothing picked under the old mode's rules survives into the
                // new mode.
                SelectNone();
                this.PreferencesService.Set(PreferenceKeys.SelectionMode, value);
                this.RaisePropertyChanged(nameof(SelectionMode));

                // Deactivate measurement only when leaving the Points mode (where it is functional).
                // The measurement toolbar can be present (disabled) in other modes.
                if (value != SelectionMode.PointSelection && this.activeMeasurementToolType != MeasurementToolType.None)
                {
                    DeactivateMeasurementTool(clearMeasurements: true);
                    this.RaisePropertyChanged(nameof(IsMeasurementToolActive));
                    this.RaisePropertyChanged(nameof(IsAngleMeasurementToolActive));
                }

                // Swaps the click, drag and hover handlers for the ones of the new mode.
                UpdateGestureManager();
            }
        }
    }

    /// <summary>
    /// Gets or sets whether the Mouse Position in 3D is Shown on the Visualization 3D View.
    /// </summary>
    public bool ShowMousePosition
    {
        // Both getter and setter go through the control's annotation interface. With no control,
        // the getter reports false and the setter has no effect. The control is cast directly, so
        // it must implement IAnnotatedVisualizationView and, for the restore step,
        // ICoordinateInspector.
        get => ((IAnnotatedVisualizationView?)this.VisualizationControl)?.ShowMousePosition ?? false;
        set
        {
            if (this.VisualizationControl is not null)
            {
                ((IAnnotatedVisualizationView)this.VisualizationControl).ShowMousePosition = value;

                // Restore the selected point when re-enabling
                if (value && this.SelectedPoint.HasValue)
                {
                    ((ICoordinateInspector)this.VisualizationControl).SetSelectedPoint(this.SelectedPoint);
                }
            }
        }
    }

    /// <summary>
    /// Gets or sets whether the measurement tool is active.
    /// Only enabled when SelectionMode is Points.
    /// </summary>
    public bool IsMeasurementToolActive
    {
        get => this.activeMeasurementToolType == MeasurementToolType.Distance;
        set
        {
            // Turning on a distance tool that is already active returns without raising
            // notifications.
            if (value && this.activeMeasurementToolType == MeasurementToolType.Distance)
            {
                return;
            }

            // If the angle tool is active, ActivateMeasurementTool removes it first and keeps its
            // measurements. Turning off acts only when distance is the active tool, so setting
            // false while the angle tool runs leaves that tool running.
            if (value)
            {
                ActivateMeasurementTool(MeasurementToolType.Distance);
            }
            else if (this.activeMeasurementToolType == MeasurementToolType.Distance)
            {
                DeactivateMeasurementTool(clearMeasurements: true);
            }

            // Both properties are raised because they share activeMeasurementToolType. If
            // activation returned early because no MeasurementManager exists yet, the getter still
            // reports false, so a bound toggle springs back.
            this.RaisePropertyChanged(nameof(IsMeasurementToolActive));
            this.RaisePropertyChanged(nameof(IsAngleMeasurementToolActive));
        }
    }

    /// <summary>
    /// Gets or sets whether the Angle Measurement Tool is active.
    /// </summary>
    public bool IsAngleMeasurementToolActive
    {
        get => this.activeMeasurementToolType == MeasurementToolType.Angle;
        set
        {
            // Mirrors IsMeasurementToolActive for the angle tool: turning it on again returns at
            // once, and turning it off acts only when the angle tool is the active one.
            if (value && this.activeMeasurementToolType == MeasurementToolType.Angle)
            {
                return;
            }

            if (value)
            {
                ActivateMeasurementTool(MeasurementToolType.Angle);
            }
            else if (this.activeMeasurementToolType == MeasurementToolType.Angle)
            {
                DeactivateMeasurementTool(clearMeasurements: true);
            }

            this.RaisePropertyChanged(nameof(IsMeasurementToolActive));
            this.RaisePropertyChanged(nameof(IsAngleMeasurementToolActive));
        }
    }

    /// <summary>
    /// Set by the hosting view. Many members guard against null, but the view-switching, reset,
    /// snapshot and export methods expect it to be set.
    /// </summary>
    public IVisualizationView? VisualizationControl { get; set; }

    /// <summary>
    /// These public colors fall back to black when no ViewSetting is present, unlike
    /// GetBackgroundTopColor, which yields Colors.Undefined. Without a gradient, both ends use
    /// BackgroundColor.
    /// </summary>
    public Color BackgroundTopColor =>
        this.ViewSettings == null
            ? Colors.Black
            : this.ViewSettings.BackgroundGradient
                ? (Color)this.ViewSettings.BackgroundTopColor
                : (Color)this.ViewSettings.BackgroundColor;

    public Color BackgroundBottomColor =>
        this.ViewSettings == null
            ? Colors.Black
            : this.ViewSettings.BackgroundGradient
                ? (Color)this.ViewSettings.BackgroundBottomColor
                : (Color)this.ViewSettings.BackgroundColor;

    public Cursor Cursor
    {
        get => this.cursor;
        set => SetValue(ref this.cursor, value);
    }

    /// <summary>
    /// Public setter, protected getter; the Model getter returns null and UpdateModel does nothing
    /// until this is set.
    /// </summary>
    public IGraphicsFactory? GraphicsFactory { protected get; set; }

    #endregion IVisualizationView

    #region IContent implementation

    public CompositeModel? Model
    {
        // Returns null until GraphicsFactory is set. The first successful read builds the
        // three-part scene, creates the MeasurementManager and attaches to the current workspace.
        // Every read, first or not, then clears and rebuilds the view-setting content and
        // reapplies the camera from the ViewSetting, without re-rendering concepts.
        get
        {
            var graphicsFactory = this.GraphicsFactory;
            if (graphicsFactory == null)
            {
                return null;
            }

            if (this.model == null)
            {
                this.model = new CompositeModel(graphicsFactory);
                this.conceptsContentModel = this.CreateConceptContentModel(graphicsFactory);
                this.viewSettingsContentModel = new CompositeModel(graphicsFactory);
                this.measurementsContentModel = new CompositeModel(graphicsFactory);
                this.model.Add(this.conceptsContentModel);
                this.model.Add(this.viewSettingsContentModel);
                this.model.Add(this.measurementsContentModel);
                // The manager draws into measurementsContentModel. It reaches the control lazily
                // through the lambda, because the control may be assigned later, and uses
                // CancelInProgressMeasurement to abort unfinished gestures.
                this.MeasurementManager = new MeasurementManager(
                    this.measurementsContentModel,
                    () => this.VisualizationControl,
                    CancelInProgressMeasurement);
                this.MeasurementManager.MeasurementChanged += this.OnMeasurementChanged;
                var workspace = this.Workspace;
                // The reference comparison keeps a second build from attaching the same handler
                // twice, and a previous workspace is detached before switching.
                if (workspace != null && !ReferenceEquals(this.subscribedWorkspace, workspace))
                {
                    if (this.subscribedWorkspace != null)
                        this.subscribedWorkspace.PropertyChanged -= this.HandleWorkspacePropertyChanged;

                    this.subscribedWorkspace = workspace;
                    workspace.PropertyChanged += this.HandleWorkspacePropertyChanged;
                }
                ConfigureSelectionManager(graphicsFactory);
            }

            // skip3dModelsRefresh avoids queueing a refresh of every visible concept on each read
            // of Model.
            UpdateModel(skip3dModelsRefresh: true);
            UpdateView();
            return this.model;
        }
    }

    private void HandleWorkspacePropertyChanged(object? sender, PropertyChangedEventArgs args)
    {
        // Pushes workspace display-unit changes into existing measurements and the active
        // recognizer, then redraws; does nothing before the MeasurementManager exists.
        if (this.MeasurementManager == null) return;

        switch (args.PropertyName)
        {
            case "LengthUnit":
                {
                    var unit = ResolveDisplayUnit(typeof(Length), "m");
                    foreach (var m in this.MeasurementManager.Measurements)
                        m.UpdateDisplayUnit(unit);

                    // Update active recognizer unit
                    if (this.activeMeasurementRecognizer != null)
                        this.activeMeasurementRecognizer.Unit = unit;

                    this.VisualizationControl?.Invalidate();
                }
                break;

            case "AngleUnit":
                {
                    var unit = ResolveDisplayUnit(typeof(Angle), "deg");
                    foreach (var m in this.MeasurementManager.AngleMeasurements)
                        m.UpdateDisplayUnit(unit);

                    if (this.activeAngleMeasurementRecognizer != null)
                        this.activeAngleMeasurementRecognizer.Unit = unit;

                    this.VisualizationControl?.Invalidate();
                }
                break;
        }

        // Prefers the new value carried by PropertyChangedEventArgsEx, otherwise asks the
        // workspace, and falls back when the result is null or empty. Example: a NewValue of "mm"
        // gives "mm"; plain event args with an empty workspace unit give "m" for length.
        string ResolveDisplayUnit(Type quantityType, string fallback)
        {
            var unit = (args as PropertyChangedEventArgsEx)?.NewValue as string
                    ?? this.workspaceService.GetCurrentWorkspace().GetDisplayUnit(quantityType);
            return string.IsNullOrEmpty(unit) ? fallback : unit;
        }
    }

    /// <summary>
    /// Walks from the model up through Parent and returns the first Tag of type T. Example: a
    /// sub-model with no tag whose parent is tagged with a WorkspaceObject yields the parent's tag;
    /// a null model, or a chain with no such tag, yields null.
    /// </summary>
    private static T? GetTag<T>(Model? model)
        where T : class
    {
        Model? tagCarrier = model;

        while (tagCarrier != null)
        {
            if (tagCarrier.Tag is T specificTag)
                return specificTag;

            tagCarrier = tagCarrier.Parent;
        }

        return null;
    }

    public string RenderingStatusMessage
    {
        get => this.renderingStatusMessage;
        set => SetValue(ref this.renderingStatusMessage, value);
    }

    public RightButtonMode RightButtonMode
    {
        get => this.rightButtonMode;
        set
        {
            // SetValue runs before the rewiring, so UpdateGestureManager reads the new mode.
            SetValue(ref this.rightButtonMode, value);
            UpdateGestureManager();
        }
    }

    public bool Spin
    {
        get => this.spin;
        set => SetValue(ref this.spin, value);
    }

    public bool SyncSelection
    {
        get => this.syncSelection;
        set => SetValue(ref this.syncSelection, value);
    }

    public bool SynchronizeCamera
    {
        get => this.synchronizeCamera;
        set => SetValue(ref this.synchronizeCamera, value);
    }

    public string? ViewSubtitle => this.ViewSettings?.ViewSubtitle;

    public string? ViewTitle => this.ViewSettings?.ViewTitle;

    /// <summary>
    /// Colors.Automatic means the title follows the background contrast color; with no ViewSetting
    /// the title is black.
    /// </summary>
    public Color ViewTitleColor => this.ViewSettings == null
        ? Colors.Black
        : this.ViewSettings.ViewTitleColor == Colors.Automatic
            ? (Color)this.ViewSettings.GetBackgroundContrastColor()
            : (Color)this.ViewSettings.ViewTitleColor;

    /// <summary>
    /// The private setter raises nothing itself; HandleShowVisualizationView raises the change.
    /// </summary>
    public bool IsVisualizationViewVisible { get; private set; }

    /// <summary>
    /// Null whenever the document's concept is not a ViewSetting, which many members check before
    /// doing anything.
    /// </summary>
    public ViewSetting? ViewSettings => this.Concept as ViewSetting;

    #endregion IContent implementation

    protected CompositeModel? RootModel => this.conceptsContentModel;

    protected IPreferencesService PreferencesService { get; }

    protected IApplicationConstants ApplicationConstants { get; }

    protected IDispatcherService DispatcherService { get; }

    public static string GetUniqueFileNameForSnapShot()
    {
        // Timestamp in invariant culture down to the millisecond, so names sort by time and differ
        // unless two snapshots fall in the same millisecond.
        return DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss_fff", CultureInfo.InvariantCulture) + "_HydroDSnapShot.png";
    }

    public IEnumerable<Concept> GetVisibleConcepts()
    {
        // Calls into ViewSettings without a null check, so callers such as RefreshAllConcepts,
        // SelectAll and SelectComplement rely on a ViewSetting being present.
        return this.ViewSettings.GetVisibleConcepts();
    }

    // Track selected point for coordinate inspector
    protected Point3D? SelectedPoint { get; private set; }

    protected void ZoomExtents()
    {
        // Fits the whole scene into the view with the same 200 ms animation the other view
        // commands use.
        this.VisualizationControl?.FitModelToView(200);
    }

    /// <summary>
    /// Alternates between the two Y-axis views. If the camera is off the Y axis (any X or Z
    /// component), it first goes to look along -Y and records that. Each further call while on the
    /// axis flips the direction: -Y, then +Y, then -Y again. Z stays up throughout.
    /// </summary>
    protected void SetSideView()
    {
        // Set side view (along Y axis)
        var lookDirection = this.VisualizationControl.Camera.LookDirection;
        if (lookDirection.X != 0 || lookDirection.Z != 0)
        {
            this.VisualizationControl.FitModelToView(new Vector3D(0, -1, 0), new Vector3D(0, 0, 1), 200); // 200 ms animation
            this.isNegativeYView = true;
        }
        else
        {
            var nextLookDirection = isNegativeYView ? new Vector3D(0, 1, 0) : new Vector3D(0, -1, 0);
            this.VisualizationControl!.FitModelToView(nextLookDirection, new Vector3D(0, 0, 1), 200); // 200 ms animation
            this.isNegativeYView = !this.isNegativeYView;
        }
    }

    /// <summary>
    /// Same scheme along X: from off the axis it goes to -X, and repeated calls alternate +X and
    /// -X.
    /// </summary>
    protected void SetFrontView()
    {
        // Set front view (along X axis)
        var lookDirection = this.VisualizationControl.Camera.LookDirection;
        if (lookDirection.Y != 0 || lookDirection.Z != 0)
        {
            this.VisualizationControl.FitModelToView(new Vector3D(-1, 0, 0), new Vector3D(0, 0, 1), 200); // 200 ms animation
            this.isNegativeXView = true;
        }
        else
        {
            var nextLookDirection = isNegativeXView ? new Vector3D(1, 0, 0) : new Vector3D(-1, 0, 0);
            this.VisualizationControl.FitModelToView(nextLookDirection, new Vector3D(0, 0, 1), 200); // 200 ms animation
            this.isNegativeXView = !this.isNegativeXView;
        }
    }

    /// <summary>
    /// Same scheme along Z, with +Y as the up direction because Z cannot be up while looking along
    /// Z.
    /// </summary>
    protected void SetTopView()
    {
        // Set top view (along Z axis)
        var lookDirection = this.VisualizationControl.Camera.LookDirection;
        if (lookDirection.X != 0 || lookDirection.Y != 0)
        {
            this.VisualizationControl.FitModelToView(new Vector3D(0, 0, -1), new Vector3D(0, 1, 0), 200); // 200 ms animation
            this.isNegativeZView = true;
        }
        else
        {
            var nextLookDirection = isNegativeZView ? new Vector3D(0, 0, 1) : new Vector3D(0, 0, -1);
            this.VisualizationControl.FitModelToView(nextLookDirection, new Vector3D(0, 1, 0), 200); // 200 ms animation
            this.isNegativeZView = !this.isNegativeZView;
        }
    }

    /// <summary>
    /// Restores the preference default camera and perspective, then fits the model, so the default
    /// direction is kept at a distance that shows everything.
    /// </summary>
    protected void ResetView()
    {
        this.VisualizationControl.SetView(PreferenceDefaults.DefaultCameraPosition, PreferenceDefaults.DefaultLookDirection, PreferenceDefaults.DefaultUpDirection, 200);
        this.VisualizationControl.SetPerspectiveProjection(PreferenceDefaults.DefaultFieldOfView, 0.1, 1000000, 200);
        ZoomExtents();
    }

    /// <summary>
    /// Forces a plain background and flips it: black becomes white, and any other color, white or
    /// blue alike, becomes black. Each property set raises ConceptPropertyChanged, which refreshes
    /// the derived colors and concepts, and the title color returns to Automatic so it contrasts
    /// with the new background.
    /// </summary>
    protected void ToggleBlackWhite()
    {
        if (this.ViewSettings == null) return;

        if (this.ViewSettings.BackgroundGradient)
            this.ViewSettings.BackgroundGradient = false;

        this.ViewSettings.BackgroundColor = (Color)this.ViewSettings.BackgroundColor == Colors.Black
                                                ? Colors.White
                                                : Colors.Black;
        this.ViewSettings.ViewTitleColor = Colors.Automatic;
    }

    /// <summary>
    /// Copies the live camera into the ViewSetting, converting to the setting's quantities: field
    /// of view in degrees, distances in its length unit.
    /// </summary>
    protected void SetCameraState()
    {
        if (this.ViewSettings == null) return;

        // Suppresses ConceptPropertyChanged while the seven properties are written, so no write
        // feeds back into the control through UpdateViewFromViewSettings or
        // UpdateProjectionFromViewSettings.
        this.isViewSettingsSynchronizationEnabled = false;
        this.ViewSettings.CameraPosition = GALDALOR.Sesam.Commons.ConceptCore.ViewSetting.Convert(this.Camera.Position);
        this.ViewSettings.LookDirection = GALDALOR.Sesam.Commons.ConceptCore.ViewSetting.Convert(this.Camera.LookDirection);
        this.ViewSettings.UpDirection = this.Camera.UpDirection;
        this.ViewSettings.FieldOfView = this.Camera.FieldOfView * Angle.Degree;
        this.ViewSettings.OrthographicWidth = this.Camera.Width * GALDALOR.Sesam.Commons.ConceptCore.ViewSetting.LengthUnit;
        this.ViewSettings.FarPlaneDistance = this.Camera.FarPlaneDistance * GALDALOR.Sesam.Commons.ConceptCore.ViewSetting.LengthUnit;
        this.ViewSettings.NearPlaneDistance = this.Camera.NearPlaneDistance * GALDALOR.Sesam.Commons.ConceptCore.ViewSetting.LengthUnit;
        this.isViewSettingsSynchronizationEnabled = true;
    }

    protected void Export()
    {
        // The subclass supplies the filter; only .png and .json paths produce output, as
        // Export(string) decides.
        var filter = GetExportFilter();
        this.saveFileDialogService.Filter = filter;
        this.saveFileDialogService.DefaultExtension = ".png";
        if (this.saveFileDialogService.ShowDialog() == true)
        {
            Export(this.saveFileDialogService.FileName);
        }
    }

    protected void SnapShot()
    {
        // Runs inside one undo transaction. A Picture concept is created in the first
        // PicturesFolder, the view is written as a PNG under Snapshots in the workspace startup
        // directory, and the picture is pointed at that file. Complete is reached only when every
        // step succeeded; any exception is traced instead.
        try
        {
            using var transaction = new UndoTransactionScope(this.workspaceService.GetCurrentWorkspace().GetUndoRedoService());
            
            // Find the PicturesFolder in the workspace
            var picturesFolder = GetPicturesFolderCompositeConcept();
            
            // Without a pictures folder nothing is written, and the empty transaction still
            // completes.
            if (picturesFolder != null)
            {
                // Create a new picture with the current visualization snapshot
                var picture = CreateNewPictureConcept(picturesFolder);

                // Create the snapshot directory
                var snapshotDirPath = Path.Combine(this.Workspace.StartupDirectory, "Snapshots");
                var snapshotDir = new System.IO.DirectoryInfo(snapshotDirPath);
                if (!snapshotDir.Exists)
                {
                    snapshotDir.Create();
                }

                // Generate a unique file name for the snapshot
                var pictureFileFullPath = Path.Combine(snapshotDirPath, GetUniqueFileNameForSnapShot());

                // Export the visualization to the file
                this.VisualizationControl.Export(pictureFileFullPath);

                // Update the Picture we previously created
                UpdatePictureConcept(picture, pictureFileFullPath);
            }

            transaction.Complete();
        }
        catch (Exception ex)
        {
            this.exceptionService.Trace(ex);
        }
    }

    protected IEnumerable<Concept> GetSelectedConcepts()
    {
        // Returns the live concept-level selection, not a copy. That set is kept in step with
        // SelectionManager models through tags, and is updated directly by ProcessSelectionChanged
        // and SelectPartsOfConceptCore while the change handler is detached. Callers that select,
        // hide or delete while iterating take a ToList snapshot first.
        return this.selectedConcepts;
    }

    protected virtual void HandlePreferencesChanged(PreferencesChangedMessage m)
    {
    }

    protected bool HasSelection() => this.GetSelectedConcepts().Any();

    protected void HideConcept(ConceptVisibilityMessage msg)
    {
        if (ViewSettings == null) return;
        var viewId = ViewSettings.Id;

        // A locked context is requeued on the shared worker to retry later; unlike the check in
        // IsRenderContextAvailable, this does not consult ShouldRequeue.
        if (this.RenderContextManager.GetContextState(msg.Concept, viewId) == RenderContextManager.RenderContextState.Locked)
        {
            RefreshWorker.RequestNotification(msg);
            return;
        }

        // Acquire and pin the context; null means it is no longer available
        var context = this.RenderContextManager.AcquireContext(msg.Concept, viewId, 10);
        if (context == null)
        {
            return;
        }
            
        // Hiding runs on the dispatcher thread; the finally releases the pinned context even if
        // HideConceptCore throws.
        try
        {
            DispatcherService.Invoke(() =>
                {
                    HideConceptCore(context, deselectModels: true);
                });
        }
        finally
        {
            this.RenderContextManager.ReleaseContext(msg.Concept, viewId);
        }
    }

    protected virtual void Delete()
    {
        // Snapshot, because each scripted delete can change the selection.
        foreach (var concept in this.GetSelectedConcepts().ToList())
        {
            this.scriptingEnvironment.Delete(concept);
        }
    }

    /// <summary>
    ///     Creates the composite model representing the concept content of the visualization view.
    /// </summary>
    /// <param name="factory">The graphics factory to use to create graphic resources.</param>
    /// <returns>
    ///     A composite model representing the concept content of the visualization view.
    /// </returns>
    protected abstract CompositeModel CreateConceptContentModel(IGraphicsFactory factory);

    /// <summary>
    ///     Hides the concept
    /// </summary>
    /// <param name="renderContext">The render context of the concept</param>
    /// <param name="deselectModels">Whether the models of the concept are deselected</param>
    protected abstract void HideConceptCore(RenderContext? renderContext, bool deselectModels = true);

    /// <summary>
    /// MeasurementManager?.Count &gt; 0 is false when there is no manager, because a lifted
    /// comparison with null yields false. Measurements therefore stay hidden until a manager exists
    /// and has entries.
    /// </summary>
    protected virtual void OnMeasurementChanged() => this.SetMeasurementsVisible(MeasurementManager?.Count > 0);

    protected abstract void ShowOrUpdateConcept(Concept concept);

    /// <summary>
    /// Get all the models currently in the 3d view.
    /// </summary>
    /// <returns></returns>
    protected abstract IEnumerable<Model> GetModels();

    protected abstract string GetExportFilter();

    /// <summary>
    ///     Handles changes to properties on our ViewModel base concept.
    /// </summary>
    /// <param name="sender">
    ///     The source of the event.
    /// </param>
    /// <param name="e">
    ///     Contains the event data.
    /// </param>
    protected override void ConceptPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Base handling runs first; everything after it is skipped while SetCameraState is
        // writing.
        base.ConceptPropertyChanged(sender, e);

        if (!this.isViewSettingsSynchronizationEnabled)
            return;

        switch (e.PropertyName)
        {
            // The loading condition changes both the view decorations and the global transform.
            case "LoadingCondition":
                UpdateViewSettingsContent();
                UpdateTransform();
                break;

            case "ViewTitle":
                this.RaisePropertyChanged(nameof(ViewTitle));
                break;

            case "ViewSubtitle":
                this.RaisePropertyChanged(nameof(ViewSubtitle));
                break;

            case "ViewTitleColor":
                this.RaisePropertyChanged(nameof(ViewTitleColor));
                break;

            // Background changes affect every color derived from contrast: title, labels, grid,
            // concept rendering and measurement annotations.
            case "BackgroundGradient":
            case "BackgroundTopColor":
            case "BackgroundColor":
            case "BackgroundBottomColor":
                this.RaisePropertyChanged(nameof(BackgroundTopColor));
                this.RaisePropertyChanged(nameof(BackgroundBottomColor));
                this.RaisePropertyChanged(nameof(this.ViewTitleColor));
                this.RaisePropertyChanged(nameof(this.CoordinateSystemLabelColor));
                UpdateViewSettingsContent();
                RefreshAllConcepts();
                MeasurementManager?.UpdateAnnotationColors((Color)ViewSettings!.GetBackgroundContrastColor());
                break;

            case "GridColor":
            case "GridWidth":
            case "ShowInputCoordinateSystem":
            case "InputCoordinateSystemSize":
            case "InputCoordinateSystemLabel":
            case "InputCoordinateSystemDiameter":
            case "ShowGrid":
            case "GridLength":
            case "GridMajorInterval":
            case "GridMinorInterval":
            case "GridThickness":
                UpdateViewSettingsContent();
                break;

            case "CoordinateSystemLabelColor":
            case "CoordinateSystemLabelBackground":
                UpdateViewSettingsContent();
                RefreshAllConcepts();
                break;

            case "GlobalCoordinateSystemSize":
            case "GlobalCoordinateSystemDiameter":
                RefreshAllConcepts();
                break;

            case "ShowCoordinateSystem":
                this.RaisePropertyChanged(nameof(this.ShowCoordinateSystem));
                break;

            // Applied immediately, without animation.
            case "CameraPosition":
            case "LookDirection":
            case "UpDirection":
                UpdateViewFromViewSettings();
                break;

            case "FarPlaneDistance":
            case "CameraType":
            case "OrthographicWidth":
            case "NearPlaneDistance":
            case "FieldOfView":
                UpdateProjectionFromViewSettings();
                break;

            // Any other property re-renders all concepts only when the event reports that it
            // affects rendering.
            default:
                if ((e as PropertyChangedEventArgsEx).AffectsRender())
                {
                    RefreshAllConcepts();
                }

                break;
        }
    }

    protected override void OnConceptChanged(IConcept? oldValue, IConcept? newValue)
    {
        // Only a non-null new concept rebuilds; Cleanup sets Concept to null and so triggers
        // nothing here. Measurements are cleared because they belong to the previous view
        // setting's scene.
        base.OnConceptChanged(oldValue, newValue);

        if (newValue != null)
        {
            this.MeasurementManager?.Clear();
            UpdateModel();
            UpdateView();
            UpdateTitle();
        }
    }

    /// <summary>
    /// Must run on the dispatcher: ClearModels marshals it there, and Cleanup calls it directly.
    /// Clearing the selection can raise SelectionChanged and so update selectedConcepts.
    /// </summary>
    protected virtual void ClearModelsCore()
    {
        if (this.ViewSettings != null)
        {
            // One call - resets context state and clears mappings atomically
            this.RenderContextManager.ClearAll(this.ViewSettings.Id);
        }

        this.viewSettingsContentModel?.Clear();
        this.SelectionManager.ClearSelection();
        SetMeasurementsVisible(false);
    }

    protected void SetMeasurementsVisible(bool visible)
    {
        if (this.measurementsContentModel != null)
            this.measurementsContentModel.IsVisible = visible;
    }

    /// <summary>
    /// All on an empty selection is true, so delete is allowed with nothing selected.
    /// </summary>
    protected virtual bool CanDelete() => this.GetSelectedConcepts().All(c => c.CanDelete());

    protected override void HandleWorkspaceChanged(WorkspaceChangedMessage message)
    {
        base.HandleWorkspaceChanged(message);

        // Only closing a workspace tears the view down; opening needs no action here.
        switch (message.Action)
        {
            case WorkspaceChangeAction.Opened:
                {
                    break;
                }

            case WorkspaceChangeAction.Closed:
                {
                    Cleanup();
                    break;
                }
        }
    }

    protected void SelectAll()
    {
        // Select(concept) skips concepts whose render context is missing or locked, so only
        // concepts with an available context end up selected.
        foreach (var concept in this.GetVisibleConcepts().ToList())
        {
            this.Select(concept);
        }
    }

    protected void SelectComplement()
    {
        // Taken before the loop because every Select changes selectedConcepts through the
        // selection-change handler. Example: with A, B and C visible and A selected, B and C end
        // up selected and A deselected.
        var selectedConcepts = new HashSet<IConcept>(GetSelectedConcepts());
        foreach (var concept in this.GetVisibleConcepts().ToList())
        {
            // Select the concepts that are currently not selected
            Select(concept, !selectedConcepts.Contains(concept));
        }
    }

    protected void SelectNone()
    {
        // Besides the manager's model-level selection, each model acting as ISelectionHost drops
        // its own part-level selection.
        this.SelectionManager.ClearSelection();
        foreach (var model in GetModels())
        {
            (model as ISelectionHost)?.ClearSelection();
        }
    }

    protected void HideSelection()
    {
        if (this.ViewSettings == null || Workspace == null)
            return;

        // ToList takes a snapshot before any visibility changes start. Undo is suspended for each
        // hide, so hiding the selection is not recorded as an undoable step.
        foreach (var concept in GetSelectedConcepts().ToList())
        {
            this.ViewSettings.ExecuteWithUndoRedoSuspend(() =>
            {
                this.ViewSettings.SetVisibility(concept, Visibility.Hidden, false, false);
            });
        }
    }

    protected void DisableCameraSynchronization()
    {
        this.isCameraSynchronizationEnabled = false;
    }

    protected void EnableCameraSynchronization()
    {
        this.isCameraSynchronizationEnabled = true;
    }

    /// <summary>
    /// Checks the concept-level set kept alongside the SelectionManager's model selection.
    /// </summary>
    protected bool IsConceptSelected(Concept concept) => this.selectedConcepts.Contains(concept);

    /// <summary>
    /// Empty hook called after each concept refresh and on every SelectionManager change;
    /// subclasses override it to redraw.
    /// </summary>
    protected virtual void Invalidate()
    {
    }

    /// <summary>
    /// Unlike the public background properties, these yield Colors.Undefined when there is no
    /// ViewSetting.
    /// </summary>
    protected Color GetBackgroundBottomColor() =>
        this.ViewSettings == null
            ? Colors.Undefined
            : this.ViewSettings.BackgroundGradient
                ? this.ViewSettings.BackgroundBottomColor
                : this.ViewSettings.BackgroundColor;

    protected Color GetBackgroundTopColor() =>
        this.ViewSettings == null
            ? Colors.Undefined
            : this.ViewSettings.BackgroundGradient
                ? this.ViewSettings.BackgroundTopColor
                : this.ViewSettings.BackgroundColor;

    /// <summary>
    ///     Refreshes the concept referenced by a concept visibility message.
    /// </summary>
    /// <param name="message">
    ///     The concept visibility message.
    /// </param>
    /// <param name="ct">Cancellation token for early abort.</param>
    void RefreshConcept(ConceptVisibilityMessage message, CancellationToken? ct = null)
    {
        // Drops messages from other view settings. The wait cursor lasts through the whole
        // refresh, including the factory wait.
        if (this.ViewSettings == null || message.Sender() != this.ViewSettings) return;
        using var _ = new WaitCursorScope(this);
        try
        {
            if (!IsGraphicsFactoryReady(message))
                return;

            if (!IsRenderContextAvailable(message))
                return;

            ProcessConceptRefresh(message);
        }
        catch (Exception e)
        {
            // Exceptions are traced per concept with a localized line and are not propagated to
            // the worker.
            HandleRefreshException(message, e);
        }
    }

    private bool IsGraphicsFactoryReady(ConceptVisibilityMessage message)
    {
        // Blocks the worker thread for up to three 500 ms waits, about 1.5 s in total, for the
        // factory to appear; after that the message is dropped.
        for (int i = 0; i < 3; i++) // retry 3 times, wait 500ms
        {
            if (GraphicsFactory != null)
                return true;
            Thread.Sleep(500);
        }
        
        return false;
    }

    private bool IsRenderContextAvailable(ConceptVisibilityMessage message)
    {
        var state = this.RenderContextManager.GetContextState(
            message.Concept, ViewSettings!.Id);

        // A locked context ends this attempt; the message is requeued only if it asks for that.
        if (state == RenderContextManager.RenderContextState.Locked)
        {
            HandleLockedContext(message);
            return false;
        }

        return true;
    }

    private void ProcessConceptRefresh(ConceptVisibilityMessage message)
    {
        // Updates the concept, reapplies the global transform, then invalidates.
        UpdateConceptVisualization(message);
        UpdateTransform();
        Invalidate();
    }

    private void UpdateConceptVisualization(ConceptVisibilityMessage message)
    {
        // Compares the message with current visibility, so stale messages do nothing. Example: a
        // Hidden message for a concept shown again in the meantime finds visible true and is
        // skipped. With no ViewSetting, visible is null, which still allows hiding but never
        // showing.
        bool? visible = ViewSettings?.IsConceptVisible(message.Concept);
        switch (message.Visibility)
        {
            case OBBEBEX.Sigma.ConceptCore.ViewSettings.Visibility.Hidden:
                if (visible != true)
                    HideConcept(message);
                break;

            case OBBEBEX.Sigma.ConceptCore.ViewSettings.Visibility.Visible:
                if (visible == true)
                    ShowOrUpdateConcept(message.Concept);
                break;
        }
    }

    private static void ProcessConceptVisibilityMessage(ConceptVisibilityMessage message, CancellationToken? ct = null)
    {
        (message.Target as VisualizationViewModel)?.RefreshConcept(message, ct);
    }

    private static Concept? GetConcept(Model? model)
    {
        // Maps a model to its concept through the nearest WorkspaceObject tag up the parent chain.
        var tag = GetTag<WorkspaceObject>(model);
        if (tag == null) return null;
        return tag.GetAncestor<Concept>();
    }

    private void HandleRefreshException(ConceptVisibilityMessage message, Exception e)
    {
        this.TraceLocalizedLine(LocalizationKeys.RenderingException, message.Concept.Name);
        this.exceptionService.Trace(e);
    }

    private static void RequestRefreshConcept(ConceptVisibilityMessage message)
    {
        RefreshWorker.RequestNotification(message);
    }

    private static void HandleLockedContext(ConceptVisibilityMessage message)
    {
        if (message.ShouldRequeue())
        {
            RefreshWorker.RequestNotification(message);
        }
    }

    private void UpdateModel(bool skip3dModelsRefresh = false)
    {
        // Order matters: clear first, even when no ViewSetting exists, so a view without settings
        // is left empty. Then rebuild the decorations and the transform, and optionally queue all
        // visible concepts. Measurement visibility is restored last because clearing hid them.
        if (this.GraphicsFactory == null) return;

        ClearModels();

        if (this.ViewSettings == null) return;

        using (new WaitCursorScope(this))
        {
            // Create the contents representing the view settings.
            UpdateViewSettingsContent();
            UpdateTransform();
            if (!skip3dModelsRefresh)
            RefreshAllConcepts();
        }

        SetMeasurementsVisible(MeasurementManager?.Count > 0);
    }

    private void UpdateView()
    {
        // Pushes camera and projection from the ViewSetting to the control, then raises every
        // derived property so bindings read them again.
        UpdateViewFromViewSettings();
        UpdateProjectionFromViewSettings();
        this.RaisePropertyChanged(nameof(IsInertiaEnabled));
        this.RaisePropertyChanged(nameof(Spin));
        this.RaisePropertyChanged(nameof(ShowCoordinateSystem));
        this.RaisePropertyChanged(nameof(ViewSubtitle));
        this.RaisePropertyChanged(nameof(ViewTitle));
        this.RaisePropertyChanged(nameof(ViewTitleColor));
        this.RaisePropertyChanged(nameof(this.CoordinateSystemLabelColor));
        this.RaisePropertyChanged(nameof(BackgroundTopColor));
        this.RaisePropertyChanged(nameof(BackgroundBottomColor));
    }

    private void HandleCameraChanged(CameraChangedMessage msg)
    {
        // Don't update if you are the one sending it, or if we are not listening to camera sync requests
        if (msg.Source != this && this.SynchronizeCamera && this.VisualizationControl.Camera != null)
        {
            DisableCameraSynchronization();
            this.VisualizationControl.SetView(msg.CameraPosition, msg.LookDirection, msg.UpDirection, 0);
            EnableCameraSynchronization();
        }
    }

    private void HandleSelectedModelsCollectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        // Nothing was changed
        if (e.RemovedFromSelection.IsNullOrEmpty() && e.AddedToSelection.IsNullOrEmpty() && !e.ClearAllSelections)
            return;

        if (e.ClearAllSelections)
        {
            this.selectedConcepts.Clear();
        }

        // Snapshot of the set after any clear but before this event's additions and removals; it
        // is published as the first argument of SelectedModelsChangedMessage.
        var removedConcepts = this.selectedConcepts.ToList();
     
        if (!e.AddedToSelection.IsNullOrEmpty())
        {
            foreach (var result in e.AddedToSelection)
            {
                // Models without a WorkspaceObject tag map to no concept and are ignored.
                var concept = GetConcept(result);

                if (concept is not null)
                {
                    this.selectedConcepts.Add(concept);
                }
            }
        }
        

        if (!e.RemovedFromSelection.IsNullOrEmpty())
        {
            foreach (var result in e.RemovedFromSelection)
            {
                var concept = GetConcept(result);

                if (concept is not null)
                {
                    this.selectedConcepts.Remove(concept);
                }
            }
        }

        // Only with synchronisation on does the view push its concept selection into the
        // workspace.
        if (this.SyncSelection)
        {
            SetWorkspaceSelection(this.selectedConcepts);
        }

        // The published objects come from the manager's current models, not from the event's
        // lists.
        var selectedModels = SelectionManager.GetSelectedModels();
        var selectedWorkspaceObjects = selectedModels
            .Select(GetTag<WorkspaceObject>)
            .Where(x => x is not null);

        this.eventAggregator.Publish(new SelectedModelsChangedMessage(
         removedConcepts,
         selectedWorkspaceObjects!));
    }

    private void UpdateTitle()
    {
        base.Title = this.FormatLocalizedString(LocalizationKeys.Title, this.Concept?.Name);
    }

    private void ClearModels()
    {
        // Runs synchronously on the dispatcher, so the caller resumes only after the scene is
        // cleared.
        DispatcherService.Invoke(ClearModelsCore);
    }

    private void RefreshAllConcepts()
    {
        // Builds one Visible message per visible concept with requeue off, so a concept whose
        // context is locked is skipped rather than retried. All messages go to the shared worker
        // in one request.
        var messages = GetVisibleConcepts()
            .Select(c => new ConceptVisibilityMessage(c,
                OBBEBEX.Sigma.ConceptCore.ViewSettings.Visibility.Visible,
                ViewSettings!, this, shouldRequeue: false));
        RefreshWorker.RequestNotification(messages);
    }

    private void HandleConceptVisibilityChanged(ConceptVisibilityChangedMessage message)
    {
        // Messages from other views' settings are ignored. For a hide, measurement cleanup is
        // deferred to the dispatcher and checks visibility again at that point, so a concept shown
        // again or half visible keeps its measurements.
        if (message.Sender != this.ViewSettings) return;
        if (!message.IsVisible)
        {
            var concept = message.Concept;
            this.DispatcherService.BeginInvoke(() =>
            {
                // If the concept is still visible (in either Visible or Synchronized mode), keep its measurements.
                if (ViewSettings == null || ViewSettings.IsConceptVisible(concept) || ViewSettings.IsConceptHalfVisible(concept))
                    return;

                MeasurementManager?.ClearByConcept(concept);
            });
        }
        // The refresh is queued for both show and hide, carrying the sender and the requeue flag
        // of the incoming message.
        RequestRefreshConcept(new ConceptVisibilityMessage(message.Concept, message.IsVisible ? OBBEBEX.Sigma.ConceptCore.ViewSettings.Visibility.Visible : OBBEBEX.Sigma.ConceptCore.ViewSettings.Visibility.Hidden, message.Sender, this, message.ShouldRequeue));
    }

    private void HandleConceptDeleted(ConceptDeletedMessage message)
    {
        // After the base handling, measurements of the deleted concept are removed asynchronously
        // on the dispatcher.
        base.HandleConceptDeleted(message);

        // Clear measurements that reference the deleted concept
        this.DispatcherService.BeginInvoke(() =>
        {
            MeasurementManager?.ClearByConcept(message.Concept);
        });
    }

    private void HandleHideAllConcepts(HideAllConceptsMessage message)
    {
        // Reference check: only the targeted view clears its measurements and scene.
        if (message.ViewHost != this.ViewSettings)
            return;
        MeasurementManager?.Clear();
        ClearModels();
    }

    private void HandleDocumentClosed(DocumentClosedMessage message)
    {
        if (message.Document != this)
            return;

        Cleanup();
    }

    private void HandleRenderRequest(RenderRequestMessage message)
    {
        // This request is targeted to a visualization view that is not ready for displaying 3d models 'yet'
        if (this.visualizationModelState < VisualizationModelState.Ready)
            return;

        // visible only for visible concepts and renderable things
        if (message.Concept is not IRenderable || !ViewSettings.IsConceptVisible(message.Concept))
            return;

        // Only top-level requests clear the concept's measurements, deferred to the dispatcher;
        // child requests keep them.
        if (!message.IsChildRequest)
        {
            // Clear measurements that belong to the concept being re-rendered (e.g. rotated/modified)
            this.DispatcherService.BeginInvoke(() =>
            {
                MeasurementManager?.ClearByConcept(message.Concept);
            });
        }

        if (message.ReservePreviousSelection) // Re-select previously selected parts
        {
            // Parts are captured before refreshing. The change handler is detached so the model
            // churn neither rewrites selectedConcepts nor publishes anything. The refresh runs
            // synchronously on this thread rather than through the worker, so the parts can be
            // selected again right after.
            var selectedConceptParts = GetSelectedConceptsAndParts();
            UnsubscribeToSelectedModelsChanged();
            RefreshConcept(new ConceptVisibilityMessage(message.Concept, ViewSettings.IsConceptVisible(message.Concept) ? OBBEBEX.Sigma.ConceptCore.ViewSettings.Visibility.Visible : OBBEBEX.Sigma.ConceptCore.ViewSettings.Visibility.Hidden, ViewSettings, this, false));
            SubscribeToSelectedModelsChanged();

            foreach (var selectedConcept in selectedConceptParts)
            {
                SelectPartsOfConcept(selectedConcept.Key, selectedConcept.ToList());
            }
        }
        else
        {
            // Otherwise the refresh is queued with requeue on, so a locked context is retried
            // later.
            RequestRefreshConcept(new ConceptVisibilityMessage(message.Concept, ViewSettings.IsConceptVisible(message.Concept) ? OBBEBEX.Sigma.ConceptCore.ViewSettings.Visibility.Visible : OBBEBEX.Sigma.ConceptCore.ViewSettings.Visibility.Hidden, ViewSettings, this, shouldRequeue: true));        
        }
    }

    void HandleSelectionChanged(SelectionChangedMessage message)
    {
        // Clear stale highlights if this selection originates from another sender
        if (message.Sender != this)
        {
            ClearHighlightsIfStale();
        }

        // Reads the field syncSelection. The view never replays its own messages, so two
        // synchronised views do not loop.
        if (!syncSelection || message.Sender == this)
        {
            return;
        }

        this.selectionChangedNotificationWorker.RequestNotification(message);
    }

    private void HandleHighlightWorkspaceObjects(HighlightWorkspaceObjectsMessage message)
    {
        // Runs synchronously on the dispatcher, and the new set replaces the old one. The new
        // owner concept is refreshed, or the previous owner when the message carries no parent
        // concept, so stale highlighting is redrawn; only a visible concept is refreshed.
        this.DispatcherService.Invoke(() =>
        {
            var oldConcept = highlightedWorkspaceObjectsConcept;

            this.HighlightedWorkspaceObjects = [.. message.WorkspaceObjects];
            highlightedWorkspaceObjectsConcept = message.ParentConcept as Concept;

            var concept = highlightedWorkspaceObjectsConcept ?? oldConcept;
            if (concept != null) // highlight every visible concept - that uses highlighted objects
            {
                if (ViewSettings?.IsConceptVisible(concept) == true)
                {
                    RequestRefreshConcept(new ConceptVisibilityMessage(concept, OBBEBEX.Sigma.ConceptCore.ViewSettings.Visibility.Visible, ViewSettings, this, shouldRequeue: false));
                }
            }
        });
    }

    /// <summary>
    /// Clears highlighted workspace objects when a selection arrives from another sender,
    /// and refreshes the previously highlighted concept if it is visible.
    /// </summary>
    private void ClearHighlightsIfStale()
    {
        // Returns early when nothing is highlighted, so foreign selections cost nothing in that
        // case.
        if (this.HighlightedWorkspaceObjects.Count == 0 && this.highlightedWorkspaceObjectsConcept == null)
            return;

        var oldConcept = this.highlightedWorkspaceObjectsConcept;
        this.HighlightedWorkspaceObjects = [];
        this.highlightedWorkspaceObjectsConcept = null;

        if (oldConcept != null && this.ViewSettings?.IsConceptVisible(oldConcept) == true)
        {
            RequestRefreshConcept(new ConceptVisibilityMessage(
                oldConcept, OBBEBEX.Sigma.ConceptCore.ViewSettings.Visibility.Visible,
                this.ViewSettings!, this, shouldRequeue: false));
        }
    }

    private void ProcessSelectionChanged(SelectionChangedMessage message)
    {
        // Runs on the selection worker and rebuilds selectedConcepts from scratch. Every model
        // that maps to a concept is selected when that concept is in the message, and deselected
        // otherwise. The handler is detached meanwhile, so these selections are not published
        // back.
        var concepts = new HashSet<IConcept>(message.GetSelectedConcepts());

        // Get the new models that the concepts belong to, and add them to the selection!
        DispatcherService.Invoke(
            () =>
            {
                this.selectedConcepts.Clear();
                UnsubscribeToSelectedModelsChanged();
                foreach (var result in GetModels())
                {
                    var concept = GetConcept(result);

                    if (concept is not null)
                    {
                        bool isSelected = concepts.Contains(concept);

                        Select(result, isSelected);
                        if (isSelected)
                        {
                            this.selectedConcepts.Add(concept);
                        }
                    }
                }

                SubscribeToSelectedModelsChanged();
            });
    }

    private void UpdateViewFromViewSettings()
    {
        // Converts the stored quantities to scene coordinates; a duration of 0 jumps without
        // animation.
        if (this.ViewSettings == null || this.VisualizationControl == null) return;

        var cameraPosition = GALDALOR.Sesam.Commons.ConceptCore.ViewSetting.Convert(this.ViewSettings.CameraPosition);
        var lookDirection = GALDALOR.Sesam.Commons.ConceptCore.ViewSetting.Convert(this.ViewSettings.LookDirection);
        var upDirection = this.ViewSettings.UpDirection;
        this.VisualizationControl.SetView(cameraPosition, lookDirection, upDirection, 0);
    }

    private void UpdateProjectionFromViewSettings()
    {
        if (this.ViewSettings == null || this.VisualizationControl == null) return;

        var farPlaneDistance = GALDALOR.Sesam.Commons.ConceptCore.ViewSetting.Convert(this.ViewSettings.FarPlaneDistance);
        var nearPlaneDistance = GALDALOR.Sesam.Commons.ConceptCore.ViewSetting.Convert(this.ViewSettings.NearPlaneDistance);

        // Camera types other than these two leave the projection untouched.
        switch (this.ViewSettings.CameraType)
        {
            case CameraType.Orthographic:
                var width = GALDALOR.Sesam.Commons.ConceptCore.ViewSetting.Convert(this.ViewSettings.OrthographicWidth);
                this.VisualizationControl.SetOrthographicProjection(width, nearPlaneDistance, farPlaneDistance, 0);
                break;

            case CameraType.Perspective:
                var fieldOfView = this.ViewSettings.FieldOfView.ConvertTo(Angle.Degree);
                this.VisualizationControl.SetPerspectiveProjection(fieldOfView, nearPlaneDistance, farPlaneDistance, 0);
                break;
        }
    }

    private void Select(Model m, bool isSelected = true)
    {
        if (isSelected)
        {
            this.SelectionManager.Select(m);
        }
        else
        {
            this.SelectionManager.DeSelect(m);
        }
    }

    private void Select(Concept concept, bool isSelected = true)
    {
        // Requires a ViewSetting. A missing or locked context is skipped without notice, so such a
        // concept is not selected.
        var result = this.RenderContextManager.GetContextInfo(concept, this.ViewSettings!.Id);
        if (result.Context is null || result.State == RenderContextManager.RenderContextState.Locked)
        {
            return;
        }
        foreach (var model in result.Context.Models)
        {
            Select(model, isSelected);
        }
    }

    /// <summary>
    /// Sets selection in whole 3d view to given concepts.
    /// </summary>
    /// <param name="concepts">Concepts to be selected.</param>
    private void SetWorkspaceSelection(IEnumerable<IConcept> concepts)
    {
        // Throws ArgumentNullException for a null collection, and passes this view as the source
        // of the selection.
        ArgumentNullException.ThrowIfNull(concepts);

        this.workspaceService.SetSelectedConcepts(this, concepts);
    }

    private void UpdateViewSettingsContent() => this.DispatcherService.Invoke(UpdateViewSettingsContentCore);

    private void UpdateViewSettingsContentCore()
    {
        // Clears and rebuilds on every call, so it can be invoked for any single setting change.
        // Coordinate-system sizes and grid dimensions are converted to scene units.
        var factory = this.GraphicsFactory;
        var content = this.viewSettingsContentModel;
        if (factory is null || content is null)
        {
            return;
        }

        content.Clear();

        // Create the content for the coordinate system.
        if (this.ViewSettings.ShowInputCoordinateSystem)
        {
            var inputCoordinateSystem =
                new CoordinateSystemModel(factory)
                {
                    Length = GALDALOR.Sesam.Commons.ConceptCore.ViewSetting.Convert(this.ViewSettings.InputCoordinateSystemSize),
                    Diameter = GALDALOR.Sesam.Commons.ConceptCore.ViewSetting.Convert(this.ViewSettings.InputCoordinateSystemDiameter),
                    TextColor = this.ViewSettings.CoordinateSystemLabelColor == Colors.Automatic
                        ? this.ViewSettings.GetBackgroundContrastColor()
                        : this.ViewSettings.CoordinateSystemLabelColor,
                    Background = this.ViewSettings.CoordinateSystemLabelBackground,
                    TextSize = 10,
                    TextX = "X",
                    TextY = "Y",
                    TextZ = "Z",
                    Title = this.ViewSettings.InputCoordinateSystemLabel
                };
            content.Add(inputCoordinateSystem);
        }

        // Create the content for the grid.
        if (this.ViewSettings.ShowGrid)
        {
            // Grid color, use contrast color if the automatic color value is set.
            var gridColor = this.ViewSettings.GridColor;
            // Automatic first resolves to the background contrast color. The result then goes
            // through GetBackgroundContrastColor(gridColor) to make the material, which is used on
            // both faces.
            if (gridColor == Colors.Automatic)
            {
                gridColor = this.ViewSettings.GetBackgroundContrastColor();
            }

            var gridMaterial = new ColorMaterial(factory, this.ViewSettings.GetBackgroundContrastColor(gridColor));
            // The grid lies in the XY plane: its length runs along X and its normal along Z.
            var grid =
                new GridModel(factory)
                {
                    Material = gridMaterial,
                    BackMaterial = gridMaterial,
                    Width = GALDALOR.Sesam.Commons.ConceptCore.ViewSetting.Convert(this.ViewSettings.GridWidth),
                    Length = GALDALOR.Sesam.Commons.ConceptCore.ViewSetting.Convert(this.ViewSettings.GridLength),
                    LengthDirection = new Vector3D(1.0, 0.0, 0.0),
                    UpDirection = new Vector3D(0.0, 0.0, 1.0),
                    Thickness = GALDALOR.Sesam.Commons.ConceptCore.ViewSetting.Convert(this.ViewSettings.GridThickness),
                    MajorDistance = GALDALOR.Sesam.Commons.ConceptCore.ViewSetting.Convert(this.ViewSettings.GridMajorInterval),
                    MinorDistance = GALDALOR.Sesam.Commons.ConceptCore.ViewSetting.Convert(this.ViewSettings.GridMinorInterval)
                };
            content.Add(grid);
        }
    }

    private void UpdateTransform() => this.DispatcherService.Invoke(UpdateTransformCore);

    private void UpdateTransformCore()
    {
        // Applies to the root model, so concepts, decorations and measurements move together; an
        // equal matrix is not assigned again.
        if (model == null) return; 

        var transform = GetLoadingConditionInputToGlobalTransform();
        if (!model.Transform.Equals(transform))
        {
            model.Transform = transform;
        }
    }

    /// <summary>
    /// Fetches a transformation view settings' global transform provider
    /// </summary>
    /// <remarks>It is the concept's responsibility to ensure that the returned transformation matrix 
    /// includes the calibration point's local coordinates.</remarks>
    private Matrix3D GetLoadingConditionInputToGlobalTransform()
    {
        // Identity when there is no provider or the provider cannot produce a transform, so the
        // scene is then drawn in input coordinates.
        if (this.ViewSettings?.GetGlobalTransformProvider() is null) return Matrix3D.Identity;

        // The transformation is convertad from the L3D/LCI unit to the view setting unit.
        if (!this.ViewSettings.GetGlobalTransformProvider()!.TryGetVisualInputToGlobalTransform(
                GALDALOR.Sesam.Commons.ConceptCore.ViewSetting.LengthUnit,
                out var transform))
        {
            return Matrix3D.Identity;
        }

        return transform;
    }

    /// <summary>
    /// Publish camera change for all to hear.
    /// </summary>
    private void PublishCameraChange()
    {
        // Source lets receivers skip their own message in HandleCameraChanged.
        var cameraChangedMessage = new CameraChangedMessage
        {
            Source = this,
            CameraPosition = this.Camera.Position,
            LookDirection = this.Camera.LookDirection,
            UpDirection = this.Camera.UpDirection
        };
        this.eventAggregator.Publish(cameraChangedMessage);
    }

    /// <summary>
    /// Subscribe and unsubscribe must stay paired: every replay path detaches and reattaches around
    /// its model changes.
    /// </summary>
    private void SubscribeToSelectedModelsChanged() => this.SelectionManager.SelectionChanged += this.HandleSelectedModelsCollectionChanged;

    private void UnsubscribeToSelectedModelsChanged() => this.SelectionManager.SelectionChanged -= this.HandleSelectedModelsCollectionChanged;

    private void HandlePointSelected(PointSelected evt)
    {
        // Stores the picked position converted to a Point3D and forwards it to the control, which
        // is cast to ICoordinateInspector.
        this.SelectedPoint = GALDALOR.Sesam.Commons.ConceptCore.ViewSetting.Convert(evt.Position);
        this.RaisePropertyChanged(nameof(SelectedPoint));
        ((ICoordinateInspector?)this.VisualizationControl)?.SetSelectedPoint(this.SelectedPoint);
    }

    private void HandlePointDeselected(PointDeselected evt)
    {
        this.SelectedPoint = null;
        this.RaisePropertyChanged(nameof(SelectedPoint));
        ((ICoordinateInspector?)this.VisualizationControl)?.SetSelectedPoint(null);
    }

    private void Cleanup()
    {
        // Stops the selection worker first so nothing queued runs against cleared state. Then
        // selection and highlights are dropped, the scene is cleared directly on the calling
        // thread, and the measurement manager and the workspace handler are detached.
        this.selectionChangedNotificationWorker.Stop();

        this.selectedConcepts.Clear();
        this.HighlightedWorkspaceObjects = [];
        this.highlightedWorkspaceObjectsConcept = null;

        ClearModelsCore();

        if (this.MeasurementManager != null)
        {
            this.MeasurementManager.MeasurementChanged -= this.OnMeasurementChanged;
            this.MeasurementManager.Clear();
            this.MeasurementManager = null;
        }

        if (this.subscribedWorkspace != null)
            this.subscribedWorkspace.PropertyChanged -= this.HandleWorkspacePropertyChanged;
        this.subscribedWorkspace = null;

        // Dropping the control and the concept ends rendering; setting Concept to null does not
        // rebuild, as OnConceptChanged shows.
        this.VisualizationControl = null;
        this.Concept = null;

        // Finally detaches all message subscriptions, so the view no longer reacts to messages.
        Unsubscribe();
    }

    private void HandleGetSelectedItemsMessage(GetSelectedItemsMessage message)
    {
        // Answers only for the active document and only without synchronisation. Selected parts
        // are grouped by concept, giving one SelectedWorkspaceObjects per concept.
        if (this.ViewManager.ActiveDocument != this)
        {
            // This is not the active viewmodle
            return;
        }

        if (this.SyncSelection)
        {
            // The Selection manager handles synchronization
            return;
        }

        var selectedConceptParts = GetSelectedConceptsAndParts();
        var selectedItems = new List<SelectedItem>();
        foreach (var conceptPart in selectedConceptParts)
        {
            var conceptPartsMessage = new SelectedWorkspaceObjects
            {
                Concept = conceptPart.Key,
                Parts = conceptPart.ToList()
            };
            selectedItems.Add(conceptPartsMessage);
        }

        message.SelectedItems = selectedItems;
    }

    private void HandleSetSelectedModelsMessage(SetSelectedModelsMessage message)
    {
        if (this.ViewManager.ActiveDocument != this)
        {
            // This is not the active viewmodle
            return;
        }

        // Applies the parts when nothing is selected, when the message's concept is the single
        // selected one as ExactlyOneOrDefault reports it, or when the family check passes;
        // otherwise the selection is left alone.
        if (this.selectedConcepts.IsNullOrEmpty() ||
         this.selectedConcepts.ExactlyOneOrDefault() == message.Concept ||
         AllSelectedConceptsShareSameParent(message.Concept))
        {
            // "Star the part" is also sent between all 3Dviews to realize the same selection
            // If a part is selected in another 3d view -> don't change anything in
            // this 3dview.
            SelectPartsOfConcept(message.Concept, [.. message.Parts]);
        }
    }

    /// <summary>
    /// Returns true if all selected concepts share the same parent as the new concept,
    /// or if the new concept IS the parent of one of the selected concepts.
    /// This allows selecting both a structure and its parts without deselecting the previous.
    /// </summary>
    private bool AllSelectedConceptsShareSameParent(Concept newConcept)
    {
        if (this.selectedConcepts.IsNullOrEmpty())
        {
            return true;
        }

        // If the new concept is already selected, proceed anyway to "star" the parts
        if (this.selectedConcepts.Contains(newConcept))
        {
            return true;
        }

        // If the new concept is the parent of any selected concept, proceed
        if (IsParentOfAnySelectedConcept(newConcept))
        {
            return true;
        }

        // Example: with Beam1 and Beam2 selected under structure S, a new Plate under S passes the
        // first level. With beams selected under S1 and S2, both under model M, a new object under
        // S3 in M passes the second level. A concept with no parent fails both levels.
        var newParent = newConcept?.GetParent();

        // Check first level: do all selected concepts have the same parent?
        if (newParent != null && this.selectedConcepts.All(c => c.GetParent() == newParent))
        {
            return true;
        }

        // Check second level: do all selected concepts have the same grandparent?
        var newGrandParent = newParent?.GetParent();
        if (newGrandParent != null && this.selectedConcepts.All(c => c.GetParent()?.GetParent() == newGrandParent))
        {
            return true;
        }

        // No parent/grandparent relationship found
        return false;
    }

    /// <summary>
    /// Checks if the given concept is the parent of any currently selected concept.
    /// This allows selecting a container (e.g., Structure) and then selecting parts within it.
    /// </summary>
    private bool IsParentOfAnySelectedConcept(Concept concept)
    {
        // Any on an empty set is false.
        return this.selectedConcepts.Any(c => c.GetParent() == concept);
    }

    private void HandleSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        Invalidate();
    }

    private void HandleShowVisualizationView(ShowVisualizationViewMessage e)
    {
        // Toggle visibility of visualization view when required.
        IsVisualizationViewVisible = e.IsVisualizationViewVisible;
        // Raised by hand because the auto-property's private setter does not notify.
        this.RaisePropertyChanged(nameof(IsVisualizationViewVisible));
    }

    private IEnumerable<IGrouping<Concept, WorkspaceObject>> GetSelectedConceptsAndParts()
    {
        // Distinct drops repeats when several models share one WorkspaceObject. ToArray fixes the
        // result before grouping, so later model refreshes do not change what was captured.
        return this.SelectionManager
                .GetSelectedModels()
                .Select(GetTag<WorkspaceObject>)
                .Distinct()
                .ToArray()
                .GroupBy(x => x?.GetAncestor<Concept>())!;
    }

    /// <summary>
    /// Inputs a concept and a list of workspace objects
    /// Renders selection by highlighting the given parts for a specific concept whereas all other concepts are unhighlighted
    /// If no parts are given, all parts will be unhighlighted
    /// </summary>
    /// <param name="concept"></param>
    /// <param name="parts"></param>
    private void SelectPartsOfConcept(Concept concept, IList<WorkspaceObject> parts)
    {
        DispatcherService.Invoke(()
            => SelectPartsOfConceptCore(concept, parts));
    }

    private void SelectPartsOfConceptCore(Concept concept, IList<WorkspaceObject> parts)
    {
        // Every model of the concept ends up selected exactly when its tag is in parts. An empty
        // list deselects them all and removes the concept from selectedConcepts.
        if (ViewSettings == null) return;
        var contextInfo = RenderContextManager.GetContextInfo(concept, ViewSettings.Id);
        if (contextInfo.Context is null || contextInfo.State is RenderContextManager.RenderContextState.Locked)
        {
            return;
        }

        // Suspend selection changed events to prevent infinite message loop:
        // Select() fires SelectionChanged → ProcessSelectionChanged() modifies
        // selectedConcepts → stale selection → another 4D message → infinite loop.
        UnsubscribeToSelectedModelsChanged();

        foreach (var model in contextInfo.Context.Models)
        {
            var tag = GetTag<WorkspaceObject>(model);
            var isSelected = parts.Contains(tag);
            Select(model, isSelected);
        }

        // Maintain logical selectedConcepts state directly
        if (parts.Count > 0)
            this.selectedConcepts.Add(concept);
        else
            this.selectedConcepts.Remove(concept);

        SubscribeToSelectedModelsChanged();
    }

    private void HandleInvalidate3DView(Invalidate3DViewMessage msg)
    {
        // Reference match on the targeted view setting; other views ignore the message.
        if (!ReferenceEquals(msg.TargetView, this.ViewSettings))
        {
            return;
        }

        RefreshAllConcepts();
    }

    private void HandleDefaultViewActivated(DefaultViewSelectedMessage message)
    {
        if (message.ActivatedViewModel != this)
            return;

        // Activation as the default view makes the view ready at once, skipping Prepared.
        this.visualizationModelState = VisualizationModelState.Ready;

        // When our view actually gets activated, and the default analysis view was not selected, this means an eventual
        // view switch shall occur (we don't know this at the time of the message DefaultViewSelectedMessage)
        // Or we need to switch a new model in the case of a new view settings selection.
        if (message.ShouldReload)
        {
            RefreshAllConcepts();
        }
    }

    private void HandleActiveViewChanged(ActiveViewChangedMessage message)
    {
        if (message.ActivatedView != this) 
            return;

        // The first activation only moves to Prepared; the second refreshes all concepts and
        // becomes Ready; later activations do nothing. Example: Undetermined, then Prepared, then
        // a refresh and Ready.
        switch (this.visualizationModelState)
        {
            case VisualizationModelState.Undetermined:
                visualizationModelState = VisualizationModelState.Prepared;
                return;
            case VisualizationModelState.Ready:
                return;
            case VisualizationModelState.Prepared:
                // Workaround: When a model (3d) is loaded we need to refresh all found concepts that were part of the visualization view
                RefreshAllConcepts();

                visualizationModelState = VisualizationModelState.Ready;
                break;
        }
    }

    private Picture CreateNewPictureConcept(IConcept? conceptToStoreUnder)
    {
        try
        {
            // Returns null if creation throws; UpdatePictureConcept then returns early because
            // null is not a Picture.
            return (Picture)this.workspaceService.CreateConcept(typeof(Picture), conceptToStoreUnder);
        }
        catch (Exception)
        {
            return null;
        }
    }

    private void UpdatePictureConcept(IConcept? concept, string pictureFileFullPath)
    {
        try
        {
            if (concept is not Picture pictureConcept)
            {
                return;
            }

            // Marks the picture as user specified and points it at the written file; failures are
            // traced rather than propagated.
            pictureConcept.PictureSource = PictureSource.UserSpecified;
            pictureConcept.Caption = "HydroDSnapShot";
            pictureConcept.FileName = pictureFileFullPath;
        }
        catch (Exception ex)
        {
            this.exceptionService.Trace(ex);
        }
    }

    private CompositeConcept? GetPicturesFolderCompositeConcept()
    {
        CompositeConcept? picturesFolder = null;
        var documentFolder = this.Workspace;
        if (documentFolder == null)
            return picturesFolder;

        // Scans the workspace descendants and takes the first one whose exact runtime type is
        // PicturesFolder, so subclasses do not match. Returns null when there is no workspace or
        // no such folder.
        var descendantConcepts = documentFolder.GetDescendants(false);
        foreach (var concept in descendantConcepts)
        {
            if (concept != null && concept.GetType() != typeof(PicturesFolder))
                continue;
            
            picturesFolder = concept as CompositeConcept;
            break;
        }

        return picturesFolder;
    }

    private void HandleCameraViewChanged(object? sender, CameraViewChangedEventArgs args)
    {
        // Publishes only while camera sync is on and not suppressed by HandleCameraChanged.
        if (this.SynchronizeCamera && this.isCameraSynchronizationEnabled)
        {
            PublishCameraChange();
        }
    }

    private void HandleCameraProjectionChanged(object? sender, CameraProjectionChangedEventArgs args)
    {
        if (this.SynchronizeCamera && this.isCameraSynchronizationEnabled)
        {
            PublishCameraChange();
        }
    }

    /// <summary>
    /// Updates the visualization state based on preferences.
    /// </summary>
    private void UpdateGestureManager()
    {
        // GestureManager is still null when the constructor sets RightButtonMode, because it is
        // assigned afterwards.
        if (this.GestureManager == null) return;

        switch (this.SelectionMode)
        {
            case SelectionMode.ConceptSelection:
                // Concept mode routes every click variant to the manager's own click selection and
                // uses rectangle selection on left drag, with no hover preview.
                this.GestureManager.MouseClickRecognizer.Handler = this.GestureManager.ClickSelectionHandler;
                this.GestureManager.ShiftMouseClickRecognizer.Handler = this.GestureManager.ClickSelectionHandler;
                this.GestureManager.ControlMouseClickRecognizer.Handler = this.GestureManager.ClickSelectionHandler;
                this.GestureManager.AltMouseClickRecognizer.Handler = this.GestureManager.ClickSelectionHandler;
                this.hoverRecognizer.Handler = null;
                this.GestureManager.LeftMouseButtonDragRecognizer.Handler = new RectangleSelectionHandler();
                break;

            case SelectionMode.ElementSelection:
                // New handlers are created on each call, and the shift-drag recognizer also gets a
                // rectangle handler bound to this view.
                var partHandler = new PartSelectionHandler(eventAggregator, this);
                this.GestureManager.MouseClickRecognizer.Handler = partHandler;
                this.GestureManager.ShiftMouseClickRecognizer.Handler = partHandler;
                this.GestureManager.ControlMouseClickRecognizer.Handler = partHandler;
                this.GestureManager.AltMouseClickRecognizer.Handler = partHandler;
                this.hoverRecognizer.Handler = null;
                this.GestureManager.LeftMouseButtonDragRecognizer.Handler = new CustomRectangleSelectionHandler(this);
                this.GestureManager.ShiftLeftMouseButtonDragRecognizer.Handler = new CustomRectangleSelectionHandler(this);
                break;

            case SelectionMode.PointSelection:
                // Point mode shares one handler across all click variants and enables hover
                // preview.
                var pointHandler = new PointSelectionHandler(eventAggregator, this);
                this.GestureManager.MouseClickRecognizer.Handler = pointHandler;
                this.GestureManager.ShiftMouseClickRecognizer.Handler = pointHandler;
                this.GestureManager.ControlMouseClickRecognizer.Handler = pointHandler;
                this.GestureManager.AltMouseClickRecognizer.Handler = pointHandler;
                this.hoverRecognizer.Handler = new PointPreviewHandler();
                break;
        }

        // Turntable fixes rotation around world Z; the other modes pass Vector3D.Undefined as the
        // axis.
        var rotationAxis = this.RotationMode == RotationMode.Turntable ? Vector3D.UnitZ : Vector3D.Undefined;

        var options = new DefaultGestureManager.UpdateOptions
        {
            IsInertiaEnabled = this.IsInertiaEnabled,
            RotationAxis = rotationAxis
        };
        // Right-button modes not listed keep the option's default manipulation.
        options.PrimaryCameraManipulationMode = this.RightButtonMode switch
        {
            RightButtonMode.Pan => CameraManipulationMode.Pan,
            RightButtonMode.Rotate => CameraManipulationMode.Orbit,
            RightButtonMode.Zoom => CameraManipulationMode.Zoom,
            RightButtonMode.ZoomRectangle => CameraManipulationMode.ZoomRectangle,
            RightButtonMode.SetTarget => CameraManipulationMode.SetTarget,
            _ => options.PrimaryCameraManipulationMode
        };
        this.GestureManager.Update(options);
    }

    /// <summary>
    /// Activates the specified measurement tool.
    /// </summary>
    private void ActivateMeasurementTool(MeasurementToolType toolType)
    {
        // Needs the MeasurementManager, which exists only after Model has been built; otherwise
        // nothing changes.
        if (this.GestureManager == null || this.MeasurementManager == null)
            return;

        // Deactivate existing measurement tool first
        DeactivateMeasurementTool();

        // The previous tool is removed first without clearing, so switching between distance and
        // angle keeps existing measurements.
        switch (toolType)
        {
            case MeasurementToolType.Distance:
                this.activeMeasurementRecognizer = new MeasurementGestureRecognizer(this.MeasurementManager)
                {
                    AnnotationColorProvider = () => this.ViewSettings?.GetBackgroundContrastColor() ?? Colors.White, 
                    ConceptResolver = GetConcept
                };
                
                // Initialize with current display unit
                var currentUnit = this.workspaceService.GetCurrentWorkspace().GetDisplayUnit(typeof(Length));
                // Only a non-empty unit other than "m" is applied; otherwise the recognizer keeps
                // its own unit.
                if (!string.IsNullOrEmpty(currentUnit) && currentUnit != "m") 
                    this.activeMeasurementRecognizer.Unit = currentUnit;

                // Inserted at the front of the recognizer list, ahead of the hover recognizer and
                // the others.
                this.GestureManager.Recognizers.Insert(0, this.activeMeasurementRecognizer);
                break;

            case MeasurementToolType.Angle:
                this.activeAngleMeasurementRecognizer = new AngleMeasurementGestureRecognizer(this.MeasurementManager)
                {
                    AnnotationColorProvider = () => this.ViewSettings?.GetBackgroundContrastColor() ?? Colors.White, 
                    ConceptResolver = GetConcept
                };

                // Initialize with current display unit
                var currentAngleUnit = this.workspaceService.GetCurrentWorkspace().GetDisplayUnit(typeof(Angle));
                if (!string.IsNullOrEmpty(currentAngleUnit) && currentAngleUnit != "deg")
                    this.activeAngleMeasurementRecognizer.Unit = currentAngleUnit;

                this.GestureManager.Recognizers.Insert(0, this.activeAngleMeasurementRecognizer);
                break;
        }

        // The mode switch below also clears the selection and rewires handlers. It leaves the new
        // tool in place, because the setter deactivates tools only for modes other than
        // PointSelection.
        this.activeMeasurementToolType = toolType;

        // Ensure Points selection mode is active when measurement tools are used
        if (this.SelectionMode != SelectionMode.PointSelection)
            this.SelectionMode = SelectionMode.PointSelection;
    }

    private void DeactivateMeasurementTool(bool clearMeasurements = false)
    {
        // Cancels any half-finished gesture when a control is present, removes the recognizers and
        // resets the tool type. Existing measurements are removed only when clearMeasurements is
        // true.
        if (this.activeMeasurementRecognizer != null)
        {
            // Cancel any in-progress measurement
            if (this.VisualizationControl != null)
                this.activeMeasurementRecognizer.Cancel(this.VisualizationControl);

            this.GestureManager.Recognizers.Remove(this.activeMeasurementRecognizer);
            this.activeMeasurementRecognizer = null;
        }

        if (this.activeAngleMeasurementRecognizer != null)
        {
             if (this.VisualizationControl != null)
                this.activeAngleMeasurementRecognizer.Cancel(this.VisualizationControl);
            this.GestureManager.Recognizers.Remove(this.activeAngleMeasurementRecognizer);
            this.activeAngleMeasurementRecognizer = null;
        }

        this.activeMeasurementToolType = MeasurementToolType.None;

        // Clear all measurements from the visualization view
        if (clearMeasurements)
            this.MeasurementManager?.Clear();
    }

    protected void CancelInProgressMeasurement()
    {
        // Passed to MeasurementManager as its cancel callback; does nothing without a control.
        if (this.VisualizationControl is null)
            return;

        this.activeMeasurementRecognizer?.Cancel(this.VisualizationControl);
        this.activeAngleMeasurementRecognizer?.Cancel(this.VisualizationControl);
    }

    private void MakeSureUpVectorIsZ()
    {
        this.VisualizationControl!.SetView(this.Camera.Position, this.Camera.LookDirection,
            new Vector3D(0.0, 0.0, 1.0), 200);   // 200 ms animation
    }

    private void Export(string filePath)
    {
        // ToLower makes the extension match case-insensitive, so .PNG works too; any other
        // extension writes nothing.
        string fileExtension = (Path.GetExtension(filePath) ?? string.Empty).ToLower();

        switch (fileExtension)
        {
            case ".png":
                this.VisualizationControl.Export(filePath);
                break;

            case ".json":
                {
                    var json = this.ExportToJson();

                    File.WriteAllText(filePath, json);
                }
                break;
        }
    }

    private Camera CreateCamera()
    {
        // Starts at (10, -10, 10) looking back through the origin with Z up. The view and
        // projection events feed camera synchronisation.
        var camera = new Camera(this.GraphicsFactory!);
        camera.ViewChanged += HandleCameraViewChanged;
        camera.ProjectionChanged += HandleCameraProjectionChanged;

        camera.SetView(
            new Point3D(10, -10, 10),
            new Vector3D(-10, 10, -10),
            Vector3D.UnitZ);
        this.camera = camera;
        return camera;
    }

    private void ConfigureSelectionManager(IGraphicsFactory factory)
    {
        // Configure selection manager.
        this.SelectionManager.SelectionMaterial = new ColorMaterial(factory, Colors.Yellow);
        this.SelectionManager.SelectionColor = Colors.Yellow;
    }
}
