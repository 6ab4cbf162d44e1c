namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;

/// <summary>
/// Provides method-specific CSV output schema and strategy metadata for fatigue
/// workflows. Used at the CSV writer boundary to decouple the writer from
/// SesamFatigueCheckPointElementMethod and SesamFatigueSectorMethod branching.
/// </summary>
public interface IElementScreeningMethodStrategy
{
    /// <summary>
    /// The number of principal stress values written per result point; the CSV column count depends
    /// on it.
    /// </summary>
    int PrincipalStressCountPerResultPoint { get; }
    bool HasSecondPrincipalStress { get; }
    string PrimaryDamageHeaderText { get; }
    string SecondaryDamageHeaderText { get; }

    /// <summary>
    /// Returns the principal-stress CSV column headers for the given result point.
    /// The resultPointId is the FatigueResultPointHotSpot Id.
    /// </summary>
    IEnumerable<string> GetCsvPrincipalStressHeaders(int resultPointId);
}
