using System;
using System.IO;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
   public static class PreferencesServiceExtensions
   {
      /// <summary>
      /// Returns the user-specific folder for the given preference key. If not set, defaults to
      /// {documentsFolder}/{programName}/{defaultFolder} and creates it when missing.
      /// </summary>
      /// <param name="preferencesService"></param>
      /// <param name="preferenceKey"></param>
      /// <param name="programName"></param>
      /// <param name="defaultFolder"></param>
      /// <returns></returns>
      /// <summary>Reads the preference stored under the key's name.</summary>
      public static T Get<T>(this IPreferencesService preferencesService, PreferenceKeys preferenceKey, T defaultValue = default)
      {
         return preferencesService.Get(preferenceKey.ToString(), defaultValue);
      }

      public static string GetUserFolder(this IPreferencesService preferencesService,
                                         PreferenceKeys preferenceKey,
                                         string programName,
                                         string defaultFolder)
      {
         // Only a null preference triggers the default. An empty string is returned as stored.
         var result =
            preferencesService.Get<string>(preferenceKey);
         if (result == null)
         {
            // A null program name falls back to "Workbench". For example, "Projects" gives
            // Documents/Workbench/Projects.
            result = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment
                                                                            .SpecialFolder
                                                                            .MyDocuments),
                                               programName ?? "Workbench"),
                                  defaultFolder);
            // The default is created but not saved back to preferences, so it is computed again on
            // every call. A folder path that is set explicitly is never created here.
            if (!Directory.Exists(result))
            {
               Directory.CreateDirectory(result);
            }
         }

         return result;
      }
   }
}
