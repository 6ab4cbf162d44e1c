/*
 * Builds 6x6 matrices and a 6-entry load vector for a two-node beam in one plane, with three
 * values per node: indices 0–2 for node 1 and 3–5 for node 2. Matrices are flat and column-major
 * through index. BuildBJ2K works from node coordinates and rotates the stiffness by the element's
 * direction. BuildStiffness, BuildConsistentMass and BuildLoad take a given length L, and the
 * stiffness and load include a shear factor. Each method reads section values from its own fixed
 * positions. The class has no state, so calls can come in any order.
 */
using System;


namespace MELVENIX.Sesam.Sif.FiniteElement
{
    public class EulerBernoulliBeam2DBell
    {
        private const int NumberOfRows = 6;

        /// <summary>
        /// Only coordinate positions 0 and 2 enter the length and the direction. Coincident nodes
        /// give zero length and NaN entries.
        /// </summary>
        public double[] BuildBJ2K(double[] coor1, double[] coor2, double[] sectionData, double[] materialData)
        {
            double youngsModulus = materialData[1];
            double Iz = sectionData[2];
            double Iy = sectionData[04];

            var length = Math.Sqrt(Math.Pow(coor2[0] - coor1[0], 2) + Math.Pow(coor2[2] - coor1[2], 2));
            var cosa = (coor2[0] - coor1[0]) / length;
            var sinb = (coor2[2] - coor1[2]) / length;
            // Y1 goes with cos² on the axial diagonal. X2 = 2E·sectionData[4]/length and X1 =
            // 6·X2/length², which is 12E·sectionData[4]/length³.
            var Y1 = youngsModulus * Iz / length;
            var X2 = 2 * youngsModulus * Iy / length;
            var X1 = 6 * X2 / (length * length);

            double[] bJ2K = new double[ NumberOfRows * NumberOfRows];
            // Example: an element along the first axis has cosa = 1 and sinb = 0, so (1,1) = Y1,
            // (1,2) = 0, (2,2) = X1 and (1,3) = 0, which is the unrotated form.
            bJ2K[index(1, 1)] = cosa * cosa * Y1 + sinb * sinb * X1;
            bJ2K[index(1, 2)] = cosa * sinb * (Y1 - X1);
            bJ2K[index(1, 3)] = 3.0 * sinb * X2 / length;
            bJ2K[index(1, 4)] = -bJ2K[index(1, 1)];
            bJ2K[index(1, 5)] = -bJ2K[index(1, 2)];
            bJ2K[index(1, 6)] = bJ2K[index(1, 3)];

            bJ2K[index(2, 2)] = sinb * sinb * Y1 + cosa * cosa * X1;
            bJ2K[index(2, 3)] = -3.0 * cosa * X2 / length;
            bJ2K[index(2, 4)] = bJ2K[index(1, 5)];
            bJ2K[index(2, 5)] = -bJ2K[index(2, 2)];
            bJ2K[index(2, 6)] = bJ2K[index(2, 3)];

            // (3,3) = 2·X2 and (3,6) = X2, giving 4 and 2 times E·sectionData[4]/length for the
            // rotations.
            bJ2K[index(3, 3)] = 2.0 * X2;
            bJ2K[index(3, 4)] = -bJ2K[index(1, 3)];
            bJ2K[index(3, 5)] = -bJ2K[index(2, 3)];
            bJ2K[index(3, 6)] = X2;

            bJ2K[index(4, 4)] = bJ2K[index(1, 1)];
            bJ2K[index(4, 5)] = bJ2K[index(1, 2)];
            bJ2K[index(4, 6)] = -bJ2K[index(1, 3)];

            bJ2K[index(5, 5)] = bJ2K[index(2, 2)];
            bJ2K[index(5, 6)] = -bJ2K[index(2, 3)];

            bJ2K[index(6, 6)] = bJ2K[index(3, 3)];

            // Compute symmetric part
            for (int i = 2; i <= 6; i++)
            {
                for (int j = 1; j < i; j++)
                {
                    // Copies each upper entry (j, i) into (i, j). It must run after all upper and
                    // diagonal entries are written.
                    bJ2K[index(i, j)] = bJ2K[index(j, i)];
                }
            }

            return bJ2K;
        }

        /// <summary>
        /// P[0]/P[1] are the two end values along the axis and P[4]/P[5] the two end values across
        /// it. fs is the shear factor, and at fs = 0 it gives the plain cubic consistent loads.
        /// </summary>
        public double[] BuildLoad(double L, double[] sectionData, double[] materialData, double [] loadEccentricities, double[] P)
        {
            var p1x = P[0];
            var p2x = P[1];
            var p1z = P[4];
            var p2z = P[5];

            var youngsModulus = materialData[1];
            var poissonRatio = materialData[2];
            var smu = youngsModulus / (2.0 * (1.0 + poissonRatio));

            var zm = sectionData[2];
            var yp = sectionData[5];
            var area = sectionData[11];
            var ts = 12.0 * youngsModulus / (zm * smu * System.Math.Pow(L, 2));
            var fs = ts *area * yp;
            var fa = L / 6.0;
            var fb = L / (120.0 * (1.0 + fs));

            // Compute force vector
            double[] F = new double[NumberOfRows];
            // Example: L = 6, fs = 0, p1z = p2z = 1 gives fb = 0.05, F[1] = F[4] = 3, F[2] = -3
            // and F[5] = 3. With p1x = p2x = 1, F[0] = F[3] = 3.
            F[0] = fa * (2.0 * p1x + p2x);
            F[1] = fb * ((42.0 + 40.0 * fs) * p1z + (18.0 + 20.0 * fs) * p2z);
            F[2] = -fb * L * ((6.0 + 5.0 * fs) * p1z + (4.0 + 5.0 * fs) * p2z);
            F[3] = fa * (p1x + 2.0 * p2x);
            F[4] = fb * ((18.0 + 20.0 * fs) * p1z + (42.0 + 40.0 * fs) * p2z);
            F[5] = fb * L * ((4.0 + 5.0 * fs) * p1z + (6.0 + 5.0 * fs) * p2z);
            return F;
        }

        public double[] BuildConsistentMass(double L, double[] sectionData, double[] materialData)
        {
            var density = materialData[3];
            var A = sectionData[2];
            var Iy = sectionData[3];

            double[] M = new double[NumberOfRows * NumberOfRows];
            // tmp is length·density·sectionData[2]. Example: tmp = 420, L = 1 gives (1,1) = 140,
            // (1,4) = 70, (2,2) = 156, (2,3) = -22 and (3,3) = 4.
            var tmp = L * density * A;
            M[index(1, 1)] = tmp / 3.0;
            M[index(1, 4)] = tmp / 6.0;
            M[index(2, 2)] = tmp * 13.0 / 35.0;
            M[index(2, 3)] = -tmp * L * 11.0 / 210.0;
            M[index(2, 5)] = tmp * 9.0 / 70.0;
            M[index(2, 6)] = tmp * L * 13.0 / 420.0;
            M[index(3, 3)] = tmp * L * L / 105.0;
            M[index(3, 5)] = -M[index(2, 6)];
            M[index(3, 6)] = -tmp * L * L / 140.0;
            M[index(4, 4)] = M[index(1, 1)];
            M[index(5, 5)] = M[index(2, 2)];
            M[index(5, 6)] = -M[index(2, 3)];
            M[index(6, 6)] = M[index(3, 3)];

            // Compute symmetric part
            for (int i = 2; i <= 6; i++)
            {
                for (int j = 1; j < i; j++)
                {
                    M[index(i, j)] = M[index(j, i)];
                }
            }

            return M;
        }

        /// <summary>
        /// With fsY = 0: (2,2) = 12E·YP/L³, (2,3) = -6E·YP/L², (3,3) = 4E·YP/L and (3,6) = 2E·YP/L.
        /// With fsY = 1: (3,3) = 2.5E·YP/L and (3,6) = 0.5E·YP/L.
        /// </summary>
        public double[] BuildStiffness(double L, double[] sectionData, double[] materialData)
        {
            var youngsModulus = materialData[1];
            var poissonRatio = materialData[2];
            var smu = youngsModulus / (2.0 * (1.0 + poissonRatio));

            var ZM = sectionData[2];
            var YP = sectionData[5];
            var XP = sectionData[10];
            var area = sectionData[11];
            var ts = 12.0 * youngsModulus / (ZM * smu * System.Math.Pow(L, 2));
            var fsY = ts * area * YP;

            double[] K = new double[NumberOfRows * NumberOfRows];
            K[index(1, 1)] = youngsModulus * ZM / L;
            K[index(2, 2)] = 12.0 * youngsModulus * YP / (System.Math.Pow(L, 3) * (1.0 + fsY));
            // Derived from (2,2), so (2,2) must be set first. Several of the later entries are
            // negated copies of earlier ones.
            K[index(2, 3)] = -0.5 * L * K[index(2, 2)];
            K[index(3, 3)] = youngsModulus * YP * (4.0 + fsY) / (L * (1.0 + fsY));
            K[index(1, 4)] = -K[index(1, 1)];
            K[index(4, 4)] = K[index(1, 1)];
            K[index(2, 5)] = -K[index(2, 2)];
            K[index(3, 5)] = -K[index(2, 3)];
            K[index(5, 5)] = K[index(2, 2)];
            K[index(2, 6)] = K[index(2, 3)];
            K[index(3, 6)] = youngsModulus * YP * (2.0 - fsY) / (L * (1 + fsY));
            K[index(5, 6)] = -K[index(2, 3)];
            K[index(6, 6)] = K[index(3, 3)];

            // Compute symmetric part
            for (int i = 2; i <= 6; i++)
            {
                for (int j = 1; j < i; j++)
                {
                    K[index(i, j)] = K[index(j, i)];
                }
            }

            return K;
        }

        /// <summary>
        /// Identity matrix plus offset couplings. Node 1's first and second values take ecc1[2] and
        /// -ecc1[0] times its third value, and node 2 is treated the same way with ecc2. Example:
        /// ecc1 = (0.2, 0, 0.5) gives (1,3) = 0.5 and (2,3) = -0.2.
        /// </summary>
        public double[] BuildEccentricityTransformation(double[] ecc1, double[] ecc2)
        {
            double[] bE = new double[NumberOfRows * NumberOfRows];
            bE[index(1, 1)] = 1.0;
            bE[index(1, 2)] = 0.0;
            bE[index(1, 3)] = ecc1[2];
            bE[index(1, 4)] = 0.0;
            bE[index(1, 5)] = 0.0;
            bE[index(1, 6)] = 0.0;
            bE[index(2, 1)] = 0.0;
            bE[index(2, 2)] = 1.0;
            bE[index(2, 3)] = -ecc1[0];
            bE[index(2, 4)] = 0.0;
            bE[index(2, 5)] = 0.0;
            bE[index(2, 6)] = 0.0;
            bE[index(3, 1)] = 0.0;
            bE[index(3, 2)] = 0.0;
            bE[index(3, 3)] = 1.0;
            bE[index(3, 4)] = 0.0;
            bE[index(3, 5)] = 0.0;
            bE[index(3, 6)] = 0.0;
            bE[index(4, 1)] = 0.0;
            bE[index(4, 2)] = 0.0;
            bE[index(4, 3)] = 0.0;
            bE[index(4, 4)] = 1.0;
            bE[index(4, 5)] = 0.0;
            bE[index(4, 6)] = ecc2[2];
            bE[index(5, 1)] = 0.0;
            bE[index(5, 2)] = 0.0;
            bE[index(5, 3)] = 0.0;
            bE[index(5, 4)] = 0.0;
            bE[index(5, 5)] = 1.0;
            bE[index(5, 6)] = -ecc2[0];
            bE[index(6, 1)] = 0.0;
            bE[index(6, 2)] = 0.0;
            bE[index(6, 3)] = 0.0;
            bE[index(6, 4)] = 0.0;
            bE[index(6, 5)] = 0.0;
            bE[index(6, 6)] = 1.0;
            return bE;

        }

        /// <summary>
        /// Column-major with 1-based indices: index(1,1) = 0, index(2,1) = 1, index(1,2) = 6,
        /// index(6,6) = 35. Arguments are not range-checked.
        /// </summary>
        public int index(int i, int j)
        {
            return (i + 6 * (j - 1)) - 1;
        }
    }
}
