using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
using MELVENIX.Sesam.Sif.Json;
using System;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerGirderLocalBuckling;

/// <summary>
/// Model with the geometry and material data of a stiffener/girder for local buckling checks.
/// </summary>
public struct StiffenerGirderModel
{
    /// <summary>
    /// Gets or sets a value indicating whether this check is a standalone beam check, or whether it is part of a refined panel check with FEM analysis.
    /// </summary>
    public bool StandAloneCheck { get; set; }

    /// <summary>
    /// Gets or sets the direction of the stiffening.Longitudinal stiffeners span along the panel, transverse stiffeners span across the panel.
    /// </summary>
    public SectionDirection Direction { get; set; }

    /// <summary>
    /// T/L 
    /// </summary>
    public SectionType SectionType { get; set; }
    
    /// <summary>
    /// Capacity model id.
    /// </summary>
    public string CapacityModelId { get; set; }

    /// <summary>
    /// Flange thickness.
    /// </summary>
    public double Tf { get; set; }

    /// <summary>
    /// Web thickness.
    /// </summary>
    public double Tw { get; set; }

    /// <summary>
    /// Epsilon
    /// </summary>
    public double Epsilon { get => Math.Sqrt(235 / this.Material.fy); }

    /// <summary>
    /// Material parameter
    /// </summary>
    public double MaterialParameter { get => this.Material.fy / this.Material.E; }

    /// <summary>
    /// Spacing between brackets of longitudinal stiffeners.
    /// </summary>
    public double Ltl { get; set; }

    /// <summary>
    /// Spacing between longitudinal stiffeners.
    /// </summary>
    public double Stl { get; set; }

    /// <summary>
    /// Material
    /// </summary>
    public Material Material { get; set; }

    /// <summary>
    /// As Net area of stiffener
    /// </summary>
    public double As { get; set; }

    /// <summary>
    /// Distance from attached plate to bottom of girder.
    /// </summary>
    public double C { get; set; }

    /// <summary>
    /// Web height of stiffener/girder.
    /// </summary>
    public double Hw { get; set; }
    
    /// <summary>
    /// Moment of inertia stiffener
    /// </summary>
    public double Is { get; set; }

    /// <summary>
    /// Web area of Stiffener/Girder.
    /// </summary>
    public double Aw { get; set; }

    /// <summary>
    /// Flange area Stiffener/Girder.
    /// </summary>
    public double Af { get; set; }

    /// <summary>
    /// Minimum moment of inertia about any axes through flange.
    /// </summary>
    public double Iz { get; set; }
    
    /// <summary>
    /// Cross Section class
    /// <see cref="CrossSectionClass"/>.
    /// </summary>
    public CrossSectionClass CrossSectionClass { get; set; }

}
