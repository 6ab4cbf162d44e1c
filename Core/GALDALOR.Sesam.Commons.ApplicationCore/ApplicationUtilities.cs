/*
 * Reads application identity through reflection: the name and version come from the entry assembly
 * when one exists, and fall back to another assembly otherwise.
 */
using System;
using System.IO;
using System.Reflection;

namespace GALDALOR.Sesam.Commons.ApplicationCore
{
    public static class ApplicationUtilities
    {
        public static string GetApplicationName()
        {
            var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly();

            return assembly.GetProductName();
        }

        public static string GetExecutableDirectory()
        {
            // Uses the assembly that contains this code, so the result can differ from the entry
            // assembly's folder.
            var directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            return directory;
        }

        public static Version GetApplicationVersion()
        {
            var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();

            return assembly.GetName().Version;
        }
    }
}
