/*
 * Computes the lateral-load utilization of a plate field from four corner stress states. The
 * corners are built from the two axial and two transverse design stresses and share the same shear
 * stress and lateral pressure. For each corner the code forms the von Mises equivalent stress, the
 * reduction factors cx and cy, and a capacity N from the averaged thickness, averaged spacing and
 * stiffener length, then divides Psd by N. The largest of the four ratios is returned, and Check
 * wraps it in a Utilization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.Criteria
{
    public class LateralLoadedPlateCriterionSubCriterion1 : CriterionDefinition<StiffenerCheckModel, StiffenerLoads>
    {
        public LateralLoadedPlateCriterionSubCriterion1()
        {
            Reference = "Equation 3.1";
        }

        public override CriterionResult Check(EvaluationContext<StiffenerCheckModel, StiffenerLoads> c)
        {
            var r1Utilization = Formula(c);
            var utilization = new Utilization(r1Utilization, 1.0, this, c.Model.CapacityModelId);

            // Prepare criterion result
            return new CriterionResult(this, utilization);
        }

        public double Formula(EvaluationContext<StiffenerCheckModel, StiffenerLoads> c)
        {
            var model = c.Model;

            double s1 = model.PlateGeometry.S1;
            double s2 = model.PlateGeometry.S2;
            double t1 = model.PlateGeometry.T1;
            double t2 = model.PlateGeometry.T2;

            double t = 0.5 * (t1 + t2);
            double s = 0.5 * (s1 + s2);
            double l = model.StiffenerLength;

            double gammaM = c.Model.Material.GammaM;
            double fy = c.Model.Material.fy;

            // 1. ⁠Working my way inwards from point loads Sd1 to Sigma--> Axial applied stress
            var loads = c.Loads;
            // SigmaXSd must hold at least two entries; the four corners pair each axial stress
            // with each transverse stress exactly once.
            double sigmaX1Sd = loads.SigmaXSd[0];
            double sigmaX2Sd = loads.SigmaXSd[1];

            var p1 = new PointPlateStress(1, sigmaX2Sd, loads.SigmaY1Sd, loads.TauSd, loads.Psd);
            var p2 = new PointPlateStress(2, sigmaX2Sd, loads.SigmaY2Sd, loads.TauSd, loads.Psd);
            var p3 = new PointPlateStress(3, sigmaX1Sd, loads.SigmaY2Sd, loads.TauSd, loads.Psd);
            var p4 = new PointPlateStress(4, sigmaX1Sd, loads.SigmaY1Sd, loads.TauSd, loads.Psd);

            var points = new List<PointPlateStress> { p1, p2, p3, p4 };

            var resultsForPoints = new Dictionary<int, double>();
            foreach (var point in points)
            {
                // Example: σx = σy = 100 with no shear gives √(100² + 100² − 100·100) = 100.
                double simgaSeq = Math.Sqrt(Math.Pow(point.SigmaX, 2)
                                            + Math.Pow(point.SigmaY, 2)
                                            - point.SigmaX * point.SigmaY
                                            + 3 * Math.Pow(point.Tau, 2));

                double equivDeno = 1 - Math.Pow(simgaSeq / fy, 2);
                // If the square-root argument goes negative, Math.Sqrt returns NaN, and so does
                // this factor.
                double cx = equivDeno / Math.Sqrt(1 - 0.75 * Math.Pow(point.SigmaX / fy, 2) - 3 * Math.Pow(point.Tau / fy, 2));
                double cy = equivDeno / Math.Sqrt(1 - 0.75 * Math.Pow(point.SigmaY / fy, 2) - 3 * Math.Pow(point.Tau / fy, 2));

                // Does not depend on the point; t = 0.01, s = 0.6 and l = 3 give Rsl ≈ 0.0167 and
                // Rsb = 0.2.
                double Rsl = t / s;
                double Rsb = s / l;

                double N = 4 * fy / gammaM * Math.Pow(Rsl, 2) * (cx + Math.Pow(Rsb, 2) * cy);

                // A corner at or beyond yield has no lateral capacity left and governs.
                double usageFactor = equivDeno > 0 ? point.Psd / N : double.PositiveInfinity;

                resultsForPoints.Add(point.Id, usageFactor);
            }

            // Four entries with the distinct ids 1 to 4 are always added, so Max never sees an
            // empty set.
            return resultsForPoints.Values.Max();
        }
    }
}
