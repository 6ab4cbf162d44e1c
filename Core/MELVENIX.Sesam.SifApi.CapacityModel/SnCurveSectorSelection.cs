namespace MELVENIX.Sesam.SifApi.CapacityModel;

using MELVENIX.Sesam.SifApi.Core;

/// <summary>
/// Represents a parsed S-N curve sector selection record.
/// Holds the institution, name, and the sector start and end angles.
/// </summary>
public readonly record struct SnCurveSectorSelection(
    string Institution,
    string Name,
    double StartAngleDeg,
    double EndAngleDeg);

/// <summary>
/// Describes the structural characteristics of a fatigue check point element, used for processing-method validation.
/// </summary>
/// <param name="NumberOfStressComponents">Total number of stress components in the element result category.</param>
/// <param name="ElementType">The finite element type.</param>
/// <param name="ElementMethod">The fatigue check point element method.</param>
/// <param name="ElementCheck">The fatigue element check type.</param>
public readonly record struct StrategyValidationContext(
    int NumberOfStressComponents,
    CoreDefinitions.SesamFiniteElementType ElementType,
    CoreDefinitions.SesamFatigueCheckPointElementMethod ElementMethod,
    CoreDefinitions.SesamFatigueElementCheck ElementCheck);
