/*
 * Backs a WPF browser tool window that shows the current workspace as a tree of concept view
 * models and drives its context menu, clipboard commands, selection and visibility actions.
 * Event-aggregator messages keep it in step with the rest of the application. Workspace changes
 * rebuild the single root WorkspaceViewModel, selection messages mark tree nodes, and document
 * changes set ActiveConcept, whose ViewSetting receives show and hide calls. ContextMenuItems
 * builds a new menu from the current selection on every read, and RefreshContextMenu forces that
 * read. Concept creation, template import and multi-concept generation run inside undo
 * transactions on the current workspace.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using OBBEBEX.Sigma.ApplicationCore;
using OBBEBEX.Sigma.ApplicationCore.Logging.Telemetry;
using OBBEBEX.Sigma.ConceptCore.ViewSettings;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;
using Localization = GALDALOR.Sesam.Commons.ConceptCore.Localization;
using PropertyTools.Wpf;
using GALDALOR.Sesam.Commons.ConceptCore.Localization;
using MELVENIX.Sesam.Telemetry.Logger.Interfaces;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    public class BrowserViewModel : ToolViewModel
    {
        #region Non-public static fields

        /// <summary>
        /// Separates nesting levels in a concept action's Group string; for example "Tools/Export"
        /// puts the action under a "Tools" submenu and then an "Export" submenu.
        /// </summary>
        private const char GroupPathSeparator = '/';

        #endregion

        #region Non-public fields

        private readonly IClipboardService clipboardService;
        private readonly IDialogService dialogService;
        private readonly IEventAggregator eventAggregator;
        private readonly IMessageBoxService messageBoxService;
        private readonly IObjectFactory objectFactory;
        private readonly IPreferencesService preferencesService;
        private readonly IProcessService processService;
        private readonly IScriptingEnvironment scriptingEnvironment;
        private readonly IWorkspaceService workspaceService;
        private readonly IWorkspaceExportService workspaceExportService;
        private readonly IApplicationConstants applicationConstants;
        private readonly IExceptionService exceptionService;
        private readonly IViewManager viewManager;
        private readonly ITelemetryLogger telemetryLogger;

        /// <summary>
        /// Concept of the active document, set from ActiveDocumentChangedMessage; ViewSettings is
        /// this value when it is a ViewSetting and null otherwise.
        /// </summary>
        private Concept activeConcept;

        private string filter;

        private double indentation;

        private bool isContextMenuOpen;
        /// <summary>
        /// True only while HandleSelectionChanged copies an external selection into the tree, so
        /// SelectionChanged does not send that selection back out.
        /// </summary>
        private bool isHandlingSelectionChanged;

        private WorkspaceViewModel workspaceViewModel;

        /// <summary>
        /// Result of the last expensive paste check; null means nothing is cached. It is reused
        /// only while IsContextMenuOpen is true and is cleared when the menu closes or the
        /// selection changes.
        /// </summary>
        private bool? cachedCanPasteResult = null;

        #endregion

        #region Construction

        /// <summary>
        /// All services are stored before HandlePreferencesChanged and HandleWorkspaceChanged run,
        /// because both read them at once. The subscriptions are made before the initial workspace
        /// load, so the browser also follows later changes. The command bindings tie standard,
        /// visibility and selection commands to methods of this class.
        /// </summary>
        public BrowserViewModel(
            ILocalizationService localizationService,
            IPreferencesService preferencesService,
            IEventAggregator eventAggregator,
            IScriptingEnvironment scriptingEnvironment,
            IObjectFactory objectFactory,
            IClipboardService clipboardService,
            IDialogService dialogService,
            IWorkspaceService workspaceService,
            IProcessService processService,
            IMessageBoxService messageBoxService,
            IApplicationConstants applicationConstants,
            ISaveFileDialogService saveFileDialogService,
            IConceptTemplateService conceptTemplateService,
            IBrowserViewFactory browserViewFactory,
            IWorkspaceExportService workspaceExportService,
            IExceptionService exceptionService,
            ITelemetryLogger telemetryLogger,
            IViewManager viewManager)
            : base(localizationService)
        {
            this.preferencesService = preferencesService;
            this.eventAggregator = eventAggregator;
            this.scriptingEnvironment = scriptingEnvironment;
            this.objectFactory = objectFactory;
            this.clipboardService = clipboardService;
            this.dialogService = dialogService;
            this.workspaceService = workspaceService;
            this.processService = processService;
            this.messageBoxService = messageBoxService;
            this.applicationConstants = applicationConstants;
            BrowserViewFactory = browserViewFactory;
            this.workspaceExportService = workspaceExportService;
            this.exceptionService = exceptionService;
            this.saveFileDialogService = saveFileDialogService;
            this.conceptTemplateService = conceptTemplateService;
            this.telemetryLogger = telemetryLogger;

            Title = this.GetLocalizedString(LocalizationKeys.Title);

            // At this point no WorkspaceViewModel exists yet, so OnFilterChanged returns without
            // forwarding the value.
            Filter = string.Empty;

            this.viewManager = viewManager;

            if (this.eventAggregator != null)
            {
                eventAggregator.Subscribe<WorkspaceChangedMessage>(HandleWorkspaceChanged);
                eventAggregator.Subscribe<PreferencesChangedMessage>(_ => HandlePreferencesChanged());
                eventAggregator.Subscribe<SelectionChangedMessage>(HandleSelectionChanged);
                eventAggregator.Subscribe<ActiveDocumentChangedMessage>(HandleActiveDocumentChanged);
                eventAggregator.Subscribe<ConceptAddedMessage>(HandleConceptAdded);
                eventAggregator.Subscribe<VisibilityMessage>(HandleVisibilityMessage);
            }

            // Loads the stored indentation and builds a view model for any workspace that is
            // already open, without waiting for the first message.
            HandlePreferencesChanged();
            HandleWorkspaceChanged(null);

            IsContextMenuOpen = true; // this is to ensure CanPaste cachedResult works, so it doesnt read the Property on first click of Paste button

            // Bindings that have no can-execute delegate (SelectAll and SelectComplement) are
            // treated as always executable, so they stay enabled even with nothing selected.
            var commandBindings = new CommandBindingCollection();

            // standard commands
            commandBindings.Add(
                new DelegateCommandBinding(
                    ApplicationCommands.Cut,
                    Cut,
                    CanCut));
            commandBindings.Add(
                new DelegateCommandBinding(
                    ApplicationCommands.Copy,
                    Copy,
                    CanCopy));
            commandBindings.Add(
                new DelegateCommandBinding(
                    ApplicationCommands.Paste,
                    Paste,
                    CanPaste));
            commandBindings.Add(
                new DelegateCommandBinding(
                    ApplicationCommands.Delete,
                    Delete,
                    CanDelete));

            // visibility commands
            commandBindings.Add(
                new DelegateCommandBinding(
                    VisibilityCommands.ShowSelectionOnly,
                    () => ShowSelectionOnly(GetSelectedConcepts()),
                    IsSelectionWithViewOrPlotActive));
            commandBindings.Add(
                new DelegateCommandBinding(
                    VisibilityCommands.ShowSelection,
                    () => ShowConcepts(GetSelectedConcepts()),
                    IsSelectionWithViewOrPlotActive));
            commandBindings.Add(
                new DelegateCommandBinding(
                    VisibilityCommands.HideSelection,
                    () => HideConcepts(GetSelectedConcepts()),
                    IsSelectionWithViewOrPlotActive));

            // selection commands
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

            CommandBindings = commandBindings;
        }

        #endregion

        #region Non-public methods

        /// <summary>
        /// Depth-first pre-order search through the view model tree: each node is checked before
        /// its children, and the first match is returned, or null when the concept has no view
        /// model.
        /// </summary>
        private static ConceptViewModel FindViewModelForConcept(Concept concept, IEnumerable<ConceptViewModel> viewModels)
        {
            foreach (var vm in viewModels)
            {
                if (vm.Concept == concept)
                {
                    return vm;
                }

                var ret = FindViewModelForConcept(concept, vm.Children);
                if (ret != null) return ret;
            }

            return null;
        }

        /// <summary>
        /// Sets IsVisible on only the first extender of the requested type in each view model, and
        /// only when that extender has IsVisibilityStatusVisible set; view models without one are
        /// skipped.
        /// </summary>
        private static void TryUpdateExtender<TExtender>(IEnumerable<ConceptViewModel> viewModels, bool isVisible)
            where TExtender : ConceptViewModelExtender
        {
            foreach (var vm in viewModels)
            {
                var extender = vm.Extenders.OfType<TExtender>().FirstOrDefault();
                if (extender is not null && extender.IsVisibilityStatusVisible)
                {
                    extender.IsVisible = isVisible;
                }
            }
        }
        /// <summary>
        /// Sorts concepts into three lists: renderable, composite ("other") and plot-related. Case
        /// order decides ties. Plot folders, plottables and plottable parts go to the third list
        /// only when a plottable document is open. Otherwise a plottable that is also IRenderable
        /// falls through to the renderable list. A concept matching no case is dropped.
        /// </summary>
        private (List<Concept>, List<Concept>, List<Concept>) FilterConcepts(IEnumerable<Concept> concepts)
        {
            var findOpenedPlottables = AnyOpenedPlottables();
            var renderable = new List<Concept>();
            var other = new List<Concept>();
            var plottableConcepts = new List<Concept>();

            foreach (var concept in concepts)
            {
                switch (concept)
                {
                    case PlotsFolder or IPlottable or IPlottablePart when findOpenedPlottables:
                        plottableConcepts.Add(concept);
                        break;
                    case IRenderable:
                        renderable.Add(concept);
                        break;
                    case CompositeConcept:
                        other.Add(concept);
                        break;
                }
            }

            return (renderable, other, plottableConcepts);
        }

        /// <summary>
        /// Resolves the concepts to view models, silently skipping any that have none in the tree.
        /// </summary>
        private void UpdateFolderVisibility(IEnumerable<Concept> folderConcepts, IEnumerable<Concept> plottableConcepts, bool isVisible)
        {
            var vms = folderConcepts
                .Select(FindViewModelForConcept)
                .Where(vm => vm is not null)
                .ToList();

            // Only the first resolved view model is asked for a workspace extender. If it has one
            // whose status is visible, the whole workspace is toggled and the per-folder and
            // per-plottable updates below are skipped.
            var workspaceExtender = vms
                .Select(vm => vm.Extenders.OfType<WorkspaceConceptVisibilityExtender>().FirstOrDefault())
                .FirstOrDefault();

            if (workspaceExtender is not null && workspaceExtender.IsVisibilityStatusVisible)
            {
                workspaceExtender.IsVisible = isVisible;
                return;
            }

            TryUpdateExtender<FolderConceptVisibilityExtender>(vms, isVisible);
            TryUpdateExtender<PlottableConceptViewModelExtender>(
                plottableConcepts
                    .Select(FindViewModelForConcept)
                    .Where(vm => vm is not null),
                isVisible);
        }

        /// <summary>
        /// Searches from the browser root, which is the workspace view model, or nothing when no
        /// workspace is loaded.
        /// </summary>
        private ConceptViewModel FindViewModelForConcept(Concept concept) => FindViewModelForConcept(concept, Children);

        #endregion

        #region Public properties

        /// <summary>
        /// The old value is captured before SetValue overwrites the field, so
        /// OnActiveConceptChanged receives both values. That handler runs only when SetValue
        /// reports a change.
        /// </summary>
        public Concept ActiveConcept
        {
            get { return activeConcept; }
            set
            {
                var oldValue = activeConcept;
                if (SetValue(ref activeConcept, value))
                {
                    OnActiveConceptChanged(oldValue, value);
                }
            }
        }

        public IBrowserViewFactory BrowserViewFactory { get; }

        /// <summary>
        /// Yields the workspace view model as the only root, or nothing when no workspace is
        /// loaded. Because the value depends on WorkspaceViewModel, that property's setter raises
        /// the change notification for Children.
        /// </summary>
        public IEnumerable<ConceptViewModel> Children
        {
            get
            {
                if (WorkspaceViewModel != null)
                {
                    yield return WorkspaceViewModel;
                }
            }
        }

        public CommandBindingCollection CommandBindings { get; }
        /// <summary>
        /// Builds a new menu on every read; RefreshContextMenu raises a change for this property so
        /// a bound view reads it again.
        /// </summary>
        public IList<MenuItemViewModel> ContextMenuItems => CreateContextMenu();

        public string EmptyFilterHint =>
            this.GetLocalizedString(LocalizationKeys.EmptyFilterHint);

        public string Filter
        {
            get { return filter; }
            set
            {
                if (SetValue(ref filter, value))
                {
                    OnFilterChanged();
                }
            }
        }

        /// <summary>
        /// A changed value is written back to the preferences. HandlePreferencesChanged sets this
        /// property from those same preferences, and the write happens only when SetValue reports a
        /// change.
        /// </summary>
        public double Indentation
        {
            get { return indentation; }
            set
            {
                if (SetValue(ref indentation, value))
                {
                    preferencesService.Set(PreferenceKeys.BrowserIndentation, indentation);
                }
            }
        }

        /// <summary>
        /// Closing the menu (setting false) drops the cached paste result, so the next menu starts
        /// with a fresh check.
        /// </summary>
        public bool IsContextMenuOpen
        {
            get { return isContextMenuOpen; }
            set
            {
                if (SetValue(ref isContextMenuOpen, value) && !value)
                {
                    cachedCanPasteResult = null;
                }
            }
        }

        public string NoWorkspaceLoadedMessage =>
            this.GetLocalizedString(LocalizationKeys.NoWorkspaceLoadedMessage);

        public ViewSetting ViewSettings => ActiveConcept as ViewSetting;

        /// <summary>
        /// On a change, raises Children as well and tells the new tree to refresh its
        /// active-concept state.
        /// </summary>
        public WorkspaceViewModel WorkspaceViewModel
        {
            get { return workspaceViewModel; }
            set
            {
                if (SetValue(ref workspaceViewModel, value))
                {
                    RaisePropertyChanged("Children");
                    OnWorkspaceViewModelChanged();
                }
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Menu sections are added in a fixed order: concept actions, generator, load and reload,
        /// template export, wizard, add-concept items, reference navigation, rename, clipboard,
        /// selection, visibility, files and report. Changing the call order changes the menu
        /// layout. Single-selection items receive null when zero or several concepts are selected.
        /// </summary>
        public IList<MenuItemViewModel> CreateContextMenu()
        {
            var selectedConceptsList = GetSelectedConcepts().ToList();
            var selectedConceptViewModels = GetSelectedConceptViewModels().ToList();
            // The most specific type shared by all selected concepts decides which concept actions
            // are offered.
            var commonType = BrowserViewModel.GetCommonType(GetSelectedConcepts());

            var selectedConcept = selectedConceptsList.Count == 1
                ? selectedConceptsList[0]
                : null;

            var selectedConceptViewModel = selectedConceptViewModels.Count == 1
                ? selectedConceptViewModels[0]
                : null;

            var menu = new MenuItemViewModel(this, this, null, telemetryLogger);

            // add concept actions
            CreateContextMenuForConceptActions(menu, commonType, selectedConceptsList);

            // show generate concepts option if selected concept is an IMultipleConceptGenerator
            if (selectedConcept is IMultipleConceptGenerator)
            {
                menu.Add(LocalizationKeys.GenerateMultipleConcepts, GenerateMultipleConcepts, () => true);
            }

            // loadable concepts
            CreateContextMenuForLoadableConcept(menu, selectedConceptsList);
            CreateExportAsTemplateMenuItem(menu, selectedConcept);

            // support wizard
            if (selectedConcept is IProvidesWizard)
            {
                menu.Add(
                    LocalizationKeys.OpenWizard,
                    OpenWizard,
                    () => CanOpenWizard(selectedConcept));
            }

            // Add-concept and filtering-folder items appear only for a single composite selection
            // whose type is not marked InvisibleChildrenAttribute.
            if (selectedConcept is CompositeConcept
                && selectedConcept.GetType().GetAttribute<InvisibleChildrenAttribute>() == null)
            {
                CreateAddConceptMenuItems(menu);
                CreateAddFilteringFoldersMenuItems(menu);
            }

            if (selectedConcept is ReferentialConceptBase)
            {
                menu.Add(LocalizationKeys.GoToReference,
                    GoToReference,
                    CanGoToReference);
            }

            // Rename is shown when the preference allows it (default true) and exactly one view
            // model is selected; the item calls that view model's own Rename and CanRename.
            if (preferencesService.Get<bool>(PreferenceKeys.ShowConceptMenuRename, true) &&
                selectedConceptViewModel != null)
            {
                menu.TryAddSeparator();
                menu.Add(
                    LocalizationKeys.Rename,
                    selectedConceptViewModel.Rename,
                    selectedConceptViewModel.CanRename);
            }

            CreateCutCopyPasteMenuItems(menu, selectedConcept);

            CreateSelectionMenuItems(menu);
            CreateVisibleModelMenuItems(menu);

            CreateInputOutputFileMenuItems(menu, selectedConcept);
            if (selectedConcept is IWorkspace)
            {
                menu.Add(
                    LocalizationKeys.GenerateReport,
                    GenerateReport,
                    CanGenerateReport);
            }

            return menu.Items;
        }

        /// <summary>
        /// Any exception from FileInfo, such as an invalid path string, is treated as "cannot open"
        /// instead of being passed on.
        /// </summary>
        public bool CanOpenFile(string path)
        {
            try
            {
                return new FileInfo(path).Exists;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Opens every selected openable concept through Open, not only the clicked node, and
        /// returns whether at least one was opened.
        /// </summary>
        public bool HandleDoubleClick(ConceptViewModel conceptViewModel)
        {
            return Open();
        }

        public void HandleDroppedFile(ConceptViewModel target, string file)
        {
        }

        #endregion

        #region Non-public methods

        private static Type GetCommonType(IEnumerable<Concept> concepts)
        {
            return TypeHelper.FindBiggestCommonType(concepts);
        }

        private static readonly Type FilteringFolderType = typeof(FilteringFolder);
        private static readonly Type FolderType = typeof(Folder);
        /// <summary>
        /// The exact Folder type is excluded first; any other type assignable to FilteringFolder
        /// counts as a filtering folder.
        /// </summary>
        private static bool IsFilteringFolder(Type type)
        {
            if (type == FolderType)
            {
                return false;
            }

            return FilteringFolderType.IsAssignableFrom(type);
        }

        /// <summary>
        /// Starts a reload on each concept in turn. An exception thrown out of the loop stops the
        /// remaining reloads and is shown as an error message box with the exception text.
        /// </summary>
        private void Reload(IEnumerable<ILoadableConcept> concepts)
        {
            try
            {
                foreach (var concept in concepts)
                {
                    concept.ReloadAsync();
                }
            }
            catch (Exception e)
            {
                messageBoxService.Show(
                    e.Message,
                    this.GetLocalizedString(LocalizationKeys.ReloadErrorTitle),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Reload is allowed only when every concept in the list allows it.
        /// </summary>
        private bool CanReload(IEnumerable<ILoadableConcept> concepts)
        {
            return concepts.All(c => c.CanReload());
        }

        /// <summary>
        /// The type name is passed with localized set to false because it is shown as is. The
        /// optional header replaces that text afterwards. The lambda returns the
        /// canAddChildInstance value captured when the menu was built.
        /// </summary>
        private void AddCreateConceptItem(
            MenuItemViewModel parent,
            Type type,
            string header = null,
            bool canAddChildInstance = true)
        {
            var menuItem = parent.Add(type.Name, type, AddChildConcept, _ => canAddChildInstance, localized: false);
            menuItem.Icon = IconProvider.GetConceptIcon(type);
            if (header != null)
            {
                menuItem.Header = header;
            }
        }

        /// <summary>
        /// Looks through all known non-abstract ReferentialConceptBase subclasses. For each, it
        /// walks up the base-type chain until it reaches ReferentialConceptBase, looking for a
        /// generic base whose first type argument is the given type. The first match adds one menu
        /// item and returns, so at most one reference item is added per type.
        /// </summary>
        private void AddCreateConceptByReference(
            MenuItemViewModel parent,
            Type type,
            string header = null)
        {
            var typesMatched = objectFactory.GetObjectTypes().Where(t => !t.IsAbstract && t.IsSubclassOf(typeof(ReferentialConceptBase)));
            foreach (var t in typesMatched)
            {
                for (var current = t; current != null && current != typeof(ReferentialConceptBase); current = current.BaseType)
                {
                    if (current.IsGenericType && current.GenericTypeArguments[0] == type)
                    {
                        var menuItem = parent.Add(t.Name, t, AddChildConceptByReference, localized: false);
                        menuItem.Icon = IconProvider.GetConceptIcon(t);
                        if (header != null)
                        {
                            menuItem.Header = header;
                        }

                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Asks the user for the referenced concept, then creates and links the new concept inside
        /// one undo transaction.
        /// </summary>
        private void AddChildConceptByReference(Type type)
        {
            var vm = dialogService.ShowDialog<CreateReferentialConceptViewModel>(viewModel =>
            {
                viewModel.Initialize(type);
            },
            true);

            if (vm.Accepted())
            {
                using var transaction = new UndoTransactionScope(
                    workspaceService.GetCurrentWorkspace().GetUndoRedoService());
                var reference = vm.Model.GetReference();
                // Counts existing referential concepts in the workspace that point to the same
                // object, so the new name is numbered after them; a reference named "Beam" with
                // two existing references gives "Beam_ref3".
                int referenceCount = workspaceService.GetCurrentWorkspace().GetDescendants<ReferentialConceptBase>().Count(r => ReferenceEquals(r.GetReference(), reference));
                var name = $"{reference.Name}_ref{referenceCount + 1}";
                if (workspaceService.CreateConcept(type, GetSelectedConcept(), name) is ReferentialConceptBase newConcept)
                {
                    newConcept.SetReference(reference);
                    SelectConcept(newConcept);
                }

                transaction.Complete();
            }

            // This telemetry call runs whether or not the dialog was accepted.
            telemetryLogger?.LogConceptCreated(type.Name, nameof(AddChildConceptByReference));
        }

        /// <summary>
        /// Actions that do not allow multiple concepts are skipped when more than one concept is
        /// selected. Each shown action is placed in its group submenu. The group cache is shared
        /// across all actions of this menu, so actions with the same group path end up in one
        /// submenu.
        /// </summary>
        private void CreateContextMenuForConceptActions(
            MenuItemViewModel parentMenu,
            Type conceptType,
            List<Concept> selectedConcepts)
        {
            var conceptActions = ConceptAction.GetConceptActions(conceptType).ToList();

            // Cache for intermediate group folders to avoid re-creating them
            var groupFolderCache = new Dictionary<string, MenuItemViewModel>();

            foreach (var conceptAction in conceptActions)
            {
                if (conceptAction.ApplyToMultipleConcepts || selectedConcepts.Count() <= 1)
                {
                    var groupMenu = GetOrCreateGroupMenu(parentMenu, conceptAction.Group, conceptType, groupFolderCache);

                    // avoid using foreach loop variable in lambdas
                    var tmpConceptAction = conceptAction;
                    // With LocalizeName set, the name is looked up against LocalizationType, or
                    // against OwnerType when no localization type is given; otherwise the raw name
                    // is shown.
                    string text = tmpConceptAction.LocalizeName ?
                        LocalizationService.GetString(tmpConceptAction.Name, tmpConceptAction.LocalizationType ?? tmpConceptAction.OwnerType) :
                        tmpConceptAction.Name;
                    var menuItem = groupMenu.Add(
                        text,
                        () => ExecuteAction(tmpConceptAction, selectedConcepts),
                        () => CanExecuteAction(tmpConceptAction, selectedConcepts),
                        Key.None,
                        ModifierKeys.None,
                        false,
                        false);

                    if (conceptAction.ShowIcon)
                    {
                        // The icon is loaded from the assembly of the same type that is used for
                        // localization.
                        var assembly = (tmpConceptAction.LocalizationType ?? tmpConceptAction.OwnerType).Assembly;
                        menuItem.Icon = IconProvider.GetIcon(assembly, tmpConceptAction.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the root for an empty path. Otherwise it walks the path one segment at a time,
        /// reusing cached submenus and creating missing ones. For "Tools/Export" it checks the keys
        /// "Tools" and then "Tools/Export", so a later "Tools/Import" reuses the "Tools" submenu.
        /// Each segment is localized against the concept type.
        /// </summary>
        private MenuItemViewModel GetOrCreateGroupMenu(
            MenuItemViewModel rootMenu,
            string groupPath,
            Type conceptType,
            Dictionary<string, MenuItemViewModel> cache)
        {
            if (string.IsNullOrEmpty(groupPath))
            {
                return rootMenu;
            }

            if (cache.TryGetValue(groupPath, out var existingMenu))
            {
                return existingMenu;
            }

            var segments = groupPath.Split(GroupPathSeparator);
            var current = rootMenu;
            string currentPath = string.Empty;

            foreach (var segment in segments)
            {
                currentPath = string.IsNullOrEmpty(currentPath)
                    ? segment
                    : $"{currentPath}{GroupPathSeparator}{segment}";

                if (cache.TryGetValue(currentPath, out var cachedMenu))
                {
                    current = cachedMenu;
                    continue;
                }

                string localizedSegment = LocalizationService.GetString(segment, conceptType);
                var newMenu = current.Add(localizedSegment, null, null, Key.None, ModifierKeys.None, false, false);
                cache[currentPath] = newMenu;
                current = newMenu;
            }

            return current;
        }

        /// <summary>
        /// A workspace is never cut, copied or deleted. An ordinary concept always can be. A
        /// filtering folder can be unless its parent is a workspace.
        /// </summary>
        private Func<Concept, bool> CanCutPredicate()
        {
            return x => x switch
            {
                WorkspaceBase => false, // Workspace can not be cut/pasted, because it should always be the root.
                { } concept when !IsFilteringFolder(concept.GetType()) => true,
                { } concept when concept.GetParent() is WorkspaceBase => false, // Filtering folders can not be cut/pasted to the root of a workspace.
                _ => true
            };
        }

        /// <summary>
        /// With no CanExecute delegate the action is always enabled, and with no concepts it is
        /// disabled. In single-call mode the delegate gets the first concept plus the full list.
        /// Otherwise every concept is checked on its own, and one failure disables the action.
        /// </summary>
        private bool CanExecuteAction(ConceptAction conceptAction, List<Concept> concepts)
        {
            if (conceptAction.CanExecute == null)
            {
                return true;
            }

            if (concepts.Count == 0)
            {
                return false;
            }

            bool isExecutable = true;

            if (conceptAction.ApplyOnlyOneActionForMultipleConcepts)
            {
                if (!(bool)conceptAction.CanExecute.DynamicInvoke(concepts.First(), concepts))
                {
                    isExecutable = false;
                }
            }
            else
            {
                foreach (var concept in concepts)
                {
                    if (!(bool)conceptAction.CanExecute.DynamicInvoke(concept))
                    {
                        isExecutable = false;
                    }
                }
            }

            return isExecutable;
        }

        /// <summary>
        /// Gathers the sibling wizard providers of exactly the same runtime type under the
        /// concept's parent. The wizard can be opened only if there is at least one and none of
        /// their wizard models is active.
        /// </summary>
        private bool CanOpenWizard(Concept concept)
        {
            var wizServices = concept.GetParent()
                .Children
                .OfType<IProvidesWizard>()
                .Where(w => w.GetType() == concept.GetType()).ToArray();
            if (wizServices.Any())
            {
                return wizServices.All(w => !w.WizardModel.IsActive);
            }
            else
            {
                return false;
            }
        }

        private void CancelLoad(IEnumerable<ILoadableConcept> concepts)
        {
            foreach (var concept in concepts)
            {
                concept.CancelLoad();
            }
        }

        /// <summary>
        /// Candidate types must be addable under the single selected view model and carry neither
        /// hiding attribute. A ValidConceptChildTypesAttribute on the parent narrows the list
        /// further. Above the preferred maximum (default 6) the items go into an "add concept"
        /// submenu: eight candidates with the default would use the submenu, and six would not.
        /// </summary>
        private void CreateAddConceptMenuItems(MenuItemViewModel menu)
        {
            var cvm = GetSelectedConceptViewModel();

            if (cvm == null)
            {
                return;
            }

            var type = cvm.Concept.GetType();
            //Check for limited types that can be added for this concept.
            var attribute = (ValidConceptChildTypesAttribute)Attribute.GetCustomAttribute(type, typeof(ValidConceptChildTypesAttribute));
            var typelist = attribute?.Types;

            var conceptsToCreate = objectFactory.GetObjectTypes()
                .Where(t => cvm.CanAddConcept(t, false) &&
                    t.GetAttribute<InvisibleChildAttribute>() == null &&
                    t.GetAttribute<HideFromAddConceptContextMenu>() == null)
                .OrderBy(t => t.Name)
                .ToList();

            //If an array of permitted concept types was found from attribute we apply this filter.
            if (typelist != null)
                conceptsToCreate = conceptsToCreate.Intersect(typelist).ToList();

            if (conceptsToCreate.Count == 0)
            {
                return;
            }

            var useSubMenusForConceptCreation = conceptsToCreate.Count > preferencesService.Get<int>(PreferenceKeys.ConceptMenuMaximumAddConceptItems, 6);

            var menuToUse = useSubMenusForConceptCreation ? menu.Add(LocalizationKeys.AddConceptMenu) : menu;

            // group per category per concept type
            Dictionary<Type, object> categoryMap = conceptsToCreate.ToDictionary(conceptType => conceptType, GetCategory);
            var customAttrReferential = cvm.Concept.GetType().GetCustomAttribute<ReferentialConceptAttribute>();
            foreach (var category2 in categoryMap.Values.Distinct())
            {
                menuToUse.TryAddSeparator();
                foreach (var conceptType in conceptsToCreate
                    .Where(conceptType => categoryMap[conceptType] == category2)
                    .OrderBy(ConceptIndexAttribute.GetIndex))
                {
                    // An alias display name, when present, replaces the type name in the formatted
                    // submenu headers.
                    var nameOfAttribute = conceptType.GetAttribute<ConceptAliasAttribute>()?.DisplayName
                                          ?? conceptType.Name;
                    // This check passes true where the filtering check above passed false, and its
                    // result only enables or disables the item; it does not hide it.
                    var canAdd = cvm.CanAddConcept(conceptType, true);
                    AddCreateConceptItem(menuToUse,
                        conceptType,
                        useSubMenusForConceptCreation
                            ? this.FormatLocalizedString(LocalizationKeys.AddConcept, nameOfAttribute)
                            : null,
                        canAdd);
                    if (conceptType.GetCustomAttribute<ExportAsTemplateAttribute>() != null)
                    {
                        AddCreateConceptByTemplateItem(menuToUse, conceptType, this.FormatLocalizedString(LocalizationKeys.AddConceptByTemplate, nameOfAttribute));
                    }

                    // Add-by-reference items appear only when the parent is marked as referential
                    // and the child type as referencable.
                    if (customAttrReferential != null && conceptType.GetCustomAttribute<ReferencableConceptAttribute>() != null)
                    {
                        AddCreateConceptByReference(menuToUse, conceptType, this.FormatLocalizedString(LocalizationKeys.AddReferentialConcept, nameOfAttribute));
                    }
                }
            }
        }

        /// <summary>
        /// Types without RequiredParentAttribute all share typeof(int) as their grouping key; other
        /// types are grouped by the first required parent type they list.
        /// </summary>
        private object GetCategory(Type conceptType)
        {
            var customAttrRequirement = conceptType.GetCustomAttribute<RequiredParentAttribute>();

            if (customAttrRequirement == null)
            {
                return typeof(int);
            }

            return customAttrRequirement.Types.First();
        }

        /// <summary>
        /// A separator is tried even if no filtering folder types turn out to be addable below.
        /// </summary>
        private void CreateAddFilteringFoldersMenuItems(MenuItemViewModel menu)
        {
            if (!preferencesService.Get<bool>(PreferenceKeys.ShowAddFilteringFolder))
            {
                return;
            }

            var cvm = GetSelectedConceptViewModel();

            if (cvm == null)
            {
                return;
            }

            menu.TryAddSeparator();

            var filteringFolderTypes = objectFactory.GetObjectTypes()
                .Where(t => IsFilteringFolder(t) && cvm.CanAddFolder(t))
                .OrderBy(t => t.Name)
                .ToList();

            if (filteringFolderTypes.Count == 0)
            {
                return;
            }

            // The add-filtering-folder entry is a submenu holding one create item per addable
            // filtering folder type, sorted by name.
            var addMenuItem = menu.Add(LocalizationKeys.AddFilteringFolder, null, null, Key.None, ModifierKeys.None, true, false);
            addMenuItem.Icon = IconProvider.GetConceptIcon(typeof(FilteringFolder));

            foreach (var conceptType in filteringFolderTypes)
            {
                AddCreateConceptItem(addMenuItem, conceptType);
            }
        }

        /// <summary>
        /// The concepts are materialized once, so telemetry, the first-item lookup and the loop all
        /// see the same list. The telemetry scope is disposed when the method ends, after all
        /// action calls have returned.
        /// </summary>
        private void ExecuteAction(ConceptAction conceptAction, IEnumerable<Concept> concepts)
        {
            var conceptList = concepts.ToList();

            using var _ = telemetryLogger?.LogContextMenuActionExecuted(
                conceptAction.Name,
                conceptAction.Group,
                conceptList.First().GetType().Name,
                conceptList.Count);

            // Provide a list of all the concepts as the second parameter. The first parameter will be used
            // when executing on the whole list, the second is used when executing on a single concept, but
            // may still need to know the other concepts for some reason (exclusion).

            if (conceptAction.ApplyOnlyOneActionForMultipleConcepts)
            {
                conceptAction.Action.DynamicInvoke(conceptList.First(), concepts);
            }
            else
            {
                foreach (var concept in conceptList)
                {
                    conceptAction.Action.DynamicInvoke(concept);
                }
            }
        }

        /// <summary>
        /// The filter is lazy and reads IsSelected while enumerating, so callers that change
        /// selection during the loop take a ToList copy first.
        /// </summary>
        public IEnumerable<ConceptViewModel> GetSelectedConceptViewModels()
        {
            return WorkspaceViewModel != null
                ? WorkspaceViewModel.EnumerateChildren(true).Where(c => c.IsSelected)
                : Array.Empty<ConceptViewModel>();
        }

        public IEnumerable<Concept> GetSelectedConcepts()
        {
            return GetSelectedConceptViewModels().Select(cvm => cvm.Concept);
        }

        /// <summary>
        /// Returns the selected concept only when exactly one is selected; zero or several give
        /// null.
        /// </summary>
        private Concept GetSelectedConcept()
        {
            var selectedConceptViewModels = GetSelectedConceptViewModels().ToList();

            return selectedConceptViewModels.Count != 1
                ? null
                : selectedConceptViewModels[0].Concept;
        }

        private ConceptViewModel GetSelectedConceptViewModel()
        {
            var selectedConceptViewModels = GetSelectedConceptViewModels().ToList();

            return selectedConceptViewModels.Count != 1
                ? null
                : selectedConceptViewModels[0];
        }

        private void OpenCommandShell()
        {
            var cvm = GetSelectedConceptViewModel();
            if (cvm is not null && cvm.HasPhysicalDirectory)
            {
                processService.OpenCommandShell(cvm.PhysicalDirectory);
            }
        }

        /// <summary>
        /// When starting the file fails with an exception whose message contains "Application not
        /// found", the file is opened in Notepad instead; any other failure is rethrown.
        /// </summary>
        private void OpenFile(string path)
        {
            try
            {
                processService.Start(path);
            }
            catch (Exception e)
            {
                if (e.Message.Contains("Application not found"))
                {
                    processService.Start("notepad.exe", path, false);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// The dialog is opened without waiting (the false argument), and the returned wizard view
        /// model is given the browser's workspace tree.
        /// </summary>
        private void OpenWizard()
        {
            var concept = GetSelectedConcept();
            if (concept is not IProvidesWizard wizService)
            {
                return;
            }

            using var telemetryScope = telemetryLogger?.LogContextMenuActionExecuted(
                "OpenWizard",
                null,
                wizService.GetType().Name,
                1);

            dialogService.ShowDialog<WizardViewModel>(viewModel =>
            {
                viewModel.Initialize(wizService);
            }, false)
            .WorkspaceViewModel = WorkspaceViewModel;
        }

        /// <summary>
        /// A missing physical directory is created first, so Explorer always has a folder to open.
        /// </summary>
        private void ShowInExplorer()
        {
            var cvm = GetSelectedConceptViewModel();
            if (cvm == null)
            {
                return;
            }

            if (!cvm.HasPhysicalDirectory)
            {
                Directory.CreateDirectory(cvm.PhysicalDirectory);
            }

            processService.ExploreFolder(cvm.PhysicalDirectory);
        }

        /// <summary>
        /// Load items appear only when every selected concept is loadable. If any of them is
        /// loading, only Cancel is offered; otherwise Reload is offered. With an empty selection
        /// All is true and nothing is loading, so a Reload item over an empty list is added.
        /// </summary>
        private void CreateContextMenuForLoadableConcept(MenuItemViewModel parentMenu, List<Concept> selectedConcepts)
        {
            if (!selectedConcepts.All(c => c is ILoadableConcept))
            {
                return;
            }

            var loadableConcepts = selectedConcepts.OfType<ILoadableConcept>().ToList();

            if (loadableConcepts.Any(l => l.LoadingState == LoadingState.Loading))
            {
                parentMenu.Add(
                    LocalizationKeys.CancelLoading,
                    () => CancelLoad(loadableConcepts));
            }
            else if (loadableConcepts.All(l => !(l.LoadingState == LoadingState.Loading)))
            {
                parentMenu.Add(
                    LocalizationKeys.Reload,
                    () => Reload(loadableConcepts),
                    () => CanReload(loadableConcepts));
            }
        }

        /// <summary>
        /// Cut, Copy and Delete are shown when at least one selected concept passes the cut rule,
        /// and each item's own check then decides if it is enabled. Paste is shown only for a
        /// single selection that is not a workspace.
        /// </summary>
        private void CreateCutCopyPasteMenuItems(MenuItemViewModel parentMenu, Concept concept)
        {
            if (preferencesService.Get<bool>(PreferenceKeys.ShowConceptMenuCutCopyPaste, true))
            {
                parentMenu.TryAddSeparator();
                if (GetSelectedConcepts().Any(CanCutPredicate()))
                {
                    parentMenu.Add(LocalizationKeys.Cut, Cut, CanCut);
                    parentMenu.Add(LocalizationKeys.Copy, Copy, CanCopy);
                    parentMenu.Add(LocalizationKeys.Delete, Delete, CanDelete);
                }

                if (concept != null && concept is not WorkspaceBase)
                {
                    parentMenu.Add(LocalizationKeys.Paste, Paste, CanPaste);
                }
            }
        }

        /// <summary>
        /// This section is off unless the preference is set, and its items use the shared selection
        /// commands, not separate handlers.
        /// </summary>
        private void CreateSelectionMenuItems(MenuItemViewModel parentMenu)
        {
            if (preferencesService.Get<bool>(PreferenceKeys.ShowConceptMenuSelectionItems, false))
            {
                parentMenu.TryAddSeparator();
                var subMenu = parentMenu.Add(LocalizationKeys.Selection, null, null, Key.None, ModifierKeys.None, true, false);
                subMenu.Add(LocalizationKeys.SelectAll, SelectionCommands.SelectAll);
                subMenu.Add(LocalizationKeys.SelectNone, SelectionCommands.SelectNone);
                subMenu.Add(LocalizationKeys.SelectComplement, SelectionCommands.SelectComplement);
            }
        }

        /// <summary>
        /// These items use the routed visibility commands, so show and hide from the menu go
        /// through the same bindings as keyboard and toolbar.
        /// </summary>
        private void CreateVisibleModelMenuItems(MenuItemViewModel parentMenu)
        {
            if (preferencesService.Get<bool>(PreferenceKeys.ShowConceptMenuVisibleModelItems, true))
            {
                parentMenu.TryAddSeparator();

                var subMenu = parentMenu.Add(LocalizationKeys.VisibleModel, null, null, Key.None, ModifierKeys.None, true, false);
                subMenu.Add(LocalizationKeys.ShowAll, VisibilityCommands.ShowAll);
                subMenu.Add(LocalizationKeys.HideAll, VisibilityCommands.HideAll);
                subMenu.Add(LocalizationKeys.ShowComplement, VisibilityCommands.ShowComplement);
                subMenu.AddSeparator();
                subMenu.Add(LocalizationKeys.ShowSelectionOnly, VisibilityCommands.ShowSelectionOnly);
                subMenu.Add(LocalizationKeys.ShowSelection, VisibilityCommands.ShowSelection);
                subMenu.Add(LocalizationKeys.HideSelection, VisibilityCommands.HideSelection);
            }
        }

        /// <summary>
        /// Input and output submenus are created when their first file is met, so a null or empty
        /// list adds no submenu.
        /// </summary>
        private void CreateInputOutputFileMenuItems(MenuItemViewModel parentMenu, Concept concept)
        {
            if (concept is IInputOutputFileProvider inputOutputFileProvider)
            {
                parentMenu.TryAddSeparator();

                var inputFiles = inputOutputFileProvider.GetInputFiles();
                var outputFiles = inputOutputFileProvider.GetOutputFiles();

                if (inputFiles != null)
                {
                    MenuItemViewModel subMenu = null;

                    foreach (var inputFile in inputFiles)
                    {
                        if (subMenu == null)
                        {
                            subMenu = parentMenu.Add(LocalizationKeys.InputFiles);
                        }

                        // WPF reads a single underscore in a menu header as an access-key marker,
                        // so underscores are doubled to show them literally: "run_1.log" becomes
                        // "run__1.log".
                        var escapedFileName = (Path.GetFileName(inputFile) ?? string.Empty)
                            .Replace("_", "__");

                        var path = concept.GetFilePath(inputFile);
                        var mi = subMenu.Add(escapedFileName, path, OpenFile, true, CanOpenFile, localized: false);
                        mi.Icon = IconProvider.GetFileIcon(path);
                    }
                }

                if (outputFiles != null)
                {
                    MenuItemViewModel subMenu = null;

                    foreach (var outputFile in outputFiles)
                    {
                        if (subMenu == null)
                        {
                            subMenu = parentMenu.Add(LocalizationKeys.OutputFiles);
                        }

                        var escapedFileName = (Path.GetFileName(outputFile) ?? string.Empty)
                            .Replace("_", "__");

                        var path = concept.GetFilePath(outputFile);
                        var mi = subMenu.Add(escapedFileName, path, OpenFile, true, CanOpenFile, localized: false);
                        mi.Icon = IconProvider.GetFileIcon(path);
                    }
                }

                // Show in Explorer is added for every file provider, with Ctrl+E shown as its
                // shortcut.
                parentMenu.Add(
                    LocalizationKeys.ShowInExplorer,
                    ShowInExplorer,
                    key: Key.E,
                    modifierKeys: ModifierKeys.Control);

                if (preferencesService.Get<bool>(PreferenceKeys.ShowConceptMenuOpenCommandShell, false))
                {
                    parentMenu.Add(LocalizationKeys.OpenInCommandShell, OpenCommandShell);
                }
            }
        }

        /// <summary>
        /// Deselects every node and rebuilds the menu, so no stale items stay after a workspace is
        /// opened.
        /// </summary>
        private void CleanupContextMenu()
        {
            GetSelectedConceptViewModels().ForEach(x => x.IsSelected = false);
            RefreshContextMenu();
        }

        private void GoToReference()
        {
            if (GetSelectedConcept() is ReferentialConceptBase reference)
            {
                // Moves the workspace selection to the referenced concept. The sender passed is
                // the workspace view model, not this browser.
                workspaceService.SetSelectedConcepts(WorkspaceViewModel, new[] { reference.GetReference() as Concept });
            }
        }

        private bool CanGoToReference()
        {
            if (GetSelectedConcept() is ReferentialConceptBase referentialConcept
                && referentialConcept.GetReference() != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The report dialog offers every known type whose results view has tabs, plus results
        /// providers and tables. The Excel export runs only if the dialog is accepted and at least
        /// one concept is chosen.
        /// </summary>
        private void GenerateReport()
        {
            var selectedConcept = GetSelectedConcept();
            if (selectedConcept is not IWorkspace || selectedConcept == null)
            {
                return;
            }

            if (LocalizationService is Localization.IResultsViewProvider resultsViewProvider)
            {
                var types = objectFactory.GetObjectTypes().Where(t => resultsViewProvider.GetResultsView(t).Tabs.Any()).ToList();
                types.Add(typeof(IResultsProvider));
                types.Add(typeof(ITable));
                var vm = dialogService.ShowDialog<SelectConceptViewModel>(viewModel => viewModel.Initialize(selectedConcept, types), true);
                if (vm.Accepted() && vm.Concepts.Any())
                {
                    workspaceExportService.ExportToExcel(LocalizationService, workspaceService, vm.Concepts, exceptionService);
                }
            }
        }

        private bool CanGenerateReport()
        {
            return true;
        }
        /// <summary>
        /// Throws when the single selection is not a generator. The menu item is only added for
        /// such a selection. Generated concepts are created inside one undo transaction, so they
        /// are undone together.
        /// </summary>
        private void GenerateMultipleConcepts()
        {
            if (!(GetSelectedConcept() is IMultipleConceptGenerator multipleConceptGenerator))
            {
                throw new Exception("The concept can't be null.");
            }
            var vm = dialogService.ShowDialog<CreateMultipleConceptsViewModel>(viewModel =>
            {
                viewModel.Initialize(multipleConceptGenerator.GetMultipleConceptGeneratorModel());
            }, true);
            if (vm.Accepted())
            {
                using var transaction = new UndoTransactionScope(
                    workspaceService.GetCurrentWorkspace().GetUndoRedoService());

                vm.MultipleConceptGeneratorModel.CreateConcepts();

                transaction.Complete();
            }
        }

        /// <summary>
        /// A null document or concept sets ActiveConcept to null.
        /// </summary>
        private void HandleActiveDocumentChanged(ActiveDocumentChangedMessage m)
        {
            ActiveConcept = (Concept)m.Document?.Concept;
        }

        /// <summary>
        /// A newly added concept is made visible in the active ViewSetting unless the message asks
        /// to suppress this.
        /// </summary>
        private void HandleConceptAdded(ConceptAddedMessage message)
        {
            if (ViewSettings is not null && message.Concept is Concept concept && !message.SuppressAutoVisibility)
            {
                ViewSettings.SetVisibility(concept, Visibility.Visible, true);
            }
        }

        private void HandlePreferencesChanged()
        {
            // Falls back to 16.0 when no indentation preference is stored.
            Indentation = preferencesService.Get(PreferenceKeys.BrowserIndentation, 16.0);
        }

        /// <summary>
        /// Messages sent by this browser are ignored, because the tree already shows that
        /// selection. Every node is reselected so that it matches the message exactly, and matched
        /// nodes have their parents expanded so they can be seen.
        /// </summary>
        private void HandleSelectionChanged(SelectionChangedMessage m)
        {
            if (WorkspaceViewModel == null ||
                m.Sender == this)
            {
                return;
            }

            // Setting IsSelected below may lead back into SelectionChanged, which returns early
            // while this flag is set, so the incoming selection is not published again.
            isHandlingSelectionChanged = true;

            var concepts = new HashSet<IConcept>(m.GetSelectedConcepts());
            foreach (var vm in WorkspaceViewModel.EnumerateChildren(true))
            {
                var containsConcept = concepts.Contains(vm.Concept);
                if (containsConcept)
                {
                    vm.ExpandParents();
                }

                vm.IsSelected = containsConcept;
            }

            isHandlingSelectionChanged = false;
        }

        /// <summary>
        /// Called with null from the constructor, which skips the cleanup branch. A new tree is
        /// built only when the current workspace differs from the one already shown. The filter is
        /// cleared in every case where a workspace is present.
        /// </summary>
        private void HandleWorkspaceChanged(WorkspaceChangedMessage msg)
        {
            if (msg != null && msg.Action == WorkspaceChangeAction.Opened)
            {
                // When another workspace is opened, the old tree is cleaned up and deselected
                // before it is replaced.
                Children.ForEach(x => x.Cleanup());
                CleanupContextMenu();
            }

            var w = (WorkspaceBase)workspaceService.GetCurrentWorkspace();

            if (w == null)
            {
                WorkspaceViewModel = null;
                return;
            }

            if (WorkspaceViewModel == null || WorkspaceViewModel.Concept != w)
            {
                var wvm = new WorkspaceViewModel(
                    this,
                    w,
                    LocalizationService,
                    eventAggregator,
                    scriptingEnvironment,
                    preferencesService,
                    objectFactory,
                    clipboardService,
                    workspaceService,
                    messageBoxService);
                // The factory creates the workspace visibility extender, which
                // UpdateFolderVisibility later looks for on the root view model.
                var workspaceConceptVisibilityExtender = (WorkspaceConceptVisibilityExtender)BrowserViewFactory.BuildInstance(typeof(WorkspaceConceptVisibilityExtender), typeof(WorkspaceViewModel), wvm);
                wvm.SetExtenders([workspaceConceptVisibilityExtender]);

                WorkspaceViewModel = wvm;
            }

            Filter = string.Empty;
        }

        /// <summary>
        /// Show-all, hide-all and toggle-complement arrive as messages, not as bindings, and are
        /// ignored while no workspace is loaded.
        /// </summary>
        private void HandleVisibilityMessage(VisibilityMessage m)
        {
            if (WorkspaceViewModel == null)
            {
                return;
            }

            switch (m.Action)
            {
                case VisibilityMessage.VisibilityAction.ShowAll:
                    ShowAllConcepts();
                    break;
                case VisibilityMessage.VisibilityAction.HideAll:
                    HideAllConcepts();
                    break;
                case VisibilityMessage.VisibilityAction.ToggleComplement:
                    ToggleComplementConcepts();
                    break;
            }
        }

        private bool IsSelectionWithViewOrPlotActive()
        {
            return (ActiveConcept is ViewSetting || AnyOpenedPlottables()) && HasSelection();
        }

        private bool HasSelection()
        {
            return GetSelectedConcepts().Any();
        }

        private void OnActiveConceptChanged(Concept oldValue, Concept newValue)
        {
            WorkspaceViewModel?.ActiveConceptChanged();
        }

        /// <summary>
        /// Forwards the filter to the tree. With no tree loaded, the value stays only in this view
        /// model.
        /// </summary>
        private void OnFilterChanged()
        {
            if (WorkspaceViewModel == null)
            {
                return;
            }

            WorkspaceViewModel.Filter = Filter;
        }

        private void OnWorkspaceViewModelChanged()
        {
            WorkspaceViewModel?.ActiveConceptChanged();
        }

        /// <summary>
        /// Every node is expanded into view and selected.
        /// </summary>
        private void SelectAll()
        {
            if (WorkspaceViewModel == null)
            {
                return;
            }

            foreach (var child in WorkspaceViewModel.EnumerateChildren(true))
            {
                child.ExpandParents();
                child.IsSelected = true;
            }
        }

        /// <summary>
        /// Flips each node's selection. Nodes that become selected have their parents expanded
        /// first.
        /// </summary>
        private void SelectComplement()
        {
            if (WorkspaceViewModel == null)
            {
                return;
            }

            foreach (var child in WorkspaceViewModel.EnumerateChildren(true))
            {
                if (!child.IsSelected)
                {
                    child.ExpandParents();
                }

                child.IsSelected = !child.IsSelected;
            }
        }

        private void SelectNone()
        {
            foreach (var child in WorkspaceViewModel.EnumerateChildren(true))
            {
                child.IsSelected = false;
            }
        }

        /// <summary>
        /// Renderable concepts are shown through the active ViewSetting, if one exists. Composite
        /// and plot concepts are handled through view model extenders instead.
        /// </summary>
        private void ShowConcepts(IEnumerable<Concept> concepts)
        {
            var (renderable, other, plottableConcepts) = FilterConcepts(concepts);

            ViewSettings?.SetVisibility(renderable, Visibility.Visible, true);
            UpdateFolderVisibility(other, plottableConcepts, true);
        }

        /// <summary>
        /// Works like ShowConcepts, but with Visibility.Hidden and false passed to the view setting
        /// and to the extenders.
        /// </summary>
        private void HideConcepts(IEnumerable<Concept> concepts)
        {
            var (renderable, other, plottableConcepts) = FilterConcepts(concepts);

            ViewSettings?.SetVisibility(renderable, Visibility.Hidden, false);
            UpdateFolderVisibility(other, plottableConcepts, false);
        }

        /// <summary>
        /// The view setting keeps only the selected renderables. When plottables are open and there
        /// are plot concepts or a view setting, all open plottables are hidden first. Composite and
        /// plot concepts in the selection are then passed to the extenders once with false and then
        /// with true, so they end up visible.
        /// </summary>
        private void ShowSelectionOnly(IEnumerable<Concept> concepts)
        {
            var (renderable, other, plottableConcepts) = FilterConcepts(concepts);

            ViewSettings?.ShowSelectionOnly(renderable);

            if (AnyOpenedPlottables())
            {
                if (plottableConcepts.Count > 0 || ViewSettings != null)
                {
                    UpdateFolderVisibility(Array.Empty<Concept>(), GetOpenedPlottables(), false);
                }
            }
            UpdateFolderVisibility(other, plottableConcepts, false);
            UpdateFolderVisibility(other, plottableConcepts, true);
        }

        /// <summary>
        /// Both plottable queries read the view manager's documents again on each call, so they
        /// reflect the documents open at that moment.
        /// </summary>
        private IEnumerable<Concept> GetOpenedPlottables() =>
            from d in viewManager.GetDocuments()
            where d.Concept is IPlottable
            select d.Concept as Concept;

        private bool AnyOpenedPlottables() =>
            viewManager.GetDocuments().Any(d => d.Concept is IPlottable);

        private void ShowAllConcepts()
        {
            ViewSettings?.ShowAll();
            if (AnyOpenedPlottables())
            {
                SetAllPlottableConceptsVisible(true);
            }
        }

        private void HideAllConcepts()
        {
            ViewSettings?.HideAll();
            if (AnyOpenedPlottables())
            {
                SetAllPlottableConceptsVisible(false);
            }
        }

        /// <summary>
        /// The view setting flips its own complement. Open plots are flipped part by part, using
        /// their visibility before any change: visible parts are hidden and hidden parts are shown.
        /// </summary>
        private void ToggleComplementConcepts()
        {
            ViewSettings?.ShowComplement();

            if (AnyOpenedPlottables())
            {
                var (visibleParts, invisibleParts) = GetVisibleAndInvisiblePlottableParts();

                SetPlottableConceptsVisibility(visibleParts, false);
                SetPlottableConceptsVisibility(invisibleParts, true);
            }
        }

        /// <summary>
        /// Only the workspace's direct child view models are visited, and each one's first
        /// plottable extender gets the new visibility.
        /// </summary>
        private void SetAllPlottableConceptsVisible(bool isVisible)
        {
            if (WorkspaceViewModel is null)
            {
                return;
            }
            foreach (var conceptVm in WorkspaceViewModel.Children)
            {
                var extender = conceptVm?.Extenders.OfType<PlottableConceptViewModelExtender>().FirstOrDefault();
                if (extender is not null)
                {
                    extender.IsVisible = isVisible;
                }
            }
        }

        /// <summary>
        /// Parts with no view model in the tree are skipped. For the rest, only the first plottable
        /// extender is updated.
        /// </summary>
        private void SetPlottableConceptsVisibility(IEnumerable<IPlottablePart> concepts, bool isVisible)
        {
            foreach (var p in concepts)
            {
                var conceptVm = FindViewModelForConcept(p as Concept);
                if (conceptVm is not null)
                {
                    foreach (var extender in conceptVm.Extenders)
                    {
                        if (extender is PlottableConceptViewModelExtender)
                        {
                            extender.IsVisible = isVisible;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Iterative depth-first walk starting from the open plottable documents. The part case
        /// comes first, so a concept that is both a part and a plottable is sorted by its IsVisible
        /// and its children are not pushed. Composite plottables push their non-null children; all
        /// other items are ignored.
        /// </summary>
        private (List<IPlottablePart>, List<IPlottablePart>) GetVisibleAndInvisiblePlottableParts()
        {
            var visibleParts = new List<IPlottablePart>(64);
            var invisibleParts = new List<IPlottablePart>(64);

            var stack = new Stack<object>(64);
            foreach (var concept in GetOpenedPlottables())
            {
                stack.Push(concept);
            }

            while (stack.Count > 0)
            {
                var item = stack.Pop();

                switch (item)
                {
                    case IPlottablePart part:
                        if (part.IsVisible)
                        {
                            visibleParts.Add(part);
                        }
                        else
                        {
                            invisibleParts.Add(part);
                        }
                        break;

                    // A plottable can have parts, so push also its children.
                    case IPlottable p:
                        if (p is CompositeConcept cc)
                        {
                            foreach (var child in cc.GetChildren())
                            {
                                if (child != null)
                                {
                                    stack.Push(child);
                                }
                            }
                        }
                        break;
                }
            }

            return (visibleParts, invisibleParts);
        }

        /// <summary>
        /// The concept is created under the single selected node inside an undo transaction. Its
        /// view model is then searched for under that node, expanded into view and made the only
        /// selection. The rename preference (default false) can start name editing at once.
        /// </summary>
        public void AddChildConcept(Type type)
        {
            var cvm = GetSelectedConceptViewModel();
            if (cvm == null)
            {
                return;
            }

            IConcept newConcept;
            using (var transaction = new UndoTransactionScope(
                workspaceService.GetCurrentWorkspace().GetUndoRedoService()))
            {
                newConcept = workspaceService.CreateConcept(type, cvm.Concept);
                transaction.Complete();
            }

            if (newConcept is not null)
            {
                var newConceptVm = cvm.Find(c => c.Concept == newConcept);

                newConceptVm.ExpandParents();
                SelectNone();
                newConceptVm.IsSelected = true;

                // Start editing name directly
                if (preferencesService.Get(PreferenceKeys.RenameNewConcepts, false))
                {
                    newConceptVm.Rename();
                }
            }

            telemetryLogger?.LogConceptCreated(type.Name, nameof(AddChildConcept));
        }

        /// <summary>
        /// Delete needs a non-empty selection, the clipboard-items preference (default true), the
        /// cut rule for every concept and each concept's own CanDelete.
        /// </summary>
        internal bool CanDelete()
        {
            return GetSelectedConcepts().Any() &&
                   preferencesService.Get<bool>(PreferenceKeys.ShowConceptMenuCutCopyPaste, true) &&
                   GetSelectedConcepts().All(CanCutPredicate()) &&
                   GetSelectedConcepts().All(c => c.CanDelete());
        }

        /// <summary>
        /// A copy of the list is taken because deselecting a node changes what the lazy selection
        /// query yields. Each node is deselected before its concept is deleted through the
        /// scripting environment.
        /// </summary>
        internal void Delete()
        {
            foreach (var cvm in GetSelectedConceptViewModels().ToList())
            {
                cvm.IsSelected = false;
                scriptingEnvironment.Delete(cvm.Concept);
                telemetryLogger?.LogConceptDeleted(cvm.Concept.GetType().Name, TelemetryEventSources.ContextMenuItem);
            }
        }

        internal bool Open()
        {
            var retVal = false;

            foreach (var cvm in GetSelectedConceptViewModels())
            {
                if (cvm.Concept is IOpenable c && c.CanOpen())
                {
                    c.Open();
                    retVal = true;
                }
            }

            return retVal;
        }

        private bool CanCopy()
        {
            return CanCutOrCopySelectedConceptsPredicate() &&
                   preferencesService.Get<bool>(PreferenceKeys.ShowConceptMenuCutCopyPaste, true) &&
                   GetSelectedConcepts().All(CanCutPredicate());
        }

        /// <summary>
        /// Cut is allowed only when Copy's rules hold and Delete is also allowed.
        /// </summary>
        private bool CanCut()
        {
            return CanCutOrCopySelectedConceptsPredicate() &&
                   preferencesService.Get<bool>(PreferenceKeys.ShowConceptMenuCutCopyPaste, true) &&
                   GetSelectedConcepts().All(CanCutPredicate()) &&
                   CanDelete();
        }

        /// <summary>
        /// An empty selection fails and a single concept passes. Several concepts pass only if they
        /// all have exactly the same runtime type, so a mix of subclasses is rejected.
        /// </summary>
        private bool CanCutOrCopySelectedConceptsPredicate()
        {
            var concepts = GetSelectedConcepts().ToList();
            switch (concepts.Count)
            {
                case 0:
                    return false;
                case 1:
                    return true;
                default:
                    var firstType = concepts.First().GetType();
                    return concepts.All(c => c.GetType() == firstType);
            }
        }

        /// <summary>
        /// A node in rename mode always reports true, so paste can go to its text editing.
        /// Otherwise exactly one concept must be selected. The result is taken from the cache while
        /// the menu is open, or computed by the workspace service and stored for later calls.
        /// </summary>
        private bool CanPaste()
        {
            var cvm = GetSelectedConceptViewModel();
            if (cvm != null && cvm.IsInRenameMode)
            {
                return true;
            }
            if (GetSelectedConcepts().Count() != 1)
            {
                return false;
            }

            if (IsContextMenuOpen && cachedCanPasteResult.HasValue)
            {
                return cachedCanPasteResult.Value;
            }

            // serious CPU time consumes CanPaste is consulted/called from lot of places apart of CM - moving cache like it was done for AddConceptMenu cause too big refactor
            var selectedConcept = GetSelectedConcept() as ICompositeConcept;
            bool result = selectedConcept != null && workspaceService.CanPaste(selectedConcept);

            // lets cache the result immediately after resizing CM holding up fast and keeps consistent result
            if (IsContextMenuOpen)
            {
                cachedCanPasteResult = result;
            }

            return result;
        }

        private void Copy()
        {
            workspaceService.CopyToClipboard(GetSelectedConcepts().OfType<IConcept>().ToList());
        }

        /// <summary>
        /// The selection is copied to a list first so the deletions and the clipboard copy work on
        /// the same fixed set; concepts are deleted before the list is copied to the clipboard.
        /// </summary>
        private void Cut()
        {
            var selectedConcepts = GetSelectedConcepts().ToList();

            foreach (var concept in selectedConcepts)
            {
                workspaceService.DeleteConcept(concept);
            }

            workspaceService.CopyToClipboard(selectedConcepts.OfType<IConcept>().ToList());
        }

        private void Paste()
        {
            if (GetSelectedConcept() is not ICompositeConcept compositeConcept)
            {
                return;
            }

            workspaceService.Paste(compositeConcept);
        }

        /// <summary>
        /// Called when the user changes selection in the tree: publishes the new selection with
        /// this browser as sender, rebuilds the menu and drops the cached paste result. It does
        /// nothing while an incoming selection message is being applied.
        /// </summary>
        internal void SelectionChanged()
        {
            if (isHandlingSelectionChanged)
            {
                return;
            }

            workspaceService.SetSelectedConcepts(this, GetSelectedConcepts());
            RefreshContextMenu();
            cachedCanPasteResult = null;
        }

        /// <summary>
        /// Raising the change makes bound views read ContextMenuItems again, which builds a
        /// completely new menu.
        /// </summary>
        protected internal void RefreshContextMenu()
        {
            RaisePropertyChanged(nameof(ContextMenuItems));
        }

        #endregion

        #region ConceptTemplates

        private readonly ISaveFileDialogService saveFileDialogService;
        private readonly IConceptTemplateService conceptTemplateService;

        /// <summary>
        /// Sets up the save dialog with the template extension and a localized filter, starting in
        /// the user template folder (or the current directory). An export failure is passed to the
        /// exception service and not rethrown.
        /// </summary>
        public void SaveAsTemplate(IConceptTemplate concept)
        {
            var extension = applicationConstants.ConceptTemplateExtension;

            saveFileDialogService.DefaultExtension = extension;
            saveFileDialogService.Filter = string.Format(
                this.GetLocalizedString(LocalizationKeys.TemplateFileFilter), extension);
            saveFileDialogService.InitialDirectory = preferencesService.Get<string>(
                PreferenceKeys.UserTemplatesFolder,
                Directory.GetCurrentDirectory());

            if (saveFileDialogService.ShowDialog() == true)
            {
                try
                {
                    conceptTemplateService.ExportTemplate(concept, saveFileDialogService.FileName);
                }
                catch (Exception ex)
                {
                    exceptionService.Trace(ex);
                }
            }
        }

        /// <summary>
        /// Needs a single composite selection as the parent. The chosen template file is imported,
        /// and the new concept is selected. If the import returns null, SelectConcept returns
        /// without a match.
        /// </summary>
        public void AddChildConceptByTemplate(Type type)
        {
            if (GetSelectedConcept() is not ICompositeConcept parent)
            {
                return;
            }

            var viewModel = dialogService.ShowDialog<TemplateListViewModel>(vm =>
            {
                vm.Initialize(type);
            }, true);

            if (!viewModel.Accepted())
            {
                return;
            }

            var newConcept = ImportTemplate(parent, viewModel.SelectedTemplateFile);
            SelectConcept(newConcept);
        }

        /// <summary>
        /// Separators are tried on both sides so the export item stands apart from its neighbours.
        /// </summary>
        private void CreateExportAsTemplateMenuItem(MenuItemViewModel parentMenu, Concept concept)
        {
            if (concept != null &&
                concept.GetType().GetCustomAttribute<ExportAsTemplateAttribute>() != null)
            {
                parentMenu.TryAddSeparator();
                parentMenu.Add(LocalizationKeys.ExportAsTemplate, ExportAsTemplate, CanExportAsTemplate);
                parentMenu.TryAddSeparator();
            }
        }

        private void AddCreateConceptByTemplateItem(MenuItemViewModel parent, Type type, string header = null)
        {
            var menuItem = parent.Add(type.Name, type, AddChildConceptByTemplate, localized: false);
            menuItem.Icon = IconProvider.GetConceptIcon(type);
            if (header != null)
            {
                menuItem.Header = header;
            }
        }

        /// <summary>
        /// Unlike SaveAsTemplate, this clears the file name first so an earlier name is not offered
        /// again, and export errors are not caught here.
        /// </summary>
        private void ExportAsTemplate()
        {
            var concept = GetSelectedConcept();
            if (concept == null)
            {
                return;
            }

            saveFileDialogService.FileName = string.Empty;
            var extension = applicationConstants.ConceptTemplateExtension;
            saveFileDialogService.DefaultExtension = extension;
            saveFileDialogService.Filter = string.Format(
                this.GetLocalizedString(LocalizationKeys.TemplateFileFilter), extension);
            saveFileDialogService.InitialDirectory = preferencesService.Get<string>(
                PreferenceKeys.UserTemplatesFolder,
                Directory.GetCurrentDirectory());

            if (saveFileDialogService.ShowDialog() == true)
            {
                workspaceService.ExportAsTemplate(concept, saveFileDialogService.FileName);
            }
        }

        /// <summary>
        /// Export is allowed only for a single selection where no concept returned by FindAll
        /// reports validation errors.
        /// </summary>
        private bool CanExportAsTemplate()
        {
            var concept = GetSelectedConcept();
            if (concept == null)
            {
                return false;
            }

            // check validation errors
            return concept.FindAll<Concept>().ToList().All(x => !x.HasErrors);
        }

        /// <summary>
        /// Searches only the subtree of the currently selected view model, where new children were
        /// just created. A match is expanded into view and becomes the only selection.
        /// </summary>
        private void SelectConcept(Concept concept)
        {
            var conceptViewModel = GetSelectedConceptViewModel()
                .Find(c => c.Concept == concept);

            if (conceptViewModel == null)
            {
                return;
            }

            conceptViewModel.ExpandParents();
            SelectNone();
            conceptViewModel.IsSelected = true;
        }

        /// <summary>
        /// The import and any reference prompts run in one undo transaction. Complete is reached
        /// only after a successful import.
        /// </summary>
        private Concept ImportTemplate(ICompositeConcept parentConcept, string filePath)
        {
            using var transaction = new UndoTransactionScope(
                workspaceService.GetCurrentWorkspace().GetUndoRedoService());
            if (workspaceService.ImportTemplate(parentConcept, filePath) is not Concept concept)
            {
                return null;
            }

            // Concepts with references (source + itemsSource, etc.) can lose references when importing.
            // See also: ConceptHelper.CreateConcept()
            if (concept is IDataSourceReferencer or IPlottableDataSourceReferencer)
            {
                // Reference data is read again from the template file, so the user can re-link
                // sources that the imported concept may have lost.
                var template = ImportConceptTemplate(filePath) as ConceptTemplate;
                PromptToResolveReferences(template, concept);
            }

            transaction.Complete();
            return concept;
        }

        /// <summary>
        /// Prompts for data-source references first and then plottable ones; a cancelled first
        /// dialog stops before the second is shown.
        /// </summary>
        private bool PromptToResolveReferences(ConceptTemplate template, Concept newConcept)
        {
            var dataSourceReferencer = template.DataSourceReferencer;
            if (!PromptToResolveReferences(dataSourceReferencer, newConcept))
                return false;
            var plottableDataSourceReferencer = template.PlottableDataSourceReferencer;
            if (!PromptToResolveReferences(plottableDataSourceReferencer, newConcept))
                return false;


            return true;
        }

        /// <summary>
        /// A null referencer needs nothing and counts as resolved. On OK, the chosen sources are
        /// copied to every plottable referencer found under the target. Any other dialog result
        /// returns false and changes nothing.
        /// </summary>
        private bool PromptToResolveReferences(PlottableDataSourceReferencer referencer, Concept targetConcept)
        {
            if (referencer != null)
            {
                var vm = dialogService.ShowDialog<SettingReferenceViewModel>(
                    viewModel => viewModel.Initialize(referencer), true);
                if (vm.DialogResult == DialogResult.OK)
                {
                    targetConcept.FindAll().OfType<IPlottableDataSourceReferencer>()
                        .ForEach(x =>
                        {
                            // Automatic field updates are turned off while the three source values
                            // are assigned and turned back on afterwards, so the assignments do
                            // not trigger updates one at a time.
                            x.AutoUpdateFieldsOnSourceChanged = false;
                            x.Source = referencer.Source;
                            x.ItemsSource = referencer.ItemsSource;
                            x.SubItemsSource = referencer.SubItemsSource;
                            x.AutoUpdateFieldsOnSourceChanged = true;
                        });
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        private bool PromptToResolveReferences(DataSourceReferencer referencer, Concept targetConcept)
        {
            if (referencer != null)
            {
                if (targetConcept is Table newTable)
                {
                    // A table's columns are handed to the referencer before the dialog opens, so
                    // the dialog works with the imported table's columns.
                    referencer.Columns = newTable.Columns;
                }

                var vm = dialogService.ShowDialog<SettingReferenceViewModel>(
                    viewModel => viewModel.Initialize(referencer), true);
                if (vm.DialogResult == DialogResult.OK)
                {
                    targetConcept.FindAll().OfType<IDataSourceReferencer>()
                        .ForEach(x =>
                        {
                            x.AutoUpdateFieldsOnSourceChanged = false;
                            x.Source = referencer.Source;
                            x.ItemsSource = referencer.ItemsSource;
                            x.SubItemsSource = referencer.SubItemsSource;
                            x.AutoUpdateFieldsOnSourceChanged = true;
                        });
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        private IConceptTemplate ImportConceptTemplate(string filePath)
        {
            return conceptTemplateService.ImportTemplate(filePath);
        }

        #endregion

        #region Localization keys

        /// <summary>
        /// Keys passed to the localization helpers and menu Add calls; each member name selects a
        /// localized string such as a title, menu header, dialog title or file filter.
        /// </summary>
        public enum LocalizationKeys
        {
            EmptyFilterHint,
            Title,
            NoWorkspaceLoadedMessage,

            // Context menu
            AddConcept,
            AddFilteringFolder,
            Copy,
            Cut,
            Delete,
            Paste,
            Rename,
            ShowInExplorer,
            OpenInCommandShell,
            InputFiles,
            OpenWizard,
            OutputFiles,
            AddConceptMenu,
            CancelLoading,
            Reload,
            SelectAll,
            Selection,
            SelectNone,
            SelectComplement,
            VisibleModel,
            ShowAll,
            HideAll,
            ShowSelectionOnly,
            ShowComplement,
            ShowSelection,
            HideSelection,
            AddConceptByTemplate,
            ExportAsTemplate,
            TemplateFileFilter,
            AddReferentialConcept,
            GoToReference,
            GenerateReport,
            GenerateMultipleConcepts,
            ReloadErrorTitle,
        }

        #endregion
    }
}
