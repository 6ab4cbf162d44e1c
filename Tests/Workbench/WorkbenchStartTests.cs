using System.Reflection;
using System.Runtime.Loader;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ApplicationCore.Licensing;
using GALDALOR.Sesam.Commons.ConceptCore;
using OBBEBEX.Sigma.ApplicationCore;
using OBBEBEX.Sigma.ApplicationCore.Autofac;

namespace Tests.Workbench
{
    /// <summary>
    /// The steps of the workbench start (030) that run without WPF, on the workbench's own assembly
    /// MELVENIX.Sesam.Wpf as built beside the tests (net10.0-windows: its types load here as long as they
    /// don't touch WPF, so the view models that need WPF are asked for their texts by type).
    /// </summary>
    public class WorkbenchStartTests
    {
        private const string Views = "GALDALOR.Sesam.Commons.Workbench.UI.Views.";

        internal static Assembly LoadWorkbenchAssembly()
        {
            var testBin = new DirectoryInfo(AppContext.BaseDirectory); // Tests/bin/<Configuration>/<tfm>/
            var folder = Path.Combine(testBin.Parent!.Parent!.Parent!.Parent!.FullName, "Wpf", "bin", testBin.Parent.Name, "net10.0-windows");
            AssemblyLoadContext.Default.Resolving += (context, name) =>
                File.Exists(Path.Combine(folder, name.Name + ".dll")) ? context.LoadFromAssemblyPath(Path.Combine(folder, name.Name + ".dll")) : null;
            return Assembly.LoadFrom(Path.Combine(folder, "MELVENIX.Sesam.Wpf.dll"));
        }

        [Fact]
        public void ToolWindowsAndRibbonGetTheirEnglishTexts()
        {
            var wpf = LoadWorkbenchAssembly();
            // As ConfigureXmlLocalization sets it up.
            var localization = new XmlLocalizationService { LocalizationFolder = "Locale" };
            var events = new EventAggregator();
            var container = new ServiceContainerAdapter();
            container.RegisterInstance<ILocalizationService>(localization);
            container.RegisterInstance<IEventAggregator>(events);
            using var tasks = new TaskExecutionService(localization, events, new ExceptionService(events));
            container.RegisterInstance<ITaskExecutionService>(tasks);

            // ConfigureViewManager's tool windows, made by the view model factory as the view manager makes them.
            var factory = Activator.CreateInstance(wpf.GetType("GALDALOR.Sesam.Commons.PresentationCore.ViewModelFactory", true)!, container)!;
            string Title(string name) => (string)((dynamic)factory).CreateViewModel(wpf.GetType(Views + name, true)).Title;
            Assert.Equal(("Activity monitor", "Output", "Description"), (Title("ActivityMonitorViewModel"), Title("OutputViewModel"), Title("DescriptionViewModel")));

            // The other tool windows and the ribbon need WPF to be made: each of their keys is looked up under the type that asks for it
            // (the selected-concepts keys under the tool windows built on it).
            var selectedConceptsKeys = Enum.GetNames(wpf.GetType(Views + "SelectedConceptsViewModel+LocalizationKeys", true)!);
            foreach (var name in new[] { Views + "CommandViewModel", Views + "StatusViewModel", Views + "BrowserViewModel", Views + "ListViewModel",
                         Views + "PropertiesViewModel", Views + "ResultsViewModel", Views + "ToolsViewModel", "GALDALOR.Sesam.Commons.Workbench.UI.Shell.RibbonViewModel" })
            {
                var type = wpf.GetType(name, true)!;
                var keys = Enum.GetNames(wpf.GetType(name + "+LocalizationKeys", true)!);
                foreach (var key in type.IsSubclassOf(wpf.GetType(Views + "SelectedConceptsViewModel", true)!) ? [.. keys, .. selectedConceptsKeys] : keys)
                {
                    Assert.False(string.IsNullOrWhiteSpace(localization.GetString(key, type)), $"{name}: {key}");
                }
            }
            Assert.Equal("No concepts selected.", localization.GetString("NoConceptsSelectedMessage", wpf.GetType(Views + "PropertiesViewModel")));
            // The browser's "Add <concept>" and input/output file items format their headers with MenuItemViewModel's prefixes, looked up under the browser.
            foreach (var key in Enum.GetNames(wpf.GetType("GALDALOR.Sesam.Commons.PresentationCore.MenuItemViewModel+LocalizationKeys", true)!))
            {
                Assert.Contains("{0}", localization.GetString(key, wpf.GetType(Views + "BrowserViewModel")));
            }

            // RibbonViewModel's Refresh hands the ribbon control its texts.
            var localizer = Activator.CreateInstance(wpf.GetType("GALDALOR.Sesam.Commons.PresentationCore.Actipro.RibbonLocalizer", true)!, localization)!;
            ((dynamic)localizer).Localize();
            var strings = Assembly.Load("ActiproSoftware.Wpf").GetType("ActiproSoftware.Products.Ribbon.SR", true)!;
            Assert.Equal("Minimize the ribbon", strings.GetMethod("GetString", [typeof(string)])!.Invoke(null, ["ScreenTipToggleMinimizationUpHeader"]));
        }
    }

    /// <summary>The workbench's licence lease against the refusing licence source (product "Sesam" in standalone mode).</summary>
    [Collection("Licensing")]
    public class WorkbenchLeaseTests(Tests.Licensing.LicensingEnvironment environment)
    {
        [Fact]
        public void LeaseAsksTheLicenceServiceForTheKeysOfTheWorkbenchExtensionsAndIsRefused()
        {
            environment.WriteProductConfiguration("Sesam", "<LicenceMode>Standalone</LicenceMode>");
            var entitlement = new EntitlementService(new XmlLocalizationService { LocalizationFolder = "Locale" });
            // ConfigureRequiredLicences registers the bootstrapper's keys; composing registers those of each extension's assembly.
            entitlement.RegisterPrimaryKeys(["HydroD", "WIND"]);
            entitlement.RegisterExtensionLicenceKeys(WorkbenchStartTests.LoadWorkbenchAssembly());

            // The lease checks every extension key with the licence service, which has none of them.
            var keys = entitlement.GetExtensionLicences().ToList();
            Assert.Equal(["HydroD", "WIND"], keys);
            Assert.True(entitlement.CanUnlock(keys));
            Assert.Equal(["No HydroD licence is available.", "No WIND licence is available."],
                keys.Select(entitlement.CheckLicence).Where(l => !l.IsAvailable).Select(l => l.WarningMessage));
            Assert.EndsWith("found no licence for any of: HydroD,WIND.", entitlement.GetNoLicencesAvailableMessage());
        }
    }
}
