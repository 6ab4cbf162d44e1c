namespace MELVENIX.SesamX.SesamWorkflows.Concepts.ExecutionModel;

/// <summary>
/// Immutable snapshot of preserve flags.
/// Combines the caller-supplied intent (preserveUserOverrides) with what the template actually has.
/// </summary>
internal readonly struct PreserveFlags
{
    public PreserveFlags(bool preserveUserOverrides, TemplateParameterPreserver userEdits)
    {
        // Each flag is true only when the caller asked to preserve overrides and the template
        // actually holds user values of that kind; either condition false yields false.
        Sima = preserveUserOverrides && userEdits.HasUserSimaValues;
        LoadFactors = preserveUserOverrides && userEdits.HasUserLoadFactorValues;
        Morison = preserveUserOverrides && userEdits.HasUserMorisonTimeValues;
    }

    public bool Sima { get; }
    public bool LoadFactors { get; }
    public bool Morison { get; }
}
