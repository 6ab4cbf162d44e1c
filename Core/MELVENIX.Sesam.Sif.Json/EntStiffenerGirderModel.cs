/*
 * Girder model of a stiffener, made of a material, a stand-alone check flag, seven doubles, a
 * section type and a cross-section class, all compared field by field.
 */
using System.ComponentModel.DataAnnotations;
namespace MELVENIX.Sesam.Sif.Json
{
    public class EntStiffenerGirderModel : IEquatable<EntStiffenerGirderModel>
    {
        [Required]
        public Material Material { get; set; }
        [Required]
        public bool StandAloneCheck { get; set; }
        [Required]
        public double Af { get; set; }
        [Required]
        public double Aw { get; set; }
        [Required]
        public double C { get; set; }
        [Required]
        public double Hw { get; set; }
        [Required]
        public double Iz { get; set; }
        [Required]
        public double Tf { get; set; }
        [Required]
        public double Tw { get; set; }
        [Required]
        public SectionType SectionType { get; set; }
        [Required]
        public CrossSectionClass CrossSectionClass { get; set; }

        /// <summary>
        /// The flag and the seven doubles are checked first, and each double needs an absolute
        /// difference below 1e-15. The two enums are then compared exactly, and the material last,
        /// by passing 1e-15 to Material.AreEqual. A NaN in any double makes the models unequal.
        /// </summary>
        public bool Equals(EntStiffenerGirderModel? other)
        {
            if (other == null)
            {
                return false;
            }

            return
                this.StandAloneCheck == other.StandAloneCheck &&
                Math.Abs(this.Af - other.Af) < 1e-15 &&
                Math.Abs(this.Aw - other.Aw) < 1e-15 &&
                Math.Abs(this.C - other.C) < 1e-15 &&
                Math.Abs(this.Hw - other.Hw) < 1e-15 &&
                Math.Abs(this.Iz - other.Iz) < 1e-15 &&
                Math.Abs(this.Tf - other.Tf) < 1e-15 &&
                Math.Abs(this.Tw - other.Tw) < 1e-15 &&
                this.SectionType == other.SectionType &&
                this.CrossSectionClass == other.CrossSectionClass && 
                Json.Material.AreEqual(this.Material, other.Material, 1e-15);
        }

        public override bool Equals(object? other)
        {
            return Equals(other as EntStiffenerGirderModel);
        }

        /// <summary>
        /// Only the flag, Af, Aw and the two enums are hashed; the other doubles and the material
        /// do not affect the hash code.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(StandAloneCheck, Af, Aw, SectionType, CrossSectionClass);
        }

        /// <summary>
        /// Returns false whenever thisOne is null, so two null models are not equal here.
        /// </summary>
        public static bool AreEqual(EntStiffenerGirderModel? thisOne, EntStiffenerGirderModel? other)
        {
            return thisOne != null && thisOne.Equals(other);
        }
    }
}
