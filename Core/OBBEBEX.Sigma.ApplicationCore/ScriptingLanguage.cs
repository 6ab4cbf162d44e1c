/*
 * Scripting languages selectable in the application: JavaScript and Python.
 */
namespace OBBEBEX.Sigma.ApplicationCore {
    public enum ScriptingLanguage {
        JavaScript,
        Python
    }
}
