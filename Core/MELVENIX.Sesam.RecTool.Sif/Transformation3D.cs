namespace MELVENIX.Sesam.RecTool.Sif;

/// <summary>
/// Holds a point M and three rotation angles in global coordinates, with no conversion or
/// validation of its own.
/// </summary>
public struct Transformation3D
{
    public double xm { get; set; } // m - x coordinate for point M, given in glb.system , coordinates for transformation
    public double ym { get; set; } // m - y coordinate for point M, given in glb.system,  coordinates for transformation
    public double zm { get; set; } // m - z coordinate for point M, given in glb.system , coordinates for transformation

    /// <summary>
    /// The angles are in degrees and are applied in the order phi, theta, psi.
    /// </summary>
    public double phi { get; set; } // grad - rotation angle to first rotation around the global system
    public double theta { get; set; } // grad - rotation angle to second rotation around the global system
    public double psi { get; set; } // grad - rotation angle to third rotation around the global system

}
