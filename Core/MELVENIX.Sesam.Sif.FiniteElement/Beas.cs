/*
 * Builds element-level load vectors and a mass matrix for a two-node beam with twelve values, six
 * per node: entries 0–5 belong to node 1 and 6–11 to node 2. Matrices are stored flat, 12x12 in
 * column-major order, through Index. Every method reads material and section values from fixed
 * array positions and builds a shear factor from them. BuildLoad covers a load acting over the
 * whole length, BuildLoadPart a load acting over an inner segment, and BuildConsistentMass a
 * consistent mass matrix. The methods share no state and can be called in any order.
 */
using System;


namespace MELVENIX.Sesam.Sif.FiniteElement
{
    public static class Beas
    {
        /// <summary>
        /// Twelve values per element, so load vectors have 12 entries and matrices have 144.
        /// </summary>
        private const int NumberOfRows = 12;

        /// <summary>
        /// Derives a length tolerance from ElementData.ElementLength and snaps L1 and L2 to zero
        /// when they fall below it. It then zero-fills a local 12-entry array when almost no
        /// flexible length remains. Example: element length 10 gives a tolerance of 1e-5, so an L1
        /// of 5e-6 is treated as 0.
        /// </summary>
        public static void BuildElementLoad(SifApi.DataTypes.Beload1 beload1, Data.BeamElement2NodesData ElementData)
        {
            int returnCode = 0;

            double smallValue = ElementData.ElementLength * Math.Pow(10, -6); //Capturing the smallest value which is still considered a non-zero value

            var longitudinalLength = beload1.L1;
            if (Math.Abs(beload1.L1) < smallValue)
            {
                longitudinalLength = 0.0;
            }

            var transversalLength = beload1.L2;
            if (Math.Abs(beload1.L2) < smallValue)
            {
                transversalLength = 0.0;
            }

            double[] P = new double[NumberOfRows];
            // The span test also passes when L1 + L2 exceeds the flexible length, because the
            // difference is then negative.
            if ((returnCode == 0) && (ElementData.FlexibleElementLength - longitudinalLength - transversalLength < smallValue))
            {
                for (int i = 0; i < 12; i++)
                {
                    P[i] = 0.0;
                }
            }

            return;
        }

        /// <summary>
        /// Consistent nodal loads for a load lying between DL[0] from end 1 and DL[1] from end 2.
        /// P[0]/P[1], P[2]/P[3] and P[4]/P[5] act as the values at the two ends of that segment.
        /// With DL = (0, 0) the results reduce to those of BuildLoad.
        /// </summary>
        public static double[] BuildLoadPart(double L, double[] DL, double[] sectionData, double[] materialData, double[] loadEccentricities, double[] P)
        {
            var axialLoad1 = P[0];
            var transversalLoad1X = P[1];
            var transversalLoad1Y = P[2];
            var torque1 = P[3];
            var bendingMoment1Y = P[4];
            var bendingMoment1X = P[5];

            var youngsModulus = materialData[1];
            var poissonRatio = materialData[2];
            // Shear modulus from Young's modulus and Poisson's ratio. Example: E = 210000 and ν =
            // 0.3 give about 80769.
            var smu = youngsModulus / (2.0 * (1.0 + poissonRatio));

            var area = sectionData[2];
            var shearAreaY = sectionData[4];
            var shearAreaX = sectionData[5];
            var momentOfInertiaToron = sectionData[10];
            var momentOfInertiaY = sectionData[11];
            var shearCenterX = sectionData[12];
            var shearCenterY = sectionData[13];

            var comX = loadEccentricities[0];
            var comY = loadEccentricities[1];

            var distance1 = DL[0];
            var distance2 = DL[1];

            // Length of the loaded segment. Example: L = 10, DL = (2, 3) gives 5. Distances that
            // add up to more than L make it negative, and nothing checks this.
            var lengthGap = L - distance1 - distance2;

            // Shear factors for the two bending planes. Because these are double divisions, a zero
            // area or L yields infinity or NaN rather than an exception.
            var ts = 12.0 * youngsModulus / (area * smu * System.Math.Pow(L, 2));
            var kNewZ = ts * momentOfInertiaToron * shearAreaY;
            var kNewY = ts * momentOfInertiaY * shearAreaX;

            var deltaecX = comX - shearCenterX;
            var deltaecY = comY - shearCenterY;

            // With zero shear factors, h and wdw become 1 and fz and fy become 0, which leaves
            // only the plain bending terms.
            var h = 1.0 / (1.0 + kNewZ);
            var wdw = 1.0 / (1.0 + kNewY);
            var fz = kNewZ * h;
            var fy = kNewY * wdw;

            var fzE = lengthGap / (6.0 * L);
            var fyE = lengthGap / (24.0 * L);
            var f2Y = lengthGap / (60.0 * L * L);

            // End weights for the segment. Trace with DL = (0, 0): fzE = 1/6, so fza1X = L/3,
            // fza2X = L/6, fzb1X = L/6 and fzb2X = L/3. fa1X then becomes L/3·P[0] + L/6·P[1], the
            // same as fc[0] in BuildLoad.
            var fza1X = fzE * (3.0 * distance2 + 2.0 * lengthGap);
            var fza2X = fzE * (3.0 * distance2 + lengthGap);
            var fzb1X = fzE * (3.0 * distance1 + lengthGap);
            var fzb2X = fzE * (3.0 * distance1 + 2 * lengthGap);

            var fkd = 30.0 * distance1 * distance2;
            var f2L = lengthGap * lengthGap;
            var fmL = lengthGap * L;
            // End moment coefficients. With DL = (0, 0): fkd = 0 and f2Y = 1/(60L), so fff =
            // L²/20, f2fC = L²/30, f2fD = L²/30 and f2fB = L²/20.
            var fff = f2Y * (fkd * (lengthGap + distance2) + 10.0 * distance2 * fmL + f2L * (15.0 * distance1 + 3.0 * lengthGap));
            var f2fC = f2Y * (fkd * distance2 + 20.0 * distance2 * fmL + f2L * (15.0 * distance1 + 12 * lengthGap - 10.0 * L));
            var f2fD = f2Y * (fkd * distance1 + 20.0 * distance1 * fmL + f2L * (15.0 * distance2 + 12.0 * lengthGap - 10.0 * L));
            var f2fB = f2Y * (fkd * (lengthGap + distance1) + 10.0 * distance1 * fmL + f2L * (15.0 * distance2 + 3.0 * lengthGap));
            var ffZ = fyE * (lengthGap * (lengthGap + 4.0 * distance1 + 2.0 * distance2) + 6.0 * distance1 * distance2);
            var f2Z = fyE * (lengthGap * (lengthGap + 2.0 * distance1 + 4 * distance2) + 6 * distance1 * distance2);

            var fa1X = fza1X * axialLoad1 + fza2X * transversalLoad1X;
            var fa2X = fzb1X * axialLoad1 + fzb2X * transversalLoad1X;
            var fb1X = fza1X * transversalLoad1Y + fza2X * torque1;
            var fb2X = fzb1X * transversalLoad1Y + fzb2X * torque1;
            var fb1Y = fza1X * bendingMoment1Y + fza2X * bendingMoment1X;
            var fb2Y = fzb1X * bendingMoment1Y + fzb2X * bendingMoment1X;

            var fbba = fff * transversalLoad1Y + f2fC * torque1;
            var fbbd = f2fD * transversalLoad1Y + f2fB * torque1;
            var fbaY = fff * bendingMoment1Y + f2fC * bendingMoment1X;
            var fbbY = f2fD * bendingMoment1Y + f2fB * bendingMoment1X;

            var fby = ffZ * transversalLoad1Y + f2Z * torque1;
            var fbyY = ffZ * bendingMoment1Y + f2Z * bendingMoment1X;

            // Shear caused by the difference between the end moments, divided by L. It is added at
            // node 1 and subtracted at node 2, so each pair's sum is unchanged. Example: uniform
            // unit load, no shear, DL = 0 gives fbba = fbbd = L²/12, so bbshY = 0 and fc[1] = L/2.
            var bbshY = h * (fbba - fbbd) / L;
            var bbshX = wdw * (fbaY - fbbY) / L;

            double[] fc = new double[NumberOfRows];
            fc[0] = fa1X;
            fc[1] = fb1X + bbshY;
            fc[2] = fb1Y + bbshX;
            // Torque from the offset between the load point and the shear centre, taken from the
            // shear forces before the bbsh correction.
            fc[3] = -deltaecY * fb1X + deltaecX * fb1Y;
            fc[4] = -wdw * fbaY - fy * fbyY;
            fc[5] = h * fbba + fz * fby;
            fc[6] = fa2X;
            fc[7] = fb2X - bbshY;
            fc[8] = fb2Y - bbshX;
            fc[9] = -deltaecY * fb2X + deltaecX * fb2Y;
            fc[10] = wdw * fbbY + fy * fbyY;
            fc[11] = -h * fbbd - fz * fby;

            // Needs fc[1], fc[2], fc[7] and fc[8] to hold their final values, so it must stay
            // after them. Unlike BuildLoad there is no guard here; zero offsets simply add
            // nothing.
            fc[3] = fc[3] - shearCenterY * fc[1] + shearCenterX * fc[2];
            fc[9] = fc[9] - shearCenterY * fc[7] + shearCenterX * fc[8];

            return fc;
        }

        /// <summary>
        /// Closed-form consistent nodal loads for a load over the whole length L, with each pair
        /// P[0]/P[1], P[2]/P[3] and P[4]/P[5] giving the values at the two ends.
        /// </summary>
        public static double[] BuildLoad(double L, double[] sectionData, double[] materialData, double[] loadEccentricities, double[] P)
        {
            var axialLoad1 = P[0];
            var transversalLoad1X = P[1];
            var transversalLoad1Y = P[2];
            var torque1 = P[3];
            var bendingMoment1Y = P[4];
            var bendingMoment1X = P[5];

            var youngsModulus = materialData[1];
            var poissonRatio = materialData[2];
            var smu = youngsModulus / (2.0 * (1.0 + poissonRatio));

            var area = sectionData[2];
            var shearAreaY = sectionData[4];
            var shearAreaX = sectionData[5];
            var momentOfInertiaToron = sectionData[10];
            var momentOfInertiaY = sectionData[11];
            var shearCenterX = sectionData[12];
            var shearCenterY = sectionData[13];

            var comX = loadEccentricities[0];
            var comY = loadEccentricities[1];

            var ts = 12.0 * youngsModulus / (area * smu * System.Math.Pow(L, 2));
            var kNewZ = ts * momentOfInertiaToron * shearAreaY;
            var kNewY = ts * momentOfInertiaY * shearAreaX;

            double deltaecX = comX - shearCenterX;
            double deltaecY = comY - shearCenterY;

            // The shear factors appear only in the denominators of fyE and fyy and in the
            // bracketed multipliers; the axial scale fzE is L/6.
            double fzE = L / 6.0;
            double fyE = L / (120.0 * (1.0 + kNewZ));
            double fyy = L / (120.0 * (1 + kNewY));

            double[] fc = new double[NumberOfRows];
            // Example: L = 6, P[0] = P[1] = 1 gives fc[0] = fc[6] = 3, which together make the
            // total load of 6.
            fc[0] = fzE * (2.0 * axialLoad1 + transversalLoad1X);
            // Example: L = 6, kNewZ = 0, P[2] = P[3] = 1 gives fyE = 0.05, so fc[1] = fc[7] = 3,
            // fc[5] = 0.05·6·10 = 3 and fc[11] = -3.
            fc[1] = fyE * ((42.0 + 40.0 * kNewZ) * transversalLoad1Y + (18 + 20 * kNewZ) * torque1);
            fc[2] = fyy * ((42 + 40 * kNewY) * bendingMoment1Y + (18 + 20 * kNewY) * bendingMoment1X);
            // Torque from the load acting at an offset from the shear centre, weighted 2:1 toward
            // the nearer end like the axial terms.
            fc[3] = -fzE * (deltaecY * (2.0 * transversalLoad1Y + torque1) - deltaecX * (2.0 * bendingMoment1Y + bendingMoment1X));
            fc[4] = -fyy * L * ((6 + 5 * kNewY) * bendingMoment1Y + (4 + 5 * kNewY) * bendingMoment1X);
            fc[5] = fyE * L * ((6 + 5 * kNewZ) * transversalLoad1Y + (4 + 5 * kNewZ) * torque1);
            fc[6] = fzE * (axialLoad1 + 2.0 * transversalLoad1X);
            fc[7] = fyE * ((18 + 20 * kNewZ) * transversalLoad1Y + (42.0 + 40.0 * kNewZ) * torque1);
            fc[8] = fyy * ((18.0 + 20.0 * kNewY) * bendingMoment1Y + (42.0 + 40.0 * kNewY) * bendingMoment1X);
            fc[9] = -fzE * (deltaecY * (transversalLoad1Y + 2 * torque1) - deltaecX * (bendingMoment1Y + 2 * bendingMoment1X));
            fc[10] = fyy * L * ((4 + 5 * kNewY) * bendingMoment1Y + (6 + 5 * kNewY) * bendingMoment1X);
            fc[11] = -fyE * L * ((4 + 5 * kNewZ) * transversalLoad1Y + (6 + 5 * kNewZ) * torque1);

            // Only non-zero shear centre offsets trigger the shift; zero ones leave the torque
            // rows unchanged.
            if ((shearCenterX != 0.0) || (shearCenterY != 0.0))
            {
                fc[3] = fc[3] - shearCenterY * fc[1] + shearCenterX * fc[2];
                fc[9] = fc[9] - shearCenterY * fc[7] + shearCenterX * fc[8];
            }

            return fc;
        }

        /// <summary>
        /// Returns a flat 144-entry matrix. Only the diagonal and the upper triangle are written
        /// explicitly; the loop at the end mirrors them. c1 = L·density·sectionData[2] is the total
        /// mass.
        /// </summary>
        public static double[] BuildConsistentMass(double L, double[] sectionData, double[] materialData)
        {
            var density = materialData[3];
            var area = sectionData[2];
            var momentOfInertiaToron = sectionData[3];

            double c1 = L * density * area;
            double[] am = new double[NumberOfRows * NumberOfRows];

            // Example: L = 2, density = 1, area = 1 gives c1 = 2, (1,1) = 2/3 and (1,7) = 1/3, so
            // each node carries half the mass along the axis.
            am[Index(1, 1)] = c1 / 3.0;
            am[Index(1, 7)] = c1 / 6.0;
            am[Index(2, 2)] = c1 * 13.0 / 35.0;
            am[Index(2, 6)] = c1 * L * 11.0 / 210.0;
            am[Index(2, 8)] = c1 * 9.0 / 70.0;
            am[Index(2, 12)] = -c1 * L * 13.0 / 420.0;
            // The second bending plane reuses the first plane's values, with the signs of the
            // rotation couplings flipped.
            am[Index(3, 3)] = am[Index(2, 2)];
            am[Index(3, 5)] = -am[Index(2, 6)];
            am[Index(3, 9)] = am[Index(2, 8)];
            am[Index(3, 11)] = -am[Index(2, 12)];
            // The rotational inertia term divides by area, so a zero area gives NaN or infinity.
            am[Index(4, 4)] = c1 * momentOfInertiaToron / (3.0 * area);
            am[Index(4, 10)] = am[Index(4, 4)] / 2.0;
            am[Index(5, 5)] = c1 * L * L / 105.0;
            am[Index(5, 9)] = am[Index(2, 12)];
            am[Index(5, 11)] = -c1 * L * L / 140.0;
            am[Index(6, 6)] = am[Index(5, 5)];
            am[Index(6, 8)] = am[Index(3, 11)];
            am[Index(6, 12)] = am[Index(5, 11)];
            am[Index(7, 7)] = am[Index(1, 1)];
            am[Index(8, 8)] = am[Index(2, 2)];
            am[Index(8, 12)] = am[Index(3, 5)];
            am[Index(9, 9)] = am[Index(8, 8)];
            am[Index(9, 11)] = am[Index(2, 6)];
            am[Index(10, 10)] = am[Index(4, 4)];
            am[Index(11, 11)] = am[Index(5, 5)];
            am[Index(12, 12)] = am[Index(6, 6)];

            // Compute symmetric part
            for (int i = 2; i <= NumberOfRows; i++)
            {
                for (int j = 1; j < i; j++)
                {
                    // Copies entry (j, i) into (i, j) for j < i, leaving the diagonal untouched.
                    // It must run after all upper entries are set.
                    am[Index(i, j)] = am[Index(j, i)];
                }
            }

            return am;
        }

        /// <summary>
        /// Column-major with 1-based indices: Index(1,1) = 0, Index(2,1) = 1, Index(1,2) = 12,
        /// Index(12,12) = 143. Arguments are not range-checked, so Index(13,1) lands on the same
        /// slot as Index(1,2).
        /// </summary>
        public static int Index(int i, int j)
        {
            return (i + NumberOfRows * (j - 1)) - 1;
        }
    }
}
