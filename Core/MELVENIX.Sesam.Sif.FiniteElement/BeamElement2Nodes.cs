using System;
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.FiniteElement;

/// <summary>Provides utility methods for beam elements with two nodes.</summary>
public static class BeamElement2Nodes
{
    private const int NumberOfRows = 12;
    private const double Delta = 1e-5;

    /// <summary>Calculates the stiffness matrix for a shear-deformable beam element with two nodes.</summary>
    /// <remarks>
    /// Assumes dofs: (u1, v1, w1, φ1, ψ2, ξ1, u2, v2, w2, φ2, ψ2, ξ2)
    /// Uses 'consistent' linearization.
    ///
    /// 0.0bb-Matstiff-Marintek-2
    /// Formelverk for Framanalyse
    /// Kapittel: 16.10.4
    ///
    /// Shear correction factors are set equal to unity.
    ///
    /// Note the WARNING on Matstiff-Marintek-2, page 16.10.6 concerning
    /// effects of eccentricities. Definition of beam co-system should therefore
    /// be defined as close as possible to the centroids of the nodes.
    ///
    /// 2025-02-11: Changed to consider local co-sys one single time, avoiding later
    /// mapping out and back from global co-sys.
    /// </remarks>
    public static double[] Bels31(double length, double[] sectionData, double[] materialData)
    {
        double young = materialData[0];
        double poiss = materialData[1];
        double shearmod = young / (2.0 * (1.0 + poiss));
        double area = sectionData[2];
        double Iyy = sectionData[5];
        double Izz = sectionData[4];
        double Itorsion = sectionData[3];
        double fy = sectionData[10];
        double fz = sectionData[11];
        double r = sectionData[12];
        double t = sectionData[13];

        // Shear-deformation parameter. It scales with 1 / L², so it fades for slender beams; with
        // fy = fz = 0 the terms reduce to Euler-Bernoulli. An area or length of zero divides by
        // zero, and nothing here checks for that.
        double bComm = (12.0 * young) / (area * shearmod * Math.Pow(length, 2));
        double bfy = bComm * fy * Izz; /* mod 2022-05-19 */
        double bfz = bComm * fz * Iyy; /* mod 2022-05-19 */

        var kl = new double[NumberOfRows * NumberOfRows];

        kl[Index(1, 1)] = young * area / length;

        // The shear terms (1 + bfy) and (1 + bfz) soften the bending entries. For example, bfy =
        // 0.5 gives two thirds of the slender-beam stiffness 12EI/L³.
        kl[Index(2, 2)] = 12.0 * young * Izz / (Math.Pow(length, 3) * (1.0 + bfy));
        kl[Index(3, 3)] = 12.0 * young * Iyy / (Math.Pow(length, 3) * (1.0 + bfz));
        kl[Index(4, 4)] = shearmod * Itorsion / length;

        // The two coupling entries differ in sign because rotation about local y and rotation
        // about local z couple to w and v with opposite handedness.
        kl[Index(3, 5)] = -0.5 * length * kl[Index(3, 3)];
        kl[Index(2, 6)] = 0.5 * length * kl[Index(2, 2)];

        kl[Index(5, 5)] = young * Iyy * (4.0 + bfz) / (length * (1.0 + bfz));
        kl[Index(6, 6)] = young * Izz * (4.0 + bfy) / (length * (1.0 + bfy));

        kl[Index(1, 7)] = -kl[Index(1, 1)];
        kl[Index(7, 7)] = kl[Index(1, 1)];
        kl[Index(2, 8)] = -kl[Index(2, 2)];
        kl[Index(6, 8)] = -kl[Index(2, 6)];
        kl[Index(8, 8)] = kl[Index(2, 2)];
        kl[Index(3, 9)] = -kl[Index(3, 3)];
        kl[Index(5, 9)] = -kl[Index(3, 5)];
        kl[Index(9, 9)] = kl[Index(3, 3)];
        kl[Index(4, 10)] = -kl[Index(4, 4)];
        kl[Index(10, 10)] = kl[Index(4, 4)];
        kl[Index(3, 11)] = kl[Index(3, 5)];
        // With b = 0 this gives the classic 2EI/L far-end moment. As b grows toward 2 the
        // carry-over moment falls to zero, and above 2 it changes sign.
        kl[Index(5, 11)] = young * Iyy * (2.0 - bfz) / (length * (1.0 + bfz));
        kl[Index(9, 11)] = -kl[Index(3, 5)];
        kl[Index(11, 11)] = kl[Index(5, 5)];
        kl[Index(2, 12)] = kl[Index(2, 6)];
        kl[Index(6, 12)] = young * Izz * (2.0 - bfy) / (length * (1.0 + bfy));
        kl[Index(8, 12)] = -kl[Index(2, 6)];
        kl[Index(12, 12)] = kl[Index(6, 6)];

        // Fill the lower triangular part of the matrix
        for (int i = 2; i <= NumberOfRows; i++)
        {
            for (int j = 1; j < i; j++)
            {
                kl[Index(i, j)] = kl[Index(j, i)];
            }
        }

        // The torsion rows and columns get offset r and t. This is skipped when r and t are both
        // zero, and also when their sum is within 1e-5·√area, which leaves the matrix uncoupled.
        if (Math.Abs(r) > 0 || Math.Abs(t) > 0)
        {
            double aLength = Math.Abs(r) + Math.Abs(t);
            if (Delta * Math.Sqrt(area) - aLength < 0)
            {
                // Overkill - reduction just to consider that there is any length
                for (int j = 1; j <= NumberOfRows; j++)
                {
                    // The row pass must fully finish before the column pass starts. The column
                    // pass then reads the already-updated rows 2, 3, 8 and 9, which gives the
                    // congruent form Tᵀ·K·T.
                    kl[Index(4, j)] = kl[Index(4, j)] - t * kl[Index(2, j)] + r * kl[Index(3, j)];
                    kl[Index(10, j)] = kl[Index(10, j)] - t * kl[Index(8, j)] + r * kl[Index(9, j)];
                }
                // Entries (4,4), (4,10), (10,4) and (10,10) pick up terms from both passes, so
                // running only one pass would leave the matrix asymmetric.
                for (int i = 1; i <= NumberOfRows; i++)
                {
                    kl[Index(i, 4)] = kl[Index(i, 4)] - kl[Index(i, 2)] * t + kl[Index(i, 3)] * r;
                    kl[Index(i, 10)] = kl[Index(i, 10)] - kl[Index(i, 8)] * t + kl[Index(i, 9)] * r;
                }
            }
        }

        // Now kl is the beam element stiffness matrix in the local co-sys of beam element

        return kl;
    }

    /// <summary>
    /// Calculates end load vector contribution for uniform transversal load given in beam's local co-system.
    /// </summary>
    /// <returns>All -6 DOF beam load.</returns>
    /// <param name="length">Beam length.</param>
    /// <param name="xsi">Relative position along the beam (fraction of the beam length).</param>
    /// <param name="sr0">
    /// Beam -6 DOF load caused by constant x-gradient transversal and constant axial loads in x-direction.
    /// </param>
    /// <param name="p">Transverse end loads along beam length.</param>
    /// <param name="d">Sloping end plates.</param>
    /// <param name="xs">Starboard movable deck hinge (relative to origo on undeformed beam).</param>
    /// <param name="xp">Port movable deck hinge (relative to origo on undeformed beam).</param>
    public static double[] Belp32(
        double length,
        double xsi,
        double[] sr0,
        double[] p,
        double[] d,
        double[] xs,
        double[] xp)
    {
        const int numberOfRows = 6; // Create & return result array of 6 rows

        // Load from trapezoidal load
        double pys = p[4];
        double pyp = p[5];
        double pzs = p[2];
        double pzp = p[3];
        double px = p[0];
        double py = p[1];

        // Distance port- starboard vertical supports (local co-sys) to get moment arm. 2024-03-26
        double z = xp[0] - xs[0];
        double y = xp[1] - xs[1];

        // The sloping of the end plates
        double my = d[0];
        double mz = d[1];

        // The fixation of the sloping ends
        double dm = length - my - mz;

        double x = xsi * length;
        var res = new double[numberOfRows];
        res[0] = sr0[0];
        res[1] = sr0[1];
        res[2] = sr0[2];
        res[3] = sr0[3];
        // The base moments grow linearly with distance x from the start, from the end shear sr0[2]
        // and sr0[1].
        res[4] = sr0[4] + (sr0[2] * x);
        res[5] = sr0[5] + (sr0[1] * x);

        // Up to the end of the starboard slope no load has acted yet, so only the base values are
        // returned.
        if (x <= my)
        {
            // Starboard face or between starboard face and load start
            return res;
        }

        // For x inside the loaded span this branch uses delta = x - my, which is at most dm. The
        // trapezoid formulas are applied over delta.
        if (x <= my + dm)
        {
            // Part of the port face (i.e. at least partially under the load)
            double delta = x - my; // Local x-coordinate for delta
            double dely = delta * delta / 2.0; // Area of triangle for moments (from trapezoidal loads)
            // For example, with dm = 4 and delta = 2: dely = 2, aq1 = 0.5 and apq = 1/3.
            double aq1 = dely / dm; // Local moment about xs coordinate
            double apq = delta * aq1 / 3.0; // 'Moment' for the vertical update
            res[0] -= ((delta * px) + (aq1 * (py - px)));
            res[1] += ((delta * pzs) + (aq1 * (pzp - pzs)));
            res[2] += (delta * pys) + (aq1 * (pyp - pys));
            res[3] += (y * ((delta * pzs) + (aq1 * (pzp - pzs))))
                      - (z * ((delta * pys) + (aq1 * (pyp - pys))));
            res[4] += (dely * pys) + (apq * (pyp - pys)); // 'Moment' contribution about z-axis
            res[5] += (dely * pzs) + (apq * (pzp - pzs));
            return res;
        }

        // Past the loaded span (whole load acts)
        double aq2 = dm / 2.0;
        double aqq = aq2 * (2.0 * (x - my) - dm);
        // This is the moment arm of the linear part of the trapezoid, measured from the point x.
        double apq2 =
            aq2 * (x - my - (2.0 * dm / 3.0)); // Not same as 'moment', given result index in next row !!

        res[0] -= (aq2 * (px + py));
        res[1] += (aq2 * (pzs + pzp));
        res[2] += (aq2 * (pys + pyp));
        res[3] += aq2 * ((y * (pzs + pzp)) - (z * (pys + pyp)));

        res[4] += (aqq * pys) + (apq2 * (pyp - pys)); // 'Moment'
        res[5] += (aqq * pzs) + (apq2 * (pzp - pzs));

        return res;
    }

    /// <summary>Transforms the beam stiffness matrix with the given transformation matrix.</summary>
    /// <remarks>Used for testing of the beam class methods.</remarks>
    public static double[] Bels31EccentricityTest(double[] k, double[] T)
    {
        // Gives Tᵀ·k·T for 12×12 matrices; both inputs must be in the column-major layout that
        // Index uses.
        return MatVecOps.MatrixMultiplyPreTransPost(NumberOfRows, T, k);
    }

    /// <summary>Builds the eccentricity transformation matrix from the end eccentricities ecc1 and ecc2.</summary>
    public static double[] Bels31EccentricityTransformationTest(double[] ecc1, double[] ecc2)
    {
        double[] result = new double[NumberOfRows * NumberOfRows];

        // The identity comes first. The eccentricity terms then fill only the off-diagonal blocks
        // for the translations against the rotations at each node.
        result[Index(1, 1)] = 1.0;
        result[Index(2, 2)] = 1.0;
        result[Index(3, 3)] = 1.0;
        result[Index(4, 4)] = 1.0;
        result[Index(5, 5)] = 1.0;
        result[Index(6, 6)] = 1.0;
        result[Index(7, 7)] = 1.0;
        result[Index(8, 8)] = 1.0;
        result[Index(9, 9)] = 1.0;
        result[Index(10, 10)] = 1.0;
        result[Index(11, 11)] = 1.0;
        result[Index(12, 12)] = 1.0;
        // These entries form the cross-product matrix for ecc1: the translation at the offset
        // point is u + θ × e. The same pattern is repeated for ecc2 at rows 7 to 9.
        result[Index(1, 5)] = ecc1[2];
        result[Index(1, 6)] = -ecc1[1];
        result[Index(2, 4)] = -ecc1[2];
        result[Index(2, 6)] = ecc1[0];
        result[Index(3, 4)] = ecc1[1];
        result[Index(3, 5)] = -ecc1[0];

        result[Index(7, 11)] = ecc2[2];
        result[Index(7, 12)] = -ecc2[1];
        result[Index(8, 10)] = -ecc2[2];
        result[Index(8, 12)] = ecc2[0];
        result[Index(9, 10)] = ecc2[1];
        result[Index(9, 11)] = -ecc2[0];
        return result;
    }

    /// <summary>
    /// Calculation of private property dcos (direction cosines) for beam element.
    /// </summary>
    /// <remarks>
    /// MELVENIX T Dok 225-052-001 p2-45.
    /// </remarks>
    public static double[] Dcos80(Point p1, Point p2, Point p3)
    {
        // If p1 and p2 coincide, or p3 lies on the line p1–p2, these vectors are zero. This method
        // does not check for that, while the translation variant below throws.
        Point i = PointAlgorithms.Normalize(PointAlgorithms.GetVector(p1, p2, Point.PointType.Independent));
        Point vtemp1 = PointAlgorithms.Normalize(PointAlgorithms.GetVector(p1, p3, Point.PointType.Independent));
        Point j = PointAlgorithms.Normalize(PointAlgorithms.CrossProduct(vtemp1, i));
        // i and j are unit length and orthogonal, so k is unit length without normalising.
        Point k = PointAlgorithms.CrossProduct(i, j);
        // Laid out row-major by component, so column 0 holds the local x-axis, column 1 the local
        // y-axis and column 2 the local z-axis.
        var result = new[]
        {
            i.X,
            j.X,
            k.X,
            i.Y,
            j.Y,
            k.Y,
            i.Z,
            j.Z,
            k.Z,
        };
        return result;
    }

    // Version for Sesam based translation Transpose.{T}*Mass.{T} as is! (With Dx, Dy, Dz.)
    public static double[] Dcos80SesamTranslation(Point p1, Point p2, Point p3)
    {
        double[] dcos = new double[9];

        double vdumx = p2.X - p1.X;
        double vdumy = p2.Y - p1.Y;
        double vdumz = p2.Z - p1.Z;
        double dum = (vdumx * vdumx) + (vdumy * vdumy) + (vdumz * vdumz);
        dum = Math.Sqrt(dum);
        // A length under 1e-5 rejects coincident end nodes before dividing by that length.
        if (dum < Math.Pow(10, -5))
        {
            throw new InvalidOperationException("BeamElement2Nodes.Dcos80 - coordinates are degenerated");
        }

        // x
        dcos[0] = vdumx / dum;
        dcos[3] = vdumy / dum; // MELVENIX p 2-45, 2-46
        dcos[6] = vdumz / dum;

        // Computes x × (p3 − p1), which is perpendicular to the beam and to the reference point.
        // It is zero when p3 is on the beam axis, and the next check throws in that case.
        vdumx = (dcos[6] * (p3.Y - p1.Y)) - (dcos[3] * (p3.Z - p1.Z));
        vdumy = (dcos[0] * (p3.Z - p1.Z)) - (dcos[6] * (p3.X - p1.X));
        vdumz = (dcos[3] * (p3.X - p1.X)) - (dcos[0] * (p3.Y - p1.Y));
        dum = (vdumx * vdumx) + (vdumy * vdumy) + (vdumz * vdumz);
        dum = Math.Sqrt(dum);
        if (dum < Math.Pow(10, -5))
        {
            throw new InvalidOperationException("BeamElement2Nodes.Dcos80 - coordinates are degenerated");
        }

        // y
        dcos[1] = vdumx / dum;
        dcos[4] = vdumy / dum;
        dcos[7] = vdumz / dum;

        // z = x × y. Both inputs are unit and orthogonal, so its length is about 1, and the check
        // only guards against rounding.
        vdumx = (dcos[3] * dcos[7]) - (dcos[6] * dcos[4]);
        vdumy = (dcos[6] * dcos[1]) - (dcos[0] * dcos[7]);
        vdumz = (dcos[0] * dcos[4]) - (dcos[3] * dcos[1]);
        dum = (vdumx * vdumx) + (vdumy * vdumy) + (vdumz * vdumz);
        dum = Math.Sqrt(dum);
        if (dum < Math.Pow(10, -5))
        {
            throw new InvalidOperationException("BeamElement2Nodes.Dcos80 - coordinates are degenerated");
        }

        // z
        dcos[2] = vdumx / dum;
        dcos[5] = vdumy / dum;
        dcos[8] = vdumz / dum;

        return dcos;
    }

    ///
    /// Assumed that n <= 12 (Bar, Beam or Shell element types) | Simplifies because any value(s) greater than n are 0.
    /// For ordinary three-dimensional element types (Bar, Beam or Shell),  a 3x3, 6x6 or 12x12 special case of matrix
    /// multiplication does apply.
    ///
    /// n-> "T" (n x n) * Vector (n x 1) | 3 -> Truss (bar) element 3 displacements to get hold of; u1, v1, w1
    /// b-> Input data
    /// Returns: "T" * Vector for each dataset of n values in b (With the condition that b is transmitted in 'n'
    /// datasets/propotions (x,y,z,...) If not, multiplication error occurs
    public static double[] TransformVectorGlobalLocal(int n, double[] a, double[] b, int orderB)
    {
        var dumVec = new double[n];
        var result = new List<double>();

        // Each group of n values in b is multiplied by the same n×n matrix a. orderB should be a
        // multiple of n, otherwise b[i + j] runs past the end of b. The result has length orderB
        // rounded up to n.
        for (int i = 0; i < orderB; i += n)
        {
            // Cases 3, 6 and 12 are unrolled; the default case copies any other n the same way.
            switch (n)
            {
                case 3:
                    dumVec[0] = b[i];
                    dumVec[1] = b[i + 1];
                    dumVec[2] = b[i + 2];
                    break;
                case 6:
                    dumVec[0] = b[i];
                    dumVec[1] = b[i + 1];
                    dumVec[2] = b[i + 2];
                    dumVec[3] = b[i + 3];
                    dumVec[4] = b[i + 4];
                    dumVec[5] = b[i + 5];
                    break;
                case 12:
                    dumVec[0] = b[i];
                    dumVec[1] = b[i + 1];
                    dumVec[2] = b[i + 2];
                    dumVec[3] = b[i + 3];
                    dumVec[4] = b[i + 4];
                    dumVec[5] = b[i + 5];
                    dumVec[6] = b[i + 6];
                    dumVec[7] = b[i + 7];
                    dumVec[8] = b[i + 8];
                    dumVec[9] = b[i + 9];
                    dumVec[10] = b[i + 10];
                    dumVec[11] = b[i + 11];
                    break;
                default:
                    for (int j = 0; j < n; j++)
                    {
                        dumVec[j] = b[i + j];
                    }
                    break;
            }

            result.AddRange(MatVecOps.MatrixVectorMultiply(n, a, dumVec, 0));
        }

        return result.ToArray();
    }

    private static int Index(int i, int j)
    {
        // Column-major, 1-based: (i, j) maps to (i - 1) + 12 * (j - 1). For example, Index(3, 5) =
        // 2 + 48 = 50, and Index(12, 12) = 143, the last slot.
        return (i + (NumberOfRows * (j - 1))) - 1;
    }
}
