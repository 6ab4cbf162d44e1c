using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using MELVENIX.Sesam.Sif.FiniteElement.Data;
using MELVENIX.Sesam.SifApi.DataTypes;


namespace MELVENIX.Sesam.Sif.FiniteElement
{
    /// <summary>
    /// All and only functions needed for the 3-node iso-parametric beam element.
    ///
    /// </summary>
    public class BeamElement3Nodes
    {
        /// <summary>
        /// Short-hand variables.
        /// </summary>
        private const double ZERO = 0, ONE = 1, HALF = 0.5, TWO = 2, THREE = 3,
                             FIVE = 5, EIGHT = 8, NINE = 9, FRAC32 = 1.5;


        /// <summary>
        /// Node coordinates in element system. In order (<i>X</i>, <i>Y</i>, <i>Z</i>).
        ///
        /// </summary>
        private readonly double[] _xg;

        /// <summary>
        /// Node eccentricities in element system. In order (<i>EX</i>, <i>EY</i>, <i>EZ</i>).
        ///
        /// </summary>
        private readonly double[] _ecc;

        /// <summary>
        /// Unit vectors for Y axes. In order (<i>X</i>, <i>Y</i>, <i>Z</i>).
        ///
        /// </summary>
        private readonly double[] _dp;


        /// <summary>
        /// Create an instance from the data stored in a stress transformation types.
        ///
        /// </summary>
        /// <param name="stressTransformationData">Stress transformation data.</param>
        public BeamElement3Nodes(StressTransformationData stressTransformationData)
        {
            // Each list must have at least three entries; only the first three nodes are read.
            List<Gcoord> nodalCoordinates = stressTransformationData.NodeCoordinatesInS;
            List<Geccen> nodalEccentricities = stressTransformationData.NodeEccentricities;
            List<Gunivec> nodalUnitVectors = stressTransformationData.NodeUnitLocalAxes;

            // Coordinates, eccentricities and dp are stored three per node, in node order,
            // matching the Idx12(component, node, 3) reads in the static methods.
            _xg = new[]
                  {
                      nodalCoordinates[0].Xcoord, nodalCoordinates[0].Ycoord, nodalCoordinates[0].Zcoord,
                      nodalCoordinates[1].Xcoord, nodalCoordinates[1].Ycoord, nodalCoordinates[1].Zcoord,
                      nodalCoordinates[2].Xcoord, nodalCoordinates[2].Ycoord, nodalCoordinates[2].Zcoord
                  };
            _ecc = new[]
                   {
                       nodalEccentricities[0].Ex, nodalEccentricities[0].Ey, nodalEccentricities[0].Ez,
                       nodalEccentricities[1].Ex, nodalEccentricities[1].Ey, nodalEccentricities[1].Ez,
                       nodalEccentricities[2].Ex, nodalEccentricities[2].Ey, nodalEccentricities[2].Ez
                   };
            _dp = new[]
                  {
                      nodalUnitVectors[0].UniX, nodalUnitVectors[0].UniY, nodalUnitVectors[0].UniZ,
                      nodalUnitVectors[1].UniX, nodalUnitVectors[1].UniY, nodalUnitVectors[1].UniZ,
                      nodalUnitVectors[2].UniX, nodalUnitVectors[2].UniY, nodalUnitVectors[2].UniZ
                  };
        }

        /// <summary>
        /// Do everything there is to do for the layout element metrics:
        /// <ul>
        /// <li>Create the averaged values of individual nodes (<i>e.g.</i> local x- and y-axes).</li>
        /// <li>Create the values in the integration points.</li>
        /// </ul>
        ///
        /// </summary>
        /// <param name="shg">Values of the shape functions in the integration points.</param>
        /// <param name="xs">Local x- and y-axes vectors in the integration points.</param>
        /// <param name="w">Integration weights in the individual integration points.</param>
        /// <param name="det">Jacobian determinant at the integration points.</param>
        /// <param name="xloc">Node coordinate in the local system.</param>
        /// <param name="xg">Node coordinates in element system.</param>
        /// <param name="ecc">Node eccentricities in element system.</param>
        /// <param name="dp">Unit vectors for the local Y-axes.</param>
        /// <param name="nint">Number of integration points (range: 1 to 3).</param>
        /// <param name="nen">Number of nodes, fixed = 3 for this element.</param>
        /// <exception cref="ApplicationException">Bad value of <i>ierr</i> returned by <see cref="BTSSHG"/>.</exception>
        public static void BTSS32A(out List<double[]> shg, out List<double[]> xs, out double[] w, out double[] det, out double[] xloc, double[] xg, double[] ecc, double[] dp, int nint = 2, int nen = 3)
        {
            // BTSSHL must run first, because BTSSHG consumes the shl layout it produces. nint
            // outside 1 to 3 is not supported.
            BTSSHL(out double[] shl, out w, nint, nen);

            BTSSHG(xg, ecc, dp, shl, out xloc, out shg, out xs, out det, nint, nen, out int ierr);
            // A non-zero ierr means a zero-length tangent or a degenerate axis at some integration
            // point (codes -1 to -3). Partial outputs are discarded by throwing.
            if (ierr != 0)
                throw new ApplicationException("BeamElement3Nodes.BTSS32A.BTSSHG -- Error return, ierr = " + ierr.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Compute stress transformation data from values at nodes or integration points for the mesh part or not.
        ///
        /// </summary>
        /// <param name="trnod">Transformation to element local system at element nodes.</param>
        /// <param name="trint">Transformation to element local system at element integration points.</param>
        /// <param name="xloc">Node coordinate in the local system.</param>
        /// <param name="shg">Values of the shape functions in the integration points.</param>
        /// <param name="dp">Unit vectors for the local Y-axis.</param>
        /// <param name="nen">Number of nodes, fixed = 3 for this element.</param>
        /// <exception cref="ApplicationException">Bad value of <i>IERR</i> returned by 
        /// <i>BTSSTR</i>.</exception>
        public static void BTSS32B(out double[] trnod, out List<double[]> trint, double[] xloc, List<double[]> shg, double[] dp, int nen = 3)
        {
            // ierr codes from BTSSTR identify which node and axis failed; see the checks inside
            // it.
            BTSSTR(xloc, dp, out trnod, nen, out int ierr);
            if (ierr != 0)
                throw new ApplicationException("BeamElement3Nodes.BTSS32B.BTSSTR -- Error return, ierr = " + ierr.ToString(CultureInfo.InvariantCulture));

            // The nodal triads are interpolated with the shape values: 9 entries per node, and row
            // 2 of each shg pair.
            BTSSC(out trint, trnod, shg, 9, 2);
        }

        /// <summary>
        /// Compute stress and strain results.
        ///
        /// </summary>
        /// <param name="strainResults">Strain results.</param>
        /// <param name="stressResultants">Stress resultant results.</param>
        /// <param name="V">Displacement vector.</param>
        /// <param name="STRINI">Initial deformation state.</param>
        /// <param name="EPM">Material properties. Shares its <i>double[]</i> array with the definition 
        /// of the 'D' matrix.</param>
        /// <param name="EPC">Section start/end geometry.</param>
        /// <param name="SHG">Array of shape functions at integration points.</param>
        /// <param name="XS">Array of vectors defining the local X- and Y-axes.</param>
        /// <param name="ECC">Eccentricities (beam offsets), in the element local system.</param>
        /// <param name="NED">Number of DOFs (3 displacements and 3 rotations) per node.</param>
        /// <param name="NROWSH">Number of rows in the B-matrix <u>before</u> concatenation.</param>
        /// <param name="NROWB">Number of rows in the B-matrix <u>after</u> concatenation.</param>
        /// <param name="NINT">Number of integration points.</param>
        /// <param name="NEN">Number of nodes in the element, fixed = 3 for this element.</param>
        public static void BTSS32C(out List<double[]> strainResults, out List<double[]> stressResultants, double[] V, List<double[]> STRINI, double[] EPM, double[] EPC, List<double[]> SHG, List<double[]> XS, 
                                   double[] ECC, int NED, int NROWSH, int NROWB, int NINT = 2, int NEN = 3)
        {
            // D is rebuilt on every call from EPM and EPC. Nothing is cached between elements.
            List<double[]> D = BTSSDMatrix(EPM, EPC);

            BTSSRS(out strainResults, out stressResultants, V, STRINI, EPC, SHG, XS, ECC, D, NED, NROWSH, NROWB, NINT, NEN);
        }

        /// <summary>
        /// Compute element internal forces and their resultants from all integration points.
        ///
        /// </summary>
        /// <param name="internalForces">Internal forces in all element nodes.</param>
        /// <param name="stressResultants">Stress resultant results.</param>
        /// <param name="V">Displacement vector.</param>
        /// <param name="STRINI">Initial deformation state.</param>
        /// <param name="EPM">Material properties. Shares its <i>double[]</i> array with the definition 
        /// of the 'D' matrix.</param>
        /// <param name="EPC">Section start/end geometry.</param>
        /// <param name="SHG">Array of shape functions at integration points.</param>
        /// <param name="XS">Array of vectors defining the local X- and Y-axes.</param>
        /// <param name="W">Array of integration weights at integration points.</param>
        /// <param name="DET">Array of Jacobian determinants at integration points.</param>
        /// <param name="ECC">Eccentricities (beam offsets), in the element local system.</param>
        /// <param name="TRNOD">Tranformation symmetric matrix.</param>
        /// <param name="NED">Number of DOFs (3 displacements and 3 rotations) per node.</param>
        /// <param name="NROWSH">Number of rows in the B-matrix <u>before</u> concatenation.</param>
        /// <param name="NROWB">Number of rows in the B-matrix <u>after</u> concatenation, </param>
        /// <param name="NINT">Number of integration points.</param>
        /// <param name="NEN">Number of nodes in the element, fixed = 3 for this element.</param>
        public static void BTSS32D(out List<double[]> internalForces, out List<double[]> stressResultants, double[] V, List<double[]> STRINI, double[] EPM, double[] EPC, List<double[]> SHG, List<double[]> XS, double[] W, double[] DET,
                                   double[] ECC, double[] TRNOD, int NED, int NROWSH, int NROWB, int NINT = 2, int NEN = 3)
        {
            List<double[]> D = BTSSDMatrix(EPM, EPC);
            BTSSRI(out internalForces, out stressResultants, V, STRINI, EPC, SHG, XS, W, DET, ECC, D, TRNOD, NED, NROWSH, NROWB, NINT, NEN);
        }

        /// <summary>
        /// Create the 'D' matrix to be multiplied by the strain vector.
        ///
        /// </summary>
        /// <param name="EPM">Material properties. Shared its <i>double[]</i> array with the 
        /// definition of the 'D' matrix.</param>
        /// <param name="EPC">Section start/end geometry.</param>
        /// <returns>Multiplying matrix.</returns>
        public static List<double[]> BTSSDMatrix(double[] EPM, double[] EPC)
        {
            // EPM supplies E at index 0 and G at index 1. EPC supplies the section constants at
            // indices 0 to 6.
            double E = EPM[ 0], G = EPM[1];
            double AREA = EPC[ 0], THK = EPC[1], SA22 = EPC[2], SJ = EPC[3], SI22 = EPC[4], 
                   SI32 = EPC[5], S23 = EPC[6];

            // D is block diagonal. The only coupling is between components 4 and 5 through E·SI22,
            // so the order of EPC entries 2, 4 and 6 determines which strains are coupled.
            List<double[]> result = new List<double[]> {new[] {E * AREA, ZERO, ZERO, ZERO,     ZERO,     ZERO},
                                                        new[] {ZERO, G * SI32, ZERO, ZERO,     ZERO,     ZERO},
                                                        new[] {ZERO, ZERO, G * S23, ZERO,     ZERO,     ZERO},
                                                        new[] {ZERO, ZERO, ZERO, G * THK, ZERO,     ZERO},
                                                        new[] {ZERO, ZERO, ZERO, ZERO,     E * SA22, E * SI22},
                                                        new[] {ZERO, ZERO, ZERO, ZERO,     E * SI22, E * SJ}};
            return result;
        }

        /// <summary>
        /// Create shape functions in triplets for local coordinates
        /// -1..1 being -1, 0, 1 in three-dim array (k, i, j).
        ///<i>k = 1</i>: Values of all shape functions;<br/>
        ///<i>k = 2</i>: Derivatives of all shape functions;<br/>
        ///<i>i = 1</i>: Value at first node;<br/>
        ///<i>i = 2</i>: Value at second node;<br/>
        ///<i>i = 3</i>: Value at third node.
        /// <i>j = 1</i>: For value at integration point 1;<br/>
        /// <i>j = 2</i>: For value at integration point 2;<br/>
        /// <i>j = 3</i>: For value at integration point 3.
        ///
        /// </summary>
        /// <param name="shl">Array of shape values (<i>output</i>).</param>
        /// <param name="w">Array of integration weights (<i>output</i>).</param>
        /// <param name="NINT">Number of integration points (<i>input</i>).</param>
        /// <param name="NEN">Number of nodes (<i>input</i>), fixed = 3 for this element.</param>
        public static void BTSSHL(out double[] shl, out double[] w, int NINT, int NEN)
        {
            // shl holds 2 × NEN entries per point (derivative row, then value row) but is sized as
            // 6 × NINT. So it only fits because NEN is 3.
            shl = new double[6 * NINT];
            w = new double[NINT];
            double[] RLOC = new double[3];
            // RLOC has exactly three entries, so NINT must be 1 to 3. A larger NINT runs past RLOC
            // in the point loop.
            RLOC[Idx11(1)] = -ONE;
            RLOC[Idx11(2)] = +ONE;
            RLOC[Idx11(3)] = ZERO;
            double ZHG = ZERO;
            // These are the standard Gauss–Legendre rules on [-1, 1]: 2 points at ±1/sqrt(3) with
            // weights 1, and 3 points at ±sqrt(0.6) and 0 with weights 5/9, 5/9 and 8/9. Any other
            // NINT is treated as the 1-point rule with weight 2.
            switch (NINT)
            {
                case 2:
                    w[Idx11(1)] = ONE;
                    w[Idx11(2)] = ONE;
                    ZHG = ONE / Math.Sqrt(THREE);
                    break;
                case 3:
                    w[Idx11(1)] = FIVE / NINE;
                    w[Idx11(2)] = FIVE / NINE;
                    w[Idx11(3)] = EIGHT / NINE;
                    ZHG = Math.Sqrt(0.6);
                    break;
                default:
                    w[Idx11(1)] = TWO;
                    break;
            }

            for (int NIP = 0; NIP < NINT; NIP++)
            {
                // The points run in the order RLOC gives, so with three points the two outer
                // points come first and the midpoint is last. That matches the 8/9 weight stored
                // at index 2. With one point, ZHG stays zero, so the single point is at s = 0 with
                // weight 2.
                double SI = ZHG * RLOC[NIP];
                // Plane k = 1 holds the derivatives dN/ds of the quadratic shape functions for
                // nodes at s = -1, 0, +1, with node 2 in the middle. For example, at s = 1/sqrt(3)
                // ≈ 0.577 they are 0.077, -1.155 and 1.077, which sum to zero.
                shl[Idx13(1, 1, NIP + 1, 2, NEN)] = -HALF + SI;
                shl[Idx13(1, 2, NIP + 1, 2, NEN)] = -TWO * SI;
                shl[Idx13(1, 3, NIP + 1, 2, NEN)] = +HALF + SI;
                // Plane k = 2 starts from the linear end functions plus the bubble 1 - s². Lines
                // 260-262 then subtract half the bubble from each end function, which gives the
                // quadratic Lagrange values. For example, at s = 0.577, N1 = 0.211 - 0.333 =
                // -0.122.
                shl[Idx13(2, 1, NIP + 1, 2, NEN)] = HALF * (ONE - SI);
                shl[Idx13(2, 2, NIP + 1, 2, NEN)] = ONE - Math.Pow(SI, TWO);
                shl[Idx13(2, 3, NIP + 1, 2, NEN)] = HALF * (ONE + SI);
                double DSI = -HALF * shl[Idx13(2, 2, NIP + 1, 2, NEN)];
                shl[Idx13(2, 1, NIP + 1, 2, NEN)] += DSI;
                shl[Idx13(2, 3, NIP + 1, 2, NEN)] += DSI;
            }
        }

        /// <summary>
        /// Compute the shape functions product with the Jacobian determinant, all relative to 
        /// shape function derivatives.
        ///
        /// </summary>
        /// <param name="xg">Element global node coordinates.</param>
        /// <param name="ecc">Node eccentricities.</param>
        /// <param name="dp">Unit vectors for the local Y-axes.</param>
        /// <param name="shl">Shape functions (input).</param>
        /// <param name="xl">Element local node coordinates (output).</param>
        /// <param name="shg">Shape function derivatives (output).</param>
        /// <param name="xs">Vectors for the local X- and Y-axes (output).</param>
        /// <param name="det">Jacobian determinant at the integration point (output).</param>
        /// <param name="NINT">Number of integration points (input).</param>
        /// <param name="NEN">Number of nodes (input), fixed = 3 for this element.</param>
        /// <param name="IERR">(Output).</param>
        public static void BTSSHG(double[] xg, double[] ecc, double[] dp, double[] shl, out double[] xl, 
                                  out List<double[]> shg, out List<double[]> xs, out double[] det, int NINT, int NEN, out int IERR)
        {
            IERR = 0;
            double[] TZLOC = new double[3];

            xl = new double[3 * NEN];
            shg = new List<double[]>();
            xs = new List<double[]>();
            det = new double[NINT];

            // xl is freshly zeroed, so the += leaves xl equal to node coordinate plus
            // eccentricity. All geometry below therefore uses the offset beam axis rather than the
            // raw nodes.
            for (int NIL = 0; NIL < NEN; NIL++)
                for (int I = 0; I < 3; I++)
                    xl[Idx02(I, NIL, 3)] += xg[Idx02(I, NIL, 3)] + ecc[Idx02(I, NIL, 3)];

            for (int NIP = 0; NIP < NINT; NIP++)
            {
                double[] gs_x = new double[9];
                // The following block stands for function GSMATX.
                det[Idx01(NIP)] = ZERO;
                for (int J = 0; J < 3; J++)
                {
                    // Row 1 of gs_x becomes the tangent dx/ds, with one column per global
                    // component. det first collects its squared length.
                    gs_x[Idx02(0, J, 3)] = shl[Idx03(0, 0, NIP, 2, 3)] * xl[Idx02(J, 0, 3)] +
                                           shl[Idx03(0, 1, NIP, 2, 3)] * xl[Idx02(J, 1, 3)] +
                                           shl[Idx03(0, 2, NIP, 2, 3)] * xl[Idx02(J, 2, 3)];
                    det[Idx01(NIP)] += Math.Pow(gs_x[Idx02(0, J, 3)], TWO);
                }
                // A zero tangent length means coincident offset nodes. The method returns at once
                // with IERR = -1, leaving shg, xs and det filled only for earlier points.
                if (det[Idx01(NIP)] <= ZERO)
                {
                    IERR = -1;
                    return;
                }

                // det = |dx/ds| is the ratio of arc length to parametric length. It is used later
                // with the weight to integrate along the curved axis.
                det[Idx01(NIP)] = Math.Sqrt(det[Idx01(NIP)]);
                double [] sg_temp = new double[2 * NEN];
                for (int NIL = 0; NIL < NEN; NIL++)
                {
                    // Row 0 is turned into dN/d(arc length) by dividing by det. Row 1 keeps the
                    // plain shape values that BTSSC and ComputeTheStrains read as index 1, 3 and
                    // 5.
                    sg_temp[Idx02(0, NIL, 2)] = shl[Idx03(0, NIL, NIP, 2, 3)] / det[Idx01(NIP)];
                    sg_temp[Idx02(1, NIL, 2)] = shl[Idx03(1, NIL, NIP, 2, 3)];
                }
                shg.Add(sg_temp);

                for (int j = 0; j < 3; j++)
                {
                    // Dividing by det makes the tangent row a unit vector. The cross products
                    // below rely on this.
                    gs_x[Idx02(0, j, 3)] = gs_x[Idx02(0, j, 3)] / det[Idx01(NIP)];
                    // TZLOC interpolates the nodal dp vectors with the shape values. It is not
                    // renormalised, because the cross product that follows is normalised anyway.
                    TZLOC[Idx01(j)] = shl[Idx03(1, 0, NIP, 2, 3)] * dp[Idx02(j, 0, 3)] +
                                      shl[Idx03(1, 1, NIP, 2, 3)] * dp[Idx02(j, 1, 3)] +
                                      shl[Idx03(1, 2, NIP, 2, 3)] * dp[Idx02(j, 2, 3)];
                }

                //Creates the vectors for the local X and Y axes in the integration point.
                //The vector for the local X axis is just one of the metric tensors
                //renormalized to compensate for the Jacobian determinant, so that it's
                //purely a direction vector of unit length.
                //The vector for the local Y axis is a unit vector in global coordinates 
                //in direction of the local Y axis interpolated from the element nodes.
                gs_x[Idx12(2, 1, 3)] = gs_x[Idx12(1, 3, 3)] * TZLOC[Idx11(2)] - 
                                       gs_x[Idx12(1, 2, 3)] * TZLOC[Idx11(3)];
                gs_x[Idx12(2, 2, 3)] = gs_x[Idx12(1, 1, 3)] * TZLOC[Idx11(3)] - 
                                       gs_x[Idx12(1, 3, 3)] * TZLOC[Idx11(1)];
                gs_x[Idx12(2, 3, 3)] = gs_x[Idx12(1, 2, 3)] * TZLOC[Idx11(1)] - 
                                       gs_x[Idx12(1, 1, 3)] * TZLOC[Idx11(2)];
                double DNORM = Math.Sqrt(Math.Pow(gs_x[Idx12(2, 1, 3)], TWO) + 
                                         Math.Pow(gs_x[Idx12(2, 2, 3)], TWO) + 
                                         Math.Pow(gs_x[Idx12(2, 3, 3)], TWO));
                // IERR = -2 means the interpolated dp is parallel to the tangent, or zero, so no
                // second axis can be formed.
                if (DNORM <= ZERO)
                {
                    IERR = -2;
                    return;
                }
                gs_x[Idx12(2, 1, 3)] = gs_x[Idx12(2, 1, 3)] / DNORM;
                gs_x[Idx12(2, 2, 3)] = gs_x[Idx12(2, 2, 3)] / DNORM;
                gs_x[Idx12(2, 3, 3)] = gs_x[Idx12(2, 3, 3)] / DNORM;
                // Row 3 is tangent × row 2, which makes rows 1-3 a right-handed orthonormal triad.
                // Its norm check (IERR = -3) can only trip if the rows above degenerate.
                gs_x[Idx12(3, 1, 3)] = gs_x[Idx12(1, 2, 3)] * gs_x[Idx12(2, 3, 3)] - 
                                       gs_x[Idx12(1, 3, 3)] * gs_x[Idx12(2, 2, 3)];
                gs_x[Idx12(3, 2, 3)] = gs_x[Idx12(1, 3, 3)] * gs_x[Idx12(2, 1, 3)] - 
                                       gs_x[Idx12(1, 1, 3)] * gs_x[Idx12(2, 3, 3)];
                gs_x[Idx12(3, 3, 3)] = gs_x[Idx12(1, 1, 3)] * gs_x[Idx12(2, 2, 3)] - 
                                       gs_x[Idx12(1, 2, 3)] * gs_x[Idx12(2, 1, 3)];
                DNORM = Math.Sqrt(Math.Pow(gs_x[Idx12(3, 1, 3)], TWO) + 
                                  Math.Pow(gs_x[Idx12(3, 2, 3)], TWO) + 
                                  Math.Pow(gs_x[Idx12(3, 3, 3)], TWO));
                if (DNORM <= ZERO)
                {
                    IERR = -3;
                    return;
                }
                gs_x[Idx12(3, 1, 3)] = gs_x[Idx12(3, 1, 3)] / DNORM;
                gs_x[Idx12(3, 2, 3)] = gs_x[Idx12(3, 2, 3)] / DNORM;
                gs_x[Idx12(3, 3, 3)] = gs_x[Idx12(3, 3, 3)] / DNORM;
                // Each xs entry is a 3×3 column-major block: row r, column c is component c of
                // axis r, as read through Idx12(r, c, 3) in BTSSB_B.
                xs.Add(gs_x);
            }
        }

        /// <summary>
        /// Compute vectors for the local coordinate axes in the element nodes
        /// (column-wise in the TR matrix). All assume node 2 to be in the middle.
        /// <p>
        /// Order:<br/>
        /// <i>TR(1:3, 1)</i>   : Local <i>X</i>-axis in element node 1;<br/>
        /// <i>TR(1:3, 2)</i>  : Local <i>X</i>-axis in element node 2;<br/>
        /// <i>TR(1:3, 3)</i>  : Local <i>X</i>-axis in element node 3;<br/>
        /// <i>TR(4:6, 1)</i>  : Local <i>Y</i>-axis in element node 1;<br/>
        /// <i>TR(4:6, 2)</i>  : Local <i>Y</i>-axis in element node 2;<br/>
        /// <i>TR(4:6, 3)</i>  : Local <i>Y</i>-axis in element node 3;<br/>
        /// <i>TR(7:9, 1)</i>  : Local <i>Z</i>-axis in element node 1;<br/>
        /// <i>TR(7:9, 2)</i>  : Local <i>Z</i>-axis in element node 2;<br/>
        /// <i>TR(7:9, 3)</i>  : Local <i>Z</i>-axis in element node 3.
        ///
        /// </summary>
        /// <param name="xl">Node coordinates in the local system (input).</param>
        /// <param name="dp">Unit vectors for the local Y-axes (input).</param>
        /// <param name="tr">Transformation symmetric matrix (output).</param>
        /// <param name="NEN">Number of nodes (input), fixed = 3.</param>
        /// <param name="IERR">Error code (output).</param>
        public static void BTSSTR(double[] xl, double[] dp, out double[] tr,  int NEN, out int IERR)
        {
            IERR = 0;
            // tr holds 9 values per node at Idx13(axis, component, node, 3, 3). The axis index
            // runs fastest, so each node's three axes are contiguous.
            tr = new double[9 * NEN];

            // These are the quadratic dN/ds values at s = -1 (-1.5, 2, -0.5) applied to x1, x2,
            // x3, giving the tangent at node 1. For evenly spaced nodes at x = 0, 1, 2 this gives
            // 1. Only direction matters, because the result is normalised.
            double DX = -FRAC32 * xl[Idx12(1, 1, 3)] - HALF * xl[Idx12(1, 3, 3)] + TWO * xl[Idx12(1, 2, 3)];
            double DY = -FRAC32 * xl[Idx12(2, 1, 3)] - HALF * xl[Idx12(2, 3, 3)] + TWO * xl[Idx12(2, 2, 3)];
            double DZ = -FRAC32 * xl[Idx12(3, 1, 3)] - HALF * xl[Idx12(3, 3, 3)] + TWO * xl[Idx12(3, 2, 3)];
            double DNORM = Math.Sqrt(Math.Pow(DX, TWO) + Math.Pow(DY, TWO) + Math.Pow(DZ, TWO));
            if (DNORM <= ZERO)
            {
                IERR = -1;
                return;
            }
            tr[Idx13(1, 1, 1, 3, 3)] = DX / DNORM;
            tr[Idx13(1, 2, 1, 3, 3)] = DY / DNORM;
            tr[Idx13(1, 3, 1, 3, 3)] = DZ / DNORM;

            // This is the tangent at node 2 (s = 0), using dN/ds = -0.5, 0, 0.5. It assumes node 2
            // is the middle node.
            DX = -HALF * xl[Idx12(1, 1, 3)] + HALF * xl[Idx12(1, 3, 3)];
            DY = -HALF * xl[Idx12(2, 1, 3)] + HALF * xl[Idx12(2, 3, 3)];
            DZ = -HALF * xl[Idx12(3, 1, 3)] + HALF * xl[Idx12(3, 3, 3)];
            DNORM = Math.Sqrt(Math.Pow(DX, TWO) + Math.Pow(DY, TWO) + Math.Pow(DZ, TWO));
            if (DNORM <= ZERO)
            {
                IERR = -2;
                return;
            }
            tr[Idx13(1, 1, 2, 3, 3)] = DX / DNORM;
            tr[Idx13(1, 2, 2, 3, 3)] = DY / DNORM;
            tr[Idx13(1, 3, 2, 3, 3)] = DZ / DNORM;

            // This is the tangent at node 3 (s = +1), using dN/ds = 0.5, -2, 1.5.
            DX = HALF * xl[Idx12(1, 1, 3)] + FRAC32 * xl[Idx12(1, 3, 3)] - TWO * xl[Idx12(1, 2, 3)];
            DY = HALF * xl[Idx12(2, 1, 3)] + FRAC32 * xl[Idx12(2, 3, 3)] - TWO * xl[Idx12(2, 2, 3)];
            DZ = HALF * xl[Idx12(3, 1, 3)] + FRAC32 * xl[Idx12(3, 3, 3)] - TWO * xl[Idx12(3, 2, 3)];
            DNORM = Math.Sqrt(Math.Pow(DX, TWO) + Math.Pow(DY, TWO) + Math.Pow(DZ, TWO));
            if (DNORM <= ZERO)
            {
                IERR = -3;
                return;
            }
            tr[Idx13(1, 1, 3, 3, 3)] = DX / DNORM;
            tr[Idx13(1, 2, 3, 3, 3)] = DY / DNORM;
            tr[Idx13(1, 3, 3, 3, 3)] = DZ / DNORM;

            // Per node, the second axis is dp × tangent (the same orientation as in BTSSHG) and
            // the third is tangent × second. That keeps nodal and integration-point triads
            // consistent.
            for (int I = 0; I < NEN; I++)
            {
                DX = tr[Idx13(1, 3, I + 1, 3, 3)] * dp[Idx12(2, I + 1, 3)] - 
                     tr[Idx13(1, 2, I + 1, 3, 3)] * dp[Idx12(3, I + 1, 3)];
                DY = tr[Idx13(1, 1, I + 1, 3, 3)] * dp[Idx12(3, I + 1, 3)] - 
                     tr[Idx13(1, 3, I + 1, 3, 3)] * dp[Idx12(1, I + 1, 3)];
                DZ = tr[Idx13(1, 2, I + 1, 3, 3)] * dp[Idx12(1, I + 1, 3)] - 
                     tr[Idx13(1, 1, I + 1, 3, 3)] * dp[Idx12(2, I + 1, 3)];
                DNORM = Math.Sqrt(Math.Pow(DX, TWO) + Math.Pow(DY, TWO) + Math.Pow(DZ, TWO));
                if (DNORM <= ZERO)
                {
                    // Error codes stay distinct from -1 to -3: this check gives -4, -9 and -14 for
                    // nodes 1 to 3, and the one at line 468 gives -5, -11 and -17.
                    IERR = -I - 4 * (I + 1);
                    return;
                }
                tr[Idx13(2, 1, I + 1, 3, 3)] = DX / DNORM;
                tr[Idx13(2, 2, I + 1, 3, 3)] = DY / DNORM;
                tr[Idx13(2, 3, I + 1, 3, 3)] = DZ / DNORM;

                DX = tr[Idx13(1, 2, I + 1, 3, 3)] * tr[Idx13(2, 3, I + 1, 3, 3)] - 
                     tr[Idx13(1, 3, I + 1, 3, 3)] * tr[Idx13(2, 2, I + 1, 3, 3)];
                DY = tr[Idx13(1, 3, I + 1, 3, 3)] * tr[Idx13(2, 1, I + 1, 3, 3)] - 
                     tr[Idx13(1, 1, I + 1, 3, 3)] * tr[Idx13(2, 3, I + 1, 3, 3)];
                DZ = tr[Idx13(1, 1, I + 1, 3, 3)] * tr[Idx13(2, 2, I + 1, 3, 3)] - 
                     tr[Idx13(1, 2, I + 1, 3, 3)] * tr[Idx13(2, 1, I + 1, 3, 3)];
                DNORM = Math.Sqrt(Math.Pow(DX, TWO) + Math.Pow(DY, TWO) + Math.Pow(DZ, TWO));
                if (DNORM <= ZERO)
                {
                    IERR = -I - 5 * (I + 1);
                    return;
                }
                tr[Idx13(3, 1, I + 1, 3, 3)] = DX / DNORM;
                tr[Idx13(3, 2, I + 1, 3, 3)] = DY / DNORM;
                tr[Idx13(3, 3, I + 1, 3, 3)] = DZ / DNORM;
            }
        }

        /// <summary>
        /// Rotate some initial thing into the element local coordinate system. All input and 
        /// output arrays are column-wise major.
        ///
        /// </summary>
        /// <param name="interpolatedArray">Rotated values at integration points.</param>
        /// <param name="tr">Transformation matrix (3x3).</param>
        /// <param name="shg">Values of the shape functions in the integration points.</param>
        /// <param name="numberOfEntries">Number of values to be transformed.</param>
        /// <param name="NROWSH">Number of rows in the B-matrix <u>before</u> concatenation.</param>
        public static void BTSSC(out List<double[]> interpolatedArray, double[] tr, List<double[]> shg, 
                                 int numberOfEntries, int NROWSH)
        {
            // Each integration-point array is N1·tr(node 1) + N2·tr(node 2) + N3·tr(node 3), entry
            // by entry. Row NROWSH of shg holds the shape values, not derivatives. The
            // interpolated axes are not renormalised.
            interpolatedArray = new List<double[]>();
            foreach (double[] sgl in shg)
            {
                double[] ipa_component = new double[numberOfEntries];
                for (int i = 0; i < numberOfEntries; i++)
                    ipa_component[i] = sgl[Idx12(NROWSH, 1, NROWSH)] * tr[Idx12(i + 1, 1, numberOfEntries)] +
                                       sgl[Idx12(NROWSH, 2, NROWSH)] * tr[Idx12(i + 1, 2, numberOfEntries)] +
                                       sgl[Idx12(NROWSH, 3, NROWSH)] * tr[Idx12(i + 1, 3, numberOfEntries)];
                interpolatedArray.Add(ipa_component);
            }
        }

        /// <summary>
        /// Computes element strains and element stress resultant from all integration points.
        ///
        /// </summary>
        /// <param name="strainResults">Strain results.</param>
        /// <param name="stressResultants">Stress resultant results.</param>
        /// <param name="V">Displacement vector.</param>
        /// <param name="STRINI">Initial deformation state.</param>
        /// <param name="EPC">Section start/end geometry.</param>
        /// <param name="SHG">Array of shape functions at integration points.</param>
        /// <param name="XS">Array of vectors defining the local X- and Y-axes.</param>
        /// <param name="ECC">Eccentricities (beam offsets), in the element local system.</param>
        /// <param name="D">Matrix to be multiplied by the strain vector.</param>
        /// <param name="NED">Number of DOFs (3 displacements and 3 rotations) per node.</param>
        /// <param name="NROWSH">Number of rows in the B-matrix <u>before</u> concatenation.</param>
        /// <param name="NROWB">Number of rows in the B-matrix <u>after</u> concatenation.</param>
        /// <param name="NINT">Number of integration points.</param>
        /// <param name="NEN">Number of nodes in the element, fixed = 3 for this element.</param>
        public static void BTSSRS(out List<double[]> strainResults, out List<double[]> stressResultants, 
                                  double[] V, List<double[]> STRINI, double[] EPC, List<double[]> SHG,
                                  List<double[]> XS, double[] ECC, List<double[]> D, int NED,
                                  int NROWSH, int NROWB, int NINT, int NEN)
        {
            int NEE = NEN * NED;
            // EPC must hold at least 9 values: indices 0 to 6 feed the D matrix and 7 to 8 are the
            // shear-centre offsets.
            double[] sc = new[] { EPC[7], EPC[8] };

            strainResults = new List<double[]>();
            for (int IPOINT = 0; IPOINT < NINT; IPOINT++)
            {
                // All strains are computed before any stress resultant, so D is applied to the
                // complete strain list.
                ComputeTheStrains(IPOINT, out double[] strainArray, V, STRINI, SHG, sc, XS, ECC, NED, NROWSH, 
                                  NROWB, NEN, NEE);
                strainResults.Add(strainArray);
            }

            stressResultants = new List<double[]>();
            for (int IPOINT = 0; IPOINT < NINT; IPOINT++)
            {
                double[] STR_RESULTANT = new double[NROWB];
                for (int I = 0; I < NROWB; I++)
                    STR_RESULTANT[I] = VanillaBlas.DDOT(NROWB, D[I], 1, strainResults[IPOINT], 1);
                stressResultants.Add(STR_RESULTANT);
            }
        }

        /// <summary>
        /// Computes element internal forces and their resultants from all integration points.
        ///
        /// </summary>
        /// <param name="internalForces">Internal forces in all element nodes.</param>
        /// <param name="stressResultants">Stress resultant results.</param>
        /// <param name="V">Displacement vector.</param>
        /// <param name="STRINI">Initial deformation state.</param>
        /// <param name="EPC">Section start/end geometry.</param>
        /// <param name="SHG">Array of shape functions at integration points.</param>
        /// <param name="XS">Array of vectors defining the local X- and Y-axes.</param>
        /// <param name="W">Array of integration weights at integration points.</param>
        /// <param name="DET">Array of Jacobian determinants at integration points.</param>
        /// <param name="ECC">Eccentricities (beam offsets), in the element local system.</param>
        /// <param name="D">Matrix to be multiplied by the strain vector.</param>
        /// <param name="TR">Tranformation symmetric matrix.</param>
        /// <param name="NED">Number of DOFs (3 displacements and 3 rotations) per node.</param>
        /// <param name="NROWSH">Number of rows in the B-matrix <u>before</u> concatenation.</param>
        /// <param name="NROWB">Number of rows in the B-matrix <u>after</u> concatenation.</param>
        /// <param name="NINT">Number of integration points.</param>
        /// <param name="NEN">Number of nodes in the element, fixed = 3 for this element.</param>
        public static void BTSSRI(out List<double[]> internalForces, out List<double[]> stressResultants,
                                  double[] V, List<double[]> STRINI, double[] EPC, List<double[]> SHG, 
                                  List<double[]> XS, double[] W, double[] DET, double[] ECC, List<double[]> D, double[] TR, 
                                  int NED, int NROWSH, int NROWB, int NINT, int NEN)
        {
            // EPC[7] and EPC[8] are the same shear-centre offsets BTSSRS uses, so strains and
            // forces see the same B matrix.
            double[] sc = { EPC[7], EPC[8] };
            BTSSKD(out internalForces, V, STRINI, sc, SHG, XS, ONE, W, DET, ECC, D, NED, NROWSH, NROWB, NINT, NEN);

            double[] FI = new double[6];
            stressResultants = new List<double[]> { new double[6], new double[6] };
            // INP takes only the values 1 and 3, so results are produced only for the two end
            // nodes. Internal forces at the middle node are not reported.
            for (int INP = 1, I1 = 0; I1 < 2; I1++, INP += 2)
            {
                for (int I = 0; I < 6; I++)
                    FI[I] = internalForces[INP - 1][I]; 

                // Correct for the eccentricities.
                if (Math.Abs(ECC[Idx12(1, INP, 3)]) > ZERO)
                {
                    // This moves the end forces from the offset axis to the node. Only the moments
                    // (FI[3..5]) change, by offset × force, and the forces stay the same.
                    FI[4] -= ECC[Idx12(1, INP, 3)] * FI[2];
                    FI[5] += ECC[Idx12(1, INP, 3)] * FI[1];
                }
                if (Math.Abs(ECC[Idx12(2, INP, 3)]) > ZERO)
                {
                    FI[3] += ECC[Idx12(2, INP, 3)] * FI[2];
                    FI[5] -= ECC[Idx12(2, INP, 3)] * FI[0];
                }
                if (Math.Abs(ECC[Idx12(3, INP, 3)]) > ZERO)
                {
                    FI[3] -= ECC[Idx12(3, INP, 3)] * FI[1];
                    FI[4] += ECC[Idx12(3, INP, 3)] * FI[0];
                }

                // Element internal forces.
                stressResultants[I1][0] = FI[0] * TR[Idx13(1, 1, INP, 3, 3)] + FI[1] * TR[Idx13(2, 1, INP, 3, 3)] + 
                                          FI[2] * TR[Idx13(3, 1, INP, 3, 3)];
                stressResultants[I1][1] = FI[0] * TR[Idx13(1, 2, INP, 3, 3)] + FI[1] * TR[Idx13(2, 2, INP, 3, 3)] + 
                                          FI[2] * TR[Idx13(3, 2, INP, 3, 3)];
                stressResultants[I1][2] = FI[0] * TR[Idx13(1, 3, INP, 3, 3)] + FI[1] * TR[Idx13(2, 3, INP, 3, 3)] + 
                                          FI[2] * TR[Idx13(3, 3, INP, 3, 3)];
                stressResultants[I1][3] = FI[3] * TR[Idx13(1, 1, INP, 3, 3)] + FI[4] * TR[Idx13(2, 1, INP, 3, 3)] + 
                                          FI[5] * TR[Idx13(3, 1, INP, 3, 3)];
                stressResultants[I1][4] = FI[3] * TR[Idx13(1, 2, INP, 3, 3)] + FI[4] * TR[Idx13(2, 2, INP, 3, 3)] + 
                                          FI[5] * TR[Idx13(3, 2, INP, 3, 3)];
                stressResultants[I1][5] = FI[3] * TR[Idx13(1, 3, INP, 3, 3)] + FI[4] * TR[Idx13(2, 3, INP, 3, 3)] + 
                                          FI[5] * TR[Idx13(3, 3, INP, 3, 3)];
            }

            // Account for sign conventions at both ends and for shear centre offsets.
            stressResultants[0][0] = -stressResultants[0][0];
            stressResultants[0][2] = -stressResultants[0][2];
            stressResultants[0][3] = -stressResultants[0][3];
            stressResultants[0][5] = -stressResultants[0][5];
            stressResultants[1][1] = -stressResultants[1][1];
            stressResultants[1][4] = -stressResultants[1][4];

            // The shear-centre shift is applied after the sign flips and reads the flipped shear
            // values. Moving it before them would change the torsion result.
            if (Math.Abs(sc[0]) > ZERO || Math.Abs(sc[1]) > ZERO)
            {
                stressResultants[0][3] += sc[0] * stressResultants[0][2] - sc[1] * stressResultants[0][1];
                stressResultants[1][3] += sc[0] * stressResultants[1][2] - sc[1] * stressResultants[1][1];
            }
        }

        /// <summary>
        /// Compute internal element forces.
        ///
        /// </summary>
        /// <param name="internalForces">Internal element forces (output).</param>
        /// <param name="V">Displacement vector.</param>
        /// <param name="STRINI">Initial deformation state.</param>
        /// <param name="SC">Shear center displacements.</param>
        /// <param name="SHG">Array of shape functions at integration points.</param>
        /// <param name="XS">Array of vectors defining the local X- and Y-axes.</param>
        /// <param name="constK">Scaling factor applied to the integration weights.</param>
        /// <param name="W">Array of integration weights at integration points.</param>
        /// <param name="DET">Array of Jacobian determinants at integration points.</param>
        /// <param name="ECC">Eccentricities (beam offsets), in the element local system.</param>
        /// <param name="D">Matrix to be multiplied by the strain vector.</param>
        /// <param name="NED">Number of DOFs (3 displacements and 3 rotations) per node.</param>
        /// <param name="NROWSH">Number of rows in the B-matrix <u>before</u> concatenation.</param>
        /// <param name="NROWB">Number of rows in the B-matrix <u>after</u> concatenation.</param>
        /// <param name="NINT">Number of integration points.</param>
        /// <param name="NEN">Number of nodes in the element, fixed = 3 for this element.</param>
        public static void BTSSKD(out List<double[]> internalForces, double[] V, List<double[]> STRINI, 
                                  double[] SC, List<double[]> SHG, List<double[]> XS, double constK, 
                                  double[] W, double[] DET, double[] ECC,
                                  List<double[]> D, int NED, int NROWSH, int NROWB, int NINT, int NEN)
        {
            int NEE = NEN * NED;
            double[] SINT = new double[NEE];
            double[] STR_RESULTANT = new double[NROWB];

            for (int I = 0; I < NINT; I++)
            {
                // constK scales every weight. BTSSRI passes 1, so FACTOR reduces to weight ×
                // arc-length Jacobian.
                double FACTOR = constK * W[I] * DET[I];

                ComputeTheStrains(I, out double[] strainArray, V, STRINI, SHG, SC, XS, ECC, NED, NROWSH, NROWB, NEN, NEE);

                // The transposed B is requested here (NEE rows of NROWB) so that each SINT entry
                // is a row of Bᵀ dotted with the weighted stresses.
                List<double[]> pointB = BTSSB_B(SHG[I], SC, XS[I], ECC, NEN, NED, NROWSH, NROWB, false);
                for (int K = 0; K < NROWB; K++)
                    STR_RESULTANT[K] = VanillaBlas.DDOT(NROWB, D[K], 1, strainArray, 1) * FACTOR;

                for (int J = 0; J < NEE; J++)
                    SINT[J] += VanillaBlas.DDOT(NROWB, pointB[J], 1, STR_RESULTANT, 1);
            }

            internalForces = new List<double[]>();
            // SINT is split node by node into NROWB-length blocks. This matches the DOF order only
            // because NROWB equals NED (both 6).
            int L = 0;
            for (int I = 0; I < NEN; I++)
            {
                double[] INT_FORCE = new double[NROWB];
                for (int NROW = 0; NROW < NROWB; NROW++)
                    INT_FORCE[NROW] = SINT[L++];
                internalForces.Add(INT_FORCE);
            }
        }

        /// <summary>
        /// Compute the corresponding strain vector.
        ///
        /// </summary>
        /// <param name="L">Integration point number, range 0..NINT - 1.</param>
        /// <param name="strainArray">Strain array (output).</param>
        /// <param name="V">Displacement vector.</param>
        /// <param name="STRINI">Initial deformation state.</param>
        /// <param name="SHG">Array of shape functions at integration points.</param>
        /// <param name="SC">Shear center displacements.</param>
        /// <param name="XS">Array of vectors defining the local X- and Y-axes.</param>
        /// <param name="ECC">Eccentricities (beam offsets), in the element local system.</param>
        /// <param name="NED">Number of DOFs (3 displacements and 3 rotations) per node.</param>
        /// <param name="NROWSH">Number of rows in the B-matrix <u>before</u> concatenation.</param>
        /// <param name="NROWB">Number of rows in the B-matrix <u>after</u> concatenation.</param>
        /// <param name="NEN">Number of nodes in the element, fixed = 3 for this element.</param>
        /// <param name="NEE">The number of element degrees of freedom.</param>
        private static void ComputeTheStrains(int L, out double[] strainArray, double[] V, 
                                              List<double[]> STRINI, List<double[]> SHG, double[] SC, 
                                              List<double[]> XS, double[] ECC, int NED, int NROWSH,
                                              int NROWB, int NEN, int NEE)
        {
            // The non-transposed B is requested here: NROWB rows of NEE entries, so each row dots
            // directly with V.
            List<double[]> B = BTSSB_B(SHG[L], SC, XS[L], ECC, NEN, NED, NROWSH, NROWB, true);
            strainArray = new double[NROWB];

            // V must hold NEE = NEN × NED values, ordered node by node with three translations
            // then three rotations.
            for (int NROW = 0; NROW < NROWB; NROW++)
                strainArray[NROW] = VanillaBlas.DDOT(NEE, B[NROW], 1, V, 1);
            // The initial strain is interpolated to the point with the shape values at indices 1,
            // 3 and 5 of SHG[L]. So STRINI needs NROWB rows of NEN nodal values each.
            for (int NROW = 0; NROW < NROWB; NROW++)
                strainArray[NROW] -= VanillaBlas.DDOT(NEN, STRINI[NROW], 1, 
                                                      new[] { SHG[L][1], SHG[L][3], SHG[L][5] }, 1);
        }

        /// <summary>
        /// Computes the B array as a single column-wise array.
        ///
        /// </summary>
        /// <param name="SHG">Array of shape functions at integration point.</param>
        /// <param name="B">B array (output).</param>
        /// <param name="SC">Shear center displacements.</param>
        /// <param name="XS">Array of vectors defining the local X- and Y-axes.</param>
        /// <param name="EC">Eccentricities (beam offsets), in the element local system.</param>
        /// <param name="NEN">Number of nodes in the element, fixed = 3 for this element.</param>
        /// <param name="NED">Number of DOFs (3 displacements and 3 rotations) per node.</param>
        /// <param name="NROWSH">Number of rows in the B-matrix <u>before</u> concatenation.</param>
        /// <param name="NROWB">Number of rows in the B-matrix <u>after</u> concatenation.</param>
        public static void BTSSB(double[] SHG, out double[] B, double[] SC, double[] XS, double[] EC,
                                 int NEN, int NED, int NROWSH, int NROWB)
        {
            // The loop below hard-codes three translations plus three rotations and six strain
            // rows. Any other sizes are rejected rather than mis-indexed.
            if (NEN != 3 || NED != 6 || NROWSH != 2 || NROWB != 6)
                throw new ArgumentException("BeamElement3Nodes.BTSSB -- Illegal arguments, NEN = " + 
                                            NEN.ToString(CultureInfo.InvariantCulture) + ", NED = " + 
                                            NED.ToString(CultureInfo.InvariantCulture) + ", NROWSH = " + 
                                            NROWSH.ToString(CultureInfo.InvariantCulture) + ", NROWB = " + 
                                            NROWB.ToString(CultureInfo.InvariantCulture));

            int NRB = NROWB;
            // B is column-major: row r and DOF column c are at Idx12(r, c, NRB), with J1 + 1..3
            // translations and J2 + 1..3 rotations of node J.
            B = new double[NRB * NEN * NED];

            for (int J = 1; J <= NEN; J++)
            {
                int J1 = (J - 1) * NED;
                int J2 = J1 + 3;
                for (int I = 1; I <= 3; I++)
                {
                    // XS is read as row = axis and column = global component. Rows 1 to 3 of B use
                    // the derivative row of SHG projected on the three local axes.
                    B[Idx12(1, J1 + I, NRB)] = SHG[Idx12(1, J, NROWSH)] * XS[Idx12(1, I, NEN)];
                    B[Idx12(2, J1 + I, NRB)] = -SHG[Idx12(1, J, NROWSH)] * XS[Idx12(2, I, NEN)];
                    B[Idx12(3, J1 + I, NRB)] = SHG[Idx12(1, J, NROWSH)] * XS[Idx12(3, I, NEN)];
                    B[Idx12(4, J1 + I, NRB)] = 0.0;
                    B[Idx12(5, J1 + I, NRB)] = 0.0;
                    B[Idx12(6, J1 + I, NRB)] = 0.0;
                    B[Idx12(1, J2 + I, NRB)] = 0.0;
                    B[Idx12(2, J2 + I, NRB)] = SHG[Idx12(2, J, NROWSH)] * XS[Idx12(3, I, NEN)];
                    B[Idx12(3, J2 + I, NRB)] = SHG[Idx12(2, J, NROWSH)] * XS[Idx12(2, I, NEN)];
                    // Rows 4 to 6 of the rotation columns copy rows 1 to 3 of the translation
                    // columns. They must be set after those rows in the same pass.
                    B[Idx12(4, J2 + I, NRB)] = B[Idx12(1, J1 + I, NRB)];
                    B[Idx12(5, J2 + I, NRB)] = B[Idx12(2, J1 + I, NRB)];
                    B[Idx12(6, J2 + I, NRB)] = B[Idx12(3, J1 + I, NRB)];
                }

                // The shear-centre offsets add tangent-times-shape-value terms to rows 2 and 3 of
                // the rotation columns only. They are skipped when the offset is exactly zero.
                if (Math.Abs(SC[1]) > ZERO)
                    for (int I = 1; I <= 3; I++)
                        B[Idx12(2, J2 + I, NRB)] += SC[1] * SHG[Idx12(1, J, NROWSH)] * XS[Idx12(1, I, NEN)];
                if (Math.Abs(SC[0]) > ZERO)
                    for (int I = 1; I <= 3; I++)
                        B[Idx12(3, J2 + I, NRB)] += SC[0] * SHG[Idx12(1, J, NROWSH)] * XS[Idx12(1, I, NEN)];

                // The eccentricity terms add translation columns, times an offset component, into
                // the rotation columns. They touch rows 1 to 3 only, and rows 4 to 6 keep the pure
                // rotation terms.
                if (Math.Abs(EC[Idx12(1, J, NEN)]) > ZERO)
                    for (int I = 1; I <= 3; I++)
                    {
                        B[Idx12(I, J2 + 2, NRB)] -= B[Idx12(I, J1 + 3, NRB)] * EC[Idx12(1, J, NEN)];
                        B[Idx12(I, J2 + 3, NRB)] += B[Idx12(I, J1 + 2, NRB)] * EC[Idx12(1, J, NEN)];
                    }
                if (Math.Abs(EC[Idx12(2, J, NEN)]) > ZERO)
                    for (int I = 1; I <= 3; I++)
                    {
                        B[Idx12(I, J2 + 1, NRB)] += B[Idx12(I, J1 + 3, NRB)] * EC[Idx12(2, J, NEN)];
                        B[Idx12(I, J2 + 3, NRB)] -= B[Idx12(I, J1 + 1, NRB)] * EC[Idx12(2, J, NEN)];
                    }
                if (Math.Abs(EC[Idx12(3, J, NEN)]) > ZERO)
                    for (int I = 1; I <= 3; I++)
                    {
                        B[Idx12(I, J2 + 1, NRB)] -= B[Idx12(I, J1 + 2, NRB)] * EC[Idx12(3, J, NEN)];
                        B[Idx12(I, J2 + 2, NRB)] += B[Idx12(I, J1 + 1, NRB)] * EC[Idx12(3, J, NEN)];
                    }
            }
        }

        /// <summary>
        /// Compute the B array (<i>column-wise</i>).
        ///
        /// </summary>
        /// <param name="SHG">Array of shape functions at integration point.</param>
        /// <param name="SC">Shear center displacements.</param>
        /// <param name="XS">Array of vectors defining the local X- and Y-axes.</param>
        /// <param name="EC">Eccentricities (beam offsets), in the element local system.</param>
        /// <param name="NEN">Number of nodes in the element, fixed = 3 for this element.</param>
        /// <param name="NED">Number of DOFs (3 displacements and 3 rotations) per node.</param>
        /// <param name="NROWSH">Number of rows in the B-matrix <u>before</u> concatenation.</param>
        /// <param name="NROWB">Number of rows in the B-matrix <u>after</u> concatenation.</param>
        /// <param name="noTranspose">Transpose or not.</param>
        /// <returns>B matrix as an array list.</returns>
        public static List<double[]> BTSSB_B(double[] SHG, double[] SC, double[] XS, double[] EC,
                                             int NEN, int NED, int NROWSH, int NROWB, bool noTranspose)
        {
            // This has the same size checks and B assembly as BTSSB. The two must be kept in step
            // if either changes.
            if (NEN != 3 || NED != 6 || NROWSH != 2 || NROWB != 6)
                throw new ArgumentException("BeamElement3Nodes.BTSSB -- Illegal arguments, NEN = " + 
                                            NEN.ToString(CultureInfo.InvariantCulture) + ", NED = " + 
                                            NED.ToString(CultureInfo.InvariantCulture) + ", NROWSH = " + 
                                            NROWSH.ToString(CultureInfo.InvariantCulture) + ", NROWB = " + 
                                            NROWB.ToString(CultureInfo.InvariantCulture));

            int NEE = NEN * NED;
            int NRB = NROWB;
            double[] B = new double[NRB * NEE];

            for (int J = 1; J <= NEN; J++)
            {
                int J1 = (J - 1) * NED;
                int J2 = J1 + 3;

                for (int I = 1; I <= 3; I++)
                {
                    B[Idx12(1, J1 + I, NRB)] = SHG[Idx12(1, J, NROWSH)] * XS[Idx12(1, I, NEN)];
                    B[Idx12(2, J1 + I, NRB)] = -SHG[Idx12(1, J, NROWSH)] * XS[Idx12(2, I, NEN)];
                    B[Idx12(3, J1 + I, NRB)] = SHG[Idx12(1, J, NROWSH)] * XS[Idx12(3, I, NEN)];
                    B[Idx12(4, J1 + I, NRB)] = 0.0;
                    B[Idx12(5, J1 + I, NRB)] = 0.0;
                    B[Idx12(6, J1 + I, NRB)] = 0.0;
                    B[Idx12(1, J2 + I, NRB)] = 0.0;
                    B[Idx12(2, J2 + I, NRB)] = SHG[Idx12(2, J, NROWSH)] * XS[Idx12(3, I, NEN)];
                    B[Idx12(3, J2 + I, NRB)] = SHG[Idx12(2, J, NROWSH)] * XS[Idx12(2, I, NEN)];
                    B[Idx12(4, J2 + I, NRB)] = B[Idx12(1, J1 + I, NRB)];
                    B[Idx12(5, J2 + I, NRB)] = B[Idx12(2, J1 + I, NRB)];
                    B[Idx12(6, J2 + I, NRB)] = B[Idx12(3, J1 + I, NRB)];
                }

                if (Math.Abs(SC[1]) > ZERO)
                    for (int I = 1; I <= 3; I++)
                        B[Idx12(2, J2 + I, NRB)] += SC[1] * SHG[Idx12(1, J, NROWSH)] * XS[Idx12(1, I, NEN)];
                if (Math.Abs(SC[0]) > ZERO)
                    for (int I = 1; I <= 3; I++)
                        B[Idx12(3, J2 + I, NRB)] += SC[0] * SHG[Idx12(1, J, NROWSH)] * XS[Idx12(1, I, NEN)];

                if (Math.Abs(EC[Idx12(1, J, NEN)]) > ZERO)
                    for (int I = 1; I <= 3; I++)
                    {
                        B[Idx12(I, J2 + 2, NRB)] -= B[Idx12(I, J1 + 3, NRB)] * EC[Idx12(1, J, NEN)];
                        B[Idx12(I, J2 + 3, NRB)] += B[Idx12(I, J1 + 2, NRB)] * EC[Idx12(1, J, NEN)];
                    }
                if (Math.Abs(EC[Idx12(2, J, NEN)]) > ZERO)
                    for (int I = 1; I <= 3; I++)
                    {
                        B[Idx12(I, J2 + 1, NRB)] += B[Idx12(I, J1 + 3, NRB)] * EC[Idx12(2, J, NEN)];
                        B[Idx12(I, J2 + 3, NRB)] -= B[Idx12(I, J1 + 1, NRB)] * EC[Idx12(2, J, NEN)];
                    }
                if (Math.Abs(EC[Idx12(3, J, NEN)]) > ZERO)
                    for (int I = 1; I <= 3; I++)
                    {
                        B[Idx12(I, J2 + 1, NRB)] -= B[Idx12(I, J1 + 2, NRB)] * EC[Idx12(3, J, NEN)];
                        B[Idx12(I, J2 + 2, NRB)] += B[Idx12(I, J1 + 1, NRB)] * EC[Idx12(3, J, NEN)];
                    }
            }

            List<double[]> result =  new List<double[]>();
            // Because B is column-major, a row is gathered with stride NROWB and a column is NROWB
            // consecutive entries.
            if (noTranspose)
            {
                // Not transposed: NROWB arrays of length NEE.
                for (int ini = 0; ini < NROWB; ini++)
                {
                    int index = ini;
                    List<double> component = new List<double>();
                    for (int i = 0; i < NEE; i++)
                    {
                        component.Add(B[index]);
                        index += NROWB;
                    }

                    result.Add(component.ToArray());
                }
            }
            else
            {
                // Transposed: NEE arrays of length NROWB.
                int index = 0;
                for (int ini = 0; ini < NEE; ini++)
                {
                    List<double> component = new List<double>();
                    for (int i = 0; i < NROWB; i++)
                    {
                        component.Add(B[index]);
                        index++;
                    }

                    result.Add(component.ToArray());
                }
            }

            return result;
        }

        private static int Idx11(int i) { return i - 1; }
        private static int Idx01(int i) { return i; }
        /// <summary>
        /// Idx12 and Idx13 take 1-based indices, while Idx02 and Idx03 take 0-based ones. Both map
        /// into column-major flat arrays.
        /// </summary>
        private static int Idx12(int i, int j, int N) { return (i - 1) + (j - 1) * N; }
        private static int Idx02(int i, int j, int N) { return i + j * N; }
        private static int Idx13(int i, int j, int k, int Ni, int Nj) { return (i - 1) + (j - 1) * Ni + (k - 1) * Ni * Nj; }
        private static int Idx03(int i, int j, int k, int Ni, int Nj) { return i + j * Ni + k * Ni * Nj; }
    }
}
