using OBBEBEX.Sigma.ApplicationCore;
using OBBEBEX.Sigma.ModelCore;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts;
/// <summary>
/// Represents the dependencies for a custom analysis.
/// </summary>
public class CustomAnalysisDependencies
{
    /// <summary>
    /// Gets or sets the scripting language selector.
    /// </summary>
    public IScriptingLanguageSelector ScriptingLanguageSelector { get; set; }

    /// <summary>
    /// Gets or sets the scripting service factory.
    /// </summary>
    public IScriptingServiceFactory ScriptingServiceFactory { get; set; }
    
    /// <summary>
    /// Provides information about the scripting capabilities.
    /// </summary>
    public IScriptingCapabilities ScriptingCapabilities { get; set; }

    /// <summary>
    /// Gets or sets the execution strategy.
    /// </summary>
    public ExecutionStrategy ExecutionStrategy { get; set; }
}
