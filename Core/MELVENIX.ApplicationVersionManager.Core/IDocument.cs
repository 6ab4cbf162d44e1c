/*
 * Application store contract: queries by name, version, platform or product type, plus
 * registration and deletion of single entries, lists or all entries.
 */
using System.Collections.Generic;
namespace MELVENIX.ApplicationVersionManager.Core
{
    public interface IDocument
    {
        Application GetDefaultApplication(string appName);
        IList<string> GetApplicationVersions(string appName);
        IList<Application> FindAllApplications();
        Application GetApplication(string appName, string version, string platform = null);
        /// <summary>
        /// Unlike GetApplication, this selects by product type rather than by version.
        /// </summary>
        Application GetLatestApplication(string appName, string productType);

        void RegisterAppVersion(Application application);
        void RegisterApplications(IList<Application> applications);
        void DeleteApplication(Application application);

        void DeleteAllApplications();
    }
}
