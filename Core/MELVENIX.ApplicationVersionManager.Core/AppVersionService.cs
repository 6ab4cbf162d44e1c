/*
 * Owns the application document, its global settings and the process-wide reader/writer lock, and
 * at construction wires them to a searcher, a writer and a registry reader. Initialize fills the
 * document either from the persisted settings through the data context or by merging a fresh
 * registry scan into the cached entries. Save recomputes which entry of each application is the
 * default and serializes settings and document, but refuses while the last settings load has
 * failed. Reload, Save and the setting property take the static lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using MELVENIX.ApplicationVersionManager.Core.Log;
using MELVENIX.ApplicationVersionManager.Core.Upgrade;

namespace MELVENIX.ApplicationVersionManager.Core
{
    public class AppVersionService
    {
        #region Constants

        public static readonly System.Version CurrentAppVersion = new System.Version(3, 0);

        #endregion

        #region Fields
        private readonly IDocument _document;
        /// <summary>
        /// Static, so one lock guards the documents of all instances together with
        /// AppVersionSearcher and AppVersionWriter.
        /// </summary>
        internal static ReaderWriterLock readerWriterLock = new ReaderWriterLock();
        /// <summary>
        /// Lock timeout in milliseconds; waiting longer than 20 seconds makes ReaderWriterLock
        /// throw ApplicationException.
        /// </summary>
        internal static int readerWriterLockTimeOut = 20000;

        private GlobalConfig _config;
        private readonly IDataContext _dataContext;
        /// <summary>
        /// Why the settings file could not be read at the last load, or null once it was read.
        /// </summary>
        private Exception _settingsReadError;

        public const string LatestAsDefaultTypeDV = "DV";
        public const string ProductTypeV = "V";
        public const string ProductTypeD = "D";
        #endregion

        #region Constructors
        public AppVersionService(IDataContext dataContext)
        {
            _dataContext = dataContext;
            
            // One Document instance is shared by the writer and searcher created below, so their
            // reads and writes see the same data.
            _document = new Document();

            AppVersionWriter = new AppVersionWriter(_document);
            AppVersionSearcher = new AppVersionSearcher(_document);
            
            RegistryReader = new RegistryReader();

            _config = new GlobalConfig();
            // Loads persisted settings without the lock, as the Initialize documentation allows
            // for the constructor; a failure is logged and leaves the new document empty.
            Initialize();
        }
        #endregion

        #region Public methods
        public AppVersionWriter AppVersionWriter { get; private set; }
        public AppVersionSearcher AppVersionSearcher { get; private set; }
        public IRegistryReader RegistryReader { get; set; }

        /// <summary>
        /// Pass true to merge a registry scan into the current entries, or false to reload from the
        /// settings file.
        /// </summary>
        public void Reload(bool alwaysUpdateFromRegistry = false)
        {
            try
            {
                readerWriterLock.AcquireWriterLock(readerWriterLockTimeOut);
                try
                {
                    Initialize(alwaysUpdateFromRegistry);
                }
                finally
                {
                    readerWriterLock.ReleaseWriterLock();
                }
            }
            catch (ApplicationException)
            {
                AppVersionLogger.LogError("Fail to update application versions from registry due to lock timeout.");
                throw;
            }
        }

        /// <summary>
        /// The type of product to use when setting latest version as default.
        /// This property can be set. Valid values are "DV", "V", "D" </summary>
        public string LatestAsDefaultTypeSetting
        {
            get
            {
                var latestAsDefaultTypeSetting = ProductTypeV;

                try
                {
                    readerWriterLock.AcquireReaderLock(readerWriterLockTimeOut);
                    latestAsDefaultTypeSetting = _config.LatestAsDefaultTypeSetting;
                    readerWriterLock.ReleaseReaderLock();
                }
                catch (ApplicationException)
                {
                    AppVersionLogger.LogError("Fail to update application versions from registry due to lock timeout.");
                    throw;
                }
                return latestAsDefaultTypeSetting;
            }
            set
            {
                // The comparison calls the getter, which takes the reader lock on its own; setting
                // a value equal ignoring case does nothing.
                if (string.Compare(LatestAsDefaultTypeSetting,value,StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return;
                }

                // Values that Application.IsProductTypeQualified rejects against "DV" throw before
                // the writer lock is taken.
                if (!Application.IsProductTypeQualified(LatestAsDefaultTypeDV, value))
                {
                    throw new ArgumentException("Only \"D\", \"V\" and \"DV\" are acceptable");
                }

                try
                {
                    readerWriterLock.AcquireWriterLock(readerWriterLockTimeOut);
                    // The change stays in memory until Save serializes the config.
                    _config.LatestAsDefaultTypeSetting = value;
                    readerWriterLock.ReleaseWriterLock();
                }
                catch (ApplicationException)
                {
                    AppVersionLogger.LogError("Fail to update application versions from registry due to lock timeout.");
                    throw;
                }
            }
        }

        #region Save method maybe dangerous

        /// <summary>
        /// Persistent Applications into files.
        /// </summary>
        public void Save()
        {
            try
            {
                readerWriterLock.AcquireWriterLock(readerWriterLockTimeOut);
                try
                {
                    // A settings file that could not be read is not overwritten with what was
                    // loaded before it (or with nothing).
                    if (_settingsReadError != null)
                    {
                        throw new InvalidOperationException("The settings file could not be read, so it is not overwritten: " + _settingsReadError.Message, _settingsReadError);
                    }

                    // Recomputes IsDefault flags right before writing, so the saved document
                    // reflects the current setting.
                    SetLatestAsDefault();

                    _dataContext.Serialize(_config, _document);
                }
                finally
                {
                    readerWriterLock.ReleaseWriterLock();
                }
            }
            catch (ApplicationException)
            {
                AppVersionLogger.LogError("Fail to update application versions from registry due to lock timeout.");
                throw;
            }
        }
        #endregion

        #endregion

        #region Private Methods

        /// <summary>
        /// Expects the caller to hold the writer lock, except in the constructor. All failures are
        /// logged and swallowed, so the document may keep its previous contents; a settings file
        /// that could not be read makes Save refuse until a later load reads it.
        /// </summary>
        internal void Initialize(bool alwaysUpdateFromRegistry = false)
        {
            try
            {
                // Registry branch: copies UserSpecifiedDefault and IsDefault from any cached entry
                // equal to a scanned one, by the Application type's own equality. It then replaces
                // all Temp entries with the scan and keeps the others.
                if (alwaysUpdateFromRegistry)
                {
                    // scan applications in registry
                    var applicationsInRegistry = RegistryReader.RetrieveApplications().ToList();

                    var oldApplications = _document.FindAllApplications().ToList();
                    //if a app is its "IsDefault" is true in cache, then set the new "IsDefault" to be true
                    applicationsInRegistry.ForEach(app =>
                    {
                        var index = oldApplications.IndexOf(app);
                        if (index != -1)
                        {
                            app.UserSpecifiedDefault = oldApplications[index].UserSpecifiedDefault;
                            app.IsDefault = oldApplications[index].IsDefault;
                        }
                    });

                    // Temp entries come from the previous scan; dropping them makes an application
                    // no longer in the registry disappear, while persisted entries stay.
                    oldApplications.RemoveAll(app => app.PersistenceType == PersistenceType.Temp);
                    oldApplications.AddRange(applicationsInRegistry);
                    // Sorted with Application's default comparison before being registered again.
                    oldApplications.Sort();

                    _document.DeleteAllApplications();
                    _document.RegisterApplications(oldApplications);
                }
                else
                {                 
                    // Deserializes into a fresh document and passes _config by ref, so the data
                    // context may replace the config object; the shared document is cleared only
                    // after deserialization and upgrade succeed, so a failed read keeps the
                    // previous entries.
                    IDocument document = new Document();
                    _dataContext.Deserialize(ref _config, ref document);
                    DocumentUpgradeService.Upgrade(_config, document);

                    _document.DeleteAllApplications();
                    _document.RegisterApplications(document.FindAllApplications());
                    // Clearing the error lets Save write again once a load succeeds.
                    _settingsReadError = null;
                }
            }
            catch (Exception e)
            {
                AppVersionLogger.LogError(e.Message);
                // A failed registry merge does not block Save; only a failed settings read does.
                if (!alwaysUpdateFromRegistry)
                {
                    _settingsReadError = e;
                }
            }
        }

        private void SetLatestAsDefault()
        {
            var applications = _document.FindAllApplications();

            // Reads the setting through its getter, which takes the reader lock again; Save
            // already holds the writer lock, which ReaderWriterLock allows.
            if (string.IsNullOrWhiteSpace(LatestAsDefaultTypeSetting))
            {
                throw new InvalidOperationException("LatestAsDefaultTypeSetting is not set.");
            }
            
            SetLatestAsDefault(applications, LatestAsDefaultTypeSetting);
        }

        /// <summary>
        /// Per application name, after sorting with Application.CompareOnVersion, clears IsDefault
        /// on every entry and sets it on the first entry whose product type qualifies; GroupBy
        /// keeps that sorted order. A group with any UserSpecifiedDefault entry is left untouched,
        /// and a group where nothing qualifies ends with no default.
        /// </summary>
        private static void SetLatestAsDefault(IEnumerable<Application> applications, string productType)
        {
            var tempListForSort = applications.ToList();

            tempListForSort.Sort(Application.CompareOnVersion);
            
            foreach (var group in tempListForSort.GroupBy(app => app.Name))
            {
                //if a app is used to set "UserSpecifiedDefault" = true before, leave it alone
                if (group.Any(x=>x.UserSpecifiedDefault))
                {
                    continue;
                }

                group.ToList().ForEach(x => x.IsDefault = false);
                try
                {
                    // First throws InvalidOperationException when no entry qualifies; the catch
                    // leaves the group with no default.
                    group.ToList().First(x => Application.IsProductTypeQualified(productType, x.ProductType)).IsDefault = true;                 
                }
                catch (InvalidOperationException)
                {
                    //Cannot find a one which qualifies the product type.
                }

            }
        }

        #endregion
    }
}
