using System;
using System.Runtime.CompilerServices;

namespace MELVENIX.Sesam.Sif.FiniteElement.Helper
{
    /// <summary>
    /// Quadratic shape functions over reference coordinate x∈[-1,1] for 3-node element:
    /// N1=½x(x−1), N2=1−x², N3=½x(x+1)
    /// First derivatives: dN1=x−½, dN2=−2x, dN3=x+½
    /// </summary>
    public static class ThreeNodeQuadraticShapeFunctions
    {
        /// <summary>
        /// Evaluate N1..N3 at x∈[-1,1].
        /// </summary>
        /// <param name="x">Coordinate in [-1,1].</param>
        public static double[] N(double x)
        {
            // Throws ArgumentOutOfRangeException for x outside [-1,1]. The end points are
            // accepted, e.g. x=1 gives {0,0,1}.
            Validate(x);
            return new[] { N1(x), N2(x), N3(x) };
        }

        /// <summary>
        /// Evaluate values and first derivatives at x∈[-1,1].
        /// </summary>
        /// <param name="x">Coordinate in [-1,1].</param>
        /// <param name="Nvals">Basis values [N1,N2,N3].</param>
        /// <param name="dNdx">First derivatives w.r.t. x.</param>
        public static void NAndDerivatives(double x, out double[] Nvals, out double[] dNdx)
        {
            Validate(x);
            // Each call returns new arrays, so callers may change them without affecting later
            // results.
            Nvals = new[] { N1(x), N2(x), N3(x) };
            dNdx = new[] { dN1(x), dN2(x), dN3(x) };
        }

        /// <summary>
        /// Interpolate nodal values using N1..N3 at x.
        /// </summary>
        /// <param name="f1">Value at N1.</param>
        /// <param name="f2">Value at N2.</param>
        /// <param name="f3">Value at N3.</param>
        /// <param name="x">Reference coordinate in [-1,1].</param>
        public static double Interpolate(double f1, double f2, double f3, double x)
        {
            Validate(x);
            // At the nodes this reproduces the nodal values: x=-1 gives f1, x=0 gives f2 and x=1
            // gives f3.
            return f1 * N1(x) + f2 * N2(x) + f3 * N3(x);
        }

        /// <summary>
        /// Interpolate nodal values and slope using N and dN/dx at x.
        /// </summary>
        /// <param name="f1">Value at N1.</param>
        /// <param name="f2">Value at N2.</param>
        /// <param name="f3">Value at N3.</param>
        /// <param name="x">Reference coordinate in [-1,1].</param>
        public static (double value, double slope) InterpolateWithDerivative(double f1, double f2, double f3, double x)
        {
            Validate(x);
            double n1 = N1(x), n2 = N2(x), n3 = N3(x);
            double d1 = dN1(x), d2 = dN2(x), d3 = dN3(x);
            double val = f1 * n1 + f2 * n2 + f3 * n3;
            // The slope is taken with respect to the reference coordinate. Scaling to physical
            // length is left to the caller.
            double slope = f1 * d1 + f2 * d2 + f3 * d3;
            return (val, slope);
        }

        // Basis values

        /// <summary>
        /// Evaluate N1(x)=½x(x−1).
        /// </summary>
        /// <param name="x">Reference coordinate.</param>
        public static double N1(double x) => 0.5 * x * (x - 1.0);

        /// <summary>
        /// Evaluate N2(x)=1−x².
        /// </summary>
        /// <param name="x">Reference coordinate.</param>
        public static double N2(double x) => 1.0 - x * x;

        /// <summary>
        /// Evaluate N3(x)=½x(x+1).
        /// </summary>
        /// <param name="x">Reference coordinate.</param>
        public static double N3(double x) => 0.5 * x * (x + 1.0);

        // First derivatives dN/dx

        /// <summary>
        /// Evaluate dN1/dx=x−½.
        /// </summary>
        /// <param name="x">Reference coordinate.</param>
        public static double dN1(double x) => x - 0.5;

        /// <summary>
        /// Evaluate dN2/dx=−2x.
        /// </summary>
        /// <param name="x">Reference coordinate.</param>
        public static double dN2(double x) => -2.0 * x;

        /// <summary>
        /// Evaluate dN3/dx=x+½.
        /// </summary>
        /// <param name="x">Reference coordinate.</param>
        public static double dN3(double x) => x + 0.5;

        static void Validate(double x)
        {
            // The range is inclusive on both sides, so the nodes at -1 and +1 themselves are
            // valid.
            if (x < -1.0 || x > 1.0)
                throw new ArgumentOutOfRangeException(nameof(x), "x must be in [-1,1].");
        }

        /// <summary>
        /// Nodal values by linear extrapolation for N at -a and N at a, i.e. require
        ///   N(-a) = vMinusA, N(a) = vPlusA  (for a>0)
        /// This returns node values vector whose corresponding basis dot product
        /// reproduces these endpoint samples exactly:
        ///   N(x)·vNode = vEndpoint.
        /// </summary>
        /// <param name="a">Reference coordinate for negative endpoint.</param>
        /// <param name="vMinusA">Target value at -a.</param>
        /// <param name="vPlusA">Target value at a.</param>
        public static double[] ComputeNodalValuesByLinearExtrapolation(double a, double vMinusA, double vPlusA)
        {
            // a=0 passes this check and is handled by the near-zero branch below.
            if (a < 0 || a > 1.0) throw new ArgumentOutOfRangeException(nameof(a), "a must be in [0,1].");

            // Singular basis (a → 0): the basis becomes {0, 1, 0}, so rank-deficient. To avoid division by zero,
            // return a constant map consistent with finite samples (both endpoints ≈ same value).
            if (a <= 1e-14)
            {
                // Only vMinusA is used here. vPlusA is ignored even when it differs.
                double vConst = vMinusA; // == vPlusA in the limit
                return new[] { vConst, vConst, vConst };
            }

            // The three quadratic shape functions sum to one and reproduce linear data exactly.
            // Nodal values on the line mid+slope·x therefore give back both samples at ±a.
            // Example: a=0.5, samples 1 and 3 give slope 2, mid 2 and nodes {0,2,4}. Interpolating
            // at x=0.5 gives 3.
            double slope = (vPlusA - vMinusA) / (2 * a);
            double mid = 0.5 * (vMinusA + vPlusA);

            // The end nodes sit at x=∓1, so they are the line's values there.
            double v1 = -slope + mid;
            double v2 = mid;
            double v3 = slope + mid;
            return new[] { v1, v2, v3 };
        }

        /// <summary>
        /// Nodal values from two symmetric samples at ±a, assuming a linear variation between them:
        ///   v₁ := node1 (x = −1),  v₂ := node2 (center, x = 0),  v₃ := node3 (x = +1).
        /// The center node takes the mean of the samples and the end nodes follow the
        /// slope (v(+a) − v(−a))/(2a).
        /// </summary>
        /// <param name="a">Reference sampling coordinate.</param>
        /// <param name="v1">Sample/value at −a.</param>
        /// <param name="v2">Sample/value at +a.</param>
        public static double[] ComputeNodalValuesFromSymmetricSamples(double a, double v1, double v2)
        {
            if (a < 0 || a > 1.0) throw new ArgumentOutOfRangeException(nameof(a), "a must be in [0,1].");

            // Singular basis (a → 0): the basis becomes {0, 1, 0}, so rank-deficient. To avoid division by zero,
            // return a constant map anchored at the first sample.
            if (a <= 1e-14)
            {
                // Only v1 is used. v2 is ignored in this branch.
                return new[] { v1, v1, v1 };
            }

            double slope = (v2 - v1) / (2 * a);
            double mid = 0.5 * (v1 + v2);

            double v1Out = -slope + mid;
            double v2Out = mid;
            double v3Out = slope + mid;
            return new[] { v1Out, v2Out, v3Out };
        }

        /// <summary>
        /// Same, but with a closure for the gauge freedom:
        ///  • minimalCurvature: linear nodal values through the two samples, v2 = avg
        ///  • evenSymmetry: choose v1 = v2 = v3 (samples must be equal)
        ///  • zeroCenterSlope: choose v1 = v3 and solve both samples for the end and center values
        /// A known center value f(0) takes precedence over the closure.
        /// </summary>
        /// <param name="a">Reference sampling coordinate.</param>
        /// <param name="v1">Sample/value at −a.</param>
        /// <param name="v2">Sample/value at +a.</param>
        /// <param name="closure">Closure enforcing the canonical nodal assignment.</param>
        /// <param name="f0Known">Optional known center value f(0) to anchor N(0)·v.</param>
        public static double[] ComputeNodalValuesFromSymmetricSamples(
            double a, double v1, double v2, TwoPointClosure closure, double? f0Known = null)
        {
            if (a < 0 || a > 1.0) throw new ArgumentOutOfRangeException(nameof(a), "a must be in [0,1].");
            // Singular basis (a → 0): the basis becomes {0, 1, 0}, so rank-deficient. To avoid division by zero,
            // return a constant map consistent with finite samples (both endpoints ≈ same value).
            if (a <= 1e-14)
            {
                // A known center value takes precedence over v1. v2 is ignored.
                double v = f0Known ?? v1; // if center known, honor it; else anchor at v1
                return new[] { v, v, v };
            }

            // Basis at the two sample abscissae
            var Nf = new[] { N1(-a), N2(-a), N3(-a) }; // basis at x/a = −1 (ONE of the two samples)
            // The names Nf and Np refer to the samples at -a and +a, which pair with v1 and v2
            // respectively.
            var Np = new[] { N1(+a), N2(+a), N3(+a) }; // basis at x/a = +1 (OTHER of the two samples)

            if (f0Known.HasValue)
            {
                // Two-point + center anchor
                double f0 = f0Known.Value;

                double Nf1 = Nf[0], Nf3 = Nf[2];
                double Nfp1 = Np[0], Nfp3 = Np[2];

                // The known center contribution N2·f0 is moved to the right-hand side, which
                // leaves a 2×2 system in the end-node values.
                double rhs1 = v1 - Nf[1] * f0;
                double rhs2 = v2 - Np[1] * f0;

                // Written out, det = N1(-a)N3(a) − N3(-a)N1(a), which equals a³. The 1e-18
                // threshold is therefore crossed for a up to about 1e-6, not only in the 1e-14
                // branch above. Example: a=0.5 gives det=0.125.
                double det = Nf1 * Nfp3 - Nf3 * Nfp1;
                if (Math.Abs(det) <= 1e-18) throw new InvalidOperationException("Singular system for provided a.");

                // This is Cramer's rule for the 2×2 system in v1Out and v3Out.
                double v1Out = (rhs1 * Nfp3 - Nf3 * rhs2) / det;
                double v3Out = (Nf1 * rhs2 - rhs1 * Nfp1) / det;
                double v2Out = f0;

                return new[] { v1Out, v2Out, v3Out };
            }

            switch (closure)
            {
                case TwoPointClosure.MinimalCurvature:
                    {
                        // This branch gives the same result as the three-argument overload.
                        double m = (v2 - v1) / (2 * a); double af = 0.5 * (v1 + v2);
                        double v1Out = -m + af, v2Out = af, v3Out = m + af; return new[] { v1Out, v2Out, v3Out };
                    }
                case TwoPointClosure.EvenSymmetry:
                    {
                        // Requires v1≈v2 within tolerance
                        if (Math.Abs(v1 - v2) > 1e-12) throw new InvalidOperationException("Even symmetry closure requires v1≈v2.");
                        // v2 = v1 = v3
                        double v = v1;
                        return new[] { v, v, v };
                    }
                case TwoPointClosure.ZeroCenterSlope:
                    {
                        double aa = Nf[0] + Nf[2];
                        double bb = Nf[1];
                        double c0 = v1;

                        double Nfp = Np[0] + Np[2];
                        double Npp = Np[1];
                        double v20 = v2;

                        double det = aa * Npp - bb * Nfp;
                        if (Math.Abs(det) <= 1e-18) throw new InvalidOperationException("Singular system for chosen a.");

                        double v1Out = (c0 * Npp - bb * v20) / det;
                        double v2Out = (aa * v20 - c0 * Nfp) / det;
                        double v3Out = v1Out; // end nodes equal by symmetry

                        return new[] { v1Out, v2Out, v3Out };
                    }
                default:
                    // Reached only for enum values cast from integers outside the three named
                    // members.
                    throw new ArgumentOutOfRangeException(nameof(closure));
            }
        }

        /// <summary>
        /// Closures available when deriving two-point nodal values.
        /// Minimal center-curvature vs. center-slope choices.
        /// </summary>
        public enum TwoPointClosure
        {
            /// <summary>
            /// Minimal-curvature: hit ends exactly at f(a),f(−a) with zero endpoint-curvature term (specific nodal assignment).
            /// </summary>
            MinimalCurvature,

            /// <summary>
            /// Even-symmetry: endpoints are equal and equal to the center value.
            /// Use only when f(a) ≈ f(−a).
            /// </summary>
            EvenSymmetry,

            /// <summary>
            /// Center-slope: enforce zero derivative at the center (zero slope closure).
            /// </summary>
            ZeroCenterSlope
        }
    }

}
