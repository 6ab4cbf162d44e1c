/*
 * Exposes fixed application-wide values: template and workspace file extensions, the workspace
 * type, user and workspace folders, help and portal addresses, status feed URIs, company and
 * product folder names, default package sources, supported framework monikers, the default new
 * workspace name, a telemetry opt-in route and a flag for hiding visualization rotation modes.
 */
using System;
using System.Collections.Generic;

namespace GALDALOR.Sesam.Commons.ApplicationCore {
    public interface IApplicationConstants {
        string JsCommandDocument { get; }

        string TemplateExtension { get; }

        string ConceptTemplateExtension { get; }

        string CustomerPortalUrl { get; }

        string HelpTopics { get; }

        string HelpLicences { get; }

        string UserManual { get; }

        string WorkspaceExtension { get; }

        Type WorkspaceType { get; }

        string UserFolder { get; }

        string WorkspaceFolder { get; }

        string StatusListFeedUri { get; }

        string StatusListUri { get; }

        string CompanyFolderName { get; }

        string ProductFolderName { get; }

        string[] DefaultPackageSources { get; }

        IEnumerable<string> SupportedFrameworkMonikers { get; }

        string DefaultNewWorkspaceName { get; }

        string TelemetryServiceOptInRoute { get; }

        bool HideVisualizationViewRotationModes { get; }
    }
}
