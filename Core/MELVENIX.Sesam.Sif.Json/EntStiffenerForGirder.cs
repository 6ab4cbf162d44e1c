/*
 * Describes the stiffeners used for a girder: their spacing, whether they are continuous, and an
 * optional section. The same section instance is exposed to IEntStiffenerForGirder.
 */
namespace MELVENIX.Sesam.Sif.Json
{
    public class EntStiffenerForGirder : IEntStiffenerForGirder, IEquatable<EntStiffenerForGirder>
    {
        public double StiffenerSpacing { get; set; }
        public YesNo ContinuousStiffeners { get; set; }
        public EntSection? Section { get; set;}

        IEntSection? IEntStiffenerForGirder.Section => Section;

        public bool Equals(EntStiffenerForGirder? other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Spacing is compared exactly through double.Equals, with no tolerance. The sections
            // go through EntSection.AreEqual, so two missing sections match.
            return 
                StiffenerSpacing.Equals(other.StiffenerSpacing) &&
                ContinuousStiffeners == other.ContinuousStiffeners &&
                EntSection.AreEqual(Section, other.Section);
        }

        public override bool Equals(object? other)
        {
            return Equals(other as EntStiffenerForGirder);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(StiffenerSpacing, ContinuousStiffeners, Section);
        }

        /// <summary>
        /// Two nulls are equal; otherwise both must be non-null and pass Equals.
        /// </summary>
        public static bool AreEqual(EntStiffenerForGirder? a, EntStiffenerForGirder? b)
        {
            if (a == null && b == null) { return true; }
            if (a == null || b == null) { return false; }
            return a.Equals(b);
        }
    }
}
