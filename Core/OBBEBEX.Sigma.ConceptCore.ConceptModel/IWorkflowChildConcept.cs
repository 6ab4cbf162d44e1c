namespace OBBEBEX.Sigma.ConceptCore.ConceptModel;

/// <summary>
/// Provides workflow mode for commands with many input instances
/// </summary>
public interface IWorkflowChildConcept
{
    /// <summary>
    /// Marks the current chid concept as checked in the workflow in the input tree
    /// </summary>
    bool IsCheckedInWorkflow { get; set; }
}
