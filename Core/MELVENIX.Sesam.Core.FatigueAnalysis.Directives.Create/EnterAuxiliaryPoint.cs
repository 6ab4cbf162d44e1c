namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Create;

/// <summary>
/// Controls how the auxiliary point is defined.
/// </summary>
public enum EnterAuxiliaryPoint
{
    /// <summary>
    /// The point is defined by a node in the finite element model.
    /// </summary>
    Node,

    /// <summary>
    /// The point is defined by a set of x, y, z coordinates.
    /// </summary>
    Coordinates
}
