/*
 * Builds and maintains the view-model tree behind the workbench ribbon from injected services,
 * preference values and add-in folders. The constructor stores its services, runs Refresh once and
 * then subscribes to four aggregator messages. Refresh clears the inherited collections and
 * refills them through the build methods in a fixed order, and every preferences change repeats
 * that whole pass. Many buttons bind to small private methods that hand off to workspace, dialog,
 * process or help services; backstage commands and the quick access Save are wrapped with
 * WithTelemetry under the method's name. Active-view messages are posted to the captured
 * synchronization context before the contextual tab group is replaced, and a workspace-close
 * message clears that group.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using ActiproSoftware.Windows.Extensions;
using MELVENIX.Sesam.Telemetry.Logger.Interfaces;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using OBBEBEX.Sigma.ApplicationCore;
using OBBEBEX.Sigma.ApplicationCore.Logging.Telemetry;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;
using GALDALOR.Sesam.Commons.PresentationCore.Actipro;
using GALDALOR.Sesam.Commons.PresentationCore.AddIns;
using GALDALOR.Sesam.Commons.PresentationCore.Ribbon;
using GALDALOR.Sesam.Commons.Workbench.UI.Views;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Shell
{
  /// <summary>
  /// Ribbon for the workbench shell. It builds the backstage, the home, add-in and help tabs, the
  /// tab panel items and the quick access toolbar. It also swaps in contextual tabs when the active
  /// view changes. It exposes the inherited collections through IRibbonManager.
  /// </summary>
  public class RibbonViewModel : GALDALOR.Sesam.Commons.PresentationCore.Ribbon.RibbonViewModel, IRibbonManager
  {
    /// <summary>
    /// Used only by Exit, to request application shutdown.
    /// </summary>
    private readonly IApplicationService applicationService;

    /// <summary>
    /// Supplies the user folder for add-ins, the help topic, command document and user manual file
    /// names, the customer portal address and the product analytics dialog opener.
    /// </summary>
    private readonly IApplicationConstants applicationConstants;

    /// <summary>
    /// Shows the About and Options dialogs and is also handed to the product analytics dialog.
    /// </summary>
    private readonly IDialogService dialogService;

    /// <summary>
    /// Only passed on to OpenProductAnalyticsDialog; no method here shows a message box itself.
    /// </summary>
    private readonly IMessageBoxService messageBoxService;

    /// <summary>
    /// Opens the help topics file in ShowHelpTopics; nothing else in the class uses it.
    /// </summary>
    private readonly IHelpService helpService;

    /// <summary>
    /// Read during each rebuild for the add-in folders, and on each click for the home page
    /// address.
    /// </summary>
    private readonly IPreferencesService preferencesService;

    /// <summary>
    /// Source of StatusListUri, which both enables the status list button and gives the address it
    /// opens.
    /// </summary>
    private readonly IPresentationPreferences presentationPreferences;

    /// <summary>
    /// Carries out most workspace-level backstage actions: create, open, import, archive, close,
    /// template and command-file saving, and command-file execution.
    /// </summary>
    private readonly IPresentationWorkspaceService presentationWorkspaceService;

    /// <summary>
    /// Starts local documents and opens browser addresses for the Help tab buttons.
    /// </summary>
    private readonly IProcessService processService;

    /// <summary>
    /// Opens the tool windows listed in the Views popup of the Home tab.
    /// </summary>
    private readonly IViewManager viewManager;

    /// <summary>
    /// Creates a fresh recent-workspaces view model on every backstage build.
    /// </summary>
    private readonly IViewModelFactory viewModelFactory;

    /// <summary>
    /// Provides the current workspace for the can-execute checks and for SaveAsCommandFile, and
    /// performs Save and add-in command-file execution.
    /// </summary>
    private readonly IWorkspaceService workspaceService;

    /// <summary>
    /// Receives traces of add-in items that could not be turned into buttons.
    /// </summary>
    private readonly IExceptionService exceptionService;

    /// <summary>
    /// Passed to every command made by CreateWrappedCommand.
    /// </summary>
    private readonly ITelemetryLogger telemetryLogger;

    /// <summary>
    /// Kept for publishing from OnApplicationMenuOpened; the subscriptions are made on the
    /// constructor parameter directly.
    /// </summary>
    private readonly IEventAggregator eventAggregator;

    /// <summary>
    /// Assembly searched by every IconProvider lookup in this class except the show/hide icons.
    /// </summary>
    private readonly Assembly assembly;

    /// <summary>
    /// Set once in the constructor and never replaced, so all contextual-tab updates run on the
    /// constructing thread's context.
    /// </summary>
    private readonly SynchronizationContext synchronizationContext;

    /// <summary>
    /// Replaced on each CreateAddInsTab call and read only inside that method, so the previous
    /// instance is simply dropped.
    /// </summary>
    private AddInManager addInManager;

    /// <summary>
    /// Content of the backstage Recent tab, replaced on every rebuild.
    /// </summary>
    private RecentWorkspacesViewModel recentWorkspacesViewModel;

    /// <summary>
    /// Created once in the constructor; the private setter keeps outside code from swapping it, and
    /// each Refresh reuses this same instance by calling Localize on it.
    /// </summary>
    public RibbonLocalizer Localizer { get; private set; }

    /// <summary>
    /// Takes sixteen services. The localization service is the only one not kept in a field: it
    /// goes to the base class and to the RibbonLocalizer.
    /// </summary>
    public RibbonViewModel(
      ILocalizationService localizationService,
      IViewManager viewManager,
      IViewModelFactory viewModelFactory,
      IWorkspaceService workspaceService,
      IPresentationWorkspaceService presentationWorkspaceService,
      IApplicationService applicationService,
      IApplicationConstants applicationConstants,
      IPreferencesService preferencesService,
      IDialogService dialogService,
      IMessageBoxService messageBoxService,
      IPresentationPreferences presentationPreferences,
      IProcessService processService,
      IHelpService helpService,
      IEventAggregator eventAggregator,
      IExceptionService exceptionService,
      ITelemetryLogger telemetryLogger)
      : base(localizationService)
    {
      // GetType() returns the runtime type, so for a subclass the icons come from the subclass's
      // assembly, not this one.
      this.assembly = this.GetType().Assembly;
      
      // All services are stored before Refresh runs below, because the build methods read
      // preferencesService, viewModelFactory, workspaceService and others during the first build.
      this.viewManager = viewManager;
      this.viewModelFactory = viewModelFactory;
      this.workspaceService = workspaceService;
      this.presentationWorkspaceService = presentationWorkspaceService;
      this.applicationService = applicationService;
      this.applicationConstants = applicationConstants;
      this.preferencesService = preferencesService;
      this.dialogService = dialogService;
      this.messageBoxService = messageBoxService;
      this.presentationPreferences = presentationPreferences;
      this.processService = processService;
      this.helpService = helpService;
      this.exceptionService = exceptionService;
      this.telemetryLogger = telemetryLogger;
      // Captured here because HandleActiveViewChanged later posts tab updates to this context.
      this.synchronizationContext = SynchronizationContext.Current;
      // The field is set even when the value is null; the check further down tests the parameter
      // and only skips the subscriptions.
      this.eventAggregator = eventAggregator;
      
      // The Localizer must exist before Refresh runs, because Refresh calls Localizer.Localize.
      this.Localizer = new RibbonLocalizer(localizationService);
      // The ribbon is built before any subscription exists. A PreferencesChangedMessage cannot
      // trigger a rebuild while the first build is still in progress.
      this.Refresh();

      // Without an aggregator the ribbon still builds, but it never reacts to preference,
      // active-view or workspace changes, and the application menu is not closed on request.
      if (eventAggregator == null)
      {
        // No subscription is made at all in this case, so there is never a partial set.
        return;
      }

      // Lets any publisher close the backstage; the handler does not read the message content.
      eventAggregator.Subscribe<RequestCloseApplicationMenuMessage>(this.HandleRequestCloseApplicationMenu);
      // Preference changes rebuild synchronously on the publisher's thread; nothing is posted to
      // the captured context for this message.
      eventAggregator.Subscribe<PreferencesChangedMessage>(this.HandlePreferencesChanged);
      // This is the only message that is posted to the captured synchronization context before it
      // changes ribbon state.
      eventAggregator.Subscribe<ActiveViewChangedMessage>(this.HandleActiveViewChanged);
      // Only the Closed action has an effect; see HandleWorkspaceChanged.
      eventAggregator.Subscribe<WorkspaceChangedMessage>(this.HandleWorkspaceChanged);
    }

    /// <summary>
    /// Rebuilds everything from scratch and is called again on every preferences change. All four
    /// collections are cleared first, so repeated calls do not duplicate items. Tab order is Home,
    /// add-in tabs, then Help. The contextual tab groups are not touched here.
    /// </summary>
    public void Refresh()
    {
      // Clearing Backstage.Items also removes the Recent tab, whose content view model is closed
      // right after these clears.
      this.Backstage.Items.Clear();
      // Tabs.Clear drops Home, all add-in tabs and Help together; the contextual groups live in
      // the separate ContextualTabGroups collection.
      this.Tabs.Clear();
      this.TabPanelItems.Clear();
      this.QuickAccessToolBarCommonItems.Clear();

      // Closes the recent-workspaces view model from the previous build before InitializeBackstage
      // replaces it. On the first call the field is still null, so nothing happens.
      this.recentWorkspacesViewModel?.OnClosed();
      // Runs before the build steps, which all read their labels through GetLocalizedString.
      this.Localizer.Localize();
      this.InitializeBackstage();
      // Home must be the first entry in Tabs, because CreateContextualTabs falls back to
      // Tabs.FirstOrDefault when the active view supplies no tab.
      this.CreateHomeTab();
      // Add-in folders are read from preferences again here, so a changed folder list takes effect
      // on this rebuild.
      this.CreateAddInsTab();
      this.CreateHelpTab();
      // The tab panel and quick access collections do not depend on Tabs; each is refilled from
      // empty because of the clears above.
      this.InitializeTabPanelItems();
      this.InitializeQuickAccessToolBar();
    }

    /// <summary>
    /// Forwards the bool it receives unchanged inside a visualization-view message, so subscribers
    /// get true or false exactly as passed here.
    /// </summary>
    protected override void OnApplicationMenuOpened(bool value)
    {
      this.eventAggregator.Publish(new OBBEBEX.Sigma.ConceptCore.ViewSettings.ShowVisualizationViewMessage(value));
    }

    #region Implementation

    /// <summary>
    /// Enabled through HasWorkspaceOpened; the archiving itself is done entirely by the
    /// presentation workspace service.
    /// </summary>
    private void ArchiveWorkspace()
    {
      this.presentationWorkspaceService.ArchiveWorkspace();
    }

    /// <summary>
    /// Runs from the backstage Read Script button and passes no path, whereas add-in buttons pass
    /// an explicit path to workspaceService.ExecuteCommandFile.
    /// </summary>
    private void ReadJsCommandFile()
    {
      this.presentationWorkspaceService.ExecuteCommandFile();
    }

    /// <summary>
    /// Serves as the add-in button's can-execute check. File.Exists returns false for a null path,
    /// so an item without a command file gives a disabled button, and a file deleted after the
    /// build disables its button at the next check.
    /// </summary>
    private bool CanExecuteAddIn(string commandFilePath)
    {
      return File.Exists(commandFilePath);
    }

    /// <summary>
    /// Returns false when no workspace is open as well as when the workspace has no changes.
    /// </summary>
    private bool CanSave()
    {
      // The workspace is looked up on every check instead of being cached, so the answer follows
      // open, close and edits.
      IWorkspace currentWorkspace = this.workspaceService.GetCurrentWorkspace();
      return currentWorkspace != null && currentWorkspace.IsModified;
    }

    /// <summary>
    /// The status list button stays disabled while StatusListUri is null or empty.
    /// </summary>
    private bool CanShowStatusList()
    {
      // Whitespace-only text counts as set here, while the add-in folder preferences are tested
      // with IsNullOrWhiteSpace.
      return !string.IsNullOrEmpty(this.presentationPreferences.StatusListUri);
    }

    /// <summary>
    /// Closing is left to CloseWithPrompt; the contextual tabs are cleared separately, when a
    /// WorkspaceChangedMessage with the Closed action reaches HandleWorkspaceChanged.
    /// </summary>
    private void CloseWorkspace()
    {
      this.presentationWorkspaceService.CloseWithPrompt();
    }

    /// <summary>
    /// Builds one ribbon tab per add-in file found in the configured folders. Each menu of a file
    /// becomes a group, and each item that is not a separator becomes a button whose command runs
    /// the item's command file. Items are built one at a time inside a try block, so a broken item
    /// is traced and skipped without losing the rest of its tab.
    /// </summary>
    private void CreateAddInsTab()
    {
      var addInDirectories = new List<string>();
      // A null, empty or blank value adds no shared folders.
      var directoriesPaths = this.preferencesService.Get<string>(PreferenceKeys.SharedAddInsFolder);
      // GetUserFolder receives the preference key, the application's user folder and the subfolder
      // name; how it combines them is decided by the preferences service.
      var userDirectoryPath = this.preferencesService.GetUserFolder(PreferenceKeys.UserAddInsFolder, this.applicationConstants.UserFolder, "AddIns");
      
      if (!string.IsNullOrWhiteSpace(directoriesPaths))
      {
        // Both preferences are semicolon-separated lists. Directories from AddInsDirectories are
        // added before the user folder, so their add-ins come first in the tab order. Segments are
        // passed on as they are, including empty or duplicate entries.
        addInDirectories.AddRange(directoriesPaths.Split(';'));
      }

      // The user folder value is split on ';' as well, so it can name several folders.
      if (!string.IsNullOrWhiteSpace(userDirectoryPath))
      {
        addInDirectories.AddRange(userDirectoryPath.Split(';'));
      }

      // A new manager is built on every Refresh, so add-ins reflect the current preference values.
      // Tabs from the previous manager were already removed by the Tabs.Clear in Refresh.
      this.addInManager = new AddInManager();
      foreach (var addInDirectory in addInDirectories)
      {
        // Add runs outside any try block, so an exception here leaves CreateAddInsTab and ends the
        // Refresh before the Help tab and the toolbars are built.
        this.addInManager.Add(addInDirectory);
      }

      // Tabs follow the order in which addInManager.AddIns lists the files.
      foreach (var addInsFile in this.addInManager.AddIns)
      {
        // Example: for an add-in file at C:\AddIns\Tools\file, rootDirectory is C:\AddIns\Tools.
        var rootDirectory = Path.GetDirectoryName(addInsFile.FilePath);
        // Each add-in file gets its own tab. All of these tabs share the name "AddInsTab", the
        // same localized label and key tip "A", so they can only be told apart by position.
        var tab = new TabViewModel("AddInsTab")
        {
          Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.AddIns),
          KeyTipAccessText = "A"
        };

        // The menu header serves as both the group's name and its label, so two menus with the
        // same header give two groups with the same name.
        foreach (var menu in addInsFile.Menus)
        {
          var group = new GroupViewModel(menu.Header)
          {
            Label = menu.Header
          };

          // The group is attached before its items are built, so a menu made only of separators
          // still shows as an empty group.
          tab.Groups.Add(group);
          
          // Buttons keep the item order of the menu, leaving out separators and failed items.
          foreach (var item in menu.Items)
          {
            try
            {
              // Separators produce no control; the continue goes straight to the next item.
              if (item is Separator)
              {
                continue;
              }

              // Icon and command paths are resolved relative to the add-in file's own directory.
              // If the add-in gives an absolute path, Path.Combine returns that path unchanged.
              var iconPath = string.IsNullOrWhiteSpace(item.Icon) ? null : Path.Combine(rootDirectory, item.Icon);
              // Example: rootDirectory C:\AddIns\Tools with CommandFile run\go gives
              // C:\AddIns\Tools\run\go, while a blank CommandFile leaves cmd null.
              var cmd = string.IsNullOrWhiteSpace(item.CommandFile) ? null : Path.Combine(rootDirectory, item.CommandFile);
              // The TryParse results are ignored on purpose. A missing or unknown name leaves the
              // default value (Key.None or ModifierKeys.None), which means no gesture, instead of
              // failing the item. Matching is case-insensitive, so "f5" and "F5" parse alike.
              Enum.TryParse(item.Key, true, out Key key);
              Enum.TryParse(item.Modifiers, true, out ModifierKeys modifier);

              // A shortcut key is accepted only together with a modifier. For example, Key "F5"
              // with empty Modifiers turns into Key.None, so the add-in item gets no gesture.
              // Unknown modifier text parses to ModifierKeys.None, so it drops the key in the same
              // way.
              if (modifier == ModifierKeys.None && key != Key.None)
              {
                key = Key.None;
              }

              // If KeyGesture does not accept the key and modifier pair, its exception is caught
              // below and only this item is dropped.
              var keyGesture = new KeyGesture(key, modifier);
              // The item header is both the button's name and its label. DisplayString comes from
              // the same gesture object, so the shown shortcut always matches the parsed gesture.
              var button = new ButtonViewModel(item.Header)
              {
                Label = item.Header,
                Command = new DelegateCommand(() => this.ExecuteAddIn(cmd), () => this.CanExecuteAddIn(cmd)),
                ImageSourceSmall = iconPath == null ? null : new BitmapImage(new Uri(iconPath)),
                InputGesture = keyGesture,
                InputGestureText = keyGesture.DisplayString
              };

              // Only items that passed every step above reach the group.
              group.Items.Add(button);
            }
            catch (Exception x) // ignore invalid add-in item
            {
              // The failure is traced and the loop moves on to the next item; the user sees no
              // message.
              this.exceptionService.Trace(x);
            }
          }
        }

        // A tab is added only if the add-in declared at least one menu. A menu whose items all
        // failed still counts, so its tab appears with an empty group.
        if (tab.Groups.Any())
        {
          this.Tabs.Add(tab);
        }
      }
    }

    /// <summary>
    /// Builds the Help tab with one group of eight buttons. None of them uses CreateWrappedCommand,
    /// so clicking them records no telemetry event through this class.
    /// </summary>
    private void CreateHelpTab()
    {
      // The Help tab uses key tip "H", the same as the Home tab.
      TabViewModel tab = new TabViewModel(nameof(RibbonViewModel.LocalizationKeys.HelpTab))
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.HelpTab),
        KeyTipAccessText = "H"
      };

      this.Tabs.Add(tab);

      // The name comes from nameof, so it equals the enum member name HelpGroup.
      GroupViewModel group = new GroupViewModel(nameof(RibbonViewModel.LocalizationKeys.HelpGroup))
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.HelpGroup)
      };

      tab.Groups.Add(group);

      ButtonViewModel helpTopicsButton = new ButtonViewModel("HelpTopicsButton")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.HelpTopics),
        Command = new DelegateCommand(this.ShowHelpTopics),
        ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.HelpTopicsScreenTipHeader),
        ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.HelpTopicsScreenTipDescription),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "HelpTopics16"),
        ImageSourceLarge = IconProvider.GetIcon(this.assembly, "HelpTopics32"),
        InputGesture = new KeyGesture(Key.F1),
        InputGestureText = "F1"
      };

      group.Items.Add(helpTopicsButton);

      // No input gesture is set, so this document opens only by click.
      ButtonViewModel jsCommandDocumentButton = new ButtonViewModel("JsCommandDocumentButton")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.JsCommandDocument),
        Command = new DelegateCommand(this.ShowJsCommandDocument),
        ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.JsCommandDocumentScreenTipHeader),
        ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.JsCommandDocumentScreenTipDescription),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "CompiledHelpFile16"),
        ImageSourceLarge = IconProvider.GetIcon(this.assembly, "CompiledHelpFile32")
      };

      group.Items.Add(jsCommandDocumentButton);

      // Shift+F1 is a real InputGesture here, not just displayed text.
      ButtonViewModel userManualButton = new ButtonViewModel("UserManualButton")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.UserManual),
        Command = new DelegateCommand(this.ShowUserManual),
        ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.UserManualScreenTipHeader),
        ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.UserManualScreenTipDescription),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "UserManual16"),
        ImageSourceLarge = IconProvider.GetIcon(this.assembly, "UserManual32"),
        InputGesture = new KeyGesture(Key.F1, ModifierKeys.Shift),
        InputGestureText = "Shift+F1"
      };

      group.Items.Add(userManualButton);

      // This is the only Help group button with a can-execute check, so it alone can appear
      // disabled.
      ButtonViewModel statusListButton = new ButtonViewModel("StatusListButton")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.StatusList),
        Command = new DelegateCommand(this.ShowStatusList, this.CanShowStatusList),
        ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.StatusListScreenTipHeader),
        ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.StatusListScreenTipDescription),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "StatusList16"),
        ImageSourceLarge = IconProvider.GetIcon(this.assembly, "StatusList32")
      };

      group.Items.Add(statusListButton);

      // The portal address is a fixed value from applicationConstants, while the home page button
      // below reads a preference.
      ButtonViewModel customerPortalButton = new ButtonViewModel("CustomerPortalButton")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.CustomerPortal),
        Command = new DelegateCommand(this.ShowCustomerPortal),
        ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.CustomerPortalScreenTipHeader),
        ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.CustomerPortalScreenTipDescription),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "CustomerPortal16"),
        ImageSourceLarge = IconProvider.GetIcon(this.assembly, "CustomerPortal32")
      };

      group.Items.Add(customerPortalButton);

      ButtonViewModel homePageButton = new ButtonViewModel("HomePageButton")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.HomePage),
        Command = new DelegateCommand(this.ShowHomePage),
        ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.HomePageScreenTipHeader),
        ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.HomePageScreenTipDescription),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "HomePage16"),
        ImageSourceLarge = IconProvider.GetIcon(this.assembly, "HomePage32")
      };

      group.Items.Add(homePageButton);
   
      // Alt+F1 opens the About dialog through dialogService.
      ButtonViewModel aboutButton = new ButtonViewModel("AboutButton")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.About),
        Command = new DelegateCommand(this.ShowAboutDialog),
        ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.AboutScreenTipHeader),
        ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.AboutScreenTipDescription),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "About16"),
        ImageSourceLarge = IconProvider.GetIcon(this.assembly, "About32"),
        InputGesture = new KeyGesture(Key.F1, ModifierKeys.Alt),
        InputGestureText = "Alt+F1"
      };

      group.Items.Add(aboutButton);

      // The lambda adapts the two-argument call to the parameterless action the command takes.
      ButtonViewModel productAnalyticsButton = new ButtonViewModel("ProductAnalyticsButton")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.ProductAnalytics),
        ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.ProductAnalyticsTipHeader),
        ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.ProductAnalyticsTipDescription),
        Command = new DelegateCommand(() =>
        {
          this.applicationConstants.OpenProductAnalyticsDialog(this.dialogService, this.messageBoxService);
        }),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "ProductAnalytics16"),
        ImageSourceLarge = IconProvider.GetIcon(this.assembly, "ProductAnalytics32")
      };

      group.Items.Add(productAnalyticsButton);
    }

    /// <summary>
    /// Builds the Home tab with five groups in this order: Clipboard, Select, Views, Show/Hide and
    /// Window. Because Refresh calls this first after clearing, Home is the first entry of Tabs
    /// after every rebuild.
    /// </summary>
    private void CreateHomeTab()
    {
      TabViewModel tab = new TabViewModel(nameof(RibbonViewModel.LocalizationKeys.HomeTab))
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.HomeTab),
        KeyTipAccessText = "H"
      };

      this.Tabs.Add(tab);

      // This overload takes the name and the label in its constructor; the name comes from nameof,
      // so it is ClipboardGroup.
      GroupViewModel clipboardGroup = new GroupViewModel(nameof(RibbonViewModel.LocalizationKeys.ClipboardGroup), this.GetLocalizedString(RibbonViewModel.LocalizationKeys.ClipboardGroup));
      tab.Groups.Add(clipboardGroup);

      // The clipboard, selection and visibility buttons route to shared commands. Their gesture
      // text is only displayed; no InputGesture is set here, so the key binding must come from the
      // command handlers.
      ButtonViewModel cutButton = new ButtonViewModel("CutButton")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.Cut),
        Command = ApplicationCommands.Cut,
        ImageSourceLarge = IconProvider.GetIcon(this.assembly, "Cut32"),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "Cut16"),
        ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.CutScreenTipHeader),
        ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.CutScreenTipDescription),
        InputGestureText = "Ctrl+X"
      };

      clipboardGroup.Items.Add(cutButton);

      ButtonViewModel copyButton = new ButtonViewModel("CopyButton")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.Copy),
        Command = ApplicationCommands.Copy,
        ImageSourceLarge = IconProvider.GetIcon(this.assembly, "Copy32"),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "Copy16"),
        ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.CopyScreenTipHeader),
        ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.CopyScreenTipDescription),
        InputGestureText = "Ctrl+C"
      };

      clipboardGroup.Items.Add(copyButton);

      ButtonViewModel pasteButton = new ButtonViewModel("PasteButton")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.Paste),
        Command = ApplicationCommands.Paste,
        ImageSourceLarge = IconProvider.GetIcon(this.assembly, "Paste32"),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "Paste16"),
        ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.PasteScreenTipHeader),
        ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.PasteScreenTipDescription),
        InputGestureText = "Ctrl+V"
      };

      clipboardGroup.Items.Add(pasteButton);

      // Delete's gesture text is the bare key name, with no modifier.
      ButtonViewModel deleteButton = new ButtonViewModel("DeleteButton")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.Delete),
        Command = ApplicationCommands.Delete,
        ImageSourceLarge = IconProvider.GetIcon(this.assembly, "Delete32"),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "Delete16"),
        ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.DeleteScreenTipHeader),
        ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.DeleteScreenTipDescription),
        InputGestureText = "Delete"
      };

      clipboardGroup.Items.Add(deleteButton);

      GroupViewModel selectGroup = new GroupViewModel(nameof(RibbonViewModel.LocalizationKeys.SelectGroup), this.GetLocalizedString(RibbonViewModel.LocalizationKeys.SelectGroup));
      tab.Groups.Add(selectGroup);

      ButtonViewModel selectAllButton = new ButtonViewModel("SelectAllButton")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.SelectAll),
        ImageSourceLarge = IconProvider.GetIcon(this.assembly, "SelectAll32"),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "SelectAll16"),
        Command = SelectionCommands.SelectAll,
        ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.SelectAllScreenTipHeader),
        ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.SelectAllScreenTipDescription),
        InputGestureText = "Ctrl+A"
      };

      selectGroup.Items.Add(selectAllButton);

      ButtonViewModel selectNoneButton = new ButtonViewModel("SelectNoneButton")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.SelectNone),
        Command = SelectionCommands.SelectNone,
        ImageSourceLarge = IconProvider.GetIcon(this.assembly, "SelectNone32"),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "SelectNone16"),
        ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.SelectNoneScreenTipHeader),
        ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.SelectNoneScreenTipDescription),
        InputGestureText = "Ctrl+D"
      };

      selectGroup.Items.Add(selectNoneButton);

      ButtonViewModel selectComplementButton = new ButtonViewModel("SelectComplementButton")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.SelectComplement),
        Command = SelectionCommands.SelectComplement,
        ImageSourceLarge = IconProvider.GetIcon(this.assembly, "SelectComplement32"),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "SelectComplement16"),
        ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.SelectComplementScreenTipHeader),
        ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.SelectComplementScreenTipDescription),
        InputGestureText = "Ctrl+Q"
      };

      selectGroup.Items.Add(selectComplementButton);

      // The tool-window buttons are gathered in a list and copied into the Views popup below,
      // which keeps this order.
      var viewItems = new List<ButtonViewModel>();

      // Each view button opens its tool through viewManager.ShowTool and, unlike the clipboard
      // buttons, sets a real Ctrl+Alt gesture. These are plain DelegateCommands without telemetry.
      viewItems.Add(new ButtonViewModel("BrowserViewMenu")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.BrowserView),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "BrowserView"),
        Command = new DelegateCommand(() => this.viewManager.ShowTool<BrowserViewModel>()),
        InputGesture = new KeyGesture(Key.W, ModifierKeys.Alt | ModifierKeys.Control),
        InputGestureText = "Ctrl+Alt+W"
      });

      viewItems.Add(new ButtonViewModel("PropertiesViewMenu")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.PropertiesView),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "PropertiesView"),
        Command = new DelegateCommand(() => this.viewManager.ShowTool<PropertiesViewModel>()),
        InputGesture = new KeyGesture(Key.P, ModifierKeys.Alt | ModifierKeys.Control),
        InputGestureText = "Ctrl+Alt+P"
      });

      viewItems.Add(new ButtonViewModel("ResultsViewMenu")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.ResultsView),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "ResultsView"),
        Command = new DelegateCommand(() => this.viewManager.ShowTool<ResultsViewModel>()),
        InputGesture = new KeyGesture(Key.R, ModifierKeys.Alt | ModifierKeys.Control),
        InputGestureText = "Ctrl+Alt+R"
      });

      viewItems.Add(new ButtonViewModel("DescriptionViewMenu")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.DescriptionView),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "DescriptionView"),
        Command = new DelegateCommand(() => this.viewManager.ShowTool<DescriptionViewModel>()),
        InputGesture = new KeyGesture(Key.D, ModifierKeys.Alt | ModifierKeys.Control),
        InputGestureText = "Ctrl+Alt+D"
      });

      viewItems.Add(new ButtonViewModel("CommandViewMenu")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.CommandView),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "CommandView"),
        Command = new DelegateCommand(() => this.viewManager.ShowTool<CommandViewModel>()),
        InputGesture = new KeyGesture(Key.C, ModifierKeys.Alt | ModifierKeys.Control),
        InputGestureText = "Ctrl+Alt+C"
      });

      viewItems.Add(new ButtonViewModel("OutputViewMenu")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.OutputView),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "OutputView"),
        Command = new DelegateCommand(() => this.viewManager.ShowTool<OutputViewModel>()),
        InputGesture = new KeyGesture(Key.O, ModifierKeys.Alt | ModifierKeys.Control),
        InputGestureText = "Ctrl+Alt+O"
      });

      viewItems.Add(new ButtonViewModel("StatusViewMenu")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.StatusView),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "StatusView"),
        Command = new DelegateCommand(() => this.viewManager.ShowTool<StatusViewModel>()),
        InputGesture = new KeyGesture(Key.E, ModifierKeys.Alt | ModifierKeys.Control),
        InputGestureText = "Ctrl+Alt+E"
      });

      // This entry's name is ActivityMonitorViewModel rather than a name ending in ViewMenu like
      // the others, so any lookup by name must use it as written.
      viewItems.Add(new ButtonViewModel("ActivityMonitorViewModel")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.ActivityMonitorView),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "ActivityMonitorView"),
        Command = new DelegateCommand(() => this.viewManager.ShowTool<ActivityMonitorViewModel>()),
        InputGesture = new KeyGesture(Key.A, ModifierKeys.Alt | ModifierKeys.Control),
        InputGestureText = "Ctrl+Alt+A"
      });

      // The group's name is the literal ViewsGroup, while its label key is ViewGroup.
      GroupViewModel viewsGroup = new GroupViewModel("ViewsGroup", this.GetLocalizedString(RibbonViewModel.LocalizationKeys.ViewGroup));
      tab.Groups.Add(viewsGroup);

      // No Command is set on the popup button; it only carries the view items added next.
      PopupButtonViewModel viewsPopupButton = new PopupButtonViewModel("ViewsPopupButton")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.Views),
        ImageSourceLarge = IconProvider.GetIcon(this.assembly, "Views32"),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "Views16"),
        ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.ViewsScreenTipDescription),
        ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.ViewsScreenTipHeader)
      };

      foreach (var viewItem in viewItems) viewsPopupButton.Items.Add(viewItem);

      viewsGroup.Items.Add(viewsPopupButton);

      // Scale reset sits in the Views group, whereas layout reset is in the Window group.
      ButtonViewModel resetWindowScaleButton = new ButtonViewModel("ResetWindowScaleButton")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.ResetWindowScale),
        Command = WindowCommands.ResetWindowScale,
        ImageSourceLarge = IconProvider.GetIcon(this.assembly, "ResetWindowScale32"),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "ResetWindowScale16"),
        ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.ResetWindowScaleScreenTipHeader),
        ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.ResetWindowScaleScreenTipDescription)
      };

      viewsGroup.Items.Add(resetWindowScaleButton);

      GroupViewModel showHideGroup = new GroupViewModel(nameof(RibbonViewModel.LocalizationKeys.ShowHideGroup), this.GetLocalizedString(RibbonViewModel.LocalizationKeys.ShowHideGroup));
      tab.Groups.Add(showHideGroup);
      // The show/hide icons are loaded from the assembly that defines VisibilityCommands, not from
      // this one.
      Assembly visibilityCommandsAssembly = typeof(VisibilityCommands).Assembly;

      // All six show/hide buttons set only a small image and only gesture text; the
      // VisibilityCommands they route to decide the behavior.
      ButtonViewModel showAllButton = new ButtonViewModel("ShowAllButton")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.ShowAll),
        Command = VisibilityCommands.ShowAll,
        ImageSourceSmall = IconProvider.GetIcon(visibilityCommandsAssembly, "ShowAll"),
        ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.ShowAllScreenTipHeader),
        ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.ShowAllScreenTipDescription),
        InputGestureText = "Alt+A"
      };

      showHideGroup.Items.Add(showAllButton);

      ButtonViewModel hideAllButton = new ButtonViewModel("HideAllButton")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.HideAll),
        Command = VisibilityCommands.HideAll,
        ImageSourceSmall = IconProvider.GetIcon(visibilityCommandsAssembly, "HideAll"),
        ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.HideAllScreenTipHeader),
        ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.HideAllScreenTipDescription),
        InputGestureText = "Alt+D"
      };

      showHideGroup.Items.Add(hideAllButton);

      ButtonViewModel showComplementButton = new ButtonViewModel("ShowComplementButton")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.ShowComplement),
        Command = VisibilityCommands.ShowComplement,
        ImageSourceSmall = IconProvider.GetIcon(visibilityCommandsAssembly, "ShowComplement"),
        ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.ShowComplementScreenTipHeader),
        ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.ShowComplementScreenTipDescription),
        InputGestureText = "Alt+Q"
      };

      showHideGroup.Items.Add(showComplementButton);

      ButtonViewModel showSelectionOnlyButton = new ButtonViewModel("ShowSelectionOnlyButton")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.ShowSelectionOnly),
        Command = VisibilityCommands.ShowSelectionOnly,
        ImageSourceSmall = IconProvider.GetIcon(visibilityCommandsAssembly, "ShowSelectionOnly"),
        ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.ShowSelectionOnlyScreenTipHeader),
        ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.ShowSelectionOnlyScreenTipDescription),
        InputGestureText = "Alt+S"
      };

      showHideGroup.Items.Add(showSelectionOnlyButton);

      ButtonViewModel showSelectionButton = new ButtonViewModel("ShowSelectionButton")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.ShowSelection),
        Command = VisibilityCommands.ShowSelection,
        ImageSourceSmall = IconProvider.GetIcon(visibilityCommandsAssembly, "ShowSelection"),
        ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.ShowSelectionScreenTipHeader),
        ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.ShowSelectionScreenTipDescription),
        InputGestureText = "Alt+Add"
      };

      // Add is the WPF key name for the numeric keypad plus key.
      showHideGroup.Items.Add(showSelectionButton);

      ButtonViewModel hideSelectionButton = new ButtonViewModel("HideSelectionButton")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.HideSelection),
        Command = VisibilityCommands.HideSelection,
        ImageSourceSmall = IconProvider.GetIcon(visibilityCommandsAssembly, "HideSelection"),
        ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.HideSelectionScreenTipHeader),
        ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.HideSelectionScreenTipDescription),
        InputGestureText = "Alt+Substract"
      };

      showHideGroup.Items.Add(hideSelectionButton);

      // The Window group holds close-all and layout reset, both routed to shared WindowCommands.
      GroupViewModel windowGroup = new GroupViewModel(nameof(RibbonViewModel.LocalizationKeys.WindowGroup), this.GetLocalizedString(RibbonViewModel.LocalizationKeys.WindowGroup));
      tab.Groups.Add(windowGroup);

      ButtonViewModel closeAllButton = new ButtonViewModel("CloseAllButton")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.CloseAllWindows),
        Command = WindowCommands.CloseAll,
        ImageSourceLarge = IconProvider.GetIcon(this.assembly, "CloseAllWindows32"),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "CloseAllWindows16"),
        ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.CloseAllWindowsScreenTipHeader),
        ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.CloseAllWindowsScreenTipDescription)
      };

      windowGroup.Items.Add(closeAllButton);

      ButtonViewModel resetWindowLayoutButton = new ButtonViewModel("ResetWindowLayoutButton")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.ResetWindowLayout),
        Command = WindowCommands.ResetWindowLayout,
        ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.ResetWindowLayoutScreenTipHeader),
        ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.ResetWindowLayoutScreenTipDescription),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "ResetWindowLayout16"),
        ImageSourceLarge = IconProvider.GetIcon(this.assembly, "ResetWindowLayout32")
      };

      windowGroup.Items.Add(resetWindowLayoutButton);
    }

    /// <summary>
    /// Called by add-in button lambdas with the path resolved against the add-in folder. It runs
    /// through workspaceService with an explicit path, unlike ReadJsCommandFile.
    /// </summary>
    private void ExecuteAddIn(string cmdFilePath)
    {
      this.workspaceService.ExecuteCommandFile(cmdFilePath);
    }

    /// <summary>
    /// Exit code 0 is passed to the application service.
    /// </summary>
    private void Exit()
    {
      this.applicationService.RequestExit(0);
    }

    /// <summary>
    /// Unlike CanSave, it ignores IsModified, so the commands it guards stay enabled for an
    /// unchanged workspace.
    /// </summary>
    private bool HasWorkspaceOpened()
    {
      return this.workspaceService.GetCurrentWorkspace() != null;
    }

    /// <summary>
    /// Adds the backstage entries in display order: New, Open, an optional Import, Save, Export as
    /// template, Archive, Read script, Save as command file, Close, the Recent tab, Options and
    /// Exit. Every button command here comes from CreateWrappedCommand.
    /// </summary>
    private void InitializeBackstage()
    {
      // A new instance is created on every rebuild. Refresh closes the previous one before calling
      // this method.
      recentWorkspacesViewModel = this.viewModelFactory.CreateViewModel<RecentWorkspacesViewModel>();

      ButtonViewModel newButton = new ButtonViewModel("NewButton")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.New),
        Command = this.CreateWrappedCommand(this.NewWorkspace),
        ImageSourceLarge = IconProvider.GetIcon(this.assembly, "NewWorkspace32"),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "NewWorkspace16"),
        ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.NewScreenTipHeader),
        ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.NewScreenTipDescription),
        InputGesture = new KeyGesture(Key.N, ModifierKeys.Control),
        InputGestureText = "Ctrl+N"
      };

      this.Backstage.Items.Add(newButton);

      ButtonViewModel openButton = new ButtonViewModel("OpenButton")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.Open),
        Command = this.CreateWrappedCommand(this.OpenWorkspace),
        ImageSourceLarge = IconProvider.GetIcon(this.assembly, "OpenWorkspace32"),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "OpenWorkspace16"),
        ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.OpenScreenTipHeader),
        ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.OpenScreenTipDescription),
        InputGesture = new KeyGesture(Key.O, ModifierKeys.Control),
        InputGestureText = "Ctrl+O"
      };

      this.Backstage.Items.Add(openButton);

      // CanImport is asked only while the backstage is being built, so the Import button appears
      // or disappears only on the next Refresh.
      if (this.CanImport())
      {
        ButtonViewModel importButton = new ButtonViewModel("ImportButton")
        {
          Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.Import),
          Command = this.CreateWrappedCommand(this.Import),
          ImageSourceLarge = IconProvider.GetIcon(this.assembly, "Import32"),
          ImageSourceSmall = IconProvider.GetIcon(this.assembly, "Import16"),
          ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.ImportScreenTipHeader),
          ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.ImportScreenTipDescription),
          InputGesture = new KeyGesture(Key.I, ModifierKeys.Control),
          InputGestureText = "Ctrl+I"
        };

        this.Backstage.Items.Add(importButton);
      }

      // Enabled only while a workspace is open and has unsaved changes; see CanSave.
      ButtonViewModel saveButton = new ButtonViewModel("SaveButtonInFile")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.Save),
        Command = this.CreateWrappedCommand(this.Save, this.CanSave),
        ImageSourceLarge = IconProvider.GetIcon(this.assembly, "Save32"),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "Save16"),
        ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.SaveScreenTipHeader),
        ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.SaveScreenTipDescription),
        InputGesture = new KeyGesture(Key.S, ModifierKeys.Control),
        InputGestureText = "Ctrl+S"
      };

      this.Backstage.Items.Add(saveButton);

      // Export, archive, script, command-file and close commands all require an open workspace;
      // the other backstage commands do not.
      ButtonViewModel exportAsTemplateButton = new ButtonViewModel("ExportAsTemplateButton")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.ExportAsTemplate),
        Command = this.CreateWrappedCommand(this.SaveAsTemplate, this.HasWorkspaceOpened),
        ImageSourceLarge = IconProvider.GetIcon(this.assembly, "ExportAsTemplate32"),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "ExportAsTemplate16"),
        ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.ExportAsTemplateScreenTipHeader),
        ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.ExportAsTemplateScreenTipDescription),
        InputGesture = new KeyGesture(Key.T, ModifierKeys.Control | ModifierKeys.Shift),
        InputGestureText = "Ctrl+Shift+T"
      };

      this.Backstage.Items.Add(exportAsTemplateButton);

      ButtonViewModel archiveButton = new ButtonViewModel("ArchiveButton")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.Archive),
        Command = this.CreateWrappedCommand(this.ArchiveWorkspace, this.HasWorkspaceOpened),
        ImageSourceLarge = IconProvider.GetIcon(this.assembly, "Archive32"),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "Archive16"),
        ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.ArchiveScreenTipHeader),
        ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.ArchiveScreenTipDescription),
        InputGesture = new KeyGesture(Key.A, ModifierKeys.Control | ModifierKeys.Shift),
        InputGestureText = "Ctrl+Shift+A"
      };

      this.Backstage.Items.Add(archiveButton);

      ButtonViewModel executeScriptFileButton = new ButtonViewModel("ReadScriptButton")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.ReadScript),
        Command = this.CreateWrappedCommand(this.ReadJsCommandFile, this.HasWorkspaceOpened),
        ImageSourceLarge = IconProvider.GetIcon(this.assembly, "ExecuteScriptFile32"),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "ExecuteScriptFile16"),
        ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.ReadScriptScreenTipHeader),
        ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.ReadScriptScreenTipDescription),
        InputGesture = new KeyGesture(Key.R, ModifierKeys.Control | ModifierKeys.Shift),
        InputGestureText = "Ctrl+Shift+R"
      };

      this.Backstage.Items.Add(executeScriptFileButton);

      ButtonViewModel saveAsCommandFileButton = new ButtonViewModel("SaveAsCommandFileButton")
      { 
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.SaveAsCommandFile),
        Command = this.CreateWrappedCommand(this.SaveAsCommandFile, this.HasWorkspaceOpened),
        ImageSourceLarge = IconProvider.GetIcon(this.assembly, "SaveAsScript32"),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "SaveAsScript16"),
        ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.SaveAsCommandFileScreenTipHeader),
        ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.SaveAsCommandFileScreenTipDescription),
        InputGesture = new KeyGesture(Key.S, ModifierKeys.Control | ModifierKeys.Shift),
        InputGestureText = "Ctrl+Shift+S"
      };

      this.Backstage.Items.Add(saveAsCommandFileButton);

      ButtonViewModel closeButton = new ButtonViewModel("CloseButton")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.Close),
        Command = this.CreateWrappedCommand(this.CloseWorkspace, this.HasWorkspaceOpened),
        ImageSourceLarge = IconProvider.GetIcon(this.assembly, "Close32"),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "Close16"),
        ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.CloseScreenTipHeader),
        ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.CloseScreenTipDescription),
        InputGesture = new KeyGesture(Key.C, ModifierKeys.Control | ModifierKeys.Shift),
        InputGestureText = "Ctrl+Shift+C"
      };
      
      this.Backstage.Items.Add(closeButton);

      // A backstage tab rather than a button, so it has a header and content but no command; its
      // content is the view model created at the top of this method.
      BackstageTabViewModel recentBackstageTab = new BackstageTabViewModel("RecentBackstageTab")
      {
        Header = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.Recent),
        ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.RecentScreenTipHeader),
        ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.RecentScreenTipDescription),
        Content = this.recentWorkspacesViewModel
      };

      this.Backstage.Items.Add(recentBackstageTab);
      
      ButtonViewModel optionsButton = new ButtonViewModel("OptionsButton")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.Options),
        Command = this.CreateWrappedCommand(this.ShowOptions),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "Options16"),
        ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.OptionsScreenTipHeader),
        ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.OptionsScreenTipDescription),
        InputGesture = new KeyGesture(Key.F12),
        InputGestureText = "F12"
      };

      this.Backstage.Items.Add(optionsButton);

      ButtonViewModel exitButton = new ButtonViewModel("ExitButton")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.Exit),
        Command = this.CreateWrappedCommand(this.Exit),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "Exit16"),
        ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.ExitScreenTipHeader),
        ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.ExitScreenTipDescription),
        InputGesture = new KeyGesture(Key.F4, ModifierKeys.Alt),
        InputGestureText = "Alt+F4"
      };

      this.Backstage.Items.Add(exitButton);
    }

    /// <summary>
    /// Fills the area beside the tabs with a minimize toggle and a help button.
    /// </summary>
    private void InitializeTabPanelItems()
    {
      // The toggle gets gesture text only; no command or InputGesture is assigned here.
      this.TabPanelItems.Add(new ToggleMinimizationButtonViewModel("ToggleMinimizationButton")
      {
        InputGestureText = "Ctrl+F1"
      });

      // This duplicates the F1 gesture of the Help tab's Help Topics button, and both run
      // ShowHelpTopics.
      var helpButton = new ButtonViewModel("HelpButton")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.HelpTopics),
        Command = new DelegateCommand(this.ShowHelpTopics),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "Help16"),
        InputGesture = new KeyGesture(Key.F1),
        ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.HelpTopicsScreenTipHeader),
        ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.HelpTopicsScreenTipDescription),
        InputGestureText = "F1"
      };

      this.TabPanelItems.Add(helpButton);
    }

    /// <summary>
    /// Builds Save, Undo and Redo and adds them at the end in that order. The Save button passes
    /// RibbonBar explicitly, which is the same default source the backstage Save gets.
    /// </summary>
    private void InitializeQuickAccessToolBar()
    {
      // This is a second Save button, separate from the backstage one, with the same Ctrl+S
      // gesture. Its telemetry is tagged Ribbon | ShortCut, while the backstage button uses
      // Default, so the two entry points are reported differently.
      ButtonViewModel saveButton = new ButtonViewModel("SaveButton")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.Save),
        Command = this.CreateWrappedCommand(this.Save, this.CanSave, TelemetryEventSources.RibbonBar),
        ImageSourceLarge = IconProvider.GetIcon(this.assembly, "Save32"),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "Save16"),
        ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.SaveScreenTipHeader),
        ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.SaveScreenTipDescription),
        InputGesture = new KeyGesture(Key.S, ModifierKeys.Control),
        InputGestureText = "Ctrl+S"
      };

      // Undo and Redo use the shared ApplicationCommands, so the command bindings of the focused
      // element decide whether they are enabled and what they do.
      ButtonViewModel undoButton = new ButtonViewModel("UndoButton")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.Undo),
        Command = ApplicationCommands.Undo,
        ImageSourceLarge = IconProvider.GetIcon(this.assembly, "Undo32"),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "Undo16"),
        ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.UndoScreenTipHeader),
        ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.UndoScreenTipDescription),
        InputGestureText = "Ctrl+Z"
      };

      ButtonViewModel redoButton = new ButtonViewModel("RedoButton")
      {
        Label = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.Redo),
        Command = ApplicationCommands.Redo,
        ImageSourceLarge = IconProvider.GetIcon(this.assembly, "Redo32"),
        ImageSourceSmall = IconProvider.GetIcon(this.assembly, "Redo16"),
        ScreenTipHeader = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.RedoScreenTipHeader),
        ScreenTipDescription = this.GetLocalizedString(RibbonViewModel.LocalizationKeys.RedoScreenTipDescription),
        InputGestureText = "Ctrl+Y"
      };

      this.QuickAccessToolBarCommonItems.Add(saveButton);
      this.QuickAccessToolBarCommonItems.Add(undoButton);
      this.QuickAccessToolBarCommonItems.Add(redoButton);
    }

    /// <summary>
    /// The telemetry event is named after the delegate's method name, for example "Save" or
    /// "ArchiveWorkspace". Renaming one of these private methods therefore changes the event name
    /// that is recorded. Passing a lambda instead would record a generated name.
    /// </summary>
    private ICommand CreateWrappedCommand(Action executeMethod, Func<bool> canExecuteMethod, TelemetryEventSources source = TelemetryEventSources.RibbonBar)
    {
      // Reading executeMethod.Method here means a null delegate throws before any command is made.
      // Both overloads default the source to RibbonBar.
      return new DelegateCommand(executeMethod, canExecuteMethod)
        .WithTelemetry(executeMethod.Method.Name, this.telemetryLogger, source);
    }

    /// <summary>
    /// Overload without a can-execute check, used by New, Open, Import, Options and Exit.
    /// </summary>
    private ICommand CreateWrappedCommand(Action executeMethod, TelemetryEventSources source = TelemetryEventSources.RibbonBar)
    {
      return new DelegateCommand(executeMethod)
        .WithTelemetry(executeMethod.Method.Name, this.telemetryLogger, source);
    }

    /// <summary>
    /// New has no can-execute check; creating the workspace is left to
    /// presentationWorkspaceService.
    /// </summary>
    private void NewWorkspace()
    {
      this.presentationWorkspaceService.Create();
    }

    /// <summary>
    /// Open has no can-execute check, so it is offered even while a workspace is open.
    /// </summary>
    private void OpenWorkspace()
    {
      this.presentationWorkspaceService.Open();
    }

    /// <summary>
    /// Not used as a can-execute delegate; once the Import button exists, its command has no check.
    /// </summary>
    private bool CanImport()
    {
      return this.presentationWorkspaceService.CanImport();
    }

    private void Import()
    {
      this.presentationWorkspaceService.Import();
    }

    /// <summary>
    /// The wait cursor is restored even when Save throws, because the scope is disposed by the
    /// using block.
    /// </summary>
    private void Save()
    {
      using (new WaitCursorScope())
      {
        // Save goes through workspaceService, while the template and command-file variants go
        // through presentationWorkspaceService.
        this.workspaceService.Save();
      }
    }

    /// <summary>
    /// The workspace is fetched again at run time and passed along; HasWorkspaceOpened gates the
    /// button, but its result is not reused here.
    /// </summary>
    private void SaveAsCommandFile()
    {
      this.presentationWorkspaceService.SaveAsCommandFile(this.workspaceService.GetCurrentWorkspace());
    }

    private void SaveAsTemplate()
    {
      this.presentationWorkspaceService.SaveAsTemplate();
    }

    private void ShowAboutDialog()
    {
      this.dialogService.ShowDialog<AboutViewModel>();
    }

    /// <summary>
    /// The path is resolved relative to the executable's parent folder under "Doc". If the file is
    /// missing, the method does nothing and gives no message.
    /// </summary>
    private void ShowJsCommandDocument()
    {
      // Example: executable directory C:\App\bin and JsCommandDocument name.ext give
      // C:\App\bin\..\Doc\name.ext. Path.Combine keeps the "..", and the file system resolves it
      // to C:\App\Doc\name.ext.
      var helpPath = Path.Combine(ApplicationUtilities.GetExecutableDirectory(), "..\\Doc", this.applicationConstants.JsCommandDocument);
      if (File.Exists(helpPath))
      {
        // Started through processService, not helpService, unlike the help topics.
        this.processService.Start(helpPath);
      }
    }

    private void ShowCustomerPortal()
    {
      // The portal address comes from applicationConstants, not from preferences.
      this.processService.OpenBrowser(this.applicationConstants.CustomerPortalUrl);
    }

    /// <summary>
    /// Help topics are expected next to the executable itself, unlike the documents under
    /// "..\\Doc".
    /// </summary>
    private void ShowHelpTopics()
    {
      // Example: executable directory C:\App\bin and HelpTopics name.ext give C:\App\bin\name.ext.
      var helpPath = Path.Combine(ApplicationUtilities.GetExecutableDirectory(), this.applicationConstants.HelpTopics);
      if (File.Exists(helpPath))
      {
        // This is the only call on helpService in the class.
        this.helpService.OpenHelp(helpPath);
      }
    }

    /// <summary>
    /// The preference is read on every click, so a changed home page address applies without a
    /// Refresh.
    /// </summary>
    private void ShowHomePage()
    {
      // Uses the HomepageUri preference, with a built-in address when the preference is not set.
      this.processService.OpenBrowser(this.preferencesService.Get(PreferenceKeys.HomePageUri, "http://www.vendor.example/software"));
    }

    private void ShowOptions()
    {
      // Shown through dialogService; the Options command carries the telemetry name ShowOptions.
      this.dialogService.ShowDialog<OptionsViewModel>();
    }

    private void ShowStatusList()
    {
      // StatusListUri is read at click time, not at the last Refresh.
      this.processService.OpenBrowser(this.presentationPreferences.StatusListUri);
    }

    /// <summary>
    /// The user manual is looked up under "..\\Doc\\UserManual" relative to the executable. Like
    /// the other help actions, it does nothing when the file is absent.
    /// </summary>
    private void ShowUserManual()
    {
      // Example: executable directory C:\App\bin and UserManual name.ext give
      // C:\App\bin\..\Doc\UserManual\name.ext, which resolves to C:\App\Doc\UserManual\name.ext.
      var helpPath = Path.Combine(Path.Combine(ApplicationUtilities.GetExecutableDirectory(), "..\\Doc\\UserManual"), this.applicationConstants.UserManual);
      if (File.Exists(helpPath))
      {
        this.processService.Start(helpPath);
      }
    }

    /// <summary>
    /// The message content is not read; any such message closes the menu.
    /// </summary>
    private void HandleRequestCloseApplicationMenu(RequestCloseApplicationMenuMessage msg)
    {
      // Lets other components close the backstage through the aggregator without holding a
      // reference to the ribbon.
      this.IsApplicationMenuOpen = false;
    }

    /// <summary>
    /// Rebuilds the whole ribbon so that preference-driven content picks up the new values,
    /// including the language, add-in folders and the status list link.
    /// </summary>
    private void HandlePreferencesChanged(PreferencesChangedMessage m)
    {
      // The message is not inspected, so every preferences change rebuilds the whole ribbon,
      // whichever preference changed.
      this.Refresh();
    }

    /// <summary>
    /// Each message posts its own update, and the lambda captures that message, so quick successive
    /// view changes each run UpdateTabs with their own view.
    /// </summary>
    private void HandleActiveViewChanged(ActiveViewChangedMessage msg)
    {
      // Messages may arrive on any thread, so the tab update is posted to the synchronization
      // context captured in the constructor. This only works if the instance is constructed on the
      // UI thread, where SynchronizationContext.Current is set. Posting also defers the update
      // until the current UI work has finished.
      this.synchronizationContext.Post(x => { this.UpdateTabs(msg); }, null);
    }

    /// <summary>
    /// Replaces any contextual group with the one from the active content and selects its first
    /// tab. Otherwise it selects the first regular tab. A null or non-content view only clears the
    /// contextual group.
    /// </summary>
    private void CreateContextualTabs(ContentViewModel activeContent)
    {
      // Clearing first leaves at most one contextual group in place when this method ends.
      this.ContextualTabGroups.Clear();
      // The selection is reset first so that a tab belonging to the removed group is never left
      // selected.
      this.SelectedTab = null;

      // A null activeContent short-circuits to null, so no group is added; the same happens when
      // the content's CreateContextualTabs returns null.
      var tabGroup = activeContent?.CreateContextualTabs();
      if (tabGroup != null)
      {
        this.ContextualTabGroups.Add(tabGroup);
        // Only the first tab of the new group is selected; a group with no tabs leaves SelectedTab
        // null for the fallback below.
        var firstTab = tabGroup.Tabs.FirstOrDefault();
        if (firstTab != null)
        {
          this.SelectedTab = firstTab;
        }
      }

      // This covers three cases: no content, no tab group, or a tab group with no tabs. If Tabs is
      // also empty, SelectedTab stays null.
      if (this.SelectedTab == null)
      {
        this.SelectedTab = this.Tabs.FirstOrDefault();
      }
    }

    /// <summary>
    /// The as-cast maps a null ActivatedView and every other view type to null, which
    /// CreateContextualTabs treats as having no contextual content.
    /// </summary>
    private void UpdateTabs(ActiveViewChangedMessage message)
    {
      this.CreateContextualTabs(message.ActivatedView as ContentViewModel);
    }

    /// <summary>
    /// Runs directly on the publishing thread, unlike HandleActiveViewChanged, which posts to the
    /// synchronization context.
    /// </summary>
    private void HandleWorkspaceChanged(WorkspaceChangedMessage msg)
    {
      // Only a workspace close clears the contextual tabs. The selected tab is left as it is here.
      if (msg.Action == WorkspaceChangeAction.Closed)
      {
        this.ContextualTabGroups.Clear();
      }
    }

    #endregion

    #region IRibbonManager

    /// <summary>
    /// These explicit implementations expose the inherited ribbon state to IRibbonManager consumers
    /// without adding new members to the class.
    /// </summary>
    ObservableCollection<TabViewModel> IRibbonManager.Tabs => this.Tabs;

    /// <summary>
    /// Returns the inherited collection itself, so items added through the interface are wiped by
    /// the next Refresh.
    /// </summary>
    ObservableCollection<ControlViewModel> IRibbonManager.TabPanelItems => this.TabPanelItems;

    /// <summary>
    /// Like TabPanelItems, Refresh clears this collection and adds Save, Undo and Redo again.
    /// </summary>
    ObservableCollection<ControlViewModel> IRibbonManager.QuickAccessToolBarCommonItems => this.QuickAccessToolBarCommonItems;

    /// <summary>
    /// Writes the inherited SelectedTab, the same property CreateContextualTabs sets on each
    /// active-view change, so a selection made here can be replaced by the next such change.
    /// </summary>
    TabViewModel IRibbonManager.SelectedTab
    {
      get => this.SelectedTab;
      set => this.SelectedTab = value;
    }

    /// <summary>
    /// Refresh clears Backstage.Items, so entries added through this accessor last only until the
    /// next rebuild.
    /// </summary>
    BackstageViewModel IRibbonManager.Backstage => this.Backstage;

    /// <summary>
    /// Setting false here has the same effect as a RequestCloseApplicationMenuMessage.
    /// </summary>
    bool IRibbonManager.IsApplicationMenuOpen
    {
      get => this.IsApplicationMenuOpen;
      set => this.IsApplicationMenuOpen = value;
    }

    #endregion

    /// <summary>
    /// Member names serve as localization keys, and some, through nameof, as control identifiers.
    /// Renaming a member changes both the text that is looked up and the control name.
    /// </summary>
    private enum LocalizationKeys
    {
      About,
      ActivityMonitorView,
      Archive,
      BrowserView,
      Close,
      CloseAllWindows,
      CommandView,
      Copy,
      Cut,
      Delete,
      Exit,
      ExportAsTemplate,
      /// <summary>
      /// Used through nameof as the Help tab's name as well as its label key.
      /// </summary>
      HelpTab,
      HelpTopics,
      /// <summary>
      /// Key for the button label only; the document's file name comes from
      /// applicationConstants.JsCommandDocument.
      /// </summary>
      JsCommandDocument,
      CustomerPortal,
      UserManual,
      HomePage,
      New,
      Open,
      Options,
      Paste,
      PropertiesView,
      Redo,
      ResetWindowLayout,
      ResetWindowScale,
      Save,
      SaveAsCommandFile,
      StatusList,
      StatusView,
      Undo,
      DescriptionView,
      ResultsView,
      OutputView,
      SelectAll,
      SelectNone,
      SelectComplement,
      ShowAll,
      HideAll,
      ShowSelectionOnly,
      ShowComplement,
      ShowSelection,
      HideSelection,
      /// <summary>
      /// Also the Home tab's name, through nameof.
      /// </summary>
      HomeTab,
      NewScreenTipHeader,
      NewScreenTipDescription,
      OpenScreenTipHeader,
      OpenScreenTipDescription,
      SaveScreenTipHeader,
      SaveScreenTipDescription,
      SaveAsCommandFileScreenTipHeader,
      SaveAsCommandFileScreenTipDescription,
      ExportAsTemplateScreenTipHeader,
      ExportAsTemplateScreenTipDescription,
      ArchiveScreenTipHeader,
      ArchiveScreenTipDescription,
      CloseScreenTipHeader,
      ExitScreenTipHeader,
      ExitScreenTipDescription,
      CloseScreenTipDescription,
      UndoScreenTipHeader,
      UndoScreenTipDescription,
      RedoScreenTipHeader,
      RedoScreenTipDescription,
      /// <summary>
      /// Also the Clipboard group's name, through nameof.
      /// </summary>
      ClipboardGroup,
      CutScreenTipHeader,
      CutScreenTipDescription,
      CopyScreenTipHeader,
      CopyScreenTipDescription,
      PasteScreenTipHeader,
      PasteScreenTipDescription,
      DeleteScreenTipHeader,
      DeleteScreenTipDescription,
      /// <summary>
      /// Also the Select group's name, through nameof.
      /// </summary>
      SelectGroup,
      SelectAllScreenTipHeader,
      SelectAllScreenTipDescription,
      SelectNoneScreenTipHeader,
      SelectNoneScreenTipDescription,
      SelectComplementScreenTipHeader,
      SelectComplementScreenTipDescription,
      /// <summary>
      /// Label key for the Views group, whose name is the literal ViewsGroup.
      /// </summary>
      ViewGroup,
      Views,
      ViewsScreenTipDescription,
      ViewsScreenTipHeader,
      ResetWindowScaleScreenTipHeader,
      ResetWindowScaleScreenTipDescription,
      /// <summary>
      /// Also the Show/Hide group's name, through nameof.
      /// </summary>
      ShowHideGroup,
      ShowAllScreenTipHeader,
      ShowAllScreenTipDescription,
      HideAllScreenTipHeader,
      HideAllScreenTipDescription,
      ShowComplementScreenTipHeader,
      ShowComplementScreenTipDescription,
      ShowSelectionOnlyScreenTipHeader,
      ShowSelectionOnlyScreenTipDescription,
      ShowSelectionScreenTipHeader,
      ShowSelectionScreenTipDescription,
      HideSelectionScreenTipHeader,
      HideSelectionScreenTipDescription,
      /// <summary>
      /// Label shared by every add-in tab.
      /// </summary>
      AddIns,
      /// <summary>
      /// Also the Window group's name, through nameof.
      /// </summary>
      WindowGroup,
      CloseAllWindowsScreenTipHeader,
      CloseAllWindowsScreenTipDescription,
      ResetWindowLayoutScreenTipHeader,
      ResetWindowLayoutScreenTipDescription,
      /// <summary>
      /// Also the Help group's name, through nameof.
      /// </summary>
      HelpGroup,
      HelpTopicsScreenTipHeader,
      HelpTopicsScreenTipDescription,
      JsCommandDocumentScreenTipHeader,
      JsCommandDocumentScreenTipDescription,
      UserManualScreenTipHeader,
      UserManualScreenTipDescription,
      StatusListScreenTipHeader,
      StatusListScreenTipDescription,
      CustomerPortalScreenTipHeader,
      CustomerPortalScreenTipDescription,
      HomePageScreenTipHeader,
      HomePageScreenTipDescription,
      AboutScreenTipHeader,
      AboutScreenTipDescription,
      OptionsScreenTipHeader,
      OptionsScreenTipDescription,
      /// <summary>
      /// Header of the backstage Recent tab.
      /// </summary>
      Recent,
      RecentScreenTipHeader,
      RecentScreenTipDescription,
      /// <summary>
      /// Label of the backstage button named ReadScriptButton, which runs ReadJsCommandFile.
      /// </summary>
      ReadScript,
      ReadScriptScreenTipHeader,
      ReadScriptScreenTipDescription,
      /// <summary>
      /// Label of the Import button, which exists only when CanImport returned true at the last
      /// rebuild.
      /// </summary>
      Import,  
      ImportScreenTipHeader,
      ImportScreenTipDescription,
      ProductAnalytics,
      /// <summary>
      /// These two tip keys are spelled without the word Screen, unlike the other tip keys, and
      /// must be used as written.
      /// </summary>
      ProductAnalyticsTipHeader,
      ProductAnalyticsTipDescription
    }
  }
}
