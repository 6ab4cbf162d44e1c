using MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks;

namespace MELVENIX.Sesam.CodeCheck.Plates.GirderChecks
{
  /// <summary>
  /// Precomputed girder resistances, passed as the model to the beam-column criteria.
  /// </summary>
  public class GirderResistanceParameterModel
  {
    public string CapacityModelId { get; set; }
    public bool CheckGirderSide { get; set; }
    public bool CheckPlateSide { get; set; }
    public StiffenerCheckModel.TensionFieldOption TensionFieldAction { get; set; }

    /// <summary>
    /// LGk
    /// </summary>
    public double LGk { get; set; }
    /// <summary>
    /// zHat
    /// </summary>
    public double zHat { get; set; }
    /// <summary>
    /// N_Rd
    /// </summary>
    public double NRd { get; set; }
    /// <summary>
    /// Nk_GRd
    /// </summary>
    public double NkGRd { get; set; }
    /// <summary>
    /// Nk_pRd
    /// </summary>
    public double NkpRd { get; set; }
    /// <summary>
    /// MG2Rd
    /// </summary>
    public double MG2Rd { get; set; }
    /// <summary>
    /// MGRd
    /// </summary>
    public double MGRd { get; set; }
    /// <summary>
    /// MpRd
    /// </summary>
    public double MpRd { get; set; }
    /// <summary>
    /// TauRd
    /// </summary>
    public double TauRd { get; set; }
    /// <summary>
    /// TauRdy
    /// </summary>
    public double TauRdy { get; set; }
  }
}
