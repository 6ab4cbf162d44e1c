/*
 * Read-only flags telling whether Python and JavaScript scripting are supported.
 */
namespace OBBEBEX.Sigma.ApplicationCore {
    public interface IScriptingCapabilities {
        // package/tp info (read-only)
        bool SupportsPython { get;}
        bool SupportsJavascript { get;}
    }
}
