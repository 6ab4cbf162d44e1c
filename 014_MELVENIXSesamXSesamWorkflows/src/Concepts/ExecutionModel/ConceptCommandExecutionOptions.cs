namespace MELVENIX.SesamX.SesamWorkflows.Concepts.ExecutionModel;

// Record that contains extended options of ConceptCommand execution.
public record ConceptCommandExecutionOptions
{
    // Message displayed to user when the Analysis execution fails i.e. after an unexpected exception is thrown
    // during AnalysisProvider execution.
    public string ExecutionFailedMessage { get; init; } = "Analysis execution failed.";

    // Decides whether input files are generated or not.
    public bool GenerateInputFiles { get; init; } = true;

    // Decides whether input files are copied into the target DLC folders.
    public bool CopyInputFilesToDlcFolders { get; init; } = true;

    // Decides whether main executable is invoked or not.
    public bool ExecuteConcept { get; init; } = true;

    // Decides whether changes done by user to input files during DLC selection are preserved (i.e. updated on top of generated file).
    public bool PreserveUserOverrides { get; init; } = WorkflowConfiguration.Current.PreserveUserOverrides;
}
