/*
 * Optional buckling block of a stiffener, holding a check model and a girder model, either of
 * which may be absent. Equality and hashing treat a missing model as a value in its own right.
 */
namespace MELVENIX.Sesam.Sif.Json
{
    public class EntStiffenerBucklingData : IEquatable<EntStiffenerBucklingData>
    {
        public EntStiffenerCheckModel? CheckModel { get; set; }
        public EntStiffenerGirderModel? GirderModel { get; set; }

        public bool Equals(EntStiffenerBucklingData? other)
        {
            if (other == null)
            {
                return false;
            }

            // A null model on this side matches only a null on the other side. Otherwise the
            // model's own Equals decides, and it returns false for a null argument.
            var c = this.CheckModel == null ? other.CheckModel == null : this.CheckModel.Equals(other.CheckModel);
            var g = this.GirderModel == null ? other.GirderModel == null : this.GirderModel.Equals(other.GirderModel);
            
            return c && g;
        }

        public override bool Equals(object? other)
        {
            return Equals(other as EntStiffenerBucklingData);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(CheckModel?.GetHashCode(), GirderModel?.GetHashCode());
        }

        public static bool AreEqual(EntStiffenerBucklingData? thisOne, EntStiffenerBucklingData? other)
        {
            return (thisOne == null) ? other == null : thisOne.Equals(other);
        }
    }
}
