using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using MELVENIX.Sesam.Telemetry.Logger;
using MELVENIX.Sesam.Telemetry.PreferenceClient.DTO;
using MELVENIX.Sesam.Telemetry.PreferenceClient.Interfaces;
using Newtonsoft.Json;

namespace MELVENIX.Sesam.Telemetry.PreferenceClient
{
    /// <summary>
    /// Keeps the user's preference as JSON in <see cref="EventLogger.TelemetryPreferencesFilePath"/> and runs the
    /// consent migrations on every read.
    /// </summary>
    public class PreferenceHandler : IPreferenceHandler
    {
        private readonly IEnumerable<IConsentMigration> migrations;

        public PreferenceHandler(IEnumerable<IConsentMigration> migrations)
        {
            this.migrations = migrations;
        }

        public UserTelemetryPreference GetTelemetryPreference()
        {
            // A missing file is created holding Unset, so the next read finds a file.
            if (!File.Exists(EventLogger.TelemetryPreferencesFilePath))
            {
                var unset = new UserTelemetryPreference { TelemetryPreference = TelemetryPreference.Unset, Timestamp = DateTime.UtcNow };
                Write(unset);
                return unset;
            }

            var preference = JsonConvert.DeserializeObject<UserTelemetryPreference>(File.ReadAllText(EventLogger.TelemetryPreferencesFilePath));
            var migrated = false;
            // Every migration that applies runs, in enumeration order. Each sees the output of
            // those before it.
            foreach (var migration in migrations)
            {
                if (migration.ShouldApply(preference))
                {
                    preference = migration.Apply(preference);
                    migrated = true;
                }
            }

            // Written back only after a change, so plain reads leave the file as it is.
            if (migrated)
            {
                Write(preference);
            }

            return preference;
        }

        public TelemetryPreference? SetUserPreference(TelemetryPreference preference, string policyVersion, int retries)
        {
            var record = new UserTelemetryPreference { TelemetryPreference = preference, Timestamp = DateTime.UtcNow, TelemetryPolicyVersion = policyVersion };
            // Tries up to retries times, 200 ms apart. An IOException on the last try propagates.
            // With retries of 1 or less, the first one does. Other exceptions propagate at once.
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    Write(record);
                    break;
                }
                catch (IOException) when (attempt < retries)
                {
                    Thread.Sleep(200);
                }
            }

            // Reads back through the migrations, so the value returned is the one a later read
            // would give.
            return GetTelemetryPreference()?.TelemetryPreference;
        }

        private static void Write(UserTelemetryPreference preference)
        {
            // File.WriteAllText does not create missing folders, so the folder is made first.
            Directory.CreateDirectory(Path.GetDirectoryName(EventLogger.TelemetryPreferencesFilePath));
            File.WriteAllText(EventLogger.TelemetryPreferencesFilePath, JsonConvert.SerializeObject(preference, Formatting.Indented));
        }
    }
}
