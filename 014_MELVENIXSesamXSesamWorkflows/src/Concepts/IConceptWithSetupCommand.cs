using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts;
/// <summary>
/// Implemented by concepts that may need a setup step before their main commands run.
/// </summary>
public interface IConceptWithSetupCommand
{

    #region Methods

    /// <summary>
    /// Gets the command for the setup or null if no setup is defined
    /// </summary>
    public IExecutableCommand? GetSetupCommand();

    #endregion Methods
}
