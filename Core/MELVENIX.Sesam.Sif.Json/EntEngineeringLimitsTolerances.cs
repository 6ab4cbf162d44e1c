/*
 * Carries three engineering limits with defaults of 1e-3, 45 and 5, so an instance built without
 * values already holds numbers. Equality compares all three exactly, and the hash combines the
 * same three values.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.ConstrainedExecution;
using System.Runtime.CompilerServices;

namespace MELVENIX.Sesam.Sif.Json
{
    public class EntEngineeringLimitsTolerances : IEquatable<EntEngineeringLimitsTolerances>
    {
        private const double ToleranceDefault = 1e-3;
        private const double BetaDefault = 45.0;
        private const double BetaWarningDefault = 5.0;

        [Required]
        public double Tolerance { get; set; } = ToleranceDefault;

        [Required]
        public double Beta { get; set; } = BetaDefault;

        [Required]
        public double BetaWarning { get; set; } = BetaWarningDefault;

        #region IEquatable
        public bool Equals(EntEngineeringLimitsTolerances other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // double.Equals treats NaN as equal to NaN, unlike the == operator.
            return Tolerance.Equals(other.Tolerance) &&
                   Beta.Equals(other.Beta) &&
                   BetaWarning.Equals(other.BetaWarning);
        }

        public override bool Equals(object? obj) => Equals(obj as EntEngineeringLimitsTolerances);

        public override int GetHashCode() => HashCode.Combine(this.Tolerance, this.Beta, this.BetaWarning);

        /// <summary>
        /// Two nulls count as equal here, unlike the AreEqual helpers in EntConnection and
        /// EntPlate.
        /// </summary>
        public static bool AreEqual(EntEngineeringLimitsTolerances? a, EntEngineeringLimitsTolerances? b)
        {
            if (a is null && b is null) return true;
            if (a is null || b is null) return false;
            return a.Equals(b);
        }

        #endregion
    }

}
