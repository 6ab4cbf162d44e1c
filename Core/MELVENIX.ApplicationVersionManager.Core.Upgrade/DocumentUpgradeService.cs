using System;

namespace MELVENIX.ApplicationVersionManager.Core.Upgrade
{
    /// <summary>
    /// Brings a document read from a file of an older format up to the current format, so that the
    /// next save writes the current version.
    /// </summary>
    internal static class DocumentUpgradeService
    {
        public static void Upgrade(GlobalConfig config, IDocument document)
        {
            var current = new Version(GlobalConfig.CurrentMajorVersion, GlobalConfig.CurrentMinorVersion);
            if (config.DocVersion < current)
            {
                config.DocVersion = current;
            }
        }
    }
}
