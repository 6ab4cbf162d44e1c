/*
 * Holds program-wide settings as mutable static properties that any code can read or assign, with
 * no validation or parsing here. Strings start empty, flags start false and Port starts null, so
 * readers must handle those unset values.
 */
using System;

namespace MELVENIX.One.Licensing.Thales.LicenseManager
{
    public static class AppArguments
    {
        public static string Product { get; set; } = string.Empty;

        /// <summary>
        /// Port is the only nullable setting, so an unset port is null rather than zero.
        /// </summary>
        public static int? Port { get; set; } = null;

        public static string ApplicationPath { get; set; } = string.Empty;

        public static bool DefaultScpPath { get; set; } = false;

        public static string Language { get; set; } = string.Empty;

        public static bool LocalDirectoriesOnly { get; set; } = false;

        public static bool SkipLangBar { get; set; } = false;

        public static string ErrorMessage { get; set; } = string.Empty;
        public static String VersionSLA { get; set; } = string.Empty;
        public static String VersionLabel { get; set; } = string.Empty;

        public static bool AdminMode { get; set; } = false;

        public static string AddKey { get; set; } = string.Empty;

        public static string Description { get; set; } = string.Empty;

        public static string Activate { get; set; } = string.Empty;

    }
}
