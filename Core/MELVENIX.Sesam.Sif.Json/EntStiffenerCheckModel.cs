/*
 * Stiffener check model made of four doubles, with tolerance-based equality.
 */
using System.ComponentModel.DataAnnotations;
namespace MELVENIX.Sesam.Sif.Json
{
    public class EntStiffenerCheckModel : IEquatable<EntStiffenerCheckModel>
    {
        [Required]
        public double A { get; set; }
        [Required]
        public double SL { get; set; }
        [Required]
        public double SR { get; set; }
        [Required]
        public double StiffenerLength { get; set; }

        /// <summary>
        /// Each pair of values must differ by strictly less than 1e-15. A NaN on either side makes
        /// that pair unequal, even when compared against itself.
        /// </summary>
        public bool Equals(EntStiffenerCheckModel? other)
        {
            if (other == null)
            {
                return false;
            }

            return
                Math.Abs(this.A - other.A) < 1e-15 &&
                Math.Abs(this.SL - other.SL) < 1e-15 &&
                Math.Abs(this.SR - other.SR) < 1e-15 &&
                Math.Abs(this.StiffenerLength - other.StiffenerLength) < 1e-15;
        }

        public override bool Equals(object? other)
        {
            return Equals(other as EntStiffenerCheckModel);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(A, SL, SR, StiffenerLength);
        }

        /// <summary>
        /// Unlike EntSection.AreEqual, this returns false whenever thisOne is null, including when
        /// both arguments are null.
        /// </summary>
        public static bool AreEqual(EntStiffenerCheckModel? thisOne, EntStiffenerCheckModel? other)
        {
            return thisOne != null && thisOne.Equals(other);
        }
    }
}
