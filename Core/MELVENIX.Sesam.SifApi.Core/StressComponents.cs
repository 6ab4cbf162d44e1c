using System;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.Core
{
    /// <summary>
    /// Represents the tensorcomponents of a stress tensor with the following format: [Sig_xx Sig_yy Sig_zz Tau_xy Tau_xz Tau_yz].
    /// </summary>
    public readonly struct StressComponents
    {
        /// <summary>
        /// The first component.
        /// </summary>
        public double Sigxx { get; }

        /// <summary>
        /// The second component.
        /// </summary>
        public double Sigyy { get; }

        /// <summary>
        /// The third component.
        /// </summary>
        public double Sigzz { get; }

        /// <summary>
        /// The fourth component.
        /// </summary>
        public double Tauxy { get; }

        /// <summary>
        /// The fifth component.
        /// </summary>
        public double Tauxz { get; }

        /// <summary>
        /// The sixth component.
        /// </summary>
        public double Tauyz { get; }

        /// <summary>
        /// The constructor.
        /// </summary>
        public StressComponents(double sigxx, double sigyy, double sigzz, double tauxy, double tauxz, double tauyz)
        {
            Sigxx = sigxx;
            Sigyy = sigyy;
            Sigzz = sigzz;
            Tauxy = tauxy;
            Tauxz = tauxz;
            Tauyz = tauyz;
        }

        /// <summary>
        /// Turns the input data into a StressComponents object. If not all of the six components are given in the input data,
        /// then the missing components are set to zero in a sensible way.
        /// </summary>
        public static StressComponents FromSifArray(double[] sifValues)
        {
            if (sifValues == null)
            {
                throw new ArgumentNullException(nameof(sifValues));
            }

            // Any length of 6 or more uses the first six values. A length of 5 has no Sigzz. A
            // length of 3 or 4 holds Sigxx, Sigyy and Tauxy only, and any extra value is ignored.
            // Lengths below 3, including empty, give all zeros.
            return sifValues.Length switch
            {
                >= 6 => new StressComponents(sifValues[0], sifValues[1], sifValues[2], sifValues[3], sifValues[4], sifValues[5]),
                5 => new StressComponents(sifValues[0], sifValues[1], 0, sifValues[2], sifValues[3], sifValues[4]),
                >= 3 => new StressComponents(sifValues[0], sifValues[1], 0, sifValues[2], 0, 0),
                _ => new StressComponents(0, 0, 0, 0, 0, 0)
            };
        }

        /// <summary>
        /// Turns the input data into a StressComponents object. If not all of the six components are given in the input data,
        /// then the missing components are set to zero in a sensible way.
        /// </summary>
        public static StressComponents FromSifArray(ReadOnlySpan<double> sifValues)
        {
            // Applies the same length mapping as the array overload. A span cannot be null, so no
            // null check is made.
            return sifValues.Length switch
            {
                >= 6 => new StressComponents(sifValues[0], sifValues[1], sifValues[2], sifValues[3], sifValues[4], sifValues[5]),
                5 => new StressComponents(sifValues[0], sifValues[1], 0, sifValues[2], sifValues[3], sifValues[4]),
                >= 3 => new StressComponents(sifValues[0], sifValues[1], 0, sifValues[2], 0, 0),
                _ => new StressComponents(0, 0, 0, 0, 0, 0)
            };
        }

        /// <summary>
        /// Computes the Von Mises effective stress.
        /// </summary>
        public double VonMises()
        {
            // Uses all six components. A plane-stress input read from 3 values contributes zeros
            // for Sigzz, Tauxz and Tauyz.
            return EffectiveStressVariants.VonMises(Sigxx, Sigyy, Sigzz, Tauxy, Tauxz, Tauyz);
        }

        /// <summary>
        /// Returns an array with the components in SIF format: [Sigxx, Sigyy, Sigzz, Tauxy, Tauxz, Tauyz]
        /// </summary>
        public double[] ToArray()
        {
            // Always returns six values in the component order, even when the source array was
            // shorter.
            return [Sigxx, Sigyy, Sigzz, Tauxy, Tauxz, Tauyz];
        }

        /// <summary>
        /// Turns the sigma tensor into a string.
        /// </summary>
        public override string ToString()
        {
            // Prints in scientific notation with three decimals, for example 1.235E+002.
            return $"[Sigxx={Sigxx:E3}, Sigyy={Sigyy:E3}, Sigzz={Sigzz:E3}, Tauxy={Tauxy:E3}, Tauxz={Tauxz:E3}, Tauyz={Tauyz:E3}]";
        }
    }
}
