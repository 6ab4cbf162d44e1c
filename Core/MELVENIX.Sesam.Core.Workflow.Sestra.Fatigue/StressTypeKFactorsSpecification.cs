namespace MELVENIX.Sesam.Core.Workflow.Sestra.Fatigue;

/// <summary>
/// Specification for stress type k-factors (stress concentration factors)
/// applied to all plate stresses by the workflow.
///
/// When a point already provides a explicit k-factor, this stress type factor specification
/// is applied multiplied with this explicit k-factor to determine the stress concentration.
///
/// When a point does not provide a explicit k-factor, the stress concentration will be set directly to value of this k-factor.
/// </summary>
public class StressTypeKFactorsSpecification
{
    /// <summary>
    /// Gets or sets the k-factor for nominal stress concentration.
    /// Used to scale Nominal plate stresses (normal and shear).
    /// Specified as an array of 1 or 2 values: [value] for both singular and dual point contexts,
    /// or [value0, value1] for in-plane / out-of-plane specific context.
    /// </summary>
    public double[] StressConcentrationFactors { get; set; }
}
