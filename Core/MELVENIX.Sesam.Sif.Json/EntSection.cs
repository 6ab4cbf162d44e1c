/*
 * Defines the JSON form of a beam section and converts section property sets between three shapes:
 * the Sections library's SectionGeneral, the SIF SectionGeneralProperties record and the Gbeamg
 * record. EntSection equality first checks id, name and type exactly. It then hands the section
 * parameters and general properties to helper comparisons, and its hash uses only the exact
 * fields. EntSectionHelpers copies the same sixteen numeric properties plus the fabrication method
 * in each direction, holding the method as an integer on the SIF side and as an enum on the
 * library side. The two Compare overloads report equality only when all seventeen of those values
 * match.
 */
using System.ComponentModel.DataAnnotations;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.Json
{
    public class EntSection: IEntSection, IEquatable<EntSection>
    {
        /// <summary>
        /// Equals the value that the counter i must reach in EntSectionHelpers.Compare, which
        /// checks sixteen numeric properties and then the fabrication method.
        /// </summary>
        public const int NumberOfProperties = 17;

        [Required]
        public int SectionId { get; set; }
        [Required]
        public string SectionName { get; set; }
        [Required]
        public EntSectionTypes SectionType { get; set; }

        /// <summary>
        /// Section parameters ( thickness, fillet radius ...) of a section. 
        /// </summary>
        [Required]
        public SectionParametersIndependent SectionParameters { get; set; }

        /// <summary>
        /// Describes the geometrical properties of the beam
        /// </summary>
        [Required]
        public SectionGeneralProperties SectionGeneral { get; set; }

        /// <summary>
        /// The cheap exact fields come first, so the &amp;&amp; chain stops before the parameter
        /// and general-property comparisons as soon as id, name or type differ. SectionName uses
        /// string ==, so two null names count as equal. The general properties are compared with
        /// 1e-15 as the third argument, the same bound the helpers in this file use.
        /// </summary>
        public bool Equals(EntSection other)
        {
            if (other == null)
            {
                return false;
            }
            // An instance always equals itself, and this skips every property comparison.
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return
                SectionId == other.SectionId &&
                SectionName == other.SectionName &&
                this.SectionType == other.SectionType &&
                SectionParametersIndependentHelper.Compare(this.SectionParameters, other.SectionParameters) &&
                SectionGeneralPropertiesHelpers.Compare(this.SectionGeneral, other.SectionGeneral, 1e-15);
        }

        /// <summary>
        /// A null or non-EntSection argument becomes null through as, so the result is false.
        /// </summary>
        public override bool Equals(object? other)
        {
            return Equals(other as EntSection);
        }

        /// <summary>
        /// Only the exactly compared fields are hashed, so two sections that the tolerance-based
        /// parameter and property comparisons find equal still get the same hash code.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(SectionId, SectionName, SectionType);
        }

        /// <summary>
        /// Two nulls are equal; a null and a non-null are not.
        /// </summary>
        public static bool AreEqual(EntSection? thisOne, EntSection? other)
        {
            return (thisOne == null) ? other == null : thisOne.Equals(other);
        }
    }

    public static class EntSectionHelpers
    {
        /// <summary>
        /// Converts Sections SectionGeneral to Section.SectionGeneralProperties
        /// </summary>
        public static SectionGeneralProperties ConvertFromMofaSectionGeneralToSectionProperties(MELVENIX.Sesam.Sections.SectionGeneral sectionGeneral)
        {
            // SectionGeneral supplies no value for Comp, so Comp is always written as 0. Fabr
            // stores the fabrication enum's integer value, which ConvertFromSifSectionGeneral
            // reads back through its 0/1/2 switch.
            var newSectionGenral = new SectionGeneralProperties()
            {
                Comp = 0,
                Area = sectionGeneral.GetArea(),
                Ix = sectionGeneral.GetIx(),
                Iy = sectionGeneral.GetIy(),
                Iz = sectionGeneral.GetIz(),
                Iyz = sectionGeneral.GetIyz(),
                Wxmin = sectionGeneral.GetWxmin(),
                Wymin = sectionGeneral.GetWymin(),
                Wzmin = sectionGeneral.GetWzmin(),
                Shary = sectionGeneral.GetShary(),
                Sharz = sectionGeneral.GetSharz(),
                Shceny = sectionGeneral.GetShceny(),
                Shcenz = sectionGeneral.GetShcenz(),
                Sy = sectionGeneral.GetSy(),
                Sz = sectionGeneral.GetSz(),
                Wpy = sectionGeneral.GetWpy(),
                Wpz = sectionGeneral.GetWpz(),
                Fabr = (int)sectionGeneral.GetFabricationMethod(),
            };

            return newSectionGenral;
        }

        public static Gbeamg ConvertFromMofaSectionGeneral(MELVENIX.Sesam.Sections.SectionGeneral sectionGeneral)
        {
            Gbeamg sectionGbeamg = new Gbeamg();
            // The record is positional. Indices 0 and 1 are the zero COMP and CSA slots, and
            // indices 2 through 17 hold area through Wpz in the same order as the other
            // converters. Index 18 holds the fabrication method's integer value widened to double,
            // for 19 values in all.
            double[] nominalSectionValues = new double[]
            {
                0, // COMP
                0, // CSA
                sectionGeneral.GetArea(),
                sectionGeneral.GetIx(),
                sectionGeneral.GetIy(),
                sectionGeneral.GetIz(),
                sectionGeneral.GetIyz(),
                sectionGeneral.GetWxmin(),
                sectionGeneral.GetWymin(),
                sectionGeneral.GetWzmin(),
                sectionGeneral.GetShary(),
                sectionGeneral.GetSharz(),
                sectionGeneral.GetShceny(),
                sectionGeneral.GetShcenz(),
                sectionGeneral.GetSy(),
                sectionGeneral.GetSz(),
                sectionGeneral.GetWpy(),
                sectionGeneral.GetWpz(),
                (int)sectionGeneral.GetFabricationMethod()
            };
            sectionGbeamg.InitializeSif(nominalSectionValues);
            return sectionGbeamg;
        }

        /// <summary>
        /// The sixteen numeric values go to the SectionGeneral constructor by position, in the same
        /// order as above, and Comp is not carried over. The fabrication method is set afterwards
        /// from Fabr.
        /// </summary>
        public static MELVENIX.Sesam.Sections.SectionGeneral ConvertFromSifSectionGeneral(SectionGeneralProperties sifSectionGeneral)
        {
            var newSectionGeneral = new MELVENIX.Sesam.Sections.SectionGeneral(
                sifSectionGeneral.Area,
                sifSectionGeneral.Ix,
                sifSectionGeneral.Iy,
                sifSectionGeneral.Iz,
                sifSectionGeneral.Iyz,
                sifSectionGeneral.Wxmin,
                sifSectionGeneral.Wymin,
                sifSectionGeneral.Wzmin,
                sifSectionGeneral.Shary,
                sifSectionGeneral.Sharz,
                sifSectionGeneral.Shceny,
                sifSectionGeneral.Shcenz,
                sifSectionGeneral.Sy,
                sifSectionGeneral.Sz,
                sifSectionGeneral.Wpy,
                sifSectionGeneral.Wpz);

            // Only 0, 1 and 2 are accepted, mapping to Other, Rolled and Welded. Any other Fabr,
            // for example 3 or -1, throws ArgumentOutOfRangeException naming Fabr, and the
            // SectionGeneral already constructed is dropped.
            switch (sifSectionGeneral.Fabr)
            {
                case 0: newSectionGeneral.SetFabricationMethod(Sesam.Sections.FabricationMethod.Other); break;
                case 1: newSectionGeneral.SetFabricationMethod(Sesam.Sections.FabricationMethod.Rolled); break;
                case 2: newSectionGeneral.SetFabricationMethod(Sesam.Sections.FabricationMethod.Welded); break;
                default: throw new ArgumentOutOfRangeException("Fabr");
            }

            return newSectionGeneral;
        }

        /// <summary>
        /// Same mapping as the SectionGeneralProperties overload, including the 0/1/2 rule for
        /// Fabr, but it reads the same-named properties from a Gbeamg.
        /// </summary>
        public static MELVENIX.Sesam.Sections.SectionGeneral ConvertFromSifSectionGeneral(Gbeamg sifSectionGeneral)
        {
            var newSectionGeneral = new MELVENIX.Sesam.Sections.SectionGeneral(
                sifSectionGeneral.Area,
                sifSectionGeneral.Ix,
                sifSectionGeneral.Iy,
                sifSectionGeneral.Iz,
                sifSectionGeneral.Iyz,
                sifSectionGeneral.Wxmin,
                sifSectionGeneral.Wymin,
                sifSectionGeneral.Wzmin,
                sifSectionGeneral.Shary,
                sifSectionGeneral.Sharz,
                sifSectionGeneral.Shceny,
                sifSectionGeneral.Shcenz,
                sifSectionGeneral.Sy,
                sifSectionGeneral.Sz,
                sifSectionGeneral.Wpy,
                sifSectionGeneral.Wpz);

            switch (sifSectionGeneral.Fabr)
            {
                case 0: newSectionGeneral.SetFabricationMethod(Sesam.Sections.FabricationMethod.Other); break;
                case 1: newSectionGeneral.SetFabricationMethod(Sesam.Sections.FabricationMethod.Rolled); break;
                case 2: newSectionGeneral.SetFabricationMethod(Sesam.Sections.FabricationMethod.Welded); break;
                default: throw new ArgumentOutOfRangeException("Fabr");
            }

            return newSectionGeneral;
        }

        /// <summary>
        /// Returns false when either argument is null, so two nulls also compare unequal. Each
        /// value whose absolute difference exceeds 1e-15 increments numberOfEqual, which therefore
        /// counts mismatches, and the result is true only when that count stays zero. The bound is
        /// absolute: an area of 2.0 still matches the next double up, about 4.4e-16 higher. Near
        /// 100, one representable step is about 1.4e-14, so any difference at all counts there. A
        /// NaN difference fails the &gt; test and is not counted.
        /// </summary>
        public static bool Compare(MELVENIX.Sesam.Sections.SectionGeneral thisOne, MELVENIX.Sesam.Sections.SectionGeneral other)
        {
            if (thisOne == null || other == null)
            {
                return false;
            }

            int numberOfEqual = 0;
            // i starts at 1 and is advanced after each of the sixteen numeric checks, ending at
            // 17. The i != 17 test therefore adds a mismatch only if a numeric check is added or
            // removed without updating 17.
            int i = 1;
            if (Math.Abs(thisOne.GetArea() - other.GetArea()) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.GetIx() - other.GetIx()) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.GetIy() - other.GetIy()) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.GetIz() - other.GetIz()) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.GetIyz() - other.GetIyz()) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.GetWxmin() - other.GetWxmin()) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.GetWymin() - other.GetWymin()) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.GetWzmin() - other.GetWzmin()) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.GetShary() - other.GetShary()) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.GetSharz() - other.GetSharz()) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.GetShceny() - other.GetShceny()) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.GetShcenz() - other.GetShcenz()) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.GetSy() - other.GetSy()) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.GetSz() - other.GetSz()) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.GetWpy() - other.GetWpy()) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.GetWpz() - other.GetWpz()) > 1e-15) { numberOfEqual++; }
            i++;
            if (thisOne.GetFabricationMethod() != other.GetFabricationMethod()) { numberOfEqual++; }
            if (i != 17) { numberOfEqual++; }

            return numberOfEqual == 0;
        }

        /// <summary>
        /// Uses the same mismatch counting, 1e-15 bound and null rule as the overload above. It
        /// reads the SIF record's properties directly and compares its integer Fabr with the
        /// library enum cast to int.
        /// </summary>
        public static bool Compare(MELVENIX.Sesam.SifApi.DataTypes.SectionGeneralProperties thisOne, MELVENIX.Sesam.Sections.SectionGeneral other)
        {
            if (thisOne == null || other == null)
            {
                return false;
            }

            int numberOfEqual = 0;
            int i = 1;
            if (Math.Abs(thisOne.Area - other.GetArea()) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.Ix - other.GetIx()) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.Iy - other.GetIy()) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.Iz - other.GetIz()) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.Iyz - other.GetIyz()) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.Wxmin - other.GetWxmin()) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.Wymin - other.GetWymin()) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.Wzmin - other.GetWzmin()) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.Shary - other.GetShary()) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.Sharz - other.GetSharz()) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.Shceny - other.GetShceny()) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.Shcenz - other.GetShcenz()) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.Sy - other.GetSy()) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.Sz - other.GetSz()) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.Wpy - other.GetWpy()) > 1e-15) { numberOfEqual++; }
            i++;
            if (Math.Abs(thisOne.Wpz - other.GetWpz()) > 1e-15) { numberOfEqual++; }
            i++;
            if (thisOne.Fabr != (int)other.GetFabricationMethod()) { numberOfEqual++; }
            if (i != 17) { numberOfEqual++; }

            return numberOfEqual == 0;
        }
    }
}
