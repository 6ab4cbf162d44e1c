/*
 * Reads insight service settings for one environment from an application configuration section,
 * trying the userSettings group before applicationSettings. The constructor finds the section and
 * keeps it. Each property getter re-reads its own key from that section on every access. ToString
 * returns the section name.
 */
using System;
using System.Configuration;

namespace MELVENIX.Sesam.Wind.Cloud.Shared.CloudEnvironmentSettings
{
    public class SesamInsightEnvironmentSettings : ISesamInsightEnvironmentSettings
    {
         private readonly ClientSettingsSection section;

        public SesamInsightEnvironmentSettings(string configurationSectionName)
        {
            section =
                 (ClientSettingsSection)
                 ConfigurationManager.GetSection("userSettings/" + configurationSectionName);
            // applicationSettings is only tried when userSettings has no section of this name. A
            // name found in neither group throws ArgumentException.
            if (section == null)
            {
                section =
                    (ClientSettingsSection)
                    ConfigurationManager.GetSection("applicationSettings/" + configurationSectionName);
                if (section == null)
                    throw new ArgumentException("Configuration section " + configurationSectionName + " not found");
            }

            // SectionInformation.Name has no group prefix, so a section requested as "Test" gives
            // "Test".
            EnvironmentName = section.SectionInformation.Name;
        }

        public string EnvironmentName { get; }

        public string SesamInsightApiId
        {
            get { return GetSettingValue("SesamInsightApiId"); }
        }

        public string SesamInsightAuthenticationClientId
        {
            get { return GetSettingValue("SesamInsightAuthenticationClientId"); }
        }

        public string SesamInsightAuthenticationReplyUrl
        {
            get { return GetSettingValue("SesamInsightAuthenticationReplyUrl"); }
        }

        public string SesamInsightMainUri
        {
            get { return GetSettingValue("SesamInsightMainUri"); }
        }

        public override string ToString()
        {
            return EnvironmentName;
        }

        private string GetSettingValue(string settingName)
        {
            // A missing key gives null. Otherwise this returns the inner text of the setting's
            // value XML, so <value>xyz</value> returns "xyz".
            return section.Settings.Get(settingName)?.Value.ValueXml.InnerText;
        }
    }
}
