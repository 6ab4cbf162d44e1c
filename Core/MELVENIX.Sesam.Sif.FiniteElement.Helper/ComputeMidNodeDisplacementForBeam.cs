/*
 * Finds the displacement at the centre of a two-node beam from the six values at each end. It uses
 * either the linear set or the Hermite set, both evaluated at the same centre point through
 * EvaluateArrayInUnitDomainPoint.
 */
using System;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.FiniteElement.Helper
{
    /// <summary>
    /// Mid node discplacements for 3D beam and bar elements (6 dofs).
    /// </summary>
    public class ComputeMidNodeDisplacementForBeam
    {
        private readonly IBasisFunctions _linearBasis;
        private readonly IBasisFunctions _hermiteBasis;
        /// <summary>
        /// Built from zeros; it serves as xi = 0, the centre of the interval from -1 to 1.
        /// </summary>
        private readonly Point _midPoint;

        public ComputeMidNodeDisplacementForBeam()
        {
            _linearBasis = BasisFunctionFactory.Create(CoreDefinitions.SesamFiniteElementType.LinearBeam1d);
            _hermiteBasis = BasisFunctionFactory.Create(CoreDefinitions.SesamFiniteElementType.HermiteBeam1d);
            _midPoint = new Point(0.0, 0.0, 0.0);

            // Checks both fields before any use; if the check fails, construction aborts with
            // ApplicationException.
            if (_hermiteBasis == null || _linearBasis == null)
                throw new ApplicationException("ComputeMidNodeDisplacementForBeam --  'linearBasis' and/or 'hermiteBasis' are/is null. Aborts.");
        }

        public double[] Average(double[] displacementAtNode1, double[] displacementAtNode2)
        {
            // Both arrays must hold exactly six entries, and any other length throws
            // ApplicationException. A null array throws NullReferenceException when Length is
            // read.
            if (displacementAtNode1.Length == 6
                && displacementAtNode2.Length == 6)
                return _linearBasis.EvaluateArrayInUnitDomainPoint(_midPoint,
                    displacementAtNode1, displacementAtNode2);
            
            throw new ApplicationException("ComputeMidNodeDisplacementForBeam.Average -- For 6 dof beams only.");
        }

        /// <summary>
        /// Hermite interpolation at the centre. At xi = 0 the weights are N1 = N3 = 0.5, N2 = 0.25 and
        /// N4 = -0.25.
        /// </summary>
        public double[] Interpolate(double[] displacementAtNode1, double[] displacementAtNode2)
        {
            // The same six-entry rule as Average applies; only the basis used differs.
            if (displacementAtNode1.Length == 6
                && displacementAtNode2.Length == 6)
                return _hermiteBasis.EvaluateArrayInUnitDomainPoint(_midPoint,
                    displacementAtNode1, displacementAtNode2);

            throw new ApplicationException("ComputeMidNodeDisplacementForBeam.Interpolate -- For 6 dof beams only.");
        }
    }
}
