namespace MELVENIX.Sesam.Core.CLI.Commands.Fatigue
{
  using System;
  using System.Linq;

  /// <summary>
  /// Used to generate the .LIS file for SCF
  /// </summary>
  public class CheckPointDamageForLis
  {
    /// <summary>
    /// Gets or sets the checkpoint number
    /// </summary>
    public int CheckPointId { get; set; }

    /// <summary>
    /// Gets or sets the entity number
    /// </summary>
    public int EntityId { get; set; }

    /// <summary>
    /// Gets or sets the damage in the negative z for the 1st principal stress
    /// </summary>
    public double DamageNegativeZ1stPrincipal { get; set; }

    /// <summary>
    /// Gets or sets the result point number in the negative z for the 1st principal stress
    /// </summary>
    public int ResultPointNegativeZ1stPrincipal { get; set; }

    /// <summary>
    /// Gets or sets the damage in the negative z for the 2nd principal stress
    /// </summary>
    public double DamageNegativeZ2ndPrincipal { get; set; }

    /// <summary>
    /// Gets or sets the result point number in the negative z for the 2nd principal stress
    /// </summary>
    public int ResultPointNegativeZ2ndPrincipal { get; set; }

    /// <summary>
    /// Gets or sets the damage in the positive z for the 1st principal stress
    /// </summary>
    public double DamagePositiveZ1stPrincipal { get; set; }

    /// <summary>
    /// Gets or sets the result point number in the positive z for the 1st principal stress
    /// </summary>
    public int ResultPointPositiveZ1stPrincipal { get; set; }

    /// <summary>
    /// Gets or sets the damage in the positive z for the 2nd principal stress
    /// </summary>
    public double DamagePositiveZ2ndPrincipal { get; set; }

    /// <summary>
    /// Gets or sets the result point number in the positive z for the 2nd principal stress
    /// </summary>
    public int ResultPointPositiveZ2ndPrincipal { get; set; }
    
    /// <summary>
    /// Gets the maximum damage of the various results
    /// </summary>
    public double MaxDamage => Math.Max(Math.Max(this.DamageNegativeZ1stPrincipal, this.DamageNegativeZ2ndPrincipal), Math.Max(this.DamagePositiveZ1stPrincipal, this.DamagePositiveZ2ndPrincipal));

    /// <summary>
    /// Gets or sets the S-N curve institution
    /// </summary>
    public string SnCurveInstitution { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the SN Curve Name
    /// </summary>
    public string SnCurveName { get; set; } = string.Empty;
  }
}
