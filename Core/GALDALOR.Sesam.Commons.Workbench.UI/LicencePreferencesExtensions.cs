/*
 * Extension methods on the preferences service keep two licence settings: whether the licence
 * dialog appears at startup, and which licence keys have been used. The used keys are stored as
 * one semicolon-joined string and split again on read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI;

public static class LicencePreferencesExtensions
{
    public static bool GetShowLicencesDialogOnStartup(this IPreferencesService preferencesService)
    {
        // With no service the dialog is shown, and the default is also to show it.
        if (preferencesService == null)
        {
            return true;
        }
        return preferencesService.Get(PreferenceKeys.ShowLicencesDialogOnStartup, defaultValue: true);
    }

    public static void SetShowLicencesDialogOnStartup(this IPreferencesService preferencesService, bool doNotShowAgain)
    {
        if (preferencesService != null)
        {
            // The stored value is inverted: passing true stores false, so the dialog is then
            // skipped.
            preferencesService.Set(PreferenceKeys.ShowLicencesDialogOnStartup, !doNotShowAgain);
        }
    }

    public static List<string> GetUsedLicences(this IPreferencesService preferencesService)
    {
        try
        {
            // There is no null check here, but a null service throws inside the try and ends in
            // the empty-list result.
            string text = preferencesService.Get(PreferenceKeys.UsedLicenceKeys, string.Empty);
            // For example, "A;B" gives ["A","B"], while "A;;B" gives three items, one of them
            // empty.
            return (string.IsNullOrEmpty(text) ? new List<string>() : text.Split(';').ToList());
        }
        catch (Exception ex)
        {
            Trace.WriteLine("Error retrieving used licences preference: " + ex.Message);
            return new List<string>();
        }
    }

    public static void SetUsedLicences(this IPreferencesService preferencesService, List<string> usedLicences)
    {
        // An empty list joins to an empty string, which reads back as an empty list.
        string value = string.Join(";", usedLicences);
        if (preferencesService != null)
        {
            preferencesService.Set(PreferenceKeys.UsedLicenceKeys, value);
        }
    }
}
