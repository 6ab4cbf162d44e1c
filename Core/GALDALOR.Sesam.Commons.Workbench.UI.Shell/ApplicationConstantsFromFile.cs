/*
 * Reads the same settings as its base class, but from the first *.config file that
 * Directory.GetFiles returns from the executing assembly's folder, instead of from the
 * application's own configuration.
 */
using System;
using System.Configuration;
using System.IO;
using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Shell
{
    public class ApplicationConstantsFromFile : ApplicationConstants
    {
        private readonly Configuration configuration = null;

        public ApplicationConstantsFromFile()
        {
            // Any failure while locating or loading the file is swallowed. Configuration then
            // stays null, so every setting reads as null and only the base class's fallbacks
            // apply.
            try
            {
                this.configuration = FindAndLoadConfigurationFromFile();
            }
            catch
            {
            } // just go on
        }

        protected override string GetAppSetting<T>(System.Linq.Expressions.Expression<Func<T>> memberAccessExpression)
        {
            // The settings indexer yields null for an unknown key, hence the second null check.
            return configuration?.AppSettings.Settings[memberAccessExpression.GetName()]?.Value;
        }

        private static Configuration FindAndLoadConfigurationFromFile()
        {
            var ownFolder = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            if (ownFolder == null)
            {
                return null;
            }
            var configFiles = Directory.GetFiles(ownFolder, "*.config");
            if (configFiles.Length <= 0)
            {
                return null;
            }
            return ConfigLoader.LoadCustomConfig(configFiles[0]);
        }
    }
}
