/*
 * Persistence contract that writes a GlobalConfig and IDocument pair and reads them back.
 * Deserialize takes both by ref, so an implementation can hand the caller new instances. Every
 * other member is marked obsolete, so calls still compile but produce warnings. Their application
 * queries mirror members of IDocument.
 */
using System.Collections.Generic;


namespace MELVENIX.ApplicationVersionManager.Core
{
    public interface IDataContext
    {
        void Serialize(GlobalConfig config, IDocument document);
        void Deserialize(ref GlobalConfig config, ref IDocument document);

        [System.Obsolete("This method is deprecated since 3.0")]
        IList<string> GetApplicationVersions(string appName);
        /// <summary>
        /// The null default for platform is compiled into each call site that leaves it out.
        /// </summary>
        [System.Obsolete("This method is deprecated since 3.0")]
        Application GetApplication(string appName, string version, string platform = null);
        [System.Obsolete("This method is deprecated since 3.0")]
        void RegisterAppVersion(Application application);
        [System.Obsolete("This method is deprecated since 3.0")]
        IList<Application> FindAllApplications();
        [System.Obsolete("This method is deprecated since 3.0")]
        void DeleteApplication(Application application);
        [System.Obsolete("This method is deprecated since 3.0")]
        void DeleteAllApplications();

        [System.Obsolete("This method is deprecated since 3.0")]
        Application GetDefaultApplication(string appName);
        /// <summary>
        /// These settings getters and setters have no counterpart in IDocument.
        /// </summary>
        [System.Obsolete("This method is deprecated since 3.0")]
        bool GetAutoSetLatestAsDefaultSetting();
        [System.Obsolete("This method is deprecated since 3.0")]
        void SetAutoSetLatestAsDefaultSetting(bool isAutoSetLatestAsDefault);

        [System.Obsolete("This method is deprecated since 3.0")]
        bool GetAutoUpdateFromRegistrySetting();
        [System.Obsolete("This method is deprecated since 3.0")]
        void SetAutoUpdateFromRegistrySetting(bool isAutoUpdateFromRegistry);
    }
}
