/*
 * Mutable value type holding girder geometry, section data, material and check options, read
 * through an evaluation context by GirderEffectiveWidth and GirderResistanceParameters; as a
 * struct, each assignment copies it.
 */
namespace MELVENIX.Sesam.CodeCheck.Plates.GirderChecks
{
  public struct GirderCheckModel
  {
    public MELVENIX.Sesam.Sif.Json.EntSectionTypes GirderSectionType { get; set; }
    public MELVENIX.Sesam.Sif.Json.SectionParametersIndependent GirderSection { get; set; }
    public MELVENIX.Sesam.SifApi.DataTypes.SectionGeneralProperties GeneralSection { get; set; }
    public string CapacityModelId { get; set; }
    /// <summary>
    /// Method1 selects GirderEffectiveWidth.Method1; any other value selects Method2.
    /// </summary>
    public CommonEnums.EffectiveWidthMethod EffectiveWidthMethod { get; set; }
    public bool CheckGirderSide { get; set; }
    public bool CheckPlateSide { get; set; }
    public double LkG { get; set; }
    public double GirderSpan { get; set; }
    public double GirderSpacing { get; set; }
    public double StiffenerSpacing { get; set; }
    public double PlateThickness { get; set; }
    public Material Material { get; set; }
    public double GirderNetShearArea { get; set; }
    public StiffenerGirderLocalBuckling.StiffenerGirderModel StiffenerGirderModel { get; set; }
    public StiffenerChecks.StiffenerCheckModel StiffenerCheckModel { get; set; }
    public double DistanceBetweenTrippingBrackets { get; set; }
    /// <summary>
    /// Caps the lateral torsional buckling lengths in GirderResistanceParameters only when
    /// positive; zero or negative leaves them at 0.4 and 0.8 times GirderSpan.
    /// </summary>
    public double DistanceBetweenLateralSupports { get; set; }
  }
}
