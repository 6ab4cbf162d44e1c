/*
 * Read-side API over the in-memory application document shared with AppVersionService and
 * AppVersionWriter. Each query takes the process-wide reader lock from AppVersionService with its
 * timeout, delegates to the document, and releases the lock in a finally block. A timeout surfaces
 * as ApplicationException, which is logged and rethrown. GetDefaultApplication differs: when no
 * default is stored it takes the writer lock, refreshes the default service from the registry, and
 * picks the latest matching entry. Component and executable lookups build file system paths from
 * an application's install directory and registered executable path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MELVENIX.ApplicationVersionManager.Core
{
    public class AppVersionSearcher
    {
        #region Fields
        /// <summary>
        /// In AppVersionService this is the same instance handed to AppVersionWriter, so writes
        /// made through the writer are visible here.
        /// </summary>
        private readonly IDocument _document;
        /// <summary>
        /// Subfolder of InstallDir used by GetExecutablePath when no executable path is registered.
        /// </summary>
        private const string BIN_FOLDER = "bin";
        #endregion
        [Obsolete("This method is deprecated since 3.0, please use ctor with no parameters.")]
        internal AppVersionSearcher(IDataContext dataContext)
        {
        }
        public AppVersionSearcher(IDocument document)
        {
            _document = document;
        }

        #region Methods

        #region Public

        /// <summary>
        /// Return available versions of a application
        /// </summary>
        /// <param name="appName">name of the application</param>
        /// <returns>a list of the versions</returns>
        public IList<string> GetApplicationVersions(string appName)
        {
            try
            {
                // ReaderWriterLock throws ApplicationException when the lock is not granted within
                // the timeout, 20000 ms; the catch below logs that and rethrows.
                AppVersionService.readerWriterLock.AcquireReaderLock(AppVersionService.readerWriterLockTimeOut);
                try
                {
                    return _document.GetApplicationVersions(appName);
                }
                finally
                {
                    AppVersionService.readerWriterLock.ReleaseReaderLock();
                }
            }
            catch (ApplicationException)
            {
                AppVersionLogger.LogError("Fail to update application versions from registry due to lock timeout.");
                throw;
            }
        }

        /// <summary>
        /// Return a application for specified application name and version
        /// </summary>
        /// <param name="appName">Name of the application</param>
        /// <param name="version">Version of the application</param>
        /// <param name="platform">Platform: 32/64. If omitted a randomly first found will be selected</param>
        /// <returns>return <see cref="Application"/></returns>
        public Application GetApplication(string appName, string version, string platform = null)
        {
            // A null or empty version means the default application, which may trigger a registry
            // refresh; platform is then ignored.
            if (string.IsNullOrEmpty(version))
            {
                return GetDefaultApplication(appName);
            }

            try
            {
                AppVersionService.readerWriterLock.AcquireReaderLock(AppVersionService.readerWriterLockTimeOut);
                try
                {
                    return _document.GetApplication(appName, version, platform);
                }
                finally
                {
                    AppVersionService.readerWriterLock.ReleaseReaderLock();
                }
            }
            catch (ApplicationException)
            {
                AppVersionLogger.LogError("Fail to update application versions from registry due to lock timeout.");
                throw;
            }
        }

        /// <summary>
        /// Return a list of application of all versions, platforms for specified application name.
        /// </summary>
        /// <param name="applicationName">Name of the application</param>
        /// <param name="productType"></param>
        /// <returns>A list of applications</returns>
        public List<Application> GetApplications(string applicationName, string productType = "DV")
        {
            try
            {
                AppVersionService.readerWriterLock.AcquireReaderLock(AppVersionService.readerWriterLockTimeOut);
                try
                {
                    // The reader lock is already held, so the unlocked internal variant does the
                    // filtering.
                    return GetApplicationsInternal(applicationName, productType);
                }
                finally
                {
                    AppVersionService.readerWriterLock.ReleaseReaderLock();
                }
            }
            catch (ApplicationException)
            {
                AppVersionLogger.LogError("Fail to update application versions from registry due to lock timeout.");
                throw;
            }
        }

        /// <summary>
        /// Unlocked filter, so callers must hold the reader or writer lock. Names match ignoring
        /// case, and product type matching is left to Application.IsProductTypeQualified.
        /// </summary>
        internal List<Application> GetApplicationsInternal(string applicationName, string productType = "DV")
        {
            return _document.FindAllApplications().Where(appVersion =>
                string.Compare(applicationName, appVersion.Name, StringComparison.OrdinalIgnoreCase) == 0 &&
                Application.IsProductTypeQualified(productType, appVersion.ProductType)).ToList();
        }

        /// <summary>
        /// Retrieve a list of applications by a specified version
        /// </summary>
        /// <param name="appName">Name of the application</param>
        /// <param name="version">Version of the application</param>
        /// <param name="platform">32/64 bit</param>
        /// <returns>A list of applications</returns>
        public IList<Application> GetComponents(string appName, string version, string platform)
        {
            // The result is empty when the named application is not found or none of its
            // configured components is registered.
            var applicationList = new List<Application>();

            // Takes and releases the reader lock itself; the rest works on the returned list
            // without the lock.
            var allApps = FindAllApplications();
            // Here name and platform match case-sensitively, and versions match through
            // VersionComparer returning 0.
            var theApplication =
                allApps.FirstOrDefault(
                    x => x.Name == appName && VersionComparer.CompareVersion(x.VersionNumber, version) == 0 && x.Platform == platform);
            if (theApplication == null)
            {
                return applicationList;
            }

            // Each component's relative path is resolved against the parent's InstallDir, which
            // must be non-null, normalized with GetFullPath, and joined to registered entries by
            // exact ExeFilePath string; InstallDir C:\Apps\Tool with SuggestedRelativePath
            // Bin\Sub.exe gives the key C:\Apps\Tool\Bin\Sub.exe.
            var componentApps = from componentInfo in AppNameHelper.GetComponents(theApplication.Name)
                                join application in allApps
                                    on Path.GetFullPath(Path.Combine(theApplication.InstallDir, componentInfo.SuggestedRelativePath)) equals application.ExeFilePath
                                select application;

            applicationList.AddRange(componentApps);

            return applicationList;
        }

        /// <summary>
        /// Returns the default application for specified name.
        /// If there is no one in the persistence tht meets the conditions, return null.
        /// </summary>
        /// <param name="appName"></param>
        /// <returns></returns>
        public Application GetDefaultApplication(string appName)
        {
            Application defaultApp;
            try
            {
                AppVersionService.readerWriterLock.AcquireReaderLock(AppVersionService.readerWriterLockTimeOut);
                try
                {
                    // A null result means no entry is marked default for this name.
                    defaultApp = _document.GetDefaultApplication(appName);
                }
                finally
                {
                    AppVersionService.readerWriterLock.ReleaseReaderLock();
                }
            }
            catch (ApplicationException)
            {
                AppVersionLogger.LogError("Fail to update application versions from registry due to lock timeout.");
                throw;
            }
            if (defaultApp != null)
            {
                return defaultApp;
            }

            // This writer-lock acquisition has no ApplicationException handler, so a timeout
            // propagates without being logged.
            AppVersionService.readerWriterLock.AcquireWriterLock(AppVersionService.readerWriterLockTimeOut);
            try
            {
                // Read before the refresh; the getter takes the reader lock, which
                // ReaderWriterLock grants to a thread already holding the writer lock by counting
                // it as another writer acquisition.
                var latestAsDefaultTypeSetting = AppVersionServiceLocator.Default.LatestAsDefaultTypeSetting;

                // Rescans the registry on the default service, keeping persisted entries and
                // copying default flags; Initialize expects the writer lock to be held, as it is
                // here.
                AppVersionServiceLocator.Default.Initialize(true);

                // Uses the unlocked variant because the writer lock is already held.
                var result = GetLatestApplicationInternal(appName, latestAsDefaultTypeSetting);

                if (result != null)
                {
                    // The flag is set on the returned object; nothing here calls Save.
                    result.IsDefault = true;
                }

                return result;
            }
            finally
            {
                AppVersionService.readerWriterLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Returns the latest application for specified name.
        /// If there is no one in the persistence tht meets the conditions, return null.
        /// </summary>
        /// <param name="appName"></param>
        /// <param name="productType"></param>
        /// <returns></returns>
        public Application GetLatestApplication(string appName, string productType)
        {
            // GetApplications returns a new list, so sorting does not reorder the document; the
            // first element after sorting with Application.CompareOnVersion is taken as the
            // latest, or null when none match.
            var applications = GetApplications(appName, productType);
            applications.Sort(Application.CompareOnVersion);
            return applications.FirstOrDefault();
        }

        internal Application GetLatestApplicationInternal(string appName, string productType)
        {
            // Same as GetLatestApplication but without locking, so the caller must hold the lock.
            var applications = GetApplicationsInternal(appName, productType);
            applications.Sort(Application.CompareOnVersion);
            return applications.FirstOrDefault();
        }

        /// <summary>
        /// Get local file system path for executable file
        /// </summary>
        /// <param name="appName">Name of the application</param>
        /// <param name="version">Version of the application</param>
        /// <param name="platform">Platform: 32/64. If omitted a randomly first found will be selected</param>
        /// <param name="defaultExeName">
        /// If there is no executable file path registered in registry, construct directory path with defaultExeName as the executable file name
        /// </param>
        /// <returns>Local system file path</returns>
        public string GetExecutablePath(string appName,
                                        string version = null,
                                        string platform = null,
                                        string defaultExeName = null)
        {
            Application internalApp;
            // Without a version the default application is used, as in GetApplication.
            if (string.IsNullOrEmpty(version))
            {
                internalApp = GetDefaultApplication(appName);
            }
            else
            {
                try
                {
                    AppVersionService.readerWriterLock.AcquireReaderLock(AppVersionService.readerWriterLockTimeOut);
                    try
                    {
                        internalApp = _document.GetApplication(appName, version, platform);
                    }
                    finally
                    {
                        AppVersionService.readerWriterLock.ReleaseReaderLock();
                    }
                }
                catch (ApplicationException)
                {
                    AppVersionLogger.LogError("Fail to update application versions from registry due to lock timeout.");
                    throw;
                }
            }
            // A missing application is an error here, unlike GetApplication, which returns the
            // document's result as it is.
            if (internalApp == null)
            {
                throw new InvalidOperationException("Can not find the application with name '" + appName + "'");
            }

            var exeFileName = defaultExeName;
            if (exeFileName != null)
            {
                // Appends .exe only when the given name does not already end with it, so "run"
                // becomes "run.exe".
                exeFileName += (exeFileName.EndsWith(".exe") ? string.Empty : ".exe");
            }

            // A registered executable path wins: it is returned as is, or with defaultExeName put
            // in the same folder, so C:\Apps\Tool\bin\main.exe with "run" gives
            // C:\Apps\Tool\bin\run.exe.
            if (!string.IsNullOrEmpty(internalApp.ExeFilePath))
            {
                if (string.IsNullOrEmpty(defaultExeName))
                {
                    return internalApp.ExeFilePath;
                }

                return Path.Combine(Path.GetDirectoryName(internalApp.ExeFilePath), exeFileName);
            }

            // Without an executable path the result is built from InstallDir, so both InstallDir
            // and defaultExeName are required; C:\Apps\Tool with "run" gives
            // C:\Apps\Tool\bin\run.exe.
            if (string.IsNullOrEmpty(internalApp.InstallDir))
            {
                throw new InvalidOperationException("Can not get the executable path for '" + appName +
                                                    "' because no install dir found");
            }

            if (string.IsNullOrEmpty(defaultExeName))
            {
                throw new ArgumentNullException("defaultExeName");
            }

            return Path.Combine(internalApp.InstallDir, BIN_FOLDER, exeFileName);
        }

        /// <summary>
        /// Return all application and its versions
        /// </summary>
        /// <returns>A list of all applications</returns>
        public IList<Application> FindAllApplications()
        {
            try
            {
                AppVersionService.readerWriterLock.AcquireReaderLock(AppVersionService.readerWriterLockTimeOut);
                try
                {
                    // Returns a new list ordered by name, separate from the document's collection.
                    return _document.FindAllApplications().OrderBy(application => application.Name).ToList();
                }
                finally
                {
                    AppVersionService.readerWriterLock.ReleaseReaderLock();
                }
            }
            catch (ApplicationException)
            {
                AppVersionLogger.LogError("Fail to update application versions from registry due to lock timeout.");
                throw;
            }
        }

        /// <summary>
        /// Kept for compatibility; this and the two methods below return constants and read no
        /// setting.
        /// </summary>
        [Obsolete("This method is deprecated, please use GetAutoSetLatestAsDefaultSetting instead.")]
        public bool GetAutoUpdateSetting()
        {//always return true
            return true;
        }

        [Obsolete("This method is deprecated since 3.0. It always returns false.")]
        public bool GetAutoSetLatestAsDefaultSetting()
        {
            return false;
        }

        [Obsolete("This method is deprecated since 3.0. It always returns false.")]
        public bool GetAutoUpdateFromRegistrySetting()
        {
            return false;
        }

        #endregion

        #endregion
    }
}
