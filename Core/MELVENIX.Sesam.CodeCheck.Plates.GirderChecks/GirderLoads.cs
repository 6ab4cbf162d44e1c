/*
 * Mutable value type carrying the design forces, stresses and pressure state for one girder load
 * case; GirderEffectiveWidth reads its stress members, and as a struct each assignment copies it.
 */
using MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks;

namespace MELVENIX.Sesam.CodeCheck.Plates.GirderChecks
{
  public struct GirderLoads
  {
    public double NSdSimp { get; set; }
    public double pSd { get; set; }
    public double VSd { get; set; }
    public double Le { get; set; }
    public EngineeringModelPlateGeometry PlateGeometry { get; set; }
    public double NySd { get; set; }
    public double SigmaYYR { get; set; }
    public double NE { get; set; }
    public double qSd { get; set; }

    /// <summary>
    /// qSd action, Tension, Pressure, No action
    /// </summary>
    public DesignLateralPressure qSdAction { get; set; }
    public double SigmaXXSd { get; set; }
    public double SigmaYYSd { get; set; }
    public double TauXYSd { get; set; }
    /// <summary>
    /// Compression or CompressionAndTension selects the span-based transverse factor in
    /// GirderEffectiveWidth.Method1.
    /// </summary>
    public GirderStressState GirderStressStateInTransverseDirection { get; set; }
    public bool PlateIsNotTransverseCompressionEffective { get; set; }
  }
}
