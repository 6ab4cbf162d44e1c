/*
 * Drives a 3D graphics visualization view. It wires the ribbon's contextual tab, the keyboard and
 * command bindings and the right-click menu to camera, selection, visibility and measurement
 * actions. It renders concepts into a root model whose opaque and transparent children hold each
 * concept's models. ShowOrUpdateConcept serializes work per concept and view-settings pair through
 * a shared lock dictionary. For each pair it drops the old render context, registers a new one,
 * renders into it off the UI thread, then on the dispatcher hides the old models and attaches the
 * new ones. Preference and measurement changes are pushed back out as property-change
 * notifications and command refreshes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

using OBBEBEX.One;
using OBBEBEX.One.Geometry;
using OBBEBEX.One.Graphics;
using OBBEBEX.Sigma.ApplicationCore;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.ConceptCore.Reporting;
using GALDALOR.Sesam.Commons.PresentationCore;
using GALDALOR.Sesam.Commons.PresentationCore.Ribbon;
using GALDALOR.Sesam.Commons.Quantities;
using GALDALOR.Sesam.Commons.Workbench.UI.Visualization.Measurement;

using ConceptVisibility = OBBEBEX.Sigma.ConceptCore.ViewSettings.Visibility;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Visualization
{
    /// <summary>
    /// View model that adds rendering through render contexts, ribbon groups, a context menu and
    /// measurement handling on top of VisualizationViewModel. Most of its model access goes through
    /// RootModel, which must be a SimpleTransparencyCompositeModel for the opaque and transparent
    /// helpers to return anything.
    /// </summary>
    public class OneGraphicsVisualizationViewModel : VisualizationViewModel
    {
        /// <summary>
        /// Protected, so only subclasses create it. The services are handed to the base in the
        /// base's own parameter order, which differs from this constructor's order. CommandBindings
        /// is set once at the end and has no setter, so every binding must be added here.
        /// </summary>
        protected OneGraphicsVisualizationViewModel(
            ILocalizationService localizationService,
            IViewManager viewManager,
            IEventAggregator eventAggregator,
            IWorkspaceService workspaceService,
            ISaveFileDialogService saveFileDialogService,
            IScriptingEnvironment scriptingEnvironment,
            IDispatcherService dispatcherService,
            IPreferencesService preferencesService,
            IApplicationConstants applicationConstants,
            IExceptionService exceptionService)
            : base(localizationService, viewManager, eventAggregator, preferencesService, applicationConstants, workspaceService,
            saveFileDialogService, dispatcherService, scriptingEnvironment, exceptionService)
        {
            // The title is looked up once, when the object is built, through the private
            // LocalizationKeys enum.
            Title = LocalizationKeys.Title.GetLocalizedString(this);

            // The bindings are collected first and then published as a whole through the get-only
            // CommandBindings property.
            var commandBindings = new CommandBindingCollection();

            // Cut and Copy are bound only to handlers whose can-execute is always false, so these
            // standard commands stay disabled in this view.
            commandBindings.Add(new DelegateCommandBinding(
                ApplicationCommands.Cut,
                Cut,
                CanCut));

            commandBindings.Add(new DelegateCommandBinding(
                ApplicationCommands.Copy,
                Copy,
                CanCopy));

            // Delete and CanDelete are the overrides below, so a selected measurement takes
            // priority over selected concepts.
            commandBindings.Add(new DelegateCommandBinding(
                ApplicationCommands.Delete,
                Delete,
                CanDelete));

            // The selection is read each time the command runs, not when the binding is made.
            // HasSelection gates the command, so it is disabled while nothing is selected.
            commandBindings.Add(new DelegateCommandBinding(
                VisibilityCommands.ShowSelectionOnly,
                () => ViewSettings.ShowSelectionOnly(GetSelectedConcepts()),
                HasSelection));

            // Hides exactly the concepts that are selected when the command runs. The selection
            // itself is kept.
            commandBindings.Add(new DelegateCommandBinding(
                VisibilityCommands.HideSelection,
                () => ViewSettings.SetVisibility(GetSelectedConcepts(), ConceptVisibility.Hidden),
                HasSelection));

            // No can-execute predicate is passed here, unlike SelectNone, so this binding has no
            // selection-based gate.
            commandBindings.Add(new DelegateCommandBinding(
                SelectionCommands.SelectAll,
                SelectAll));

            commandBindings.Add(new DelegateCommandBinding(
                SelectionCommands.SelectNone,
                SelectNone,
                HasSelection));

            commandBindings.Add(new DelegateCommandBinding(
                SelectionCommands.SelectComplement,
                SelectComplement));

            // The same action is also reached through the ribbon button with Alt+B, built in
            // CreateToggleBlackWhiteGroupViewModel.
            commandBindings.Add(new DelegateCommandBinding(
                ViewCommands.ToggleBlackWhite,
                ToggleBlackWhite));

            // The context menu's clear-measurements item routes through this binding, so that item
            // is enabled only while HasAnyMeasurements is true.
            commandBindings.Add(new DelegateCommandBinding(
                MeasurementCommands.ClearAllMeasurements,
                ClearAllMeasurements,
                HasAnyMeasurements));

            CommandBindings = commandBindings;
        }

        /// <summary>
        /// Read from preferences on every get, with false as the default. Nothing is cached, so
        /// HandlePreferencesChanged raises a change for it to make bindings read it again.
        /// </summary>
        public bool RotateAroundMouseDownPoint => PreferencesService.Get<bool>(PreferenceKeys.RotateAroundPoint, false);

        /// <summary>
        /// Set once in the constructor. Views bind to this collection to route the standard and
        /// custom commands to this view model.
        /// </summary>
        public CommandBindingCollection CommandBindings { get; }

        /// <summary>
        /// Each read builds a new menu from the current preferences and tool state. It returns null
        /// when no item qualifies, so a binding sees no menu at all rather than an empty one.
        /// </summary>
        public IList<MenuItemViewModel> ContextMenuItems => CreateContextMenuItems();

        /// <summary>
        /// Same pattern as RotateAroundMouseDownPoint: read from preferences on each get, false by
        /// default.
        /// </summary>
        public bool ZoomAroundMouseDownPoint => PreferencesService.Get<bool>(PreferenceKeys.ZoomAroundPoint, false);

        /// <summary>
        /// Held only in this field, not in preferences. It starts false for each new view model.
        /// </summary>
        private bool autoAddRowAfterPointSelection;
        /// <summary>
        /// The toggle in the selection-mode ribbon group reads and writes this property.
        /// </summary>
        public bool AutoAddRowAfterPointSelection
        {
            get
            {
                return autoAddRowAfterPointSelection;
            }
            set
            {
                // The message is published only when SetValue returns true, so other listeners
                // hear of the new value only through AutoAddRowChangedMessage.
                if (SetValue(ref autoAddRowAfterPointSelection, value))
                {
                    Publish(new AutoAddRowChangedMessage(value));
                }
            }
        }

        /// <summary>
        /// Builds a new contextual tab group each time it is called. The group holds one tab with
        /// nine groups, in the order they are added below. The group is marked active as soon as it
        /// is created.
        /// </summary>
        public override ContextualTabGroupViewModel CreateContextualTabs()
        {
            // The group id is the private constant, so callers can identify this group by that
            // string.
            var tabs = new ContextualTabGroupViewModel(VisualizationControlContextualTabGroup)
            {
                Label = LocalizationKeys.ContextualTabGroup.GetLocalizedString(this),
                IsActive = true,
            };

            var tab = new TabViewModel(VisualizationControlTab)
            {
                Label = LocalizationKeys.VisualizationControlTab.GetLocalizedString(this),
                KeyTipAccessText = "T"
            };

            // Each helper builds new button view models, so state shown in the ribbon comes from
            // the reader lambdas rather than from stored flags.
            tab.Groups.Add(CreateSyncSelectionGroupViewModel());
            tab.Groups.Add(CreateCameraModeGroupViewModel());
            tab.Groups.Add(CreateRotationModeGroupViewModel());
            tab.Groups.Add(CreateViewModeGroupViewModel());
            tab.Groups.Add(CreateToggleBlackWhiteGroupViewModel());
            tab.Groups.Add(CreateCameraStateGroupViewModel());
            tab.Groups.Add(CreateSelectionModeViewModel());
            tab.Groups.Add(CreateMeasurementToolViewModel());
            tab.Groups.Add(CreateCoordinateOverlayViewModel());

            tabs.Tabs.Add(tab);

            return tabs;
        }

        /// <summary>
        /// Forwards to the visualization control when it implements ICoordinateInspector.
        /// </summary>
        public CoordinateOverlayOptions OverlayOptions
        {
            // Without an inspector control the getter yields CoordinateOverlayOptions.Default.
            // FormatCoordinates then uses that default's CopyFormat.
            get => (VisualizationControl as ICoordinateInspector)?.OverlayOptions ?? CoordinateOverlayOptions.Default;
            set
            {
                // Writes are ignored when there is no inspector control, so a value set before the
                // control is attached is not kept.
                if (VisualizationControl is not ICoordinateInspector isp) return;
                isp.OverlayOptions = value;
            }
        }

        /// <summary>
        /// Returns null when RootModel is null or is not a SimpleTransparencyCompositeModel.
        /// </summary>
        private CompositeModel? GetOpaqueModels()
        {
            return (RootModel as SimpleTransparencyCompositeModel)?.OpaqueModels;
        }

        /// <summary>
        /// Supplies the transparency-splitting composite for concept content. It is the only type
        /// the opaque and transparent helpers recognize through RootModel.
        /// </summary>
        protected override CompositeModel CreateConceptContentModel(IGraphicsFactory factory)
        {
            // A null factory fails here with ArgumentNullException instead of inside the
            // composite's constructor.
            ArgumentNullException.ThrowIfNull(factory, nameof(factory));
            return new SimpleTransparencyCompositeModel(factory);
        }

        /// <summary>
        /// The base handles the message first. Then every property that is derived from preferences
        /// or depends on them is raised, so bindings re-read them. That includes ContextMenuItems,
        /// whose visibility and selection sections are switched by preferences.
        /// </summary>
        protected override void HandlePreferencesChanged(PreferencesChangedMessage m)
        {
            base.HandlePreferencesChanged(m);
            RaisePropertyChanged(nameof(IsInertiaEnabled));
            RaisePropertyChanged(nameof(RotationMode));
            RaisePropertyChanged(nameof(ZoomAroundMouseDownPoint));
            RaisePropertyChanged(nameof(RotateAroundMouseDownPoint));
            RaisePropertyChanged(nameof(AutoAddRowAfterPointSelection));
            RaisePropertyChanged(nameof(ContextMenuItems));
        }

        /// <summary>
        /// The filter string comes from localization, so its format must be valid for the save
        /// dialog that uses it.
        /// </summary>
        protected override string GetExportFilter()
        {
            return LocalizationKeys.ExportFilter.GetLocalizedString(this);
        }

        /// <summary>
        /// The base clears first. Then both composite children are emptied. The null-conditional
        /// calls make this a no-op when the root is not the transparency composite.
        /// </summary>
        protected override void ClearModelsCore()
        {
            base.ClearModelsCore();
            GetTransparentModels()?.Clear();
            GetOpaqueModels()?.Clear();
        }

        /// <summary>
        /// Assigned only when CreateMeasurementToolViewModel builds the clear-all button, so it
        /// stays null until the ribbon has been built. Each rebuild replaces it, and only the
        /// newest button is refreshed.
        /// </summary>
        private DelegateCommand? clearAllMeasurementsCommand;

        /// <summary>
        /// Refreshes the ribbon button's enabled state and rebuilds the context menu, because both
        /// depend on whether any measurement exists.
        /// </summary>
        protected override void OnMeasurementChanged()
        {
            base.OnMeasurementChanged();
            clearAllMeasurementsCommand?.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(ContextMenuItems));
        }

        /// <summary>
        /// Measurements win. If the selection holds both a measurement and some concepts, this call
        /// removes only the measurements. A second Delete then reaches the base and deletes the
        /// concepts.
        /// </summary>
        protected override void Delete()
        {
            if (HasSelectedMeasurement())
            {
                DeleteSelectedMeasurement();
                return;
            }

            base.Delete();
        }

        /// <summary>
        /// Enabled if either a measurement or something the base can delete is selected.
        /// </summary>
        protected override bool CanDelete()
        {
            return HasSelectedMeasurement() || base.CanDelete();
        }

        /// <summary>
        /// Lazy iterator that yields opaque children first, then transparent ones. It reads the
        /// collections as they are at enumeration time, not when the method is called.
        /// </summary>
        protected override IEnumerable<Model> GetModels()
        {
            foreach (var item in GetOpaqueModels().Children)
            {
                yield return item;
            }
            foreach (var item in GetTransparentModels().Children)
            {
                yield return item;
            }
        }

        /// <summary>
        /// Concepts that are not IRenderable, or any call while ViewSettings is null, return before
        /// a lock is taken. Otherwise one thread at a time re-renders a given concept for a given
        /// view-settings id.
        /// </summary>
        protected override void ShowOrUpdateConcept(Concept concept)
        {
            // Skip rendering for non-renderable concepts
            if (concept is not IRenderable) return;
            // Do not render concept if concept is spun off by not using ConceptModelManager
            if (ViewSettings == null)
                return;

            // Captured once so that the lock key and the final ReleaseContext use the same id
            // throughout the operation.
            var viewSettingsId = ViewSettings.Id;

            // Take a lock object for the concept/viewSettingsId pair.
            var conceptId = (concept, viewSettingsId);

            // Loops only when the lock it waited on was removed or replaced by another thread.
            // Every other path leaves on the first pass.
            while (true)
            {
                // GetOrAdd hands every thread racing on the same pair the same object, unless the
                // object is removed between their calls. The check below covers that case.
                var lockObject = ConceptLocks.GetOrAdd(conceptId, _ => new object());
                lock (lockObject)
                {
                    // A lock object that was removed while this thread waited is no longer the current
                    // one for the pair, so take the current one instead.
                    if (!ConceptLocks.TryGetValue(conceptId, out var currentLock) || !ReferenceEquals(currentLock, lockObject))
                        continue;

                    // The three steps must run in this order. The old context is taken out of the
                    // manager before the new one is added under the same concept and id, and the
                    // old one is kept only so the swap step can hide its models.
                    try
                    {
                        // Do not render concept if concept is spun off by not using ConceptModelManager
                        if (GraphicsFactory == null)
                            return;

                        // STEP 1: Release existing context (if any)
                        var oldContext = ReleaseExistingContext(concept);

                        // STEP 2: Create new render context and acquire reference
                        var newContext = PrepareNewRenderContext(concept);

                        // STEP 3: Render and swap contexts on main thread
                        RenderAndSwapContext(concept, newContext, oldContext);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                    finally
                    {
                        // Always release the reference we acquired
                        this.RenderContextManager.ReleaseContext(concept, viewSettingsId);
                    
                        // Remove the lock after the rendering operation is complete
                        ConceptLocks.TryRemove(conceptId, out _);
                    }
                }
                // Reached after one full pass under the current lock; this ends the retry loop.
                return;
            }
        }

        /// <summary>
        /// Removes the context's models from both composite children. A null context does nothing.
        /// When shouldDeselect is false, as during a re-render swap, the selection is left as it
        /// is.
        /// </summary>
        protected override void HideConceptCore(RenderContext renderContext, bool shouldDeselect = true)
        {
            if (renderContext == null)
            {
                return;
            }

            var transparentModels = GetTransparentModels();
            // Each model is removed from the matching composite, so a model listed under
            // transparent is never looked for among the opaque ones.
            foreach (var item in renderContext.TransparentModels)
            {
                transparentModels.Remove(item);
            }

            var models = GetOpaqueModels();
            foreach (var item in renderContext.OpaqueModels)
            {
                models.Remove(item);
            }

            if (shouldDeselect)
            {
                // Deselection uses renderContext.Models, the context's full model list, rather
                // than the two split lists.
                SelectionManager.DeSelect(renderContext.Models);
            }
        }

        /// <summary>
        /// The transparent counterpart of GetOpaqueModels; it is null under the same conditions.
        /// </summary>
        private CompositeModel? GetTransparentModels()
        {
            return (RootModel as SimpleTransparencyCompositeModel)?.TransparentModels;
        }

        #region Render to context helpers

        /// <summary>
        /// Releases the existing render context from old render manager (if present)
        /// </summary>
        /// <returns>The old context that needs to be hidden, or null if no old context exists</returns>
        private RenderContext? ReleaseExistingContext(Concept concept)
        {
            // Acquiring gives access to the context currently registered for this concept and id,
            // if there is one.
            var oldContext = this.RenderContextManager.AcquireContext(concept, ViewSettings.Id, 10);
            // When a context exists, the reference just taken is released at once and the context
            // is removed. The object is still returned, so the caller can hide its models
            // afterwards.
            if (oldContext != null)
            {
                // Release the reference we just acquired
                this.RenderContextManager.ReleaseContext(concept, ViewSettings.Id);
                
                // The context will only be disposed when all references are released
                this.RenderContextManager.RemoveContext(concept, ViewSettings.Id);
            }
            // Null when the concept had no context for this view-settings id. This happens the
            // first time a concept is shown.
            return oldContext;
        }

        /// <summary>
        /// Creates a new render context and adds it to the render manager
        /// </summary>
        private RenderContext PrepareNewRenderContext(Concept concept)
        {
            // A new context per render. Models from earlier renders are never reused; they are
            // reached only through the old context.
            var newContext = new RenderContext();

            // Registered before rendering starts, so the manager already lists the new context
            // while Render fills it.
            this.RenderContextManager.AddContext(concept, newContext, ViewSettings.Id, true);
            return newContext;
        }

        /// <summary>
        /// Renders the concept and swaps context models on the main thread
        /// </summary>
        private void RenderAndSwapContext(Concept concept, RenderContext newContext, RenderContext? oldContext)
        {
            // Timing starts before rendering and is read after the finally block, so it covers
            // both the render and the dispatcher swap.
            var stopwatch = Stopwatch.StartNew();
            long elapsedTime;
            // The swap runs in finally. If Render throws, the old models are still hidden and
            // whatever the new context already holds is attached, before the exception propagates.
            // In that case the timing call below is skipped.
            try
            {
                var renderable = (IRenderable)concept;
                // Options are built from the current ViewSettings, so a render reflects the
                // settings as they are at this moment.
                var options = new RenderOptions(ViewSettings);

                var highlightedObjs = HighlightedWorkspaceObjects;
                // A RenderState is set only when something is highlighted. With an empty set the
                // options keep their own default state.
                if (highlightedObjs.Count > 0)
                {
                    options.State = new RenderState
                    {
                        HighlightedWorkspaceObjects = highlightedObjs
                    };
                }

                // RENDERING WORK: Work on off-UI thread, return without any access to GraphicsModel tag
                renderable.Render(this.GraphicsFactory, newContext, options);
            }
            finally
            {
                // SWAP CONTEXTS: Move to main thread and loop through models
                UpdateContextAndModels(concept, oldContext, newContext);
            }

            // ElapsedMilliseconds is read once. For example, a 60 ms render plus a 50 ms swap
            // gives 110.
            elapsedTime = stopwatch.ElapsedMilliseconds;
            LogRenderingPerformanceIfSlow(concept, elapsedTime);
        }

        private void LogRenderingPerformanceIfSlow(Concept concept, long elapsedTime, long slowThresholdMs = 100)
        {
        }

        /// <summary>
        /// Sets model ownership and updates model visibility on the main UI thread
        /// </summary>
        private void UpdateContextAndModels(Concept concept, RenderContext? oldContext, RenderContext newContext)
        {
            // Connect Model Owner
            ConnectModelToOwner(concept, newContext);

            // Main thread work: Manage model visibility (add new, hide old) and signal
            DispatcherService.Invoke(() =>
            {
                // Both steps run inside one dispatcher delegate. Nothing else on the UI thread
                // runs between hiding the old models and adding the new ones. The old models keep
                // their selection.
                if (oldContext != null)
                {
                    HideConceptCore(oldContext, shouldDeselect: false);
                }

                // Attaching happens last, so a concept that had no previous context simply has its
                // models added.
                AttachVisibleModels(concept, newContext);
            });
        }

        /// <summary>
        /// Connects models to their owner concept
        /// </summary>
        private static void ConnectModelToOwner(Concept concept, RenderContext newContext)
        {
            // Runs on the rendering thread before the dispatcher call. ??= keeps any Tag the
            // renderer already set; only untagged models point back to the concept.
            foreach (var model in newContext.Models)
            {
                model.Tag ??= concept;
            }
        }

        /// <summary>
        /// Adds the models of the render context to the visible models
        /// </summary>
        private void AttachVisibleModels(Concept concept, RenderContext rc)
        {
            // Models are split the same way the context split them: transparent ones to the
            // transparent composite and opaque ones to the opaque composite.
            var transparentModels = GetTransparentModels();
            foreach (var item in rc.TransparentModels)
            {
                transparentModels.Add(item);
            }

            var opaqueModels = GetOpaqueModels();
            foreach (var item in rc.OpaqueModels)
            {
                opaqueModels.Add(item);
            }

            // Published after both lists are attached, so a handler sees every model of the
            // concept already in the scene.
            Publish(new ConceptModelsAttachedMessage() { Concept = concept });
        }

        #endregion Render to context helpers

        #region Create ContextualTabs

        /// <summary>
        /// One toggle bound to SyncSelection through reader and writer lambdas. NotACommand is set
        /// because the writer, not a command, carries the change.
        /// </summary>
        private GroupViewModel CreateSyncSelectionGroupViewModel()
        {
            var syncSelectionGroup = new GroupViewModel("SyncSelectionGroup")
            {
                Label = LocalizationKeys.SyncSelectionGroup.GetLocalizedString(this),
            };
            // The toggle's id and icon key both come from nameof(SyncSelection), so renaming that
            // property changes the icon lookup too.
            var syncSelectionButtonViewModel = new ToggleButtonViewModel(nameof(SyncSelection), () => SyncSelection, b => SyncSelection = b)
            {
                Label = LocalizationKeys.SyncSelection.GetLocalizedString(this),
                Command = ApplicationCommands.NotACommand,
                ImageSourceLarge = IconProvider.GetIcon(iconAssembly, nameof(SyncSelection)),
                ImageSourceSmall = IconProvider.GetIcon(iconAssembly, nameof(SyncSelection)),
                ScreenTipHeader = LocalizationKeys.SyncSelectionTipHeader.GetLocalizedString(this),
                ScreenTipDescription = LocalizationKeys.SyncSelectionTipDescription.GetLocalizedString(this),
            };

            syncSelectionGroup.Items.Add(syncSelectionButtonViewModel);

            return syncSelectionGroup;
        }

        /// <summary>
        /// Icons are looked up in the assembly that holds this class, by name keys built with
        /// nameof.
        /// </summary>
        private readonly Assembly iconAssembly = typeof(OneGraphicsVisualizationViewModel).Assembly;
        /// <summary>
        /// Builds the right-button mode toggles plus the zoom-extents and camera-sync buttons.
        /// </summary>
        private GroupViewModel CreateCameraModeGroupViewModel()
        {
            var cameraModeGroup = new GroupViewModel("CameraMode")
            {
                Label = LocalizationKeys.CameraModeGroup.GetLocalizedString(this),
            };

            // The writer ignores the toggle's new state and always sets Rotate. Clicking the
            // active button therefore leaves it on, and the four mode toggles behave as one
            // exclusive choice.
            var rotateButtonViewModel = new ToggleButtonViewModel(nameof(RightButtonMode.Rotate),
                stateReader: () => this.RightButtonMode == RightButtonMode.Rotate,
                stateWriter: (_) => this.RightButtonMode = RightButtonMode.Rotate)
            {
                Label = LocalizationKeys.Rotate.GetLocalizedString(this),
                Command = ApplicationCommands.NotACommand,
                ImageSourceLarge = IconProvider.GetIcon(iconAssembly, nameof(RightButtonMode.Rotate)),
                ImageSourceSmall = IconProvider.GetIcon(iconAssembly, nameof(RightButtonMode.Rotate)),
                ScreenTipHeader = LocalizationKeys.RotateTipHeader.GetLocalizedString(this),
                ScreenTipDescription = LocalizationKeys.RotateTipDescription.GetLocalizedString(this),
            };

            var zoomButtonViewModel = new ToggleButtonViewModel(nameof(RightButtonMode.Zoom),
                    stateReader: () => this.RightButtonMode == RightButtonMode.Zoom,
                    stateWriter: (_) => this.RightButtonMode = RightButtonMode.Zoom)
            {
                Label = LocalizationKeys.Zoom.GetLocalizedString(this),
                Command = ApplicationCommands.NotACommand,
                ImageSourceLarge = IconProvider.GetIcon(iconAssembly, nameof(RightButtonMode.Zoom)),
                ImageSourceSmall = IconProvider.GetIcon(iconAssembly, nameof(RightButtonMode.Zoom)),
                ScreenTipHeader = LocalizationKeys.ZoomTipHeader.GetLocalizedString(this),
                ScreenTipDescription = LocalizationKeys.ZoomTipDescription.GetLocalizedString(this),
            };

            var panButtonViewModel = new ToggleButtonViewModel(nameof(RightButtonMode.Pan),
                    stateReader: () => this.RightButtonMode == RightButtonMode.Pan,
                    stateWriter: (_) => this.RightButtonMode = RightButtonMode.Pan)
            {
                Label = LocalizationKeys.Pan.GetLocalizedString(this),
                Command = ApplicationCommands.NotACommand,
                ImageSourceLarge = IconProvider.GetIcon(iconAssembly, nameof(RightButtonMode.Pan)),
                ImageSourceSmall = IconProvider.GetIcon(iconAssembly, nameof(RightButtonMode.Pan)),
                ScreenTipHeader = LocalizationKeys.PanTipHeader.GetLocalizedString(this),
                ScreenTipDescription = LocalizationKeys.PanTipDescription.GetLocalizedString(this),
            };

            var zoomRectButtonViewModel = new ToggleButtonViewModel(nameof(RightButtonMode.ZoomRectangle),
                    stateReader: () => this.RightButtonMode == RightButtonMode.ZoomRectangle,
                    stateWriter: (_) => this.RightButtonMode = RightButtonMode.ZoomRectangle)
            {
                Label = LocalizationKeys.ZoomRectangle.GetLocalizedString(this),
                Command = ApplicationCommands.NotACommand,
                ImageSourceLarge = IconProvider.GetIcon(iconAssembly, nameof(RightButtonMode.ZoomRectangle)),
                ImageSourceSmall = IconProvider.GetIcon(iconAssembly, nameof(RightButtonMode.ZoomRectangle)),
                ScreenTipHeader = LocalizationKeys.ZoomRectangleTipHeader.GetLocalizedString(this),
                ScreenTipDescription = LocalizationKeys.ZoomRectangleTipDescription.GetLocalizedString(this),
            };

            // A plain button rather than a toggle. It gets a new DelegateCommand and shows the F9
            // gesture.
            var zoomExtentsButtonViewModel = new ButtonViewModel(nameof(ZoomExtents))
            {
                Label = LocalizationKeys.ZoomExtents.GetLocalizedString(this),
                Command = new DelegateCommand(ZoomExtents),
                ImageSourceLarge = IconProvider.GetIcon(iconAssembly, nameof(ZoomExtents)),
                ImageSourceSmall = IconProvider.GetIcon(iconAssembly, nameof(ZoomExtents)),
                ScreenTipHeader = LocalizationKeys.ZoomExtentsTipHeader.GetLocalizedString(this),
                ScreenTipDescription = LocalizationKeys.ZoomExtentsTipDescription.GetLocalizedString(this),
                InputGesture = new KeyGesture(Key.F9),
                InputGestureText = "F9"
            };

            // Unlike the mode buttons, this writer passes the bool through, so it switches
            // SynchronizeCamera on and off.
            var syncCameraButtonViewModel = new ToggleButtonViewModel(nameof(SynchronizeCamera), () => SynchronizeCamera, b => SynchronizeCamera = b)
            {
                Label = LocalizationKeys.SynchronizeCamera.GetLocalizedString(this),
                Command = ApplicationCommands.NotACommand,
                ImageSourceLarge = IconProvider.GetIcon(iconAssembly, nameof(SynchronizeCamera)),
                ImageSourceSmall = IconProvider.GetIcon(iconAssembly, nameof(SynchronizeCamera)),
                ScreenTipHeader = LocalizationKeys.SynchronizeCameraTipHeader.GetLocalizedString(this),
                ScreenTipDescription = LocalizationKeys.SynchronizeCameraTipDescription.GetLocalizedString(this),
            };

            cameraModeGroup.Items.Add(rotateButtonViewModel);
            cameraModeGroup.Items.Add(zoomButtonViewModel);
            cameraModeGroup.Items.Add(panButtonViewModel);
            cameraModeGroup.Items.Add(zoomRectButtonViewModel);
            cameraModeGroup.Items.Add(zoomExtentsButtonViewModel);
            cameraModeGroup.Items.Add(syncCameraButtonViewModel);

            return cameraModeGroup;
        }

        /// <summary>
        /// The inertia toggle is always added. The two rotation-mode toggles are added only when
        /// the application constant does not hide them.
        /// </summary>
        private GroupViewModel CreateRotationModeGroupViewModel()
        {
            var rotationModeGroup = new GroupViewModel("RotationModeGroup")
            {
                Label = LocalizationKeys.RotationModeGroup.GetLocalizedString(this),
            };
            if (!ApplicationConstants.HideVisualizationViewRotationModes)
            {
                // Trackball and turntable write a fixed mode just like the camera modes, so one of
                // them always reads as active.
                var trackballViewModel = new ToggleButtonViewModel(nameof(LocalizationKeys.RotationModeTrackball),
                stateReader: () => RotationMode == RotationMode.Trackball,
                stateWriter: (_) => RotationMode = RotationMode.Trackball)
                 {
                     Label = LocalizationKeys.RotationModeTrackball.GetLocalizedString(this),
                     Command = ApplicationCommands.NotACommand,
                     ImageSourceLarge = IconProvider.GetIcon(iconAssembly, nameof(LocalizationKeys.RotationModeTrackball)),
                     ImageSourceSmall = IconProvider.GetIcon(iconAssembly, nameof(LocalizationKeys.RotationModeTrackball)),
                     ScreenTipHeader = LocalizationKeys.RotationModeTrackballTipHeader.GetLocalizedString(this),
                     ScreenTipDescription = LocalizationKeys.RotationModeTrackballTipDescription.GetLocalizedString(this),
                 };

                var turntableViewModel = new ToggleButtonViewModel(nameof(LocalizationKeys.RotationModeTurntable),
                        stateReader: () => RotationMode == RotationMode.Turntable,
                        stateWriter: (_) => RotationMode = RotationMode.Turntable)
                 {
                     Label = LocalizationKeys.RotationModeTurntable.GetLocalizedString(this),
                     Command = ApplicationCommands.NotACommand,
                     ImageSourceLarge = IconProvider.GetIcon(iconAssembly, nameof(LocalizationKeys.RotationModeTurntable)),
                     ImageSourceSmall = IconProvider.GetIcon(iconAssembly, nameof(LocalizationKeys.RotationModeTurntable)),
                     ScreenTipHeader = LocalizationKeys.RotationModeTurntableTipHeader.GetLocalizedString(this),
                     ScreenTipDescription = LocalizationKeys.RotationModeTurntableTipDescription.GetLocalizedString(this),
                 };

                rotationModeGroup.Items.Add(trackballViewModel);
                rotationModeGroup.Items.Add(turntableViewModel);
            }

            // Switches IsInertiaEnabled directly. HandlePreferencesChanged also raises this
            // property, so the toggle refreshes when preferences change.
            var isInertiaEnabledViewModel = new ToggleButtonViewModel(nameof(IsInertiaEnabled), () => IsInertiaEnabled, b => IsInertiaEnabled = b)
            {
                Label = LocalizationKeys.IsInertiaEnabled.GetLocalizedString(this),
                Command = ApplicationCommands.NotACommand,
                ImageSourceLarge = IconProvider.GetIcon(iconAssembly, nameof(IsInertiaEnabled)),
                ImageSourceSmall = IconProvider.GetIcon(iconAssembly, nameof(IsInertiaEnabled)),
                ScreenTipHeader = LocalizationKeys.IsInertiaEnabledTipHeader.GetLocalizedString(this),
                ScreenTipDescription = LocalizationKeys.IsInertiaEnabledTipDescription.GetLocalizedString(this),
            };

            rotationModeGroup.Items.Add(isInertiaEnabledViewModel);

            return rotationModeGroup;
        }

        /// <summary>
        /// Builds the fixed-view buttons and a reset button. Each gets its own DelegateCommand.
        /// </summary>
        private GroupViewModel CreateViewModeGroupViewModel()
        {
            var viewModeGroup = new GroupViewModel("ViewModeGroup")
            {
                Label = LocalizationKeys.ViewModeGroup.GetLocalizedString(this),
            };

            // Gestures are F7 for side, F6 for front and F8 for top; reset has none.
            var sideViewButtonViewModel = new ButtonViewModel(nameof(LocalizationKeys.SideView))
            {
                Label = LocalizationKeys.SideView.GetLocalizedString(this),
                Command = new DelegateCommand(SetSideView),
                ImageSourceLarge = IconProvider.GetIcon(iconAssembly, nameof(LocalizationKeys.SideView)),
                ImageSourceSmall = IconProvider.GetIcon(iconAssembly, nameof(LocalizationKeys.SideView)),
                ScreenTipHeader = LocalizationKeys.SideViewTipHeader.GetLocalizedString(this),
                ScreenTipDescription = LocalizationKeys.SideViewTipDescription.GetLocalizedString(this),
                InputGesture = new KeyGesture(Key.F7),
                InputGestureText = "F7"
            };

            var frontViewButtonViewModel = new ButtonViewModel(nameof(LocalizationKeys.FrontView))
            {
                Label = LocalizationKeys.FrontView.GetLocalizedString(this),
                Command = new DelegateCommand(SetFrontView),
                ImageSourceLarge = IconProvider.GetIcon(iconAssembly, nameof(LocalizationKeys.FrontView)),
                ImageSourceSmall = IconProvider.GetIcon(iconAssembly, nameof(LocalizationKeys.FrontView)),
                ScreenTipHeader = LocalizationKeys.FrontViewTipHeader.GetLocalizedString(this),
                ScreenTipDescription = LocalizationKeys.FrontViewTipDescription.GetLocalizedString(this),
                InputGesture = new KeyGesture(Key.F6),
                InputGestureText = "F6"
            };

            var topViewButtonViewModel = new ButtonViewModel(nameof(LocalizationKeys.TopView))
            {
                Label = LocalizationKeys.TopView.GetLocalizedString(this),
                Command = new DelegateCommand(SetTopView),
                ImageSourceLarge = IconProvider.GetIcon(iconAssembly, nameof(LocalizationKeys.TopView)),
                ImageSourceSmall = IconProvider.GetIcon(iconAssembly, nameof(LocalizationKeys.TopView)),
                ScreenTipHeader = LocalizationKeys.TopViewTipHeader.GetLocalizedString(this),
                ScreenTipDescription = LocalizationKeys.TopViewTipDescription.GetLocalizedString(this),
                InputGesture = new KeyGesture(Key.F8),
                InputGestureText = "F8"
            };

            var resetViewButtonViewModel = new ButtonViewModel(nameof(ResetView))
            {
                Label = LocalizationKeys.ResetView.GetLocalizedString(this),
                Command = new DelegateCommand(ResetView),
                ImageSourceLarge = IconProvider.GetIcon(iconAssembly, nameof(ResetView)),
                ImageSourceSmall = IconProvider.GetIcon(iconAssembly, nameof(ResetView)),
                ScreenTipHeader = LocalizationKeys.ResetViewTipHeader.GetLocalizedString(this),
                ScreenTipDescription = LocalizationKeys.ResetViewTipDescription.GetLocalizedString(this),
            };

            viewModeGroup.Items.Add(sideViewButtonViewModel);
            viewModeGroup.Items.Add(frontViewButtonViewModel);
            viewModeGroup.Items.Add(topViewButtonViewModel);
            viewModeGroup.Items.Add(resetViewButtonViewModel);

            return viewModeGroup;
        }

        /// <summary>
        /// One button for switching black and white, labelled through the group's own key.
        /// </summary>
        private GroupViewModel CreateToggleBlackWhiteGroupViewModel()
        {
            var toogleBlackWhiteGroup = new GroupViewModel("ToggleBlackWhiteGroup")
            {
                Label = LocalizationKeys.ToggleBlackWhiteGroup.GetLocalizedString(this),
            };

            // Shows Alt+B as its gesture. The same action is also bound to
            // ViewCommands.ToggleBlackWhite in the constructor.
            var toogleBlackWhiteViewModel = new ButtonViewModel(nameof(ToggleBlackWhite))
            {
                Label = LocalizationKeys.ToggleBlackWhite.GetLocalizedString(this),
                Command = new DelegateCommand(ToggleBlackWhite),
                ImageSourceLarge = IconProvider.GetIcon(iconAssembly, nameof(ToggleBlackWhite)),
                ImageSourceSmall = IconProvider.GetIcon(iconAssembly, nameof(ToggleBlackWhite)),
                ScreenTipHeader = LocalizationKeys.ToggleBlackWhiteTipHeader.GetLocalizedString(this),
                ScreenTipDescription = LocalizationKeys.ToggleBlackWhiteTipDescription.GetLocalizedString(this),
                InputGesture = new KeyGesture(Key.B, ModifierKeys.Alt),
                InputGestureText = "Alt+B"
            };

            toogleBlackWhiteGroup.Items.Add(toogleBlackWhiteViewModel);

            return toogleBlackWhiteGroup;
        }

        /// <summary>
        /// Groups the set-camera-state, export and snapshot buttons, each calling its method
        /// through a new DelegateCommand.
        /// </summary>
        private GroupViewModel CreateCameraStateGroupViewModel()
        {
            var cameraStateGroup = new GroupViewModel("CameraStateGroup")
            {
                Label = LocalizationKeys.CameraStateGroup.GetLocalizedString(this),
            };

            var setCameraStateButtonViewModel = new ButtonViewModel(nameof(SetCameraState))
            {
                Label = LocalizationKeys.SetCameraState.GetLocalizedString(this),
                Command = new DelegateCommand(SetCameraState),
                ImageSourceLarge = IconProvider.GetIcon(iconAssembly, nameof(SetCameraState)),
                ImageSourceSmall = IconProvider.GetIcon(iconAssembly, nameof(SetCameraState)),
                ScreenTipHeader = LocalizationKeys.SetCameraStateTipHeader.GetLocalizedString(this),
                ScreenTipDescription = LocalizationKeys.SetCameraStateTipDescription.GetLocalizedString(this),
            };

            var exportButtonViewModel = new ButtonViewModel(nameof(Export))
            {
                Label = LocalizationKeys.Export.GetLocalizedString(this),
                Command = new DelegateCommand(Export),
                ImageSourceLarge = IconProvider.GetIcon(iconAssembly, nameof(Export)),
                ImageSourceSmall = IconProvider.GetIcon(iconAssembly, nameof(Export)),
                ScreenTipHeader = LocalizationKeys.ExportTipHeader.GetLocalizedString(this),
                ScreenTipDescription = LocalizationKeys.ExportTipDescription.GetLocalizedString(this),
            };

            var cameraSnapShotButtonViewModel = new ButtonViewModel(nameof(SnapShot))
            {
                Label = LocalizationKeys.SnapShot.GetLocalizedString(this),
                Command = new DelegateCommand(SnapShot),
                ImageSourceLarge = IconProvider.GetIcon(iconAssembly, nameof(SnapShot)),
                ImageSourceSmall = IconProvider.GetIcon(iconAssembly, nameof(SnapShot)),
                ScreenTipHeader = LocalizationKeys.SnapShotTipHeader.GetLocalizedString(this),
                ScreenTipDescription = LocalizationKeys.SnapShotTipDescription.GetLocalizedString(this),
            };

            cameraStateGroup.Items.Add(setCameraStateButtonViewModel);
            cameraStateGroup.Items.Add(exportButtonViewModel);
            cameraStateGroup.Items.Add(cameraSnapShotButtonViewModel);

            return cameraStateGroup;
        }

        /// <summary>
        /// The local name viewModeGroup holds the selection-mode group here, not the view-mode
        /// group above.
        /// </summary>
        private GroupViewModel CreateSelectionModeViewModel()
        {
            var viewModeGroup = new GroupViewModel("SelectionModeGroup")
            {
                Label = LocalizationKeys.SelectionModeGroup.GetLocalizedString(this),
            };

            // Mode toggles write a fixed SelectionMode, so exactly one of the three reads as
            // active.
            var conceptSelectionViewModel = new ToggleButtonViewModel(nameof(SelectionMode.ConceptSelection),
                stateReader: () => SelectionMode == SelectionMode.ConceptSelection,
                stateWriter: (_) => SelectionMode = SelectionMode.ConceptSelection)
            {
                Label = LocalizationKeys.ConceptSelection.GetLocalizedString(this),
                Command = ApplicationCommands.NotACommand,
                ImageSourceLarge = IconProvider.GetIcon(iconAssembly, nameof(SelectionMode.ConceptSelection)),
                ImageSourceSmall = IconProvider.GetIcon(iconAssembly, nameof(SelectionMode.ConceptSelection)),
                ScreenTipHeader = LocalizationKeys.ConceptSelectionTipHeader.GetLocalizedString(this),
                ScreenTipDescription = LocalizationKeys.ConceptSelectionTipDescription.GetLocalizedString(this),
            };

            // The ElementSelection mode is labelled with the PartSelection keys, while its icon
            // key is nameof(SelectionMode.ElementSelection).
            var partSelectionViewModel = new ToggleButtonViewModel(nameof(SelectionMode.ElementSelection),
                    stateReader: () => SelectionMode == SelectionMode.ElementSelection,
                    stateWriter: (_) => SelectionMode = SelectionMode.ElementSelection)
            {
                Label = LocalizationKeys.PartSelection.GetLocalizedString(this),
                Command = ApplicationCommands.NotACommand,
                ImageSourceLarge = IconProvider.GetIcon(iconAssembly, nameof(SelectionMode.ElementSelection)),
                ImageSourceSmall = IconProvider.GetIcon(iconAssembly, nameof(SelectionMode.ElementSelection)),
                ScreenTipHeader = LocalizationKeys.PartSelectionTipHeader.GetLocalizedString(this),
                ScreenTipDescription = LocalizationKeys.PartSelectionTipDescription.GetLocalizedString(this),
            };
            var pointSelectionViewModel = new ToggleButtonViewModel(nameof(SelectionMode.PointSelection),
                    stateReader: () => SelectionMode == SelectionMode.PointSelection,
                    stateWriter: (_) => SelectionMode = SelectionMode.PointSelection)
            {
                Label = LocalizationKeys.PointSelection.GetLocalizedString(this),
                Command = ApplicationCommands.NotACommand,
                ImageSourceLarge = IconProvider.GetIcon(iconAssembly, nameof(SelectionMode.PointSelection)),
                ImageSourceSmall = IconProvider.GetIcon(iconAssembly, nameof(SelectionMode.PointSelection)),
                ScreenTipHeader = LocalizationKeys.PointSelectionTipHeader.GetLocalizedString(this),
                ScreenTipDescription = LocalizationKeys.PointSelectionTipDescription.GetLocalizedString(this),
            };
            // Bound to AutoAddRowAfterPointSelection, so switching it publishes
            // AutoAddRowChangedMessage through that property's setter.
            var autoAddRowViewModel = new ToggleButtonViewModel(nameof(AutoAddRowAfterPointSelection), () => AutoAddRowAfterPointSelection, b => AutoAddRowAfterPointSelection = b)
            {
                Label = LocalizationKeys.AutoAddRowAfterPointSelection.GetLocalizedString(this),
                Command = ApplicationCommands.NotACommand,
                ImageSourceLarge = IconProvider.GetIcon(iconAssembly, nameof(AutoAddRowAfterPointSelection)),
                ImageSourceSmall = IconProvider.GetIcon(iconAssembly, nameof(AutoAddRowAfterPointSelection)),
                ScreenTipHeader = LocalizationKeys.AutoAddRowAfterPointSelectionTipHeader.GetLocalizedString(this),
                ScreenTipDescription = LocalizationKeys.AutoAddRowAfterPointSelectionTipDescription.GetLocalizedString(this),
            };
            // The auto-add toggle is added first, so it comes before the three mode toggles in the
            // group's Items.
            viewModeGroup.Items.Add(autoAddRowViewModel);
            viewModeGroup.Items.Add(conceptSelectionViewModel);
            viewModeGroup.Items.Add(partSelectionViewModel);
            viewModeGroup.Items.Add(pointSelectionViewModel);

            return viewModeGroup;
        }

        /// <summary>
        /// Two tool toggles and a clear-all button. The button's command is kept in a field so that
        /// measurement changes can refresh its enabled state.
        /// </summary>
        private GroupViewModel CreateMeasurementToolViewModel()
        {
            var group = new GroupViewModel("MeasurementToolGroup")
            {
                Label = LocalizationKeys.MeasurementToolsGroup.GetLocalizedString(this),
            };

            // Each toggle writes its own property, IsMeasurementToolActive or
            // IsAngleMeasurementToolActive, through reader and writer lambdas.
            var distanceToggle = new ToggleButtonViewModel(nameof(LocalizationKeys.MeasureDistance),
                () => IsMeasurementToolActive, b => IsMeasurementToolActive = b)
            {
                Label = LocalizationKeys.MeasureDistance.GetLocalizedString(this),
                Command = ApplicationCommands.NotACommand,
                ImageSourceLarge = IconProvider.GetIcon(iconAssembly, nameof(LocalizationKeys.MeasureDistance)),
                ImageSourceSmall = IconProvider.GetIcon(iconAssembly, nameof(LocalizationKeys.MeasureDistance)),
                ScreenTipHeader = LocalizationKeys.MeasureDistanceTipHeader.GetLocalizedString(this),
                ScreenTipDescription = LocalizationKeys.MeasureDistanceTipDescription.GetLocalizedString(this),
            };

            var angleToggle = new ToggleButtonViewModel(nameof(LocalizationKeys.MeasureAngle),
                () => IsAngleMeasurementToolActive, b => IsAngleMeasurementToolActive = b)
            {
                Label = LocalizationKeys.MeasureAngle.GetLocalizedString(this),
                Command = ApplicationCommands.NotACommand,
                ImageSourceLarge = IconProvider.GetIcon(iconAssembly, nameof(LocalizationKeys.MeasureAngle)),
                ImageSourceSmall = IconProvider.GetIcon(iconAssembly, nameof(LocalizationKeys.MeasureAngle)),
                ScreenTipHeader = LocalizationKeys.MeasureAngleTipHeader.GetLocalizedString(this),
                ScreenTipDescription = LocalizationKeys.MeasureAngleTipDescription.GetLocalizedString(this),
            };

            // The assignment inside the initializer stores the command in
            // clearAllMeasurementsCommand. OnMeasurementChanged then calls RaiseCanExecuteChanged
            // on it, and the button enables or disables as measurements come and go.
            var clearAllButton = new ButtonViewModel(nameof(ClearAllMeasurements))
            {
                Label = LocalizationKeys.ClearAllMeasurements.GetLocalizedString(this),
                Command = clearAllMeasurementsCommand = new DelegateCommand(
                    ClearAllMeasurements,
                    () => HasAnyMeasurements()),
                ImageSourceLarge = IconProvider.GetIcon(iconAssembly, nameof(ClearAllMeasurements)),
                ImageSourceSmall = IconProvider.GetIcon(iconAssembly, nameof(ClearAllMeasurements)),
                ScreenTipHeader = LocalizationKeys.ClearAllMeasurements.GetLocalizedString(this),
            };

            group.Items.Add(distanceToggle);
            group.Items.Add(angleToggle);
            group.Items.Add(clearAllButton);

            return group;
        }


        private void ToggleMeasurementTool(MeasurementToolType toolType)
        {
            switch (toolType)
            {
                case MeasurementToolType.Distance:
                    IsMeasurementToolActive = !IsMeasurementToolActive;
                    break;
                case MeasurementToolType.Angle:
                    IsAngleMeasurementToolActive = !IsAngleMeasurementToolActive;
                    break;
            }
        }

        /// <summary>
        /// The group and its single toggle share the ToggleShowMouseCoordinates label.
        /// </summary>
        private GroupViewModel CreateCoordinateOverlayViewModel()
        {
            var group = new GroupViewModel("CoordinateOverlayOptions")
            {
                Label = LocalizationKeys.ToggleShowMouseCoordinates.GetLocalizedString(this),
            };

            // Switches ShowMousePosition. That flag also decides whether CreateContextMenuItems
            // adds the two copy-position items.
            var toggleButton = new ToggleButtonViewModel(nameof(LocalizationKeys.ToggleShowMouseCoordinates), () => ShowMousePosition, b => ShowMousePosition = b)
            {
                Label = LocalizationKeys.ToggleShowMouseCoordinates.GetLocalizedString(this),
                Command = ApplicationCommands.NotACommand,
                ImageSourceLarge = IconProvider.GetIcon(iconAssembly, nameof(LocalizationKeys.ToggleShowMouseCoordinates)),
                ImageSourceSmall = IconProvider.GetIcon(iconAssembly, nameof(LocalizationKeys.ToggleShowMouseCoordinates)),
                ScreenTipHeader = LocalizationKeys.ToggleShowMouseCoordinatesTipHeader.GetLocalizedString(this),
                ScreenTipDescription = LocalizationKeys.ToggleShowMouseCoordinatesTipDescription.GetLocalizedString(this),
            };

            group.Items.Add(toggleButton);


            return group;
        }

        #endregion Create ContextualTabs

        /// <summary>
        /// Sections are added only when their condition holds. A separator is attempted before each
        /// section after the coordinate one, and a list is returned only if at least one item was
        /// added.
        /// </summary>
        private IList<MenuItemViewModel>? CreateContextMenuItems()
        {
            var menu = new MenuItemViewModel(this, this);

            // Both copy items appear only while mouse coordinates are shown. They are enabled by
            // HasMousePosition and HasSelectedPoint, and show Ctrl+C and Ctrl+Shift+C.
            if (ShowMousePosition)
            {
                menu.Add(
                    LocalizationKeys.CopyCursorPosition.GetLocalizedString(this),
                    CopyCoordinates,
                    HasMousePosition,
                    Key.C,
                    ModifierKeys.Control,
                    false);

                menu.Add(
                    LocalizationKeys.CopySelectedPosition.GetLocalizedString(this),
                    CopySelectedCoordinates,
                    HasSelectedPoint,
                    Key.C,
                    ModifierKeys.Control | ModifierKeys.Shift,
                    false);
            }

            // The visibility section is off unless the preference is true, which it is not by
            // default.
            if (PreferencesService.Get(PreferenceKeys.ShowVisualizationContextMenuVisibilityItems, false))
            {
                menu.TryAddSeparator();

                menu.Add(LocalizationKeys.ShowAll, VisibilityCommands.ShowAll, Key.None, ModifierKeys.None, true, true);
                menu.Add(LocalizationKeys.HideAll, VisibilityCommands.HideAll, Key.None, ModifierKeys.None, true, true);
                menu.Add(LocalizationKeys.ShowComplement, VisibilityCommands.ShowComplement, Key.None, ModifierKeys.None, true, true);
                menu.Add(LocalizationKeys.ShowSelectionOnly, VisibilityCommands.ShowSelectionOnly, Key.None, ModifierKeys.None, true, true);
                menu.Add(LocalizationKeys.HideSelection, VisibilityCommands.HideSelection, Key.None, ModifierKeys.None, true, true);
            }

            // The selection section follows the same rule under its own preference key.
            if (PreferencesService.Get(PreferenceKeys.ShowVisualizationContextMenuSelectionItems, false))
            {
                menu.TryAddSeparator();

                menu.Add(LocalizationKeys.SelectAll, SelectionCommands.SelectAll, Key.None, ModifierKeys.None, true, true);
                menu.Add(LocalizationKeys.SelectNone, SelectionCommands.SelectNone, Key.None, ModifierKeys.None, true, true);
                menu.Add(LocalizationKeys.SelectComplement, SelectionCommands.SelectComplement, Key.None, ModifierKeys.None, true, true);
            }

            // Shown while either measurement tool is active. Enabling goes through the
            // constructor's binding, so the item stays disabled while there are no measurements.
            if (IsMeasurementToolActive || IsAngleMeasurementToolActive)
            {
                menu.TryAddSeparator();
                menu.Add(
                    LocalizationKeys.ClearAllMeasurements.GetLocalizedString(this),
                    MeasurementCommands.ClearAllMeasurements,
                    Key.None,
                    ModifierKeys.None,
                    false,
                    false);
            }

            // Example: with ShowMousePosition false, both preferences false and no tool active, no
            // item is added, and the result is null.
            return menu.Items.Count > 0 ? menu.Items : null;
        }

        /// <summary>
        /// False when the control is not an ICoordinateInspector or reports no current mouse
        /// position.
        /// </summary>
        private bool HasMousePosition()
        {
            return (VisualizationControl as ICoordinateInspector)?.GetCurrentMousePosition() != null;
        }

        private bool HasSelectedPoint()
        {
            return SelectedPoint != null;
        }

        /// <summary>
        /// A null position, from having no inspector or no mouse position, is passed on.
        /// CopyToClipboard then does nothing.
        /// </summary>
        private void CopyCoordinates()
        {
            var pos = (VisualizationControl as ICoordinateInspector)?.GetCurrentMousePosition();
            CopyToClipboard(pos);
        }

        private void CopySelectedCoordinates()
        {
            CopyToClipboard(SelectedPoint);
        }

        /// <summary>
        /// Does nothing for a null point. Otherwise it formats the point and writes the text to the
        /// clipboard.
        /// </summary>
        private void CopyToClipboard(Point3D? position)
        {
            if (!position.HasValue) return;

            Point3D p = position.Value;
            string formatted = FormatCoordinates(p);

            try
            {
                // Clipboard.SetText can throw when the clipboard is held by another process. Such
                // failures are caught, and nothing is copied or reported.
                Clipboard.SetText(formatted);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Each placeholder is replaced everywhere it occurs, using invariant culture. For example,
        /// a CopyFormat of "{X}; {Y}; {Z}" with the point (1.5, -2, 0) gives "1.5; -2; 0" whatever
        /// the user's locale. A placeholder missing from the format is simply not written.
        /// </summary>
        private string FormatCoordinates(Point3D p)
        {
            return OverlayOptions.CopyFormat
                .Replace("{X}", p.X.ToString(CultureInfo.InvariantCulture))
                .Replace("{Y}", p.Y.ToString(CultureInfo.InvariantCulture))
                .Replace("{Z}", p.Z.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// These four members back the Cut and Copy bindings. With can-execute fixed at false, the
        /// no-op handlers never run through those bindings.
        /// </summary>
        private static bool CanCopy() => false;
        private static bool CanCut() => false;
        private static void Copy() { }
        private static void Cut() { }

        /// <summary>
        /// Without a MeasurementManager this is false, even if measurement models are selected. The
        /// selection is materialized once so it is enumerated only a single time for both type
        /// checks.
        /// </summary>
        private bool HasSelectedMeasurement()
        {
            if (MeasurementManager == null)
            {
                return false;
            }

            var selected = SelectionManager.GetSelectedModels();
            var selectedModels = selected as Model[] ?? selected.ToArray();

            return selectedModels.OfType<MeasurementRenderable>().Any() ||
                   selectedModels.OfType<AngleMeasurementRenderable>().Any();
        }

        /// <summary>
        /// With a null manager the lifted comparison null &gt; 0 is false. So the clear-all command
        /// is disabled until a manager exists and holds at least one measurement.
        /// </summary>
        private bool HasAnyMeasurements()
        {
            return MeasurementManager?.Count > 0;
        }

        /// <summary>
        /// Removes distance measurements, then angle measurements, deselecting each one before
        /// removing it.
        /// </summary>
        private void DeleteSelectedMeasurement()
        {
            if (MeasurementManager == null)
            {
                return;
            }

            // ToList takes a snapshot, because DeSelect changes the selection that the query
            // reads.
            foreach (var m in SelectionManager.GetSelectedModels().OfType<MeasurementRenderable>().ToList())
            {
                SelectionManager.DeSelect(m);
                MeasurementManager.Remove(m);
            }
            // The selection is queried again after the first loop, so it reflects the deselections
            // already made.
            foreach (var a in SelectionManager.GetSelectedModels().OfType<AngleMeasurementRenderable>().ToList())
            {
                SelectionManager.DeSelect(a);
                MeasurementManager.RemoveAngle(a);
            }
        }

        /// <summary>
        /// Does nothing without a manager. Otherwise a measurement still being placed is cancelled
        /// first, then the selection is cleared, so no removed measurement stays selected when the
        /// manager is emptied.
        /// </summary>
        private void ClearAllMeasurements()
        {
            if (MeasurementManager == null)
            {
                return;
            }

            CancelInProgressMeasurement();
            SelectionManager.ClearSelection();
            MeasurementManager.Clear();
        }

        /// <summary>
        /// Ids for the tab and the contextual tab group built in CreateContextualTabs.
        /// </summary>
        private const string VisualizationControlTab = "VisualizationControlTab";
        private const string VisualizationControlContextualTabGroup = "VisualizationControlContextualTabGroup";

        /// <summary>
        /// Each member name is a key passed to GetLocalizedString. Several are also used through
        /// nameof as icon and button ids, so renaming a member changes both the text lookup and the
        /// icon lookup.
        /// </summary>
        private enum LocalizationKeys
        {
            /// <summary>
            /// Used for the view title in the constructor.
            /// </summary>
            Title,

            ShowAll,
            ShowComplement,
            ShowSelectionOnly,
            HideSelection,
            HideAll,

            /// <summary>
            /// Used for the export file filter returned by GetExportFilter.
            /// </summary>
            ExportFilter,

            SelectAll,
            SelectNone,
            SelectComplement,

            RenderingStatus,

            ContextualTabGroup,
            VisualizationControlTab,

            SyncSelectionGroup,
            SyncSelection,
            SyncSelectionTipHeader,
            SyncSelectionTipDescription,

            CameraModeGroup,
            Rotate,
            RotateTipHeader,
            RotateTipDescription,
            Zoom,
            ZoomTipHeader,
            ZoomTipDescription,
            Pan,
            PanTipHeader,
            PanTipDescription,
            ZoomRectangle,
            ZoomRectangleTipHeader,
            ZoomRectangleTipDescription,
            ZoomExtents,
            ZoomExtentsTipHeader,
            ZoomExtentsTipDescription,
            SynchronizeCamera,
            SynchronizeCameraTipHeader,
            SynchronizeCameraTipDescription,

            RotationModeGroup,
            RotationModeTrackball,
            RotationModeTrackballTipHeader,
            RotationModeTrackballTipDescription,
            RotationModeTurntable,
            RotationModeTurntableTipHeader,
            RotationModeTurntableTipDescription,
            IsInertiaEnabled,
            IsInertiaEnabledTipHeader,
            IsInertiaEnabledTipDescription,

            ViewModeGroup,
            TopView,
            TopViewTipHeader,
            TopViewTipDescription,
            SideView,
            SideViewTipHeader,
            SideViewTipDescription,
            FrontView,
            FrontViewTipHeader,
            FrontViewTipDescription,
            ResetView,
            ResetViewTipHeader,
            ResetViewTipDescription,

            ToggleBlackWhiteGroup,
            ToggleBlackWhite,
            ToggleBlackWhiteTipHeader,
            ToggleBlackWhiteTipDescription,

            CameraStateGroup,
            SetCameraState,
            SetCameraStateTipHeader,
            SetCameraStateTipDescription,
            Export,
            ExportTipHeader,
            ExportTipDescription,
            SnapShot,
            SnapShotTipHeader,
            SnapShotTipDescription,

            ConceptSelection,
            ConceptSelectionTipHeader,
            ConceptSelectionTipDescription,
            PartSelection,
            PartSelectionTipHeader,
            PartSelectionTipDescription,
            PointSelection,
            /// <summary>
            /// The group label key appears among the point-selection keys; enum order has no effect
            /// on lookups by name.
            /// </summary>
            SelectionModeGroup,
            PointSelectionTipHeader,
            PointSelectionTipDescription,
            ToggleShowMouseCoordinates,
            ToggleShowMouseCoordinatesTipDescription,
            ToggleShowMouseCoordinatesTipHeader,
            AutoAddRowAfterPointSelection,
            AutoAddRowAfterPointSelectionTipHeader,
            AutoAddRowAfterPointSelectionTipDescription,
            CopyCursorPosition,
            CopySelectedPosition,
            MeasureDistance,
            MeasureDistanceTipHeader,
            MeasureDistanceTipDescription,
            MeasureAngle,
            MeasureAngleTipHeader,
            MeasureAngleTipDescription,
            MeasurementToolsGroup,
            /// <summary>
            /// Used both for the ribbon button's label and screen-tip header and for the
            /// context-menu item.
            /// </summary>
            ClearAllMeasurements,
        }
    }
}
