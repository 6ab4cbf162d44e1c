/*
 * Models a set of angles in degrees as a wrapped Cauchy distribution. It uses the supplied mean
 * resultant length directly as ρ, with no fitting. It evaluates the density, the log-likelihood
 * over the stored angles, and the percentage of probability within a half-width of the supplied
 * circular mean.
 */
using System;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    public sealed class WrappedCauchyModel
    {
        private readonly int _count;
        private readonly double _rho;
        private readonly double _circularMeanDeg;
        private readonly IReadOnlyList<double> _allAnglesDeg;

        public WrappedCauchyModel(int count, double meanResultantLength, double circularMeanDeg, IReadOnlyList<double> allAnglesDeg)
        {
            _count = count;
            _rho = meanResultantLength;
            _circularMeanDeg = circularMeanDeg;
            _allAnglesDeg = allAnglesDeg;
        }

        // The concentration parameter ρ ∈ [0, 1]
        // ρ = 0: uniform
        // ρ = 1: maximally concentrated
        public double GetConcentration() => _rho;

        public double EvaluatePdf(double thetaDeg)
        {
            // A count of 0 or a NaN ρ gives NaN.
            if (_count == 0 || double.IsNaN(_rho))
                return double.NaN;

            // Calculate the Wrapped Cauchy PDF for given angle
            double thetaRad = thetaDeg * (Math.PI / 180.0);
            double muRad = _circularMeanDeg * (Math.PI / 180.0);

            double cosTerm = Math.Cos(thetaRad - muRad);
            double numerator = 1 - _rho * _rho;
            double denominator = 2 * Math.PI * (1 + _rho * _rho - 2 * _rho * cosTerm);

            // With ρ = 0 this is 1/(2π) for every angle, the uniform density.
            return numerator / denominator;
        }

        public double GetLogLikelihood()
        {
            // ρ ≥ 1 is excluded because log(1 − ρ²) would be undefined.
            if (_count == 0 || double.IsNaN(_rho) || _rho >= 1.0)
                return double.NaN;

            double muRad = _circularMeanDeg * (Math.PI / 180.0);

            // Sum of log PDFs for each observation
            double sumLogPdf = 0;
            double rhoSquared = _rho * _rho;
            // This sums the shared n·log(1 − ρ²) − n·log(2π) part once using _count. The loop
            // below runs over every stored angle, so the two must agree.
            double logDenom = _count * Math.Log(1 - rhoSquared) - _count * Math.Log(2 * Math.PI);

            foreach (double thetaDeg in _allAnglesDeg)
            {
                double thetaRad = thetaDeg * (Math.PI / 180.0);
                double cosTerm = Math.Cos(thetaRad - muRad);
                double denominator = 1 + rhoSquared - 2 * _rho * cosTerm;

                sumLogPdf -= Math.Log(denominator);
            }

            return logDenom + sumLogPdf;
        }

        public double GetConcentrationPercent(double halfWidthDeg = 10.0)
        {
            if (_count == 0 || double.IsNaN(_rho))
                return double.NaN;
            // ρ ≥ 1 is treated as all mass inside the window.
            if (_rho >= 1.0)
                return 100.0;

            // Wrapped Cauchy CDF over [μ - h, μ + h]:
            //   P = (2/π) * arctan( (1+ρ)/(1-ρ) * tan(h/2) )
            double halfWidthRad = halfWidthDeg * (Math.PI / 180.0);
            double tanHalf = Math.Tan(halfWidthRad / 2.0);
            double factor = (1.0 + _rho) / (1.0 - _rho);
            // With ρ = 0 the factor is 1, so fraction = h/π. For example, h = 10° gives 0.0556, or
            // 5.56%, which is 20/360.
            double fraction = (2.0 / Math.PI) * Math.Atan(factor * tanHalf);
            return fraction * 100.0;
        }
    }
}
