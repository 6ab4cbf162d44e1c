using System;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.Sif.FiniteElement.NumInt;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// Computes the arc length of an S-N fatigue curve using numerical integration.
    /// </summary>
    public class FatigueArcLengthComputer : IFatigueArcLengthComputer
    {
        readonly IFatigueCurveFit _curveFit;

        /// <summary>
        /// Initializes a new instance of the <see cref="FatigueArcLengthComputer"/> class.
        /// </summary>
        /// <param name="curveFit">The fatigue curve fit implementation.</param>
        public FatigueArcLengthComputer(IFatigueCurveFit curveFit)
        {
            _curveFit = curveFit;
        }

        /// <summary>
        /// Computes the arc length between two stress values on the fatigue curve using Gauss quadrature.
        /// </summary>
        /// <param name="firstPoint">The start stress value.</param>
        /// <param name="lastPoint">The end stress value.</param>
        /// <returns>The arc length between the two stress values.</returns>
        public double ArcLength(double firstPoint, double lastPoint)
        {
            // The Kronrod 15-point rule integrates the integrand from firstPoint to lastPoint; if
            // the bounds are swapped, the integral is normally negated.
            return IntegrationRulesBeam.Gauss1D(firstPoint, lastPoint, F, GaussQuadrature.Kronrod15Point());
        }

        /// <summary>
        /// The integrand function for arc length computation: ds/dx = sqrt(1 + (dy/dx)^2).
        /// </summary>
        /// <param name="x">The stress value.</param>
        /// <returns>The value of the arc length integrand at the given stress value.</returns>
        private double F(double x)
        {
            // The arc-length integrand is the square root of 1 plus the squared derivative; with a
            // slope of 0 it is 1, and with a slope of 1 it is about 1.414.
            double deriv = _curveFit.ComputeDerivative(x);
            return Math.Sqrt(1.0 + deriv * deriv);
        }
    }
}
