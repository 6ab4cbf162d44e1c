/*
 * Holds the node, function and space-dimension counts for an element type and builds on the N and
 * DNr overrides of derived classes. GlobalPoints interpolates node coordinates, DG and detDG form
 * the Jacobian and its determinant, TangentVectors takes two surface tangents, and
 * EvaluateInUnitDomainPoint interpolates scalar nodal values. Virtual members a derived class does
 * not override throw NotImplementedException, naming the calling method. Setting
 * SesamFiniteElementType to either of two quadrangle types installs a node permutation, which
 * BiQuadraticBasis and its shell subclass apply to their outputs.
 */
using MELVENIX.Sesam.SifApi.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace MELVENIX.Sesam.Sif.FiniteElement.Helper
{
    public class BasisFunctions : IBasisFunctions
    {
        #region Fields (2) 

        /// <summary>
        /// Flag indicating that '_sesamFiniteElementType' has been set.
        /// </summary>
        protected bool _isSesamFiniteElementTypeSet;
        /// <summary>
        /// The type of finite element.
        /// </summary>
        protected CoreDefinitions.SesamFiniteElementType _sesamFiniteElementType;

        #endregion Fields 

        #region Properties (5) 
        /// <summary>
        /// Number of basis functions associated with a finite element.
        /// </summary>
        public int NumberOfBasisFunctions { get; }

        /// <summary>
        /// The number of space dimensions used to define the position of 
        /// a material point on the domain upon which the basis functions are defined. 
        /// </summary>        
        public int NumberOfSpaceDimensions { get; }

        /// <summary>
        /// Number of nodes associated with a finite element.
        /// </summary>
        public int NumberOfNodes { get; }
        #endregion Properties 

        /// <summary>
        /// Node reordering: a derived class places the function with index _perm[i] at output
        /// position i. The array starts as the identity and is sized to NumberOfNodes.
        /// </summary>
        protected readonly int[] _perm;
        /// <summary>
        /// Inverse of _perm, rebuilt by SetInvp so that _invp[_perm[i]] = i.
        /// </summary>
        private readonly int[] _invp;


        public CoreDefinitions.SesamFiniteElementType SesamFiniteElementType
        {
            get => _sesamFiniteElementType;
            // Only the two quadratic quadrangle types change anything beyond the stored value. For
            // any other type, the flag and the permutation keep whatever they held before. Both
            // branches write eight entries, so NumberOfNodes must be at least 8 or the write
            // throws IndexOutOfRangeException.
            set
            {
                _sesamFiniteElementType = value;

                if (_sesamFiniteElementType == CoreDefinitions.SesamFiniteElementType.QuadraticQuadrangle2d)
                {
                    _isSesamFiniteElementTypeSet = true;

                    // Swaps corners 0 and 2 and corners 1 and 3, and mid-sides 4 and 6 and
                    // mid-sides 5 and 7. Each swap is its own inverse, so SetInvp leaves _invp
                    // equal to _perm.
                    _perm[0] = 2;
                    _perm[1] = 3;
                    _perm[2] = 0;
                    _perm[3] = 1;
                    _perm[4] = 6;
                    _perm[5] = 7;
                    _perm[6] = 4;
                    _perm[7] = 5;

                    SetInvp();
                }
                else if (_sesamFiniteElementType == CoreDefinitions.SesamFiniteElementType.QuadraticQuadrangleShell)
                {
                    _isSesamFiniteElementTypeSet = true;

                    // Interleaves corners and mid-sides, so the output order is function 0, 4, 1,
                    // 5, 2, 6, 3, 7. SetInvp then gives _invp = {0, 2, 4, 6, 1, 3, 5, 7}.
                    _perm[0] = 0;
                    _perm[1] = 4;
                    _perm[2] = 1;
                    _perm[3] = 5;
                    _perm[4] = 2;
                    _perm[5] = 6;
                    _perm[6] = 3;
                    _perm[7] = 7;

                    SetInvp();
                }
            }
        }



        #region Constructors (1) 

        /// <summary>
        /// The counts come from CoreDefinitions for the given type. The type itself is not stored,
        /// so _sesamFiniteElementType keeps its default and the flag stays false until the setter
        /// runs.
        /// </summary>
        public BasisFunctions(CoreDefinitions.SesamFiniteElementType elementType)
        {
            _isSesamFiniteElementTypeSet = false;

            CoreDefinitions.ElementNodeCountAndBasisDefinitions(elementType,
                out int numberOfNodes, out int numberOfBasisFunctions, out int numberOfDimensions);

            NumberOfNodes = numberOfNodes;
            NumberOfBasisFunctions = numberOfBasisFunctions;
            NumberOfSpaceDimensions = numberOfDimensions;

            // Both arrays must be sized to NumberOfNodes before SetPerm and SetInvp fill them with
            // the identity.
            _perm = new int[NumberOfNodes];
            _invp = new int[NumberOfNodes];

            SetPerm();
            SetInvp();
        }

        private void SetPerm()
        {
            for (var i = 0; i < NumberOfNodes; i++)
                _perm[i] = i;
        }
        private void SetInvp()
        {
            // Every _perm value must be a distinct index below NumberOfNodes. A repeated value
            // leaves some _invp slot holding an old value.
            for (var i = 0; i < NumberOfNodes; i++)
                _invp[_perm[i]] = i;
        }

        #endregion Constructors 

        #region Methods (23) 

        /// <summary>
        /// Return the method-name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetCurrentMethod()
        {
            // Frame 0 is this method, so frame 1 is its caller. NoInlining keeps this method as a
            // separate frame, so the index points at the right method.
            var st = new StackTrace();
            var sf = st.GetFrame(1);

            return sf == null ? "string.Empty" : sf.GetMethod()?.Name;
        }

        /// <summary>
        /// Calculate value of basis functions at a specific point 'xi'.
        /// </summary>
        /// <param name="basis">Returned value of basis functions.</param>
        /// <param name="xi">Point from which one wish to calculate values of basis functions.</param>
        public virtual void N(out List<double> basis, Point xi)
        {
            // Derived classes must override N; this base version only throws, and GetCurrentMethod
            // supplies the name N.
            throw new NotImplementedException(GetCurrentMethod());
        }

        public virtual void DN(out List<double[]> dbasis, Point xi, List<Point> nodes)
        {
            throw new NotImplementedException(GetCurrentMethod());
        }

        public virtual void DNr(out List<double[]> dbasis, Point xi)
        {
            throw new NotImplementedException(GetCurrentMethod());
        }

        /// <summary>
        /// Calculate global points 'x' at a point 'xi' from local nodes and basis functions.
        /// </summary>
        /// <param name="x">Global points.</param>
        /// <param name="xi">Point from which global points are calculated.</param>
        /// <param name="node_coor">Coordinates of global nodes of finite element.</param>
        public void GlobalPoints(out Point x, Point xi,
            List<Point> node_coor)
        {
            // The count check protects the loop, which reads basis[i] and node_coor[i] for each of
            // the NumberOfBasisFunctions indices.
            if (NumberOfBasisFunctions == node_coor.Count)
            {
                List<double> basis;
                N(out basis, xi);

                var nc1 = 0d;
                var nc2 = 0d;
                var nc3 = 0d;
                // Each coordinate is x = Σ N_i·node_i. For example, the quadratic interval set at
                // xi.X = 0.5 has weights -0.125, 0.75 and 0.375; with nodes at X = 0, 1, 2 the
                // resulting X is 1.5. The new point keeps the Id of xi.
                for (var i = 0; i < NumberOfBasisFunctions; i++)
                {
                    nc1 += node_coor[i].X * basis[i];
                    nc2 += node_coor[i].Y * basis[i];
                    nc3 += node_coor[i].Z * basis[i];
                }

                x = new Point(xi.Id, nc1, nc2, nc3);
            }
            else
                throw new ArgumentOutOfRangeException(
                    NumberOfBasisFunctions.ToString(CultureInfo.InvariantCulture),
                    "BasisFunctions.GlobalPoints -- number of basis functions and number of nodes do not match -- Number of nodes = "
                        + node_coor.Count.ToString(CultureInfo.InvariantCulture));
        }

        public void DG(out double[] Dg, List<double[]> dbasis, List<Point> node_coor)
        {
            // Builds the Jacobian from parametric to global coordinates, stored row by row: one
            // row per global coordinate and one column per parametric direction, so Dg[r * dim +
            // c] = Σ node_r · dN/dξ_c. Every row of dbasis needs at least NumberOfSpaceDimensions
            // entries.
            if (NumberOfSpaceDimensions == 1)
            {
                if (dbasis.Count == node_coor.Count)
                {
                    Dg = new double[ 1];

                    for (var i = 0; i < node_coor.Count; i++)
                        Dg[0] += node_coor[i].X * dbasis[i][0];
                }
                else
                    throw new ArgumentOutOfRangeException(
                        dbasis.Count.ToString(CultureInfo.InvariantCulture),
                        "BasisFunctions.DG -- number of basis functions and number of nodes do not match -- Number of nodes = "
                            + node_coor.Count.ToString(CultureInfo.InvariantCulture));
            }
            else if (NumberOfSpaceDimensions == 2)
            {
                // Example: a bilinear square with nodes (0,0), (2,0), (2,2), (0,2) at xi = (0,0)
                // has derivative rows (-0.25,-0.25), (0.25,-0.25), (0.25,0.25), (-0.25,0.25).
                // These give Dg = {1, 0, 0, 1}.
                if (dbasis.Count == node_coor.Count)
                {
                    Dg = new double[ 4];

                    for (var i = 0; i < node_coor.Count; i++)
                    {
                        Dg[0] += node_coor[i].X * dbasis[i][0];
                        Dg[1] += node_coor[i].X * dbasis[i][1];
                        Dg[2] += node_coor[i].Y * dbasis[i][0];
                        Dg[3] += node_coor[i].Y * dbasis[i][1];
                    }
                }
                else
                    throw new ArgumentOutOfRangeException(
                        dbasis.Count.ToString(CultureInfo.InvariantCulture),
                        "BasisFunctions.DG -- number of basis functions and number of nodes do not match -- Number of nodes = "
                            + node_coor.Count.ToString(CultureInfo.InvariantCulture));
            }
            else if (NumberOfSpaceDimensions == 3)
            {
                if (dbasis.Count == node_coor.Count)
                {
                    Dg = new double[ 9];

                    for (var i = 0; i < node_coor.Count; i++)
                    {
                        // Entries 0, 3 and 6 form the first column: the X, Y and Z derivatives
                        // along the first parametric direction.
                        Dg[0] += node_coor[i].X * dbasis[i][0];
                        Dg[3] += node_coor[i].Y * dbasis[i][0];
                        Dg[6] += node_coor[i].Z * dbasis[i][0];

                        Dg[1] += node_coor[i].X * dbasis[i][1];
                        Dg[4] += node_coor[i].Y * dbasis[i][1];
                        Dg[7] += node_coor[i].Z * dbasis[i][1];

                        Dg[2] += node_coor[i].X * dbasis[i][2];
                        Dg[5] += node_coor[i].Y * dbasis[i][2];
                        Dg[8] += node_coor[i].Z * dbasis[i][2];
                    }
                }
                else
                    throw new ArgumentOutOfRangeException(
                        dbasis.Count.ToString(CultureInfo.InvariantCulture),
                        "BasisFunctions.DG -- number of basis functions and number of nodes do not match -- Number of nodes = "
                            + node_coor.Count.ToString(CultureInfo.InvariantCulture));
            }
            else
                throw new ArgumentOutOfRangeException(
                    NumberOfSpaceDimensions.ToString(CultureInfo.InvariantCulture),
                    "BasisFunctions.DG -- only implemented for NumberOfSpaceDimensions = 1, 2 & 3 -- NumberOfSpaceDimensions = "
                        + NumberOfSpaceDimensions.ToString(CultureInfo.InvariantCulture));
        }

        public double detDG(double[] Dg)
        {
            // The 2x2 case is the usual determinant; for the square example, Dg = {1, 0, 0, 1}
            // gives 1. The 3x3 case is a cofactor expansion of the row-major matrix along its
            // first row. A one-dimensional element reaches the exception, even though DG builds a
            // single-entry Dg for it.
            if (NumberOfSpaceDimensions == 2)
                return Dg[0] * Dg[3] - Dg[1] * Dg[2];
            else if (NumberOfSpaceDimensions == 3)
                return (-Dg[2] * Dg[4] * Dg[6] + Dg[1] * Dg[5] * Dg[6] +
                        Dg[2] * Dg[3] * Dg[7] - Dg[0] * Dg[5] * Dg[7] -
                        Dg[1] * Dg[3] * Dg[8] + Dg[0] * Dg[4] * Dg[8]);
            else
                throw new ArgumentOutOfRangeException(
                    NumberOfSpaceDimensions.ToString(CultureInfo.InvariantCulture),
                    "BasisFunctions.detDG -- only implemented for NumberOfSpaceDimensions = 2 & 3 -- NumberOfSpaceDimensions = "
                        + NumberOfSpaceDimensions.ToString(CultureInfo.InvariantCulture));

                
        }
    
        public double detDG(Point xi, List<Point> node_coor)
        {
            // Chains DNr, DG and detDG at one point. The node count must equal
            // NumberOfBasisFunctions, otherwise it throws before any derivative is evaluated.
            if (NumberOfBasisFunctions == node_coor.Count)
            {
                List<double[]> dbasis;
                DNr(out dbasis, xi);

                double[] Dg;
                DG(out Dg, dbasis, node_coor);

                return detDG(Dg);
            }
            else
                 throw new ArgumentOutOfRangeException(
                    NumberOfBasisFunctions.ToString(CultureInfo.InvariantCulture),
                    "BasisFunctions.detDG -- number of basis functions and number of nodes do not match -- Number of nodes = "
                        + node_coor.Count.ToString(CultureInfo.InvariantCulture));
        }


        /// <summary>
        /// Calculate tangent vectors 'u' and 'v' at a point 'xi' from local nodes and basis functions.
        /// </summary>
        /// <param name="u">Tangent vector u.</param>
        /// <param name="v">Tangent vector v.</param>
        /// <param name="xi">Point from which tangent vectors are calculated.</param>
        /// <param name="node_coor">Coordinates of global nodes of finite element.</param>
        public virtual void TangentVectors(out Point u, out Point v,
            Point xi,
            List<Point> node_coor)
        {
            // There is no count check here. The loop runs over node_coor.Count, so DNr must return
            // at least that many rows, each with two or more entries, or the indexing throws.
            List<double[]> dbasis;
            DNr(out dbasis, xi);

            var uu = 0d;
            var uv = 0d;
            var uw = 0d;

            var vu = 0d;
            var vv = 0d;
            var vw = 0d;

            // u sums node coordinates weighted by derivatives along the first parametric
            // direction, and v along the second. With the square example above, u = (1, 0, 0) and
            // v = (0, 1, 0).
            for (var n = 0; n < node_coor.Count; n++)
            {
                uu += node_coor[n].X * dbasis[n][0];
                uv += node_coor[n].Y * dbasis[n][0];
                uw += node_coor[n].Z * dbasis[n][0];

                vu += node_coor[n].X * dbasis[n][1];
                vv += node_coor[n].Y * dbasis[n][1];
                vw += node_coor[n].Z * dbasis[n][1];
            }

            // Both vectors carry Id 1 and the Vector point type.
            u = new Point(1, uu, uv, uw, Point.PointType.Vector);
            v = new Point(1, vu, vv, vw, Point.PointType.Vector);
        }

        public virtual void UnitNormalVector(Point n, 
            int normal_dir, Point xi,
            List<Point> node_coor)
        {
            throw new NotImplementedException(GetCurrentMethod());
        }

        public virtual void Cross(Point w,
            int normal_dir, Point xi, List<Point> node_coor)
        {
            throw new NotImplementedException(GetCurrentMethod());
        }

        public virtual double normCross(Point xi,
            List<Point> node_coor)
        {
            throw new NotImplementedException(GetCurrentMethod());
        }

        public double EvaluateInUnitDomainPoint(Point xi, double[] nodalValues)
        {
            // Values of basis functions at point xi
            List<double> basis;
            // Example: the quadratic interval set at xi.X = 0.5 with nodal values 10, 20 and 40
            // gives -1.25 + 15 + 15 = 28.75.
            N(out basis, xi);

            // Interpolate nodal values at point xi
            var result = 0d;
            var j = 0;
            // The loop length follows nodalValues, not the basis. More values than basis entries
            // makes the indexer throw, and fewer values use only the leading functions.
            foreach (var val in nodalValues)
                result += basis[j++] * val;

            return result;
        }
		
		/// <summary>
		/// Only throws here. ComputeMidNodeDisplacementForBeam calls this member through
		/// IBasisFunctions with two six-entry arrays.
		/// </summary>
		public virtual double[] EvaluateArrayInUnitDomainPoint(Point xi, double[] nodalValuesAtNode1, double[] nodalValuesAtNode2)
        {
            throw new NotImplementedException("BasisFunctions.EvaluateArrayInUnitDomainPoint -- Not implemented.");
        }
        #endregion Methods 
    }
}
