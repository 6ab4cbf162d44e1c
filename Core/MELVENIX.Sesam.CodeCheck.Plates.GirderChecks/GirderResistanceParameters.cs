/*
 * Computes girder resistance values in the constructor from one evaluation context. It first
 * obtains the effective width Le, then builds cross-section properties with Le as the plate width
 * on both sides. From these it derives the axial resistance, girder-side and plate-side buckling
 * resistances, two lateral torsional moment resistances, two section moment resistances and the
 * Euler load NE. All results are read-only properties fixed at construction, so each model or load
 * change needs a new instance.
 */
using System;
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks;

namespace MELVENIX.Sesam.CodeCheck.Plates.GirderChecks
{
  public class GirderResistanceParameters
  {
    public const string Reference = "Girder resistance parameters, see MELVENIX-RP-C201, Section 7.9 Resistance parameters for girders.";
    public GirderResistanceParameters(EvaluationContext<GirderCheckModel, GirderLoads> c)
    {
      // Le drives everything below, as the plate width added to the girder area and as the
      // effective plate width of the combined section.
      this.Le = new GirderEffectiveWidth(c).Le;
      double plateThickness = c.Model.PlateThickness;
      double effWidth = Le;
      IndependentCrossSectionParameters cs = CrossSectionCalculations.IndependentCrossSectionPropertiesCalculationsFromJsonRepresentationOld(
        c.Model.GirderSection,
        c.Model.GeneralSection,
        c.Model.GirderSectionType,
        plateThickness,
        plateThickness,
        effWidth,
        Le
        );

      // Girder-only area, flange plus web; each axial resistance adds Le * PlateThickness to it.
      double areaGirderTot = cs.AreaFlange + cs.AreaWeb;

      // Torsional buckling
      double areaCS = cs.AreaCombinedCrossSection;
      double inertiaIs = cs.Isp;
      // Radius of gyration sqrt(Isp/A) of the combined section, passed with zG or zP to the
      // buckling formula.
      double iGP = Math.Sqrt(inertiaIs / areaCS);
      (double zG, double zP) = UtilityStiffenerFormulas.DistancesToNeutralAxis(
        effWidth, effWidth,
        plateThickness, plateThickness,
        cs.FlangeThickness, cs.WebHeight,
        cs.AreaWeb, cs.AreaFlange);
      double lG = c.Model.GirderSpan;

      // Example: A_G = 5000, Le = 1000, t = 10, fy = 355 and GammaM = 1.15 give 15000 * 355 / 1.15
      // ≈ 4,630,435.
      NRd = ComputeNRd(
        areaGirderTot, Le,
        plateThickness, c.Model.Material.fy, c.Model.Material.GammaM);

      // Nk_GRd
      GirderTorsionParameters girderTorsionParameters = new GirderTorsionParameters(c);
      double f_r = girderTorsionParameters.fTG;
      // Girder side uses the torsional strength fTG and distance zG; the plate side below uses fy
      // and zP, both over the full span.
      NkGRd = ComputeNkGRd(
        areaGirderTot, Le,
        plateThickness, f_r, iGP, zG, lG, c.Model.Material.E, c.Model.Material.GammaM);
      
      // Nk_pRd
      f_r = c.Model.Material.fy;
      NkpRd = ComputeNkpRd(
        areaGirderTot, Le,
        plateThickness, f_r, iGP, zP, lG, c.Model.Material.E, c.Model.Material.GammaM);
      

      // Ms1Rd Lateral torsional buckling, continuous girder - length 0.4*maxSpan, limited by the distance between lateral supports
      double jY = cs.InertiaMomentY;
      double lAB = c.Model.DistanceBetweenLateralSupports;
      double minL = 0.4 * c.Model.GirderSpan;
      // A positive lateral support distance shorter than 0.4 * span replaces it; e.g. span 10000
      // with lAB 3000 gives 3000, while lAB 5000 keeps 4000.
      if (lAB > 0 && lAB < minL)
        minL = lAB;
      double fTG = GirderTorsionParameters.ComputeFTG(
        cs.AreaFlange, cs.AreaWeb,
        jY, minL,
        c.Model.Material.E, c.Model.Material.fy);
      // Girder-side section modulus Isp/zG, reused for Ms1Rd, Ms2Rd and MGRd before it is replaced
      // by Isp/zP.
      double secMod = inertiaIs / zG;
      Ms1Rd = ComputeMsRd(secMod, fTG, c.Model.Material.GammaM);

      // Ms2Rd
      minL = 0.8 * c.Model.GirderSpan;
      // Ms2Rd repeats the procedure starting from 0.8 * span, still capped by a positive shorter
      // lAB.
      if (lAB > 0 && lAB < minL)
        minL = lAB;
      fTG = GirderTorsionParameters.ComputeFTG(
        cs.AreaFlange, cs.AreaWeb,
        jY, minL,
        c.Model.Material.E, c.Model.Material.fy);
      Ms2Rd = ComputeMsRd(secMod, fTG, c.Model.Material.GammaM);

      // MGRd
      MGRd = ComputeMGRd(secMod, c.Model.Material.fy, c.Model.Material.GammaM);
      // MpRd;
      secMod = inertiaIs / zP;
      
      // secMod now holds Isp/zP, so moving that reassignment above MGRd would change MGRd as well.
      MPRd = ComputeMPRd(secMod, c.Model.Material.fy, c.Model.Material.GammaM);


      // Example: E = 210000, I = 1e9 and span 10000 give about 9.87 * 210000 * 1e9 / 1e8 ≈ 2.07e7.
      NE = ComputeNE(inertiaIs, lG, c.Model.Material.E);
    }

    public double Le { get; }
    /// <summary>
    /// N_Rd
    /// </summary>
    public double NRd { get; }

    /// <summary>
    /// Nk_GRd
    /// </summary>
    public double NkGRd { get; }

    /// <summary>
    /// Nk_pRd
    /// </summary>
    public double NkpRd { get; }

    public double Ms1Rd { get; }
    public double Ms2Rd { get; }
    public double MGRd { get; }
    public double MPRd { get; }
    public double NE { get; }

    private static double ComputeNRd(double area_A_G, double effWidth_l_e, double plate_t, double f_y, double gamma_M)
    {
      return (area_A_G + effWidth_l_e * plate_t) * f_y / gamma_M;
    }
    private static double ComputeNkGRd(double area_A_G, double effWidth_l_e, double plate_t,
      double f_r, double i_e, double z_t, double lkG, double E_module, double gamma_M)
    {
      double lambda, kLocal;
      // The returned value multiplies the gross area (girder plus Le * t) as a strength; the out
      // value is not used.
      lambda = StiffenerCharacteristicBucklingStrength.ComputeLambdaAndFk(E_module, f_r, i_e, z_t, lkG, out kLocal);
      return (area_A_G + effWidth_l_e * plate_t) * lambda / gamma_M;
    }

    private static double ComputeNkpRd(double area_A_G, double effWidth_l_e, double plate_t,
      double f_r, double i_e, double z_p, double lkG, double E_module, double gamma_M)
    {
      double lambda, kLocal;
      lambda = StiffenerCharacteristicBucklingStrength.ComputeLambdaAndFk(E_module, f_r, i_e, z_p, lkG, out kLocal);

      return (area_A_G + effWidth_l_e * plate_t) * lambda / gamma_M;
    }

    /// <summary>
    /// ComputeMsRd, ComputeMGRd and ComputeMPRd all return W * f / GammaM, differing only in the
    /// modulus and stress passed in.
    /// </summary>
    private static double ComputeMsRd(double secMod_W_eG, double f_r, double gamma_M)
    {
      return secMod_W_eG * f_r / gamma_M;
    }

    private static double ComputeMGRd(double secMod_W_eG, double f_y, double gamma_M)
    {
      return secMod_W_eG * f_y / gamma_M;
    }

    private static double ComputeMPRd(double secMod_W_eP, double f_y, double gamma_M)
    {
      return secMod_W_eP * f_y / gamma_M;
    }

    private static double ComputeNE(double inertia_I_e, double bucklingLength_L_Gk, double E_module)
    {
      return Math.Pow(Math.PI, 2.0) * E_module * inertia_I_e / Math.Pow(bucklingLength_L_Gk, 2.0);
    }
  }
}
