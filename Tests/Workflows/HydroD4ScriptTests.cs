/*
 * These tests check how HydroD 4 exported js files are handled. Some pass a file through a
 * workspace service's ExecuteCommandFile and check the hydrod4_translated.js written in the
 * workspace folder, or the exception that refuses the script. Others call Translator directly and
 * look for lines in its HydroD5Scripts text. WriteScript builds each input file from a versioned
 * header and separated blocks. CreateWorkspace assembles the workspace service in a container with
 * real services for what this path uses and DispatchProxy null objects for the rest.
 */
using System.Reflection;
using GALDALOR.Commons.ModelCore;
using GALDALOR.HydroD.HydroD4JsTranslate;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.WorkspaceAdapters;
using OBBEBEX.Sigma.ApplicationCore;
using OBBEBEX.Sigma.ApplicationCore.Autofac;
using OBBEBEX.Sigma.Scripting.Core;

namespace Tests.Workflows;

/// <summary>
/// A HydroD 4 clean js-file run as a workspace command file: the workspace service that 022's session composes
/// (097's adapters registered over the scripted-mode services) translates it with 017 and runs the translation.
/// </summary>
[Collection("UnitProvider.Default")]
public class HydroD4ScriptTests
{
    /// <summary>
    /// WriteScript puts this line before every block.
    /// </summary>
    private const string Separator = "// ***********************************************************";

    [Fact]
    public void AHydroD410ScriptIsTranslatedBesideTheWorkspaceAndRun()
    {
        var (service, folder) = CreateWorkspace();
        // Calls of the form X(...) are expected to become "new X(parent, "name")", named after the
        // assigned variable, and setter calls become property assignments. The PanelModel call's
        // boolean arguments must come out as SymmetryYZ = true.
        var script = WriteScript(folder, "D4.10-01",
            "HydroModel1 = HydroModel(HydroModelFloating);",
            "PanelModel1 = PanelModel(HydroModel1, ElementEnumsFEMFile, \"./T1.FEM\", false, true);",
            "LoadingCondition1 = LoadingCondition(HydroModel1, 2.5, 0, 0);",
            "WadamRun1 = WadamRun(Analyses);\nWadamRun1.setHydroModel(HydroModel1);\nWadamRun1.setLoadingCondition(LoadingCondition1);");

        service.ExecuteCommandFile(script);

        // The workspace is created as "ws" inside the temporary folder, and the translation is
        // written into that workspace folder.
        var translated = File.ReadAllText(Path.Combine(folder, "ws", "hydrod4_translated.js"));
        Assert.Contains("PanelModel1 = new PanelModel(HydroModel1, \"PanelModel1\");", translated);
        Assert.Contains("PanelModel1.SymmetryYZ = true;", translated);
        Assert.Contains("LoadingCondition1 = new LoadingCondition(HydroModel1, \"LoadingCondition1\");", translated);
        Assert.Contains("WadamRun1 = new WadamAnalysis(Analyses, \"WadamRun1\");", translated);
        Assert.Contains("WadamRun1.HydroModel = HydroModel1;", translated);
        Assert.Contains("WadamRun1.LoadingCondition = LoadingCondition1;", translated);
    }

    [Fact]
    public void AHydroD49ScriptIsRefused()
    {
        var (service, folder) = CreateWorkspace();
        var script = WriteScript(folder, "D4.9-01", "HydroModel1 = HydroModel(HydroModelFloating);");

        // A 4.9 header is refused before anything is translated, so no translated file exists
        // afterwards.
        var refused = Assert.Throws<InvalidOperationException>(() => service.ExecuteCommandFile(script));

        Assert.Contains("must be created from version 4.10 or later", refused.Message);
        Assert.False(File.Exists(Path.Combine(folder, "ws", "hydrod4_translated.js")));
    }

    [Fact]
    public void AScriptInUnsupportedInputUnitsIsTranslatedWithTheNoteThenRefused()
    {
        var (service, folder) = CreateWorkspace();
        // The density is written in g/cm^3. The translation is still written, carrying the note
        // about the unit combination, and only then is the run refused.
        var script = WriteScript(folder, "D4.10-01", "Location1 = Location(Environment);\nLocation1.water().density = 1.025 g/cm^3;");

        var refused = Assert.Throws<InvalidOperationException>(() => service.ExecuteCommandFile(script));

        Assert.Equal("The HydroD 4 clean js-file is not supported.", refused.Message);
        var translated = File.ReadAllText(Path.Combine(folder, "ws", "hydrod4_translated.js"));
        Assert.Contains("Location1.WaterDensity = ", translated);
        Assert.Contains("The specified combination of input units for Length,Force and Mass is not supported.", translated);
    }

    [Fact]
    public void CompartmentsAndContentsAreNumberedInTheirOwnLists()
    {
        var folder = AnalysisProgramCommandTests.NewFolder();
        var script = WriteScript(folder, "D4.10-01",
            "HydroModel1 = HydroModel(HydroModelFloating);",
            "StructureModel1 = StructureModel(HydroModel1, ElementEnumsFEMFile, \"./T1.FEM\");",
            "StructureModel2 = StructureModel(HydroModel1, ElementEnumsFEMFile, \"./T2.FEM\");",
            "LoadingCondition1 = LoadingCondition(HydroModel1, 2.5 m, 0 deg, 0 deg);",
            "LoadingCondition2 = LoadingCondition(HydroModel1, 3 m, 0 deg, 0 deg);",
            "Tank1 = Compartment(StructureModel1, 1);",
            "Tank2 = Compartment(StructureModel2, 2);",
            "Content1 = CompartmentContent(LoadingCondition1, Tank1);",
            "Content2 = CompartmentContent(LoadingCondition2, Tank2);");

        // With two structure models and two loading conditions, each compartment is indexed within
        // its own model's list and each content within its own loading condition's list. So Tank2
        // and Content2 are both at index 0, not 1.
        var translated = new Translator(script, folder).Translate().HydroD5Scripts;

        Assert.Contains("CompartmentModel_StructureModel2.Compartments[0].CompartmentName = \"Tank2\";", translated);
        Assert.Contains("Compartments1_LoadingCondition2.Contents[0].LoadCaseNumber = 2;", translated);
    }

    [Fact]
    public void EachCompartmentModelIsUpdatedAfterItsLastContent()
    {
        var folder = AnalysisProgramCommandTests.NewFolder();
        var script = WriteScript(folder, "D4.10-01",
            "HydroModel1 = HydroModel(HydroModelFloating);",
            "StructureModel1 = StructureModel(HydroModel1, ElementEnumsFEMFile, \"./T1.FEM\");",
            "StructureModel2 = StructureModel(HydroModel1, ElementEnumsFEMFile, \"./T2.FEM\");",
            "LoadingCondition1 = LoadingCondition(HydroModel1, 2.5 m, 0 deg, 0 deg);",
            "Tank1 = Compartment(StructureModel1, 1);",
            "Tank2 = Compartment(StructureModel2, 2);",
            "Content1 = CompartmentContent(LoadingCondition1, Tank1);\nContent1.setKidTag(1);",
            "Content2 = CompartmentContent(LoadingCondition1, Tank2);\nContent2.setKidTag(2);");

        // Both contents belong to one loading condition but to compartments of different structure
        // models. The test asserts an UpdateCompartments call for the first model's compartment
        // model.
        var translated = new Translator(script, folder).Translate().HydroD5Scripts;

        Assert.Contains("CompartmentModel_StructureModel1.UpdateCompartments();", translated);
    }

    [Theory]
    [InlineData("true", "Move")]
    [InlineData("false", "Copy")]
    public void AWasimActivityMovesOrCopiesItsResultFilesAsItSays(string moveResultFiles, string operation)
    {
        var folder = AnalysisProgramCommandTests.NewFolder();
        var script = WriteScript(folder, "D4.10-01",
            $"WasimActivity1 = WasimAnalysis(Analyses);\nWasimActivity1.setSetupActivity(WasimSetupActivity1);\nWasimActivity1.moveResultFiles({moveResultFiles});");

        // moveResultFiles(true) must translate to Move and moveResultFiles(false) to Copy.
        var translated = new Translator(script, folder).Translate().HydroD5Scripts;

        Assert.Contains($"WasimActivity1.OutputFileOperationType = OutputFileOperationType.{operation};", translated);
    }

    private static string WriteScript(string folder, string version, params string[] blocks)
    {
        var path = Path.Combine(folder, "hydrod4.js");
        // The header line carries the HydroD version. These tests show 4.10 accepted and 4.9
        // refused. Every block is preceded by a Separator line and ended with a newline.
        File.WriteAllText(path, $"// Exported using: HydroD {version} started 08-Mar-2022 11:16:18\n" +
                                string.Concat(blocks.Select(block => Separator + "\n" + block + "\n")));
        return path;
    }

    /// <summary>
    /// The workspace service as the scripted-mode session resolves it: the services it uses on this path are the
    /// project's own, the rest (dialogs, views, rendering) are null objects; then 097's adapters as 022 registers them.
    /// </summary>
    private static (IWorkspaceService Service, string Folder) CreateWorkspace()
    {
        var container = new ServiceContainerAdapter();
        container.RegisterInstance<IScriptableQuantityProvider>(new QuantityProvider());
        container.RegisterInstance<ILocalizationService>(new XmlLocalizationService { LocalizationFolder = "Locale" });
        var services = new Dictionary<Type, Type>
        {
            [typeof(IEventAggregator)] = typeof(EventAggregator),
            [typeof(IScriptingService)] = typeof(ScriptingService),
            [typeof(IScriptBuilder)] = typeof(JavaScriptBuilder),
            [typeof(IJournalService)] = typeof(JournalService),
            [typeof(IUndoRedoService)] = typeof(UndoRedoService),
            [typeof(IChangeNotificationService)] = typeof(ChangeNotificationService),
            [typeof(IExceptionService)] = typeof(ExceptionService),
            [typeof(IExceptionHandler)] = typeof(TraceExceptionHandler),
            [typeof(IObjectFactory)] = typeof(WorkspaceObjectFactory),
            [typeof(IScriptExportService)] = typeof(JavaScriptExportService),
            [typeof(IScriptingEnvironment)] = typeof(ScriptingEnvironment),
        };
        foreach (var (contract, implementation) in services)
        {
            // Registering as SingleInstance means every resolve of a contract shares one object.
            // For example, the scripting service given the global object below is the same one the
            // workspace service gets.
            container.RegisterType(contract, implementation, ServiceLifetimeOption.SingleInstance);
        }
        // The container also registers itself as the facade, which is why the loop below skips
        // that type.
        container.RegisterInstance<IContainerFacade>(container);
        // These are the first constructors' parameters of WorkspaceService and LicenceReleaser.
        // Types that already have a real registration are skipped, and every other parameter type
        // gets a null object.
        foreach (var parameter in (ParameterInfo[])[.. typeof(WorkspaceService).GetConstructors()[0].GetParameters(), .. typeof(LicenceReleaser).GetConstructors()[0].GetParameters()])
        {
            if (services.ContainsKey(parameter.ParameterType) || parameter.ParameterType == typeof(IContainerFacade) || parameter.ParameterType == typeof(ILocalizationService))
            {
                continue;
            }
            // DispatchProxy.Create<T, TProxy>() is found by its generic arity of 2 and empty
            // parameter list. It is closed over the parameter type at run time because that type
            // is only known through reflection.
            var nullObject = typeof(DispatchProxy).GetMethod(nameof(DispatchProxy.Create), 2, Type.EmptyTypes)!
                .MakeGenericMethod(parameter.ParameterType, typeof(NullObject)).Invoke(null, null);
            // RegisterInstance<T> is invoked generically, so the proxy is registered under the
            // parameter's interface type and not under its own runtime type.
            typeof(IContainerAdapter).GetMethod(nameof(IContainerAdapter.RegisterInstance))!
                .MakeGenericMethod(parameter.ParameterType).Invoke(container, [nullObject]);
        }
        container.RegisterWorkspaceServiceAdapters();
        // The scripting environment is added as a global object of the shared scripting service.
        container.Resolve<IScriptingService>().AddGlobalObject(container.Resolve<IScriptingEnvironment>());

        var service = container.Resolve<IWorkspaceService>();
        ((WorkspaceService)service).ThrowExceptions = true;
        // The workspace is created in its own temporary folder with the .hydx extension.
        var folder = AnalysisProgramCommandTests.NewFolder();
        service.Create(typeof(Workspace), folder, "ws", "ws", workspaceExtension: ".hydx");
        return (service, folder);
    }

    /// <summary>
    /// Every call on the proxy returns a neutral value worked out from the return type. A string
    /// gives "", and exactly IEnumerable&lt;T&gt; gives an empty T[]. Other value types get their
    /// default, for example 0 for int. Void and other reference types give null, so List&lt;T&gt;
    /// returns null, not an empty list.
    /// </summary>
    public class NullObject : DispatchProxy
    {
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args) =>
            targetMethod!.ReturnType == typeof(string) ? string.Empty
            : targetMethod.ReturnType.IsGenericType && targetMethod.ReturnType.GetGenericTypeDefinition() == typeof(IEnumerable<>)
                ? Array.CreateInstance(targetMethod.ReturnType.GetGenericArguments()[0], 0)
            : targetMethod.ReturnType.IsValueType && targetMethod.ReturnType != typeof(void) ? Activator.CreateInstance(targetMethod.ReturnType) : null;
    }
}
