namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Create;

/// <summary>
/// Interface for CreateDirective types that may hold an enter auxilliary point
/// </summary>
public interface IEnterAuxiliaryPoint
{
    /// <summary>
    /// Controls how the auxiliary point is defined.
    /// </summary>
    EnterAuxiliaryPoint Type { get; }
}
