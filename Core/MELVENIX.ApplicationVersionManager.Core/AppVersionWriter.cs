/*
 * Write-side API over the application document shared with AppVersionService and
 * AppVersionSearcher. Each operation takes the static writer lock from AppVersionService,
 * delegates to the document and releases the lock in a finally block; a lock timeout raises
 * ApplicationException, which is logged and rethrown. The writer calls only the document, and
 * AppVersionService.Save is what serializes it.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MELVENIX.ApplicationVersionManager.Core
{
    public class AppVersionWriter
    {
        #region Fields
        /// <summary>
        /// The document given by the owner; in AppVersionService it is the same instance the
        /// searcher reads.
        /// </summary>
        private readonly IDocument _document;
        #endregion
        [Obsolete("This method is deprecated since 3.0.")]
        internal AppVersionWriter(IDataContext dataContext)
        {
        }
        public AppVersionWriter(IDocument document)
        {
            _document = document;
        }

        #region Register Methods

        /// <summary>
        /// Register or update a value in registry persistence and appversion domain entity.
        /// Application.Name and Application.ProductType determine one registry entry
        /// </summary>
        /// <param name="application"></param>
        public void RegisterApplication(Application application)
        {
            try
            {
                // The writer lock excludes all readers, so searchers never see the document in the
                // middle of an update.
                AppVersionService.readerWriterLock.AcquireWriterLock(AppVersionService.readerWriterLockTimeOut);
                try
                {
                    // Changes are not persisted until AppVersionService.Save; a later
                    // Reload(false) refills the document from the settings file and drops unsaved
                    // registrations.
                    _document.RegisterAppVersion(application);
                }
                finally
                {
                    AppVersionService.readerWriterLock.ReleaseWriterLock();
                }
            }
            catch (ApplicationException)
            {
                AppVersionLogger.LogError("Fail to update application versions from registry due to lock timeout.");
                throw;
            }
        }
        #endregion

        #region Delete Methods

        /// <summary>
        /// Remove an application from persistence. Application.Name and Application.ProductType determine
        /// one registry entry.
        /// </summary>
        /// <param name="application"></param>
        public void DeleteApplication(Application application)
        {
            try
            {
                AppVersionService.readerWriterLock.AcquireWriterLock(AppVersionService.readerWriterLockTimeOut);
                try
                {
                    // An entry that came from a registry scan comes back on the next Reload(true),
                    // since that merge adds every scanned entry again.
                    _document.DeleteApplication(application);
                }
                finally
                {
                    AppVersionService.readerWriterLock.ReleaseWriterLock();
                }
            }
            catch (ApplicationException)
            {
                AppVersionLogger.LogError("Fail to update application versions from registry due to lock timeout.");
                throw;
            }
        }

        /// <summary>
        /// Clear all recorded applications from persistence
        /// </summary>
        public void DeleteAllApplications()
        {
            try
            {
                AppVersionService.readerWriterLock.AcquireWriterLock(AppVersionService.readerWriterLockTimeOut);
                try
                {
                    // Empties the shared document; the next Save would then write it with no
                    // applications.
                    _document.DeleteAllApplications();
                }
                finally
                {
                    AppVersionService.readerWriterLock.ReleaseWriterLock();
                }
            }
            catch (ApplicationException)
            {
                AppVersionLogger.LogError("Fail to update application versions from registry due to lock timeout.");
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Deprecated setters accept a value and ignore it.
        /// </summary>
        [Obsolete("This method is deprecated, please use SetAutoSetLatestAsDefaultSetting instead.")]
        public void SetAutoUpdateSetting(bool autoUpdate)
        {

        }

        [Obsolete("This method is deprecated since 3.0")]
        public void SetAutoSetLatestAsDefaultSetting(bool autoSetLatestAsDefault)
        {
        }

        [Obsolete("This method is deprecated since 3.0")]
        public void SetAutoUpdateFromRegistrySetting(bool autoUpdateFromRegistry)
        {
            
        }
    }
}
