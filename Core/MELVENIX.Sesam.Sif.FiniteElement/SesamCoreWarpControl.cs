using System;
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;

namespace MELVENIX.Sesam.Sif.FiniteElement
{
    /// <summary>
    /// Class for SesamCoreWarpControl
    /// </summary>
    public class SesamCoreWarpControl : ISesamCoreWarpControl
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="localNodeCoordinates">Local element nodal coordinates</param>
        public SesamCoreWarpControl(List<Point> localNodeCoordinates)
        {
            
            // The corrector is set up only for warped elements; otherwise the spin matrix and H
            // stay null, and ComputeThePurgedDisplacementVector must not be called.
            if (ToUseTheWarpingCorrector(localNodeCoordinates))
            {
                UseTheWarpingCorrector = true                           ;
                _theSpinMatrix = SetTheSpinMatrix(localNodeCoordinates);
                // H is the inverse of the 6x6 G matrix, built once per element so that each purge
                // needs only a matrix-vector product.
                _theMatrixH    = ComputeTheMatrixH(6,ComputeTheMatrixG(_theSpinMatrix)); 
            }
            else
            {
                UseTheWarpingCorrector = false;
            }
        }
        #endregion

        #region public methods
        #endregion
        #region private methods

        private static bool ToUseTheWarpingCorrector(List<Point> localNodeCoordinates)
        {
                // Node 0 is taken as lying in the plane, so only nodes 1 to 3 count. The element
                // is warped when the sum of their |Z| exceeds the in-plane distance of node 3
                // divided by 10^4. For example, with node 3 at (3,4) the limit is 5e-4. At least
                // four nodes are required.
                return Math.Abs(localNodeCoordinates[1].Z)+Math.Abs(localNodeCoordinates[2].Z)+Math.Abs(localNodeCoordinates[3].Z)
                      > Math.Sqrt(Math.Pow(localNodeCoordinates[3].X, 2)+Math.Pow(localNodeCoordinates[3].Y, 2))/Math.Pow(10, 4);
        }
        /// <summary>
        /// The local purged displacement vector
        /// </summary>
        /// <param name="localDisplacements">Local element displacements</param>
        /// <returns></returns>
        public double[] ComputeThePurgedDisplacementVector(double[] localDisplacements )
        {
            // The order is X1, then X2 = H·X1, then subtracting the rigid-body field from each
            // node's displacements.
            return ComputeThePurgedVector(localDisplacements,
                ComputeTheX2Vector(ComputeTheX1Vector(localDisplacements,_theSpinMatrix),_theMatrixH),_theSpinMatrix);
        }

        /// <summary>
        /// Parameter indicating whether The Warping Corrector Option has to be used or not
        /// </summary>
        public bool UseTheWarpingCorrector { get;  }

        /* ********************************************************************************* */
        // Static methods. used to test sesam core libbrary
        /* ********************************************************************************* */
        
        /// <summary>
        /// Spin matrix
        /// </summary>
        /// <param name="nodeCoordinates">Local element nodal coordinates</param>
        /// <returns></returns>
        public static List<double[]>SetTheSpinMatrix(List<Point> nodeCoordinates)
        {
            List<double[]>_theSpinMatrix = new List<double[]>();
            foreach (var point in nodeCoordinates)
            {
                // Each node gives six entries, pairs of (-z,y), (z,-x), (-y,x), which couple
                // rotations to translations for that node.
                _theSpinMatrix.Add(new double[]{-point.Z,point.Y,point.Z,-point.X,-point.Y,point.X});
            }
            return _theSpinMatrix;
        }

        /// <summary>
        /// Method to compute theMatrixG, used for testing the C# code.
        /// </summary>
        /// <param name="theSpinMatrix">The transpose of the local coordinates of the 4 quad-nodes represented by a list of 6x6 matrices</param>
        /// <returns></returns>
        public static double[] ComputeTheMatrixG(List<double[]> theSpinMatrix)
        {
        // G is a 6x6 matrix in column-major order. The loop fills the rotational and coupling
        // terms, and the block below adds the translational counts and copies the mirrored
        // entries.
        var ans = new double[36];
        foreach (var x in theSpinMatrix)
        {
            ans[19]  += x[ 0];
            ans[20]  += x[ 1];
            ans[21]  += x[ 0] * x[ 0] + x[ 1] * x[ 1];
            ans[22]  += x[ 1] * x[ 3];
            ans[23]  += x[ 0] * x[ 5];
            ans[24]  += x[ 2];
            ans[26]  += x[ 3];
            ans[28]  += x[ 2] * x[ 2] + x[ 3] * x[ 3];
            ans[29]  += x[ 2] * x[ 4];
            ans[30]  += x[ 4];
            ans[31]  += x[ 5];
            ans[35]  += x[ 4] * x[ 4] + x[ 5] * x[ 5];
        }

        // n is the number of nodes: the translation diagonal is n, and n is added to each rotation
        // diagonal entry.
        var n = theSpinMatrix.Count;
        ans[ 0]  = n;
        ans[ 4]  = ans[24];
        ans[ 5]  = ans[30];
        ans[ 7]  = n;
        ans[ 9]  = ans[19];
        ans[11]  = ans[31];
        ans[14]  = n;
        ans[15]  = ans[20];
        ans[16]  = ans[26];
        ans[21] += n;
        ans[27]  = ans[22];
        ans[28] += n;
        ans[33]  = ans[23];
        ans[34]  = ans[29];
        ans[35] += n;
        return ans;
        }
        
        /// <summary>
        /// Method to compute matrixH
        /// </summary>
        /// <param name="n">The size of MatrixG</param>
        /// <param name="theMatrixG">MatrixG</param>
        /// <returns></returns>
       public static double[] ComputeTheMatrixH(int n, double[] theMatrixG)
       {
           // Inverse throws or gives non-finite values if G is singular, for example when too few
           // or collinear nodes leave rigid rotation undetermined.
           return DenseMatrix.OfColumnMajor(n, n,theMatrixG).Inverse().AsColumnMajorArray();        
       }
       /// <summary>
       /// Method to compute x0kj &amp; zfjk and purge K sum K of displacements
       /// </summary>
       /// <param name="displacements">fe DX()</param>
       /// <param name="x2">x2 previously computed</param>
       /// <param name="theSpinMatrix">as input to SEA: list of spin matrices for the nodes of the element as: </param>
       /// <returns></returns>
       public static double[] ComputeThePurgedVector(double[] displacements, double[] x2, List<double[]> theSpinMatrix)
       {
            // The output size is fixed at 24 (4 nodes × 6 DOF); with more than four spins the loop
            // goes past the end of the array.
            var theAns = new double[24];

            var ii = 0;
            for (int k = 0; k < theSpinMatrix.Count; k++)
            { 
                   var spin = theSpinMatrix[k];
                   var x0k = new double[6];
                   // This is the rigid-body displacement at node k: the translation x2[0..2] plus
                   // the rotation x2[3..5] crossed with the node position.
                   x0k[0] = x2[0]+x2[4]*spin[2]+x2[5]*spin[4];
                   x0k[1] = x2[1]+x2[3]*spin[0]+x2[5]*spin[5];
                   x0k[2] = x2[2]+x2[3]*spin[1]+x2[4]*spin[3];
                   x0k[3] =                    x2[3];
                   x0k[4] =                    x2[4];
                   x0k[5] =                    x2[5];


                   theAns[ii+0] = displacements[ii+0]-x0k[0];
                   theAns[ii+1] = displacements[ii+1]-x0k[1];
                   theAns[ii+2] = displacements[ii+2]-x0k[2];
                   theAns[ii+3] = displacements[ii+3]-x0k[3];
                   theAns[ii+4] = displacements[ii+4]-x0k[4];
                   theAns[ii+5] = displacements[ii+5]-x0k[5];
                   ii += 6;
                 }
            return theAns;
        }

        /// <summary>
        /// Method to compute X2 vector
        /// </summary>
        /// <param name="x1">X1</param>
        /// <param name="theHMatrix">H Matrix</param>
        /// <returns>X2</returns>
        public static double[] ComputeTheX2Vector(double[] x1,double[] theHMatrix)
        {
            DenseMatrix a = DenseMatrix.OfColumnMajor(6,6,theHMatrix);              //   H
            Vector<double> b = Vector<double>.Build.Dense(x1);                // 6 x 1
            return a.Multiply(b).ToArray();
        }
        /// <summary>
        /// Method to compute x1 
        /// </summary>
        /// <param name="displacements">displacements</param>
        /// <param name="theSpinMatrix">"as input to SEA: list of spin matrices for the nodes of the element as: 
        /// {ys[   1-1,k],xs[   1-1,k],ys[   2-1,k],xs[   2-1,k],ys[   3-1,k],xs[   3-1,k]}"</param>
        /// <returns>x1</returns>
        public static double[] ComputeTheX1Vector(double[] displacements,List<double[]> theSpinMatrix)
        {
            var x = new double[6];
            int ii = 0;
            // Each node contributes six DOF in the order UX, UY, UZ, RX, RY, RZ, so the
            // displacements need six entries per spin row.
            for (int i = 0; i < theSpinMatrix.Count; i++)
            {
                var theSpin = theSpinMatrix[i];
                x[0] += displacements[ii];
                x[1] += displacements[ii+1];
                x[2] += displacements[ii+2];
                // The rotational sums include moment-arm terms: translations weighted by the
                // node's spin entries.
                x[3] += displacements[ii+3] + theSpin[0] * displacements[ii+1] + theSpin[1] *  displacements[ii+2];
                x[4] += displacements[ii+4] + theSpin[2] * displacements[ii+0] + theSpin[3] *  displacements[ii+2];
                x[5] += displacements[ii+5] + theSpin[4] * displacements[ii+0] + theSpin[5] *  displacements[ii+1];
                ii += 6;
            }
            return x;
        }
        #endregion

        #region private fields

        /// <summary>
        /// The Spin Matrix
        /// </summary>
        private readonly List<double[]> _theSpinMatrix;

        /// <summary>
        /// The Matrix H
        /// </summary>
        private readonly double[] _theMatrixH;

        #endregion
    }
}
