/*
 * Resolves per-user folders for templates, report templates, packages and extensions under the
 * local application data folder, creating any that are missing. Each public method builds on
 * GetUserFolder. That method picks company and product names from the application constants or the
 * defaults and adds a major.minor version level.
 */
using System;
using System.IO;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    public static class WorkspaceHelper
    {
        /// <summary>
        /// Subfolder names under the per-version user folder; the packages entry climbs one level
        /// out of it.
        /// </summary>
        private const string TemplateFolderName = "Templates";
        private const string ReportTemplateFolderName = "ReportTemplates";
        private const string ExtensionsFolderName = "Extensions";
        private const string PackagesFolderName = @"..\packages";

        public const string DefaultProductName = "Workbench";
        public const string DefaultCompanyName = "MELVENIX";

        public static string GetDefaultUserTemplateFolder(this IApplicationConstants applicationConstants)
        {
            var folder = Path.Combine(GetUserFolder(applicationConstants), TemplateFolderName);
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            return folder;
        }

        public static string GetDefaultUserReportTemplateFolder(this IApplicationConstants applicationConstants)
        {
            var folder = Path.Combine(GetUserFolder(applicationConstants), ReportTemplateFolderName);
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            return folder;
        }

        public static string GetDefaultUserPackagesFolder(this IApplicationConstants applicationConstants)
        {
            // GetFullPath collapses the .. segment, so packages sit beside the version folders.
            // For example, LocalApplicationData\company\product\4.2 plus ..\packages becomes
            // LocalApplicationData\company\product\packages, shared by every version.
            var folder = Path.GetFullPath(Path.Combine(GetUserFolder(applicationConstants), PackagesFolderName));
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            return folder;
        }

        public static string GetDefaultUserExtensionsFolder(this IApplicationConstants applicationConstants)
        {
            var folder = Path.Combine(GetUserFolder(applicationConstants), ExtensionsFolderName);
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            return folder;
        }

        private static string GetUserFolder(this IApplicationConstants applicationConstants)
        {
            var userDefinedAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            // Null names from the constants fall back to the default constants; an empty string is
            // not replaced.
            var product = applicationConstants.ProductFolderName ?? DefaultProductName;
            var company = applicationConstants.CompanyFolderName ?? DefaultCompanyName;
            // Only Major and Minor are used below, so releases such as 4.2.1 and 4.2.7 share one
            // folder.
            var version = ApplicationUtilities.GetApplicationVersion();

            // Example: version 4.2.7 gives LocalApplicationData\MELVENIX\Workbench\4.2 with the
            // defaults.
            var folder = Path.Combine(userDefinedAppData, company, product, $"{version.Major}.{version.Minor}");
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            return folder;
        }
    }
}
