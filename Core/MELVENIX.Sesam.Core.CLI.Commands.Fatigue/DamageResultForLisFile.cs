namespace MELVENIX.Sesam.Core.CLI.Commands.Fatigue
{
  using System;

  /// <summary>
  /// Used to generate the .LIS file for SCF
  /// </summary>
  [Obsolete("Use CheckPointDamageForLis instead.")]
  public class DamageResultForLisFile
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
    /// Gets or sets the result point number
    /// </summary>
    public int ResultPointNumber { get; set; }

    /// <summary>
    /// Gets or sets the damage
    /// </summary>
    public double Damage { get; set; }

    /// <summary>
    /// Gets or sets the number of cycles
    /// </summary>
    public int NumberOfCycles { get; set; }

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
