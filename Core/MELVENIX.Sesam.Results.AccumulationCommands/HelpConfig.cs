namespace MELVENIX.Sesam.Results.AccumulationCommands;

/// <summary>
/// Help information flags
/// </summary>
internal static class HelpConfig
{
    //Flags to control whether help information should be displayed for the specific commands.
    internal const bool ShowAccumulationRootCommandHelp = true;
    /// <summary>
    /// These are const bool, so the compiler folds every check on them and code under a false
    /// branch is dropped.
    /// </summary>
    internal const bool ShowAccumulateCommandHelp = true;
    internal const bool ShowGenerateInputCommandHelp = true;
}
