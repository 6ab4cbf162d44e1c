using System;
using System.Linq;

namespace MELVENIX.Sesam.CodeCheck.Plates.BracketLocalBuckling
{
  /// <summary>
  /// A value type, so each copy holds its own geometry and material.
  /// </summary>
  public struct BracketModel
    {
    /// <summary>
    /// Identifier of the capacity model 
    /// For reporting purposes
    /// </summary>
    public string CapacityModelId { get; set; }
    /// <summary>
    /// Thickness of bracket
    /// </summary>
    public double Tb { get; set; }
    /// <summary>
    /// Steel main material, S355, S420 etc.
    /// </summary>
    public Material Material { get; set; }
    /// <summary>
    /// The common factor in the bracket limits, Tb·√(E/fy). For example, Tb = 12, E = 210000 and fy
    /// = 355 give about 12 · 24.32 = 291.9.
    /// </summary>
    public double BracketParameter
    {
      // If fy is zero the double division gives infinity, and if Tb is zero the limit is zero.
      get { return Tb * Math.Sqrt(Material.E / Material.fy); }
    }
    /// <summary>
    /// Selects which of the Equation 8.5 to 8.7 limits BracketCheck applies.
    /// </summary>
    public Stiffeners Stiffeners { get; set; }
    /// <summary>
    /// Distance from the girder web and the toe of the bracket at one end
    /// </summary>
    public double D01 { get; set; }
    /// <summary>
    /// Distance from the girder web and the toe of the bracket at the other end
    /// </summary>
    public double D2 { get; set; }
  }
}
