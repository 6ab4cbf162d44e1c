/*
 * View model for the main shell window. It holds the window's scale, size, state and always-on-top
 * flag, binds the undo/redo, visibility and window commands, and persists the docking layout and
 * window preferences. The constructor subscribes to event-aggregator messages, sets window
 * defaults and builds the command bindings. The view then calls Attach with its DockSite,
 * AttachBindingUpdater, and HandleViewLoaded, which restores the saved layout or the embedded
 * default. When an ApplicationExitedMessage with exit code 0 arrives, it closes all documents and
 * saves the layout, scale, state and always-on-top flag through the preferences service.
 */
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;
using GALDALOR.Sesam.Commons.PresentationCore.Actipro;
using GALDALOR.Sesam.Commons.Workbench.UI.Views;
using MELVENIX.Sesam.Telemetry.Logger.Interfaces;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Docking;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Shell
{
    public partial class ShellViewModel 
        : ViewModelBase
    {
        private readonly IApplicationService applicationService;
        private readonly IMessageBoxService messageBoxService;
        private readonly IPreferencesService preferencesService;
        private readonly IPresentationPreferences presentationPreferences;
        private readonly IUndoRedoService undoRedoService;
        private readonly IWorkspaceService workspaceService;
        private readonly OBBEBEX.Sigma.ApplicationCore.IExceptionService exceptionService;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Null until AttachBindingUpdater is called. HandleUpdateModifiedState uses it without a
        /// check, so the view must attach an updater before any UpdateModifiedStateMessage arrives.
        /// </summary>
        private IBindingUpdater bindingUpdater;
        /// <summary>
        /// Once assigned through the WindowScale setter, the value stays within 0.5 to 4.
        /// </summary>
        private double windowScale;
        private bool isAlwaysOnTop;
        private ResizeMode resizeMode;
        private WindowState windowState;
        private WindowStyle windowStyle;

        private const string ApplicationIconName = "Application.ico";
        private readonly IViewManager viewManager;
        private readonly SynchronizationContext synchronizationContext;

        public ShellViewModel(ILocalizationService localizationService,
                              IEventAggregator eventAggregator,
                              IPresentationPreferences presentationPreferences,
                              IPreferencesService preferencesService,
                              IViewManager viewManager,
                              IApplicationService applicationService,
                              IWorkspaceService workspaceService,
                              IUndoRedoService undoRedoService,
                              IMessageBoxService messageBoxService,
                              IRibbonManager ribbonManager,
                              OBBEBEX.Sigma.ApplicationCore.IExceptionService exceptionService,
                              ITelemetryLogger telemetryLogger)
            : base(localizationService)
        {
            this.presentationPreferences = presentationPreferences;
            this.viewManager = viewManager;
            this.applicationService = applicationService;
            this.workspaceService = workspaceService;
            this.preferencesService = preferencesService;
            this.messageBoxService = messageBoxService;
            this.undoRedoService = undoRedoService;

            // Captured on the constructing thread so that HandleOutputChanged can post the output
            // tool display back to that context.
            this.synchronizationContext = SynchronizationContext.Current;

            RibbonViewModel = ribbonManager;
            this.exceptionService = exceptionService;
            TelemetryLogger = telemetryLogger;
            this.eventAggregator = eventAggregator;
            // The handlers are registered only when an aggregator is supplied. The visibility
            // commands also publish through this same aggregator.
            if (eventAggregator != null) {
                eventAggregator.Subscribe<WorkspaceChangedMessage>(HandleCurrentWorkspaceChanged);
                eventAggregator.Subscribe<PreferencesChangedMessage>(HandlePreferencesChanged);
                eventAggregator.Subscribe<ApplicationExitedMessage>(HandleApplicationExited);
                eventAggregator.Subscribe<UpdateModifiedStateMessage>(msg => HandleUpdateModifiedState());
                eventAggregator.Subscribe<OutputChangedMessage>(HandleOutputChanged);
            }


            if (preferencesService != null) {
                // Assigning through the setter clamps the stored scale and writes it back to
                // presentationPreferences.
                WindowScale = presentationPreferences.ShellWindowScale;
            }

            ResizeMode = ResizeMode.CanResize;
            WindowStyle = WindowStyle.SingleBorderWindow;
            WindowState = WindowState.Normal;
            // The window starts at 90% of the primary screen's width and 80% of its height. For
            // example, a 1920x1080 screen gives 1728x864.
            Width = SystemParameters.PrimaryScreenWidth * 0.9;
            Height = SystemParameters.PrimaryScreenHeight * 0.8;

            var appName = ApplicationUtilities.GetApplicationName();
            Title = appName;

            // With no workspace, the title is just the application name. Later
            // WorkspaceChangedMessage handling adds the file name and modified mark.
            UpdateTitle(null);


            // The collection must exist before InitializeCommandBindings, which adds every binding
            // to it.
            CommandBindings = new CommandBindingCollection();
            InitializeCommandBindings();

            DropCommand = new DelegateCommand<IDataObject>(Drop, CanDrop);
        }

        public CommandBindingCollection CommandBindings { get; private set; }
        public ICommand DropCommand { get; private set; }

        public ITelemetryLogger TelemetryLogger { get; private set; }

        public ImageSource Icon
        {
            get
            {
                // The icon is looked up from the entry assembly on each read; it is not cached
                // here.
                return IconProvider.GetIcon(Assembly.GetEntryAssembly(), ApplicationIconName);
            }
        }

        public double Height { get; private set; }

        public Transform LayoutTransform
        {
            get
            {
                // Scales within 0.001 of 1 count as unscaled and yield no transform. For example,
                // 1.0005 gives null, while 1.25 gives ScaleTransform(1.25, 1.25).
                if (Math.Abs(WindowScale-1) >= 0.001) {
                    return new ScaleTransform(WindowScale, WindowScale);
                }
                return null;
            }
        }

        public IRibbonManager RibbonViewModel { get; private set; }

        public double Width { get; private set; }

        public double WindowScale
        {
            get
            {
                return windowScale;
            }

            set
            {
                // Out-of-range values are clamped rather than rejected, so 0.3 becomes 0.5 and 6
                // becomes 4.
                if (value < 0.5) {
                    value = 0.5;
                }
                if (value > 4) {
                    value = 4;
                }
                // Only on an actual change is the scale persisted to the presentation preferences
                // and LayoutTransform re-raised, because that property is computed from
                // WindowScale.
                if (SetValue(ref windowScale, value, nameof(WindowScale))) {
                    presentationPreferences.ShellWindowScale = windowScale;
                    RaisePropertyChanged(nameof(LayoutTransform));
                }
            }
        }

        public bool IsAlwaysOnTop
        {
            get { return isAlwaysOnTop; }
            set { SetValue(ref isAlwaysOnTop, value, nameof(IsAlwaysOnTop)); }
        }

        public ResizeMode ResizeMode
        {
            get { return resizeMode; }
            set { SetValue(ref resizeMode, value, nameof(ResizeMode)); }
        }

        public WindowState WindowState
        {
            get { return windowState; }
            set { SetValue(ref windowState, value, nameof(WindowState)); }
        }

        public WindowStyle WindowStyle
        {
            get { return windowStyle; }
            set { SetValue(ref windowStyle, value, nameof(WindowStyle)); }
        }

        public void AttachBindingUpdater(IBindingUpdater updater)
        {
            bindingUpdater = updater;
        }

        public override bool CanClose()
        {
            // The window may close only when the application service allows exiting.
            return applicationService.CanExit();
        }

        public void CloseAllWindows()
        {
            // The documents are copied to a list first, so closing them does not alter the
            // sequence being iterated.
            var docs = viewManager.GetDocuments().ToList();
            foreach (var document in docs) {
                viewManager.CloseDocument(document);
            }
        }

        public void InitializeCommandBindings()
        {
            CommandBindings.Add(new DelegateCommandBinding(ApplicationCommands.Undo, 
                                                           Undo, 
                                                           CanUndo));
            CommandBindings.Add(new DelegateCommandBinding(ApplicationCommands.Redo, 
                                                           Redo, 
                                                           CanRedo));
            // The three visibility commands are enabled when the active document provides view
            // settings or any open document is a qualifying plottable.
            CommandBindings.Add(new DelegateCommandBinding(VisibilityCommands.ShowAll,
                                                           ShowAll,
                                                           IsSelectionWithViewOrPlotActive));
            CommandBindings.Add(new DelegateCommandBinding(VisibilityCommands.HideAll,
                                                           HideAll,
                                                           IsSelectionWithViewOrPlotActive));
            CommandBindings.Add(new DelegateCommandBinding(VisibilityCommands.ShowComplement,
                                                           ShowComplement,
                                                           IsSelectionWithViewOrPlotActive));
            // The window commands are bound without a can-execute check.
            CommandBindings.Add(new DelegateCommandBinding(WindowCommands.CloseAll,
                                                           CloseAllWindows,
                                                           null));
            CommandBindings.Add(new DelegateCommandBinding(WindowCommands.ResetWindowLayout,
                                                           ResetWindowLayout,
                                                           null));
            CommandBindings.Add(new DelegateCommandBinding(WindowCommands.ResetWindowScale,
                                                           ResetWindowScale,
                                                           null));

        }

        private void ShowAll()
        {
            // Visibility commands act only by publishing a VisibilityMessage; subscribers
            // elsewhere apply it.
            eventAggregator.Publish(new VisibilityMessage(VisibilityMessage.VisibilityAction.ShowAll));
        }
        private void HideAll()
        {
            eventAggregator.Publish(new VisibilityMessage(VisibilityMessage.VisibilityAction.HideAll));
        }
        private void ShowComplement()
        {
            eventAggregator.Publish(new VisibilityMessage(VisibilityMessage.VisibilityAction.ToggleComplement));
        }

        public override void OnClosed()
        {
            // Closing the shell exits with code 0, the only code for which HandleApplicationExited
            // saves layout and preferences.
            applicationService.Exit(0);
        }

        private bool CanDrop(IDataObject argument)
        {
            // A drop is accepted only when the current workspace is a WorkspaceBase, the data is a
            // DataObject, and every dropped file passes CanDropFile. An empty file list passes,
            // because All returns true on no elements.
            var workspace = workspaceService.GetCurrentWorkspace() as WorkspaceBase;
            if (workspace == null) {
                return false;
            }

            var data = argument as DataObject;
            if (data == null) {
                return false;
            }

            return data.GetFileDropList().Cast<string>().All(workspace.CanDropFile);
        }

        private bool CanRedo()
        {
            return undoRedoService.CanRedo();
        }

        private bool CanUndo()
        {
            return undoRedoService.CanUndo();
        }

        private void Redo()
        {
            undoRedoService.Redo();
        }

        private void Undo()
        {
            undoRedoService.Undo();
        }

        private void Drop(IDataObject arg)
        {
            var workspace = workspaceService.GetCurrentWorkspace() as WorkspaceBase;
            if (workspace == null) {
                return;
            }

            var data = arg as DataObject;
            if (data == null) {
                return;
            }

            // Files are handed to the workspace one at a time in drop-list order.
            foreach (var fileName in data.GetFileDropList()) {
                workspace.DropFile(fileName);
            }
        }


        private ViewSetting GetActiveViewSettings()
        {
            // Returns null when there is no active document or it does not provide view settings.
            var viewSettingsProvider = viewManager.ActiveDocument as IViewSettingsProvider;
            if (viewSettingsProvider != null) {
                return viewSettingsProvider.ViewSettings;
            }
            return null;
        }
        private void HandleApplicationExited(ApplicationExitedMessage msg)
        {
            // Non-zero exit codes skip saving entirely. Documents are closed before the layout is
            // saved, and the preferences are written with a single Save at the end.
            if (msg.ExitCode == 0) {
                CloseAllWindows();

                SaveWindowLayout();

                preferencesService.Set(PreferenceKeys.ShellWindowState, WindowState.ToString());
                preferencesService.Set(PreferenceKeys.ShellWindowScale, WindowScale);
                preferencesService.Set(PreferenceKeys.ShellWindowIsAlwaysOnTop, IsAlwaysOnTop);
               
                preferencesService.Save();
            }
        }
        private void HandleCurrentWorkspaceChanged(WorkspaceChangedMessage msg)
        {
            UpdateTitle(msg.Workspace);
        }
        private void HandlePreferencesChanged(PreferencesChangedMessage msg)
        {
            // Values are reloaded with defaults of 1.0, false and Normal. Assigning WindowScale
            // also writes the clamped value back to presentationPreferences.
            WindowScale = preferencesService.Get(PreferenceKeys.ShellWindowScale, 1.0);
            IsAlwaysOnTop = preferencesService.Get(PreferenceKeys.ShellWindowIsAlwaysOnTop, false);
            WindowState windowState;
            // If the stored state does not parse as a WindowState, the current state is kept.
            if (Enum.TryParse(preferencesService.Get(PreferenceKeys.ShellWindowState, WindowState.Normal.ToString()), out windowState)) {
                WindowState = windowState;
            }
            // The culture falls back to "en-GB" when no preference is stored.
            LocalizationService.CurrentCulture = preferencesService.Get(PreferenceKeys.LocalizationCulture, "en-GB");
        }
        
        private void HandleUpdateModifiedState()
        {
            // Refreshes the view's bindings when the modified state changes.
            bindingUpdater.UpdateBindings();
        }

        private bool IsSelectionWithViewOrPlotActive()
        {
            return GetActiveViewSettings() != null || AnyOpenedPlottables();
        }

        private void UpdateTitle(IWorkspace workspace)
        {
            var appName = ApplicationUtilities.GetApplicationName();

            if (workspace == null) {
                Title = appName;
                return;
            }

            // For example, a modified workspace whose file name is "Model.xyz" gives "Model.xyz* -
            // " followed by the application name; an unmodified one has no asterisk.
            Title = workspace.GetFileName() +
                    (workspace.IsModified ? "*" : string.Empty) +
                    " - " + appName;
        }
        private void HandleOutputChanged(OutputChangedMessage message)
        {
            // The output view is shown only when the preference allows it, the change is an
            // addition that requests activation, and an OutputViewModel tool already exists.
            if (preferencesService.Get(PreferenceKeys.ShowOutputViewWhenUpdated, PreferenceDefaults.ShowOutputViewWhenUpdated)) {

                if (message.OutputChangeType != OutputChangeType.Added || !message.ActivateOutputView) {
                    return;
                }

                
                var manager = ViewManager as ViewManager;
                if (manager != null && manager.GetTools().Any(x => x is OutputViewModel)) {
                    // Posted asynchronously to the captured context rather than run inline inside
                    // the message handler.
                    synchronizationContext.Post(x => {
                        manager.ShowTool<OutputViewModel>();
                    }, null);
                }
            }
        }

        private bool AnyOpenedPlottables()
        {
            return viewManager.GetDocuments().Any(d =>
            {
                var plottable = d.Concept as IPlottable;
                // Plottable concepts count unless they are also executable or opt out of
                // visibility control.
                return plottable != null && !(plottable is IExecutable) && !(plottable is IConceptWithoutVisibilityControl);
            });
        }

        #region Layout and Persistence

        public IViewManager ViewManager
        {
            get
            {
                return viewManager;
            }
        }

        public void Attach(DockSite dockingManager)
        {
            ((ViewManager)this.ViewManager).DockSite = dockingManager;
        }

        public void HandleViewLoaded()
        {
            RestoreWindowLayout();
        }

        public string GetQuickAccessToolbarState()
        {
            // Returns null when no quick access toolbar state has been stored.
            return preferencesService.Get(PreferenceKeys.RibbonQuickAccessToolbar, (string) null);
        }

        public void SetQuickAccessToolbarState(string state)
        {
            // The state is saved straight away instead of waiting for exit.
            preferencesService.Set(PreferenceKeys.RibbonQuickAccessToolbar, state);
            preferencesService.Save();
        }

        private void ResetWindowLayout()
        {
            // The user must confirm with OK before the current layout is replaced by the default.
            var text = this.GetLocalizedString(LocalizationKeys.ResetWindowLayoutConfirmation);
            var result = messageBoxService.Show(text,
                                                ApplicationUtilities.GetApplicationName(),
                                                MessageBoxButtons.OKCancel,
                                                MessageBoxIcon.Question);
            if (result == DialogResult.OK) {
                RestoreDefaultLayout();
            }
        }

        private void ResetWindowScale()
        {
            WindowScale = 1.0;
        }

        private void RestoreDefaultLayout()
        {
            var assembly = GetType().Assembly;

            // The resource name is built from the assembly name. For example, an assembly named
            // "Shell" gives "Shell.Layouts.DefaultLayout.Actipro.xml".
            var layoutResource = assembly.GetName().Name + ".Layouts.DefaultLayout.Actipro.xml";

            using (var s = assembly.GetManifestResourceStream(layoutResource)) {
                if (s == null) {
                    // A missing embedded layout is an error, since there is no further fallback.
                    throw new InvalidOperationException("The default layout resource was not found");
                }
                viewManager.RestoreLayout(s);
            }
        }

        private bool RestoreLayoutFromString(string layout)
        {
            // Any exception during parsing or restore is swallowed and reported as false, so
            // RestoreWindowLayout can fall back to the default.
            try {
                using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(layout))) {
                    ViewManager.RestoreLayout(stream);
                }
                return true;
            } catch{
                return false;
            }
        }

        private void RestoreWindowLayout()
        {
            var layout = this.preferencesService.Get(PreferenceKeys.WindowLayout.ToString(), null as string);

            // The default layout is used both when nothing is stored and when the stored layout
            // fails to restore.
            if (string.IsNullOrEmpty(layout) || !RestoreLayoutFromString(layout)) {
                RestoreDefaultLayout();
            }
        }

        private void SaveWindowLayout()
        {
            this.TraceLocalizedLine(LocalizationKeys.SavingWindowLayout);
            using (var stream = new MemoryStream()) {
                ViewManager.SaveLayout(stream);

                // The layout is stored as UTF-8 text, matching the decoding in
                // RestoreLayoutFromString.
                var layout = Encoding.UTF8.GetString(stream.ToArray());
                preferencesService.Set(PreferenceKeys.WindowLayout, layout);
                preferencesService.Save();
            }
        }
        private void SaveLayoutToClipboard(string layout)
        {
            try {
                // Clipboard failures are traced through the exception service and not rethrown.
                Clipboard.SetText(layout);
            } catch (Exception e) {
                exceptionService.Trace(e);
            }
        }

        /// <summary>
        /// These keys are passed to GetLocalizedString and TraceLocalizedLine to pick localized
        /// texts.
        /// </summary>
        private enum LocalizationKeys
        {
            SavingWindowLayout,
            ResetWindowLayoutConfirmation,
        }

        #endregion
    }
}
