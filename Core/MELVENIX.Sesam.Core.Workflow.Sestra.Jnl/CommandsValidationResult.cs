namespace MELVENIX.Sesam.Core.Workflow.Sestra.Jnl;

/// <summary>
/// IsValid is taken as given and not derived from the error list, so the two can disagree.
/// </summary>
public class CommandsValidationResult
{
    /// <summary>
    /// The list is stored by reference, so later changes by the caller show through SemanticErrors.
    /// </summary>
    public CommandsValidationResult(bool isValid, List<CommandSemanticError> errors)
    {
        IsValid = isValid;
        SemanticErrors = errors;
    }

    /// <summary>
    /// Indicates whether the commands are valid.
    /// </summary>
    public bool IsValid { get; }

    /// <summary>
    /// List of semantic errors found during validation.
    /// </summary>
    public IEnumerable<CommandSemanticError> SemanticErrors { get; }
}
