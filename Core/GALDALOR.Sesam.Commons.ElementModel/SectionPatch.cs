using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using OBBEBEX.One.Geometry;
using QuantityTypes;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    /// <summary>
    /// Encapsulates a tabulated cross section, defined by its physical sizes.
    /// </summary>
    public class SectionPatch : ICloneable, IEquatable<SectionPatch>
    {
        #region Properties
        /// <summary>
        ///   Tabulated cross-sections defining this section patch. Do not add items to the collection.
        /// </summary>
        public IList<Section> Sections
        {
            get
            {
                // Each read wraps the list in a new read-only view, so callers cannot add to it
                // but still reach the same Section objects.
                return new ReadOnlyCollection<Section>(internalSections);
            }
        }

        /// <summary>
        /// Returns the section name.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
        }

        /// <summary>
        /// Gets the orientation of this patch.
        /// </summary>
        public SectionOrientation Orientation
        {
            get
            {
                return orientation;
            }
        }

        #endregion Properties

        #region Fields

        /// <summary>
        /// Never null after construction; AddSection is the only way it grows.
        /// </summary>
        private List<Section> internalSections;
        private readonly string name;
        private readonly SectionOrientation orientation;
        #endregion Fields

        #region Construction

        /// <summary>
        /// Initializes a new instance of the SectionPatchClass class.
        /// </summary>
        public SectionPatch(string name, SectionOrientation orientation = SectionOrientation.None)
        {
            this.name = name;
            this.orientation = orientation;

            internalSections = new List<Section>();
        }

        #endregion

        #region Add & remove

        /// <summary>
        /// Adds a section to the patch
        /// </summary>
        /// <param name="section">The section to add.</param>
        /// <remarks>Settings the width of sections within the same patch combinates to 1.0 or less is not automatically verified.</remarks>
        public void AddSection(Section section)
        {
            internalSections.Add(section);
        }

        #endregion  Add & remove

        #region Exposed methods

        /// <summary>
        /// Returns the bounding box of the points of all the sections.
        /// </summary>
        /// <returns>The bounding box.</returns>
        public Rect3D GetBoundingBox()
        {
            // Starts from an empty box, which is returned unchanged when the patch has no
            // sections.
            Rect3D bounding = Rect3D.Empty;
            foreach (Section section in Sections)
                bounding.Join(section.GetBoundingBox());
            return bounding;
        }
        #endregion

        #region ICloneable Members

        /// <summary>
        /// Deep-copies the SectionPatchClass instance.
        /// </summary>
        /// <returns>An cloned copy of the original.</returns>
        public object Clone()
        {
            // Name and orientation are copied, and each Section is cloned with its points.
            SectionPatch res = new SectionPatch(name, orientation);

            foreach (Section section in Sections)
            {
                res.AddSection((Section)section.Clone());
            }

            return res;
        }
        #endregion ICloneable Members

        #region Comparisons

        /// <summary>
        /// Deep comparison.
        /// </summary>
        public bool Equals(SectionPatch other)
        {
            if (ReferenceEquals(null, other))
                return false;

            // Compares sections in order only; name and orientation are not part of equality.
            return other.internalSections.SequenceEqual(internalSections);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // An exact type match is required, so derived instances never equal a SectionPatch.
            return obj.GetType() == typeof(SectionPatch) && Equals((SectionPatch)obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Combines section hashes in list order with wrapping arithmetic; an empty patch
            // hashes to 11.
            int current = 11;
            unchecked
            {
                foreach (Section section in internalSections)
                {
                    current = (current * 31) + (section.GetHashCode());
                }
            }
            return current;
        }

        /// <summary>
        /// Simple "deep" comparison.
        /// </summary>
        public static bool operator ==(SectionPatch left, SectionPatch right)
        {
            // As for SectionModel, two nulls are equal here.
            if (ReferenceEquals(null, left) && ReferenceEquals(null, right))
                return true;

            if (ReferenceEquals(null, left) || ReferenceEquals(null, right))
                return false;

            // Same rule as Equals: ordered section sequence only.
            bool res = left.internalSections.SequenceEqual(right.internalSections);
            return res;
        }

        /// <summary>
        /// Simple "deep" comparison.
        /// </summary>
        public static bool operator !=(SectionPatch left, SectionPatch right)
        {
            if (ReferenceEquals(null, left) && ReferenceEquals(null, right))
                return false;

            if (ReferenceEquals(null, left) || ReferenceEquals(null, right))
                return true;

            // Kept as the exact negation of ==, including the null cases.
            bool res = left.internalSections.SequenceEqual(right.internalSections);
            return !res;
        }

        #endregion  Comparisons
    }
}
