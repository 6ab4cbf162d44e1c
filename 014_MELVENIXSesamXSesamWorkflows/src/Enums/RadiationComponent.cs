namespace MELVENIX.SesamX.SesamWorkflows.Enums;

/// <summary>
/// Enum for different radiation components (6 DOFs)
/// </summary>
public enum RadiationComponent
{
    /// <summary>
    /// Members follow the order translations first, then rotations, about x, y and z.
    /// </summary>
    Tx,

    Ty,

    Tz,

    Rx,

    Ry,

    Rz
}
