/*
 * Supplies application settings through IApplicationConstants, reading most of them from the
 * appSettings section under a key derived from each property's own expression. Values are looked
 * up again on every access, and a few properties add fallbacks or parse the raw string.
 * GetAppSetting is the one lookup point and is virtual, so a subclass can change the source while
 * every property and its fallback stays the same.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq.Expressions;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Shell
{
    public class ApplicationConstants : IApplicationConstants
    {
        private const string FrameworkName = "workbench";

        public Type WorkspaceType => typeof(Workspace);

        public string UserFolder => GetAppSetting(() => UserFolder);

        public string StatusListFeedUri => GetAppSetting(() => StatusListFeedUri);

        public string StatusListUri => GetAppSetting(() => StatusListUri);

        public string CompanyFolderName => GetAppSetting(() => CompanyFolderName) ?? "MELVENIX";

        public string ProductFolderName => GetAppSetting(() => ProductFolderName) ?? "Workbench";

        public string JsCommandDocument => GetAppSetting(() => JsCommandDocument);

        /// <summary>
        /// Entries are semicolon-separated, so "a;b" gives two sources; the setting must exist,
        /// since Split is called directly on the lookup result.
        /// </summary>
        public string[] DefaultPackageSources => GetAppSetting(() => DefaultPackageSources).Split(';');

        /// <summary>
        /// A missing setting becomes "False" and parses to false; any value other than true or
        /// false, in any letter case, makes bool.Parse throw.
        /// </summary>
        public bool HideVisualizationViewRotationModes =>
            bool.Parse(GetAppSetting(() => HideVisualizationViewRotationModes) ?? false.ToString());

        public IEnumerable<string> SupportedFrameworkMonikers
        {
            get
            {
                // The iterator is lazy, so the version is read only when enumeration starts; for
                // version 2.5 it yields workbench, workbench2 and workbench25.
                var applicationVersion = ApplicationUtilities.GetApplicationVersion();

                // unversioned app setting.
                yield return FrameworkName;

                yield return $"{FrameworkName}{applicationVersion.Major}";

                yield return $"{FrameworkName}{applicationVersion.Major}{applicationVersion.Minor}";
            }
        }

        public string DefaultNewWorkspaceName => GetAppSetting(() => DefaultNewWorkspaceName);

        public string TemplateExtension => GetAppSetting(() => TemplateExtension);

        public string ConceptTemplateExtension => GetAppSetting(() => ConceptTemplateExtension);

        public string CustomerPortalUrl => GetAppSetting(() => CustomerPortalUrl);

        public string HelpTopics => GetAppSetting(() => HelpTopics);

        public string HelpLicences => GetAppSetting(() => HelpLicences);

        public string UserManual => GetAppSetting(() => UserManual);

        public string WorkspaceExtension => GetAppSetting(() => WorkspaceExtension);

        public string WorkspaceFolder => GetAppSetting(() => WorkspaceFolder);

        public string TelemetryServiceOptInRoute => GetAppSetting(() => TelemetryServiceOptInRoute);

        /// <summary>
        /// An absent key yields null.
        /// </summary>
        protected virtual string GetAppSetting<T>(Expression<Func<T>> memberAccessExpression)
        {
            return ConfigurationManager.AppSettings[memberAccessExpression.GetName()];
        }
    }
}
