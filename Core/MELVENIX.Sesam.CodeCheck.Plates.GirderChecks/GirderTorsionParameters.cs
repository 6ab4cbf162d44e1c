/*
 * Provides a reduced torsional buckling strength for a girder. The static ComputeFTG is the
 * working routine that GirderResistanceParameters calls with a chosen length, while the
 * constructor stores what ComputeFtg returns in the fTG property.
 */
using System;
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks;

namespace MELVENIX.Sesam.CodeCheck.Plates.GirderChecks
{
  public class GirderTorsionParameters
  {
    public const string Reference = "Girder torsion parameters, seeMELVENIX-RP-C201, Section 7.11 Torsional buckling of girders";
    public GirderTorsionParameters(EvaluationContext<GirderCheckModel, GirderLoads> c)
    {
      this.fTG = ComputeFtg(c);
    }
    /// <summary>
    /// fTG.
    /// </summary>
    public double fTG { get; }

    private static double ComputeFtg(EvaluationContext<GirderCheckModel, GirderLoads> c)
    {
      throw new NotImplementedException("Girder check is not implemented.");
    }

    public static double ComputeFTG(double area_A_f, double area_A_w, double inertia_I_z,
      double length_L_GT, double material_E_module, double material_fy)
    {
      // Effective area is the flange plus one third of the web.
      double areaGW = area_A_f + area_A_w / 3.0;
      double sigT = Math.Pow(Math.PI, 2.0) * material_E_module * inertia_I_z / (areaGW * Math.Pow(length_L_GT, 2.0));
      double lambdaT = Math.Sqrt(material_fy / sigT);

      // Elastic stress sigT = pi^2 E Iz / (A L^2) gives lambdaT = sqrt(fy/sigT); up to 0.6 the
      // full fy is returned.
      if (lambdaT <= 0.6)
        return material_fy;

      double l2 = Math.Pow(lambdaT, 2.0);
      double g = 0.35 * (lambdaT - 0.6);
      double p = 1.0 + g + l2;
      double toSqrt = Math.Pow(p, 2.0) - 4 * l2;
      if (toSqrt < 0.0)
        throw new Exception($"{nameof(GirderTorsionParameters)}.{nameof(ComputeFtg)} - negative square root " +
                            $"argument when computing f_TG = { toSqrt.ToString(System.Globalization.CultureInfo.InvariantCulture)}");
      // Example: lambdaT = 1.0 gives g = 0.14, p = 2.14, sqrt(4.5796 - 4) ≈ 0.761 and phi ≈ 0.69,
      // so fTG ≈ 0.69 fy.
      double phi = (p - Math.Sqrt(toSqrt)) / (2.0 * l2);
      double fTg = phi * material_fy;

      return fTg;
    }
  }
}
