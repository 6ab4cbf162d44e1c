// Reads the Python helper scripts that are embedded in this assembly; used by PythonScriptingService.
using System.Reflection;

namespace MELVENIX.Sigma.ApplicationCore.PythonHelpers.Scripting
{
    public static class ScriptLoader
    {
        /// <summary>The text of the embedded script <paramref name="name"/> of the resource folder (e.g. "Scripting.PythonScripts").</summary>
        public static string LoadScript(string name, string folder) => Load(name, folder);

        /// <summary>The text of an embedded script that the application runs only for itself.</summary>
        public static string LoadInternalScript(string name, string folder) => Load(name, folder);

        private static string Load(string name, string folder)
        {
            var assembly = typeof(ScriptLoader).Assembly;
            var resource = assembly.GetManifestResourceNames().FirstOrDefault(r => r.EndsWith("." + folder + "." + name, StringComparison.Ordinal))
                ?? throw new FileNotFoundException($"The script '{name}' is not embedded under '{folder}'.");
            using var reader = new StreamReader(assembly.GetManifestResourceStream(resource)!);
            return reader.ReadToEnd();
        }
    }
}
