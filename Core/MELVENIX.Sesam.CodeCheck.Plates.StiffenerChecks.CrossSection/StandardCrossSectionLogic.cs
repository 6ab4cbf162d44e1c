/*
 * Combines a stiffener's cross-section with its attached plate strip and derives the properties of
 * the joint section. Compute mirrors the stiffener's web data when its orientation is not
 * axis-aligned, then finds the combined centroid and the inertias about it. It rotates the
 * stiffener's inertia into the plate axes, adds parallel-axis terms, and takes the extreme fibre
 * distances from the corner points of the stiffener and the plate. The result is checked with
 * CheckParameters before it is returned. GetSectionModuli and GetSectionModuliDistances read that
 * result back, ordered by which side the stiffener lies on, and StandardCrossSectionParameters
 * collects basic web and flange data for one section type.
 */
using MELVENIX.Sesam.Sif.CapacityModel;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.Sections;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;


namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.CrossSection
{
    /// <summary>
    /// Stateless helpers; every value passes through method arguments and return tuples.
    /// </summary>
    public static class CombinedCrossSectionComputer
    {
        /// <summary>
        /// Returns the moduli as (stiffener side, plate side): when TopIsStiffenerSide is false the
        /// top modulus WeTY comes first, otherwise the two are swapped.
        /// </summary>
        public static (double SectionModulusI, double SectionModulusAbsoluteI) GetSectionModuli(DependentCrossSectionParameters dependentCrossSectionParameters)
        {
            if(!dependentCrossSectionParameters.TopIsStiffenerSide)
            {
                return (dependentCrossSectionParameters.WeTY, dependentCrossSectionParameters.WeBY);
            }
            else
            {
                return (dependentCrossSectionParameters.WeBY, dependentCrossSectionParameters.WeTY);
            }
        }
        /// <summary>
        /// Uses the same ordering rule as GetSectionModuli, applied to the fibre distances Zt and
        /// Zb, so the moduli and distances from the two methods stay paired.
        /// </summary>
        public static (double EdgeModulusE1, double EdgeModulusE2) GetSectionModuliDistances(DependentCrossSectionParameters dependentCrossSectionParameters)
        {
            if (!dependentCrossSectionParameters.TopIsStiffenerSide)
            {
                return (dependentCrossSectionParameters.Zt, dependentCrossSectionParameters.Zb);
            }
            else
            {
                return (dependentCrossSectionParameters.Zb, dependentCrossSectionParameters.Zt);
            }
        }

        /// <summary>
        /// The Sif cross-section parameters alone are not enough to compute the combined cross-section parameters,
        /// since the stiffener section may have a different orientation than the column section.
        /// Therefore, the stiffener section orientation is also needed to compute the combined cross-section parameters.
        /// </summary>
        public static DependentCrossSectionParameters Compute(
            EntSectionTypes stiffenerCrossSectionType, 
            SectionParametersIndependent sectionParametersIndependent, 
            SectionGeneralProperties generalSection, 
            IReadOnlyList<double> stiffenerSectionEccentricity, 
            ColumnOrientation stiffenerSectionOrientation,        
            double se1, 
            double se2, 
            double t1, 
            double t2)
        {
            // The web orientation and flange offsets are mirrored first, because the extreme fibre
            // coordinates computed further down depend on them.
            var independentCrossSectionParameters = ComputeWebOrientation(stiffenerCrossSectionType, sectionParametersIndependent, stiffenerSectionOrientation);

            double[] localZAxis = ColumnModelDefinitions.LocalZAxis2D;
            double[] Yplate = ColumnModelDefinitions.OrientationPlate2D;
            double Zplate = ColumnModelDefinitions.ZPlate;
            // The stiffener's own z axis is normalized so that the dot and cross products below
            // give the cosine and sine of the angle between the stiffener and the plate.
            double[] localVZAxis = StiffenerCheckModelMethods.Normalize2([stiffenerSectionOrientation.Z.X, stiffenerSectionOrientation.Z.Y, stiffenerSectionOrientation.Z.Z]);

            // The plate strip is treated as one rectangle with the mean thickness and the mean
            // width of the two sides, and it supplies the plate's area and own inertias.
            var platePars = new SectionParametersIndependent()
            {
                Height = 0.5 * (t1 + t2),
                Width = 0.5 * (se1 + se2)
            };
            // If either plate dimension is zero or negative, default section parameters are used
            // instead, and the plate area centre is also set to 0.
            var plateGenSection = (platePars != null && (platePars.Height > 0 && platePars.Width > 0)) ?
            CommonSectionMethods.GetSectionGeneralParameters(MethodsBar.ComputeGeneralSection(platePars).GetGeneralSection()) :
                    CommonSectionMethods.GetSectionGeneralParameters();
            double areaPlate = plateGenSection.Area;
            double areaTot = areaPlate + generalSection.Area;
            double divAreaTot = 1.0 / areaTot;

            // The lateral plate centroid is offset from zero only when se1 and se2, or t1 and t2,
            // differ; see ComputeAreaCentreOfPlate.
            double areaCentrePlate = platePars != null && (platePars.Height > 0 && platePars.Width > 0) ? ComputeAreaCentreOfPlate(areaPlate, se1, se2, t1, t2) : 0.0;

            // The centroid is an area-weighted average, and stiffenerSectionEccentricity must hold
            // at least three entries, since indices 1 and 2 are read as y and z.
            double y_cg = divAreaTot * (areaCentrePlate * areaPlate + generalSection.Area * stiffenerSectionEccentricity[1]);
            // Only the stiffener contributes a z moment here; the plate adds area to the
            // denominator but no z term.
            double z_cg = divAreaTot * generalSection.Area * stiffenerSectionEccentricity[2];
            // Offsets of each part's centroid from the combined centroid, used for the
            // parallel-axis terms and the fibre coordinates.
            double barYs = stiffenerSectionEccentricity[1] - y_cg;
            double barZs = stiffenerSectionEccentricity[2] - z_cg;
            // Marks the stiffener side as top when the stiffener centroid lies above the combined
            // centroid, i.e. at positive z.
            bool topIsStiffSide = barZs > 0.0;
            double barYp = areaCentrePlate - y_cg;
            double barZp = Zplate - z_cg;

            double cosTheta = StiffenerCheckModelMethods.DotProduct2(localZAxis, localVZAxis);
            double sinTheta = StiffenerCheckModelMethods.CrossProduct2(localZAxis, localVZAxis);
            // The stiffener's Iy, Iz and Iyz are rotated by the angle between the axes before the
            // offsets are added.
            var rotatedGenProp = CommonSectionMethods.ComputeRotatedSectionProperties(cosTheta, sinTheta, generalSection);
            var vIyRot = rotatedGenProp[0];
            var vIzRot = rotatedGenProp[1];
            double vIyzRot = rotatedGenProp[2];

            // Parallel-axis theorem: each part's inertia about its own centroid plus area times
            // the product of its offsets, first for the stiffener, then for the plate.
            double IyPlate = vIyRot + generalSection.Area * barZs * barZs;
            double IzPlate = vIzRot + generalSection.Area * barYs * barYs;
            double IyzPlate = vIyzRot + generalSection.Area * barYs * barZs;
            double vIyTot = IyPlate + plateGenSection.Iy + areaPlate * barZp * barZp;
            double vIzTot = IzPlate + plateGenSection.Iz + areaPlate * barYp * barYp;
            double vIyzTot = IyzPlate + plateGenSection.Iyz + areaPlate * barYp * barZp;
            // Radii of gyration are sqrt(I / A) of the combined section.
            double rY = Math.Sqrt(vIyTot * divAreaTot);
            double rZ = Math.Sqrt(vIzTot * divAreaTot);

            // The moduli of the stiffener alone, using the possibly mirrored parameters, supply
            // its corner coordinates (Zt, Zb and left/right widths).
            var sectionModuli = CommonSectionMethods.ComputeSectionModuli(stiffenerCrossSectionType, independentCrossSectionParameters);

            var distances = ComputeDistances(se1, se2, t1, t2, sectionModuli, cosTheta, sinTheta, barYs, barZs, barYp, barZp);
            double t_max = distances.dmax1;
            double t_min = distances.dmin1;
            double b_max = distances.dmax2;
            double b_min = distances.dmin2;

            // Moduli are inertia divided by a fibre distance; for example, Iy = 1e8 and t_min = 20
            // give Wt = 5e6.
            double section_Wt = vIyTot / t_min;
            double section_Wt_45 = vIyTot / t_max;
            double section_Wb = vIzTot / b_min;
            double section_Wb_45 = vIzTot / b_max;

            var combinedCrossSectionParameters = new DependentCrossSectionParameters(
                areaTot, t_min, t_max, vIyTot, vIzTot, vIyzTot, rY, rZ,
                section_Wt, section_Wt_45, b_min, b_max, section_Wb, section_Wb_45, topIsStiffenerSide: topIsStiffSide);
            // Any error messages are joined with ", " into one exception message, so the section
            // is never returned invalid.
            var errorMessages = combinedCrossSectionParameters.CheckParameters();
            if (errorMessages.Count > 0)
            {
                string errMsg = $"CombinedCrossSectionComputer.Compute - Dependent cross-section parameters are invalid: ";
                int msgCount = 0;
                foreach (string msg in errorMessages)
                {
                    errMsg += $"{msg}";
                    if (msgCount < errorMessages.Count - 1) errMsg += $", ";
                    msgCount += 1;
                }
                throw new SesamCoreUlsCapacityModelException(errMsg);
            }
            return combinedCrossSectionParameters;
        }

        /// <summary>
        /// Flip the web orientation if the stiffener section orientation is not axis-aligned.
        /// </summary>
        private static SectionParametersIndependent ComputeWebOrientation(
            EntSectionTypes stiffenerCrossSectionType,
            SectionParametersIndependent sectionParametersIndependent,
            ColumnOrientation stiffenerSectionOrientation)
        {
            // The returned object is the one modified below; the input parameters are only read.
            var independentCrossSectionParameters = CommonSectionMethods.GetSectionParametersIndependent(sectionParametersIndependent);
            // For a non-axis-aligned stiffener, Positive and Negative are swapped; any other
            // WebOrientation value is left as it is.
            if (!stiffenerSectionOrientation.BeamIsOnAxisAligned)
            {
                if (sectionParametersIndependent.WebOrientation == WebOrientation.Positive)
                {
                    independentCrossSectionParameters.WebOrientation = WebOrientation.Negative;
                }
                else if (sectionParametersIndependent.WebOrientation == WebOrientation.Negative)
                {
                    independentCrossSectionParameters.WebOrientation = WebOrientation.Positive;
                }
                if (stiffenerCrossSectionType == EntSectionTypes.UnsymmetricalIorH)
                {
                    independentCrossSectionParameters.FlangeWidthTopOffset = 
                        sectionParametersIndependent.FlangeWidthTop - sectionParametersIndependent.FlangeWidthTopOffset;
                    independentCrossSectionParameters.FlangeWidthBottomOffset = 
                        sectionParametersIndependent.FlangeWidthBottom - sectionParametersIndependent.FlangeWidthBottomOffset;
                }
            }
            return independentCrossSectionParameters;
        }

        /// <summary>
        /// Returns the lateral centroid of a plate split at its junction into a right part of width
        /// se1/2 and thickness t1 and a left part of width se2/2 and thickness t2, measured from
        /// the junction. Example: se1 1000, se2 600, t 10, area 8000 give (500·10·1100 +
        /// 300²·10)/16000 = 400, minus 300 = 100.
        /// </summary>
        internal static double ComputeAreaCentreOfPlate(double area, double se1, double se2, double t1, double t2)
        {
            double bU = 0.5 * se1;
            double bL = 0.5 * se2;
            double areaCentreFromLeftFlange =
                (bU * t1 * (bU + 2.0 * bL) + Math.Pow(bL, 2.0) * t2) / (2.0 * area);
            return areaCentreFromLeftFlange - bL;
        }

        /// <summary>
        /// Builds eight corner points (four stiffener corners and four plate corners) relative to
        /// the combined centroid, then takes the absolute smallest and largest z (dmin1, dmax1) and
        /// y (dmin2, dmax2). With z values from -8 to 200, dmin1 = 8 and dmax1 = 200.
        /// </summary>
        public static (double dmin1, double dmax1, double dmin2, double dmax2) 
            ComputeDistances(double se1, double se2, double t1, double t2, CommonSectionMethods.SectionModuli sectionModuli, double cosTheta, double sinTheta, double barYs, double barZs, double barYp, double barZp)
        {
            double tZ = sectionModuli.Zt;
            // Zb is negated so that the bottom fibre sits at negative local z before rotation.
            double bZ = -sectionModuli.Zb;
            double y_tL = sectionModuli.YLt;
            double y_tR = sectionModuli.YRt;
            double y_bL = sectionModuli.YLb;
            double y_bR = sectionModuli.YRb;

            double barZbSinTheta = bZ * sinTheta; // Z_b
            double barZbCosTheta = bZ * cosTheta; // Z_b
            double barZtZbSinTheta = (tZ - bZ) * sinTheta; // z_t - Z_b
            double barZtZbCosTheta = (tZ - bZ) * cosTheta; // z_t - Z_b
            double y_bR_cosTheta = y_bR * cosTheta;
            double y_bR_sinTheta = y_bR * sinTheta;
            double y_tR_cosTheta = y_tR * cosTheta;
            double y_tR_sinTheta = y_tR * sinTheta;
            double y_bL_cosTheta = y_bL * cosTheta;
            double y_bL_sinTheta = y_bL * sinTheta;
            double y_tL_cosTheta = y_tL * cosTheta;
            double y_tL_sinTheta = y_tL * sinTheta;

            // Each stiffener corner (y, z) is rotated by the angle and shifted: y' = y·cos − z·sin
            // + barYs and z' = z·cos + y·sin + barZs; the Zb terms cancel, so the top corners use
            // z = Zt.
            double yts = y_tL_cosTheta - barZbSinTheta - barZtZbSinTheta + barYs;
            double zts = barZbCosTheta + barZtZbCosTheta + y_tL_sinTheta + barZs;
            double ytp = y_tR_cosTheta - barZbSinTheta - barZtZbSinTheta + barYs;
            double ztp = barZbCosTheta + barZtZbCosTheta + y_tR_sinTheta + barZs;
            // Bottom corners use z = −Zb only, which is why no (Zt − Zb) term appears here.
            double ybs = y_bL_cosTheta - barZbSinTheta + barYs;
            double zbs = barZbCosTheta + y_bL_sinTheta + barZs;
            double ybp = y_bR_cosTheta - barZbSinTheta + barYs;
            double zbp = barZbCosTheta + y_bR_sinTheta + barZs;
            // Plate corners lie at +se1/2 with thickness t1 on the right and at −se2/2 with
            // thickness t2 on the left, at the upper and lower faces about barYp and barZp.
            double str1 = 0.5 * se1 + barYp;
            double zt1 = barZp + 0.5 * t1;
            double stl1 = -0.5 * se2 + barYp;
            double zl1 = barZp + 0.5 * t2;
            double str2 = 0.5 * se1 + barYp;
            double zt2 = barZp - 0.5 * t1;
            double stl2 = -0.5 * se2 + barYp;
            double zl2 = barZp - 0.5 * t2;

            // The min is taken before Abs, so dmin1 is the size of the most negative coordinate,
            // not the smallest distance.
            var dmin1 = Math.Abs(FindMin(zts, ztp, zbs, zbp, zt1, zl1, zt2, zl2));
            var dmax1 = Math.Abs(FindMax(zts, ztp, zbs, zbp, zt1, zl1, zt2, zl2));
            var dmin2 = Math.Abs(FindMin(yts, ytp, ybs, ybp, str1, stl1, str2, stl2));
            var dmax2 = Math.Abs(FindMax(yts, ytp, ybs, ybp, str1, stl1, str2, stl2));

            return (dmin1, dmax1, dmin2, dmax2);
        }

        /// <summary>
        /// Linear scan from d[0]; an empty array throws. A NaN in d[0] stays as the result, because
        /// every comparison with NaN is false.
        /// </summary>
        private static double FindMax(params double[] d)
        {
            double f;
            f = d[0];
            int count = d.Length;
            for (int i = 1; i < count; i++)
            {
                if (d[i] > f)
                {
                    f = d[i];
                }
            }
            return f;
        }
        /// <summary>
        /// Mirror of FindMax with the same behaviour on empty or NaN input.
        /// </summary>
        private static double FindMin(params double[] d)
        {
            double f;
            f = d[0];
            int count = d.Length;
            for (int i = 1; i < count; i++)
            {
                if (d[i] < f)
                {
                    f = d[i];
                }
            }
            return f;
        }

    }

    /// <summary>
    /// Immutable snapshot of web, flange and plate-outstand dimensions plus basic moduli for one
    /// section type, all computed once in the constructor.
    /// </summary>
    public readonly struct StandardCrossSectionParameters
    {
        public StandardCrossSectionParameters(EntSectionTypes sectionType, SectionParametersIndependent spi)
        {
            WebHeight = CommonSectionMethods.GetWebHeight(sectionType, spi);
            WebThickness = CommonSectionMethods.GetWebThickness(sectionType, spi);
            PlateOutstand = CommonSectionMethods.GetPlateOutstand(sectionType, spi);
            FlangeWidth = CommonSectionMethods.GetFlangeWidth(sectionType, spi);
            FlangeThickness = CommonSectionMethods.GetFlangeThickness(sectionType, spi);
            // The moduli use the parameters as given, with no web mirroring as in Compute.
            BasicSectionModuli = CommonSectionMethods.ComputeSectionModuli(sectionType, spi);
        }
        public double WebHeight { get; }
        public double WebThickness { get; }
        public double PlateOutstand { get; }
        public double FlangeWidth { get; }
        public double FlangeThickness { get; }
        public CommonSectionMethods.SectionModuli BasicSectionModuli { get; }
    }
}
