/*
 * Tests VisualizationService through its event aggregator and an in-memory preferences store. Each
 * published OpenVisualizationViewMessage is checked by the OpenDocumentViewMessage the service
 * publishes back, which carries either the default view or the one the "Default3DView" preference
 * names. The other tests check that the first registration of an id is kept, that asking for the
 * "WPF" picture exporter throws, and the defaults and round trip of the licence preference
 * helpers.
 */
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.Workbench.UI;
using OBBEBEX.Sigma.Workbench.UI.Services;

namespace Tests.Workbench
{
    // 137: the registry of 3D views that 086 (Ceetron, "C3DC") and 038 (WPF) register into, the default the
    // bootstrapper sets, the "Default3DView" preference that overrides it, and the licence preferences the
    // start leases from.
    public class VisualizationServiceTests
    {
        /// <summary>
        /// Keeps every value in one dictionary, and Save does nothing. Get and GetArray return the
        /// default for an unknown key but cast a stored value, so reading a key back as another
        /// type throws InvalidCastException.
        /// </summary>
        private sealed class Preferences : IPreferencesService
        {
            private readonly Dictionary<string, object> values = new();
            public void Save() { }
            public void Set<T>(string key, T value) => values[key] = value;
            public T Get<T>(string key, T defaultValue = default) => values.TryGetValue(key, out var v) ? (T)v : defaultValue;
            public void SetArray<T>(string key, T[] value) => values[key] = value;
            public T[] GetArray<T>(string key, T[] defaultValue) => values.TryGetValue(key, out var v) ? (T[])v : defaultValue;
        }

        /// <summary>
        /// Empty types: the assertions compare only their Type identity.
        /// </summary>
        private sealed class CeetronViewModel { }
        private sealed class WpfViewModel { }

        /// <summary>
        /// Registers "C3DC" and then "WPF", and makes "C3DC" the default. The returned list
        /// records, in publish order, every OpenDocumentViewMessage published on the returned
        /// aggregator.
        /// </summary>
        private static (VisualizationService, Preferences, List<OpenDocumentViewMessage>, EventAggregator) NewService()
        {
            var events = new EventAggregator();
            var preferences = new Preferences();
            var opened = new List<OpenDocumentViewMessage>();
            events.Subscribe<OpenDocumentViewMessage>(opened.Add);
            var service = new VisualizationService(events, preferences);
            service.RegisterView("C3DC", "Ceetron", typeof(CeetronViewModel));
            service.RegisterView("WPF", "WPF", typeof(WpfViewModel));
            service.SetDefault("C3DC");
            return (service, preferences, opened, events);
        }

        [Fact]
        public void OpeningAViewSettingOpensTheDefaultViewUnlessThePreferenceNamesAnother()
        {
            var (_, preferences, opened, events) = NewService();
            var viewSetting = new ViewSetting();

            // No preference is set yet, so this message must open the default view; its true flag
            // comes back as IsUserInitiated.
            events.Publish(new OpenVisualizationViewMessage(viewSetting, true));
            preferences.Set("Default3DView", "WPF");
            events.Publish(new OpenVisualizationViewMessage(viewSetting));
            // No view is registered under this name. The null expected third shows that the
            // service still opens a document, with no view model type, rather than falling back to
            // the default.
            preferences.Set("Default3DView", "none such");
            events.Publish(new OpenVisualizationViewMessage(viewSetting));

            Assert.Equal(new[] { typeof(CeetronViewModel), typeof(WpfViewModel), null }, opened.Select(m => m.ViewModelType));
            Assert.Same(viewSetting, opened[0].Concept);
            Assert.True(opened[0].IsUserInitiated);
        }

        [Fact]
        public void FirstRegistrationOfAnIdStaysAndAMissingExporterThrows()
        {
            var (service, _, _, _) = NewService();
            // The second registration under "C3DC" must change neither the list (still two views,
            // in registration order) nor the default's type.
            service.RegisterView("C3DC", "again", typeof(WpfViewModel));

            Assert.Equal(new[] { "C3DC", "WPF" }, service.GetVisualizationViews().Select(v => v.Id));
            Assert.Equal(typeof(CeetronViewModel), service.GetDefault().ViewModelType);
            Assert.Throws<KeyNotFoundException>(() => service.GetPictureExportService("WPF"));
        }

        [Fact]
        public void UsedLicencesAndTheDoNotShowAgainChoiceAreKept()
        {
            var preferences = new Preferences();
            // With nothing stored, the list is empty and the startup dialog is shown, also when
            // the preferences are null.
            Assert.Empty(LicencePreferencesExtensions.GetUsedLicences(preferences));
            Assert.True(LicencePreferencesExtensions.GetShowLicencesDialogOnStartup(preferences));
            Assert.True(LicencePreferencesExtensions.GetShowLicencesDialogOnStartup(null));

            LicencePreferencesExtensions.SetUsedLicences(preferences, new List<string> { "A", "B" });
            // Storing doNotShowAgain as true must make the getter read false.
            LicencePreferencesExtensions.SetShowLicencesDialogOnStartup(preferences, doNotShowAgain: true);

            Assert.Equal(new[] { "A", "B" }, LicencePreferencesExtensions.GetUsedLicences(preferences));
            Assert.False(LicencePreferencesExtensions.GetShowLicencesDialogOnStartup(preferences));
        }
    }
}
