/*
 * Reads named string settings for one compute service environment from an application
 * configuration section. The constructor finds the section and keeps it. Each property getter then
 * looks up its own key in that section on every access. ToString returns the section name.
 */
using System;
using System.Configuration;

namespace MELVENIX.Sesam.Wind.Cloud.Shared.CloudEnvironmentSettings
{
    public class CloudComputeEnvironmentSettings : ICloudComputeEnvironmentSettings
    {
        private readonly ClientSettingsSection section;

        public CloudComputeEnvironmentSettings(string configurationSectionName)
        {
            section =
                 (ClientSettingsSection)
                 ConfigurationManager.GetSection("userSettings/" + configurationSectionName);
            // userSettings wins. applicationSettings is only tried when userSettings has no
            // section of this name, and a name missing from both throws.
            if (section == null)
            {
                section =
                    (ClientSettingsSection)
                    ConfigurationManager.GetSection("applicationSettings/" + configurationSectionName);
                if (section == null)
                    throw new ArgumentException("Configuration section " + configurationSectionName + " not found");
            }

            // SectionInformation.Name leaves out the group, so a section requested as "Prod" gives
            // "Prod" from either group.
            EnvironmentName = section.SectionInformation.Name;
        }

        public string EnvironmentName { get; }

        public string ServiceBaseUrl
        {
            get { return GetSettingValue("ServiceBaseUrl"); }
        }

        public string AuthenticationClientId
        {
            get { return GetSettingValue("AuthenticationClientId"); }
        }

        public string ApiId
        {
            get { return GetSettingValue("ApiId"); }
        }

        public string AuthenticationReplyUrl
        {
            get { return GetSettingValue("AuthenticationReplyUrl"); }
        }

        public override string ToString()
        {
            return EnvironmentName;
        }

        private string GetSettingValue(string settingName)
        {
            // A missing key gives null. A present key gives the inner text of its value XML, so
            // <value>abc</value> returns "abc".
            return section.Settings.Get(settingName)?.Value.ValueXml.InnerText;
        }
    }
}
