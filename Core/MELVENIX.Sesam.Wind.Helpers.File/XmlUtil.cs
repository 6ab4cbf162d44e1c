using System;
using System.IO;
using System.Linq;
using MELVENIX.Sesam.Wind.Helpers.Core;
using SesamWindFatigueResults;

namespace MELVENIX.Sesam.Wind.Helpers.File
{
    public static class XmlUtil
    {
        /// <summary>
        /// The version of this program that ran the load case in the cloud, from the run record
        /// (ApplicationsUsed.xml) in its folder: the cloud-run entry of SesamWindManager; null when
        /// there is none.
        /// </summary>
        public static Version GetCloudVersionFromApplicationsXml(string folder)
        {
            var recordFile = Path.Combine(folder, "ApplicationsUsed.xml");
            if (!System.IO.File.Exists(recordFile))
                return null;
            var record = XmlSerialization<SesamWindFatigueResults.SesamWindFatigueResults>.Deserialize(recordFile);
            var entry = record?.ApplicationsUsed?.FirstOrDefault(a => a.CloudRun && a.Name == "SesamWindManager");
            return Version.TryParse(entry?.Version, out var version) ? version : null;
        }
    }
}
