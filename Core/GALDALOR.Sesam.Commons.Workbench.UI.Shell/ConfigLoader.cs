/*
 * Opens a given file as an executable configuration without user-level merging. It first checks
 * that the file exists, so a missing path fails with a FileNotFoundException that names it.
 */
using System.Configuration;
using System.IO;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Shell
{
    public class ConfigLoader
    {
        public static Configuration LoadCustomConfig(string configFilePath)
        {
            if (!File.Exists(configFilePath))
            {
                throw new FileNotFoundException("Configuration file " + configFilePath + " not found.");
            }

            var fileMap = new ExeConfigurationFileMap { ExeConfigFilename = configFilePath };
            return ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
        }
    }
}
