/*
 * Serves workbench settings by reading and writing each one through the injected preferences
 * service, with a fallback default when a key is unset. Package sources, templates and extensions
 * are stored as string arrays. They are parsed into typed specs on every read and written back
 * through ToString, so each getter returns a new array. The two folder getters fall back to the
 * process's current directory, taken at the moment of each read.
 */
#pragma warning disable CA1416
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI;

public class ApplicationPreferences : IApplicationPreferences
{
    private readonly IPreferencesService preferencesService;

    private readonly IApplicationConstants applicationConstants;

    /// <summary>
    /// The fallback is evaluated on every access, so while the key is unset the result follows any
    /// later change of the current directory.
    /// </summary>
    public string DefaultWorkspaceFolder => this.preferencesService.Get(PreferenceKeys.DefaultWorkspaceFolder, Directory.GetCurrentDirectory());

    public string DefaultTemplateFolder => this.preferencesService.Get(PreferenceKeys.UserTemplatesFolder, Directory.GetCurrentDirectory());

    public string ExecutableFolder => ApplicationUtilities.GetExecutableDirectory();

    public IEnumerable<PackageSource> PackageSources
    {
        get
            {
            // When unset, this falls back to the application constants' default list; ToArray
            // parses every entry here, so a bad entry fails on read rather than during later
            // enumeration.
            return (from x in this.preferencesService.Get(PreferenceKeys.PackageSources, this.applicationConstants.DefaultPackageSources)
                select PackageSource.Parse(x)).ToArray();
            }
        set
            {
            // Reading the value back depends on Parse accepting what ToString produced for each
            // source.
            this.preferencesService.Set(PreferenceKeys.PackageSources, (from x in value
                select x.ToString()).ToArray());
            }
    }

    public IEnumerable<PackageSpec> Templates
    {
        get
            {
            // With no stored key this yields an empty array.
            return (from x in this.preferencesService.Get(PreferenceKeys.Templates, Array.Empty<string>())
                select PackageSpec.Parse(x)).ToArray();
            }
        set
            {
            this.preferencesService.Set(PreferenceKeys.Templates, (from x in value
                select x.ToString()).ToArray());
            }
    }

    public IEnumerable<PackageSpec> Extensions
    {
        get
            {
            return (from x in this.preferencesService.Get(PreferenceKeys.Extensions, Array.Empty<string>())
                select PackageSpec.Parse(x)).ToArray();
            }
        set
            {
            this.preferencesService.Set(PreferenceKeys.Extensions, (from x in value
                select x.ToString()).ToArray());
            }
    }

    public string ExtensionsFolder
    {
        get
            {
        // Returns null when the key is unset, so callers must handle a missing folder.
        return this.preferencesService.Get<string>(PreferenceKeys.ExtensionsFolder, null);
            }
        set
            {
            this.preferencesService.Set(PreferenceKeys.ExtensionsFolder, value);
            }
    }

    public ApplicationPreferences(IPreferencesService preferencesService, IApplicationConstants applicationConstants)
    {
        this.preferencesService = preferencesService;
        this.applicationConstants = applicationConstants;
    }
}
