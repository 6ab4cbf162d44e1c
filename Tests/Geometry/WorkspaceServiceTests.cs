/*
 * Runs WorkspaceService built from real scripting, journal, serialization, undo, localization and
 * extension services, with DispatchProxy stubs for the user interface and other services. The
 * tests create, save, close and reopen a workspace, undo and redo a change, save a workspace as a
 * script and replay it in a new one, and keep a journal writing after its main journal fails. Each
 * test instance gets its own temp folder, deleted with its contents on Dispose; CreateService is
 * also used by the report tests.
 */
using System.Reflection;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ApplicationCore.Licensing;
using GALDALOR.Sesam.Commons.ConceptCore;
using MELVENIX.Sesam.Telemetry.Logger.Interfaces;
using OBBEBEX.Sigma.ApplicationCore;
using Xunit;

namespace Tests.Geometry;

/// <summary>060's WorkspaceService over the services the application registers for it.</summary>
[Collection("UnitProvider.Default")]
public sealed class WorkspaceServiceTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets a fresh folder.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("workspace").FullName;

    public void Dispose() => Directory.Delete(_folder, true);

    [Fact]
    public void CreatedWorkspaceSavesClosesAndReopensWithItsConceptsWhileChangesUndoAndRedo()
    {
        var service = CreateService();
        service.Create(typeof(Workspace), _folder, "Ws", "Ws", workspaceExtension: ".hydx");
        var plot = new Plot(service.GetCurrentWorkspace() as Workspace, "Rao") { Title = "Heave" };

        // No undo action is added by hand: the title change is recorded through the workspace, so
        // undoing with its undo service restores "Heave".
        plot.Title = "Pitch";
        var undo = service.GetCurrentWorkspace().GetUndoRedoService();
        undo.Undo();
        var afterUndo = plot.Title;
        undo.Redo();
        Assert.Equal(("Heave", "Pitch"), (afterUndo, plot.Title));
        // A reserved word is refused as a name with the message of the English dictionary.
        Assert.Equal("The name is a reserved word.", Assert.Throws<ConceptException>(() => plot.Name = "while").Message);

        service.Save();
        service.Close();
        Assert.Null(service.GetCurrentWorkspace());
        // Create made a subfolder named after the workspace, and the workspace file lies in it.
        service.Open(Path.Combine(_folder, "Ws", "Ws.hydx"));

        var reopened = Assert.IsType<Plot>(Assert.Single(((Workspace)service.GetCurrentWorkspace()).Children));
        // The reopened title is "Pitch", the value after the redo, so the save kept the redone
        // state.
        Assert.Equal(("Rao", "Pitch"), (reopened.Name, reopened.Title));
        // Saving also writes the workspace as a script beside it.
        var script = File.ReadAllText(Assert.Single(Directory.GetFiles(Path.Combine(_folder, "Ws"), "Ws_clean_*.js")));
        Assert.Contains("Rao.Title = \"Pitch\";", script);
    }

    [Fact]
    public void WorkspaceSavedAsScriptRebuildsItsConceptsInANewWorkspace()
    {
        var service = CreateService();
        service.Create(typeof(Workspace), _folder, "Hull", "Hull", workspaceExtension: ".hydx");
        ((Workspace)service.GetCurrentWorkspace()).Description = "Barge";
        new Plot(service.GetCurrentWorkspace() as Workspace, "HeavePlot") { Title = "Heave" };
        // A concept below the root is referenced in the script by its concept path ("Plots/TensionPlot").
        new Plot(new Folder(service.GetCurrentWorkspace() as Workspace, "Plots"), "TensionPlot") { Title = "Tension" };
        // The script is written into the workspace's folder "Hull", as the path replayed below
        // shows.
        service.SaveAsScript("export.js");
        service.Close();

        // The script runs against a new, empty workspace "Copy", so every concept checked below
        // comes from the script.
        service.Create(typeof(Workspace), _folder, "Copy", "Copy", workspaceExtension: ".hydx");
        service.ExecuteCommandFile(Path.Combine(_folder, "Hull", "export.js"));

        var copy = (Workspace)service.GetCurrentWorkspace();
        // The plot made first comes first among the children, ahead of the folder.
        var plot = Assert.IsType<Plot>(copy.Children[0]);
        Assert.Equal(("Barge", "HeavePlot", "Heave"), (copy.Description, plot.Name, plot.Title));
        // Find follows the concept path through the folder; ?. turns a missing plot into a null
        // title and a failed assert.
        Assert.Equal("Tension", copy.Find<Plot>("Plots/TensionPlot")?.Title);
    }

    [Fact]
    public void JournalKeepsRecordingAfterTheMainJournalCannotBeWritten()
    {
        var journal = new JournalService(new EventAggregator(), new JavaScriptBuilder());
        var current = Path.Combine(_folder, "Ws_now.js");
        // A folder in the main journal's place makes its write fail, as a locked file does.
        journal.CreateJournal(current, Directory.CreateDirectory(Path.Combine(_folder, "Ws.js")).FullName);

        // No exception is expected: the failed sync must not end the test.
        journal.SyncContentToMainJournal();
        journal.Append("Rao.Title = \"Pitch\";");

        // The appended line, ended by a newline, still lands at the end of the current journal
        // file.
        Assert.EndsWith("Rao.Title = \"Pitch\";" + Environment.NewLine, File.ReadAllText(current));
    }

    /// <summary>
    /// Internal so that other test classes, such as the Word report tests, can build the same
    /// service.
    /// </summary>
    internal static WorkspaceService CreateService()
    {
        var events = new EventAggregator();
        var localization = new XmlLocalizationService { LocalizationFolder = "Locale" };
        var builder = new JavaScriptBuilder();
        var scripting = new ScriptingService(new QuantityProvider());
        var journal = new JournalService(events, builder);
        var json = new JsonSerializer();
        var factory = new ObjectFactory();
        var serialization = new ConceptSerializationService(json, factory);
        serialization.RegisterConceptTypes(typeof(Workspace).Assembly);
        var exceptions = new ExceptionService(events);
        var preferences = new PreferencesService();
        var constants = DispatchProxy.Create<IApplicationConstants, Constants>();
        var undoRedo = new UndoRedoService(journal, scripting);
        var changes = new ChangeNotificationService(events);
        // Each None<T> argument is a proxy returning defaults; the rest are real instances sharing
        // the one event aggregator, journal, scripting and localization made above.
        var service = new WorkspaceService(None<IContainerFacade>(), None<IApplicationPreferences>(), None<ITaskExecutionService>(), None<IOpenFileDialogService>(),
            builder, scripting, None<IBackgroundWorkerService>(), None<IPlotExportService>(), None<IVisualizationService>(), None<IRenderingService>(),
            factory, serialization, journal, json, None<ISaveFileDialogService>(), None<IOutputService>(), new TraceExceptionHandler(localization), events,
            undoRedo, changes, localization, preferences, constants,
            None<IArchivingService>(), None<IProcessService>(), None<IMessageBoxService>(), None<IClipboardService>(), new RecentWorkspacesService(events, preferences),
            new JavaScriptExportService(builder), new CompositionExtensionService(constants, null), new DependencyManager(localization, json, exceptions), None<IApplicationService>(),
            exceptions, None<IEntitlementService>(), new WorkspaceScriptExecutor(scripting, exceptions, changes, journal, undoRedo, None<IRenderingService>()), None<ITelemetryLogger>())
        {
            ThrowExceptions = true
        };
        // As the application configures scripting (030): the environment as global object, the concept types and enums known.
        scripting.AddGlobalObject(new ScriptingEnvironment(localization, service, None<IApplicationService>(), constants));
        // Only public, non-abstract types of Workspace's assembly are added: the scriptable ones
        // and the enums.
        foreach (var type in typeof(Workspace).Assembly.GetTypes().Where(t => (typeof(IScriptableObject).IsAssignableFrom(t) || t.IsEnum) && !t.IsAbstract && t.IsPublic))
        {
            scripting.AddKnownType(type);
        }

        return service;
    }

    /// <summary>A service the tests here do not use: every call does nothing and returns the default.</summary>
    private static T None<T>() => DispatchProxy.Create<T, NoneProxy>();

    /// <summary>Application constants of a test product: its workspace file extension and folder names.</summary>
    public class Constants : DispatchProxy
    {
        /// <summary>
        /// The extension is ".hydx", the same one passed to Create; folder names come out as
        /// "Tests" plus the name after "get_", such as "TestsProductFolderName"; any other member
        /// gives null.
        /// </summary>
        protected override object Invoke(MethodInfo targetMethod, object[] args) => targetMethod.Name == "get_WorkspaceExtension" ? ".hydx"
            : targetMethod.Name is "get_CompanyFolderName" or "get_ProductFolderName" ? "Tests" + targetMethod.Name[4..] : null;
    }

    public class NoneProxy : DispatchProxy
    {
        /// <summary>
        /// Value-type results get a default instance (false, 0), while void and reference types get
        /// null; this is what each stubbed call returns.
        /// </summary>
        protected override object Invoke(MethodInfo targetMethod, object[] args) =>
            targetMethod.ReturnType.IsValueType && targetMethod.ReturnType != typeof(void) ? Activator.CreateInstance(targetMethod.ReturnType) : null;
    }
}
