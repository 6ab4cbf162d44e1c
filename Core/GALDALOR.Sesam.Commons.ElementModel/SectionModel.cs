using System;
using System.Collections.Generic;
using System.Linq;
using OBBEBEX.One.Geometry;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    /// <summary>
    /// Encapsulates a tabulated list model of beam sections.
    /// </summary>
    public class SectionModel : ICloneable, IComparable<SectionModel>
    {
        #region Properties

        /// <summary>
        ///   Name of the section model.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        ///   Whether sections in this model are symmetrical.
        /// </summary>
        public bool IsSymmetric { get; private set; }

        /// <summary>
        ///   Shear area in dimensionless direction X. Set to zero if not specific (all area counts).
        /// </summary>
        public double ApX { get; private set; }

        /// <summary>
        ///   Point of application (centroid) of actual forces in dimensionless direction X.
        /// </summary>
        public double FpX { get; private set; }

        /// <summary>
        ///   Returns a list of section paches contained in this model. Don't add, remove, alter or delete the items in the
        ///   collection.
        /// </summary>
        public List<SectionPatch> SectionPatches
        {
            get
            {
                // The getter returns the live backing list, so anything added or cleared here
                // changes this model, including what Equals, GetHashCode and GetBoundingBox see.
                return internalSectionPatches;
            }
        }

        #endregion Properties

        #region Fields

        /// <summary>
        /// Never null: both constructors create it, and the reader load only clears and refills it.
        /// </summary>
        private List<SectionPatch> internalSectionPatches;
        #endregion Fields

        #region Construction

        /// <summary>
        /// Creates a new instance of the SectionModelClass class.
        /// </summary>
        public SectionModel()
        {
            internalSectionPatches = new List<SectionPatch>();
        }

        /// <summary>
        /// Creates a new instance of the SectionModelClass class.
        /// </summary>
        /// <param name="name">Name of the beam section.</param>
        /// <param name="apX">Shear area in dimensionless direction X. Set to zero if not specific (all area counts).</param>
        /// <param name="fpX">Point of application (centroid) of actual forces in dimensionless direction X.</param>
        /// <param name="isSymmetric">True of the cross section is symmetric.</param>
        public SectionModel(string name, double apX, double fpX, bool isSymmetric = true)
        {
            Name = name;
            ApX = apX;
            FpX = fpX;
            IsSymmetric = isSymmetric;

            internalSectionPatches = new List<SectionPatch>();
        }

        #endregion Construction

        #region Load

        /// <summary>
        /// Loads a new instance of the SectionModelClass class from the specified source file.
        /// </summary>
        /// <param name="sourceFileReader">
        /// An opened data reader class supporting the ISectionModelReader specification.
        /// </param>
        /// <returns>
        /// An instance of the SectionModelClass class.
        /// </returns>
        public static SectionModel Load(ISectionModelReader sourceFileReader)
        {
            // Built through the parameterless constructor, so every field the reader does not fill
            // keeps its default.
            SectionModel res = new SectionModel();
            res.LoadInternal(sourceFileReader);
            return res;
        }

        /// <summary>
        /// Replaces title, flags and all patches of this instance; existing patches are cleared
        /// before the reader is read.
        /// </summary>
        private void LoadInternal(ISectionModelReader reader)
        {
            SectionModel read = reader.ReadSectionModel();
            Name = read.Name;
            IsSymmetric = read.IsSymmetric;
            ApX = read.ApX;
            FpX = read.FpX;

            SectionPatches.Clear();
            SectionPatches.AddRange(read.SectionPatches);
        }

        #endregion Load

        #region Add & remove

        /// <summary>
        /// Adds a section to the model.
        /// </summary>
        /// <param name="sectionPatch">The patch to add.</param>
        public void AddSectionPatch(SectionPatch sectionPatch)
        {
            SectionPatches.Add(sectionPatch);
        }

        #endregion Add & remove

        #region Exposed methods

        /// <summary>
        /// Returns the bounding box of this model.
        /// </summary>
        /// <returns>The bounding box.</returns>
        public Rect3D GetBoundingBox()
        {
            // Starts from a default box and joins every patch box into it; with no patches the
            // default box is returned.
            Rect3D res = new Rect3D();
            SectionPatches.ForEach(body => res.Join(body.GetBoundingBox()));
            return res;
        }

        #endregion Exposed methods

        #region ICloneable Members

        /// <summary>
        /// Creates a deep-copy of the SectionModelClass instance.
        /// </summary>
        /// <returns>An cloned copy of the original.</returns>
        public object Clone()
        {
            // Name and scalar values are copied, and each patch is cloned, so changes to a patch of
            // one model do not show in the other.
            SectionModel res = new SectionModel(Name, ApX, FpX, IsSymmetric);

            foreach (SectionPatch patch in SectionPatches)
            {
                res.AddSectionPatch((SectionPatch)patch.Clone());
            }
            return res;
        }

        #endregion ICloneable Members

        #region comparisons
        /// <summary>
        ///   This class implements a deep comparison.
        /// </summary>
        /// <param name="other">The other instance.</param>
        /// <returns>True if all data is equal.</returns>
        public bool Equals(SectionModel other)
        {
            if (ReferenceEquals(null, other))
                return false;

            // Only the patch sequences are compared, in order; Name, ApX, FpX and IsSymmetric do
            // not take part in equality.
            return other.internalSectionPatches.SequenceEqual(internalSectionPatches);
        }

        /// <summary>
        ///   This class implements a deep comparison.
        /// </summary>
        /// <param name="obj">The object to compare against.</param>
        /// <returns>True if all data is equal.</returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // An exact type match is required, so an instance of a derived type never equals a
            // base instance.
            return obj.GetType() == typeof(SectionModel) && Equals((SectionModel)obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Folds patch hashes in list order, so two models with the same patches in another
            // order usually hash differently; with no patches the result is 19.
            int current = 19;
            unchecked
            {
                foreach (SectionPatch patch in internalSectionPatches)
                {
                    // Unchecked lets the multiply wrap on overflow instead of throwing.
                    current = (current * 31) + (patch.GetHashCode());
                }
            }
            return current;
        }

        /// <inheritdoc />
        public int CompareTo(SectionModel other)
        {
            // Models are ordered only by their patches; a model with more patches starts out
            // greater, and any differing hash pair overrides that.
            int CompareTo(List<SectionPatch> left, List<SectionPatch> right)
            {
                // Make sure that comparison is symmetric by ordering inputs
                left = left.OrderBy(t => t).ToList();
                // Sorting each list first keeps CompareTo(a, b) and CompareTo(b, a) opposite in
                // sign.
                right = right.OrderBy(t => t).ToList();

                // Compare element by element..
                // WARNING: The current implementation detects equal sets only in equal order
                int res = (left.Count - right.Count).CompareTo(0);
                for (int i = 0; i < Math.Min(left.Count, right.Count); i++)
                {
                    // Patches are compared by hash code alone, so distinct patches with equal
                    // hashes compare as equal.
                    res = left[i].GetHashCode().CompareTo(right[i].GetHashCode());
                    if (res != 0)
                    {
                        return res;
                    }
                }
                return (left.Count - right.Count).CompareTo(0);
            }

            // Throws when other is null, because its field is read without a check.
            return CompareTo(internalSectionPatches, other.internalSectionPatches);
        }

        /// <summary>
        ///   This class implements a deep comparison.
        /// </summary>
        public static bool operator ==(SectionModel left, SectionModel right)
        {
            // Two null references are equal under this operator, and equality here follows
            // CompareTo rather than Equals.
            return ReferenceEquals(left, right) || (!ReferenceEquals(null, left) && !ReferenceEquals(null, right) && left.CompareTo(right) == 0);
        }

        /// <summary>
        ///   This class implements a deep comparison.
        /// </summary>
        public static bool operator !=(SectionModel left, SectionModel right)
        {
            // Kept as the exact negation of ==, so a null on exactly one side gives true.
            return !(left == right);
        }
        #endregion comparisons
    }
}
