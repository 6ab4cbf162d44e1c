using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;
using System;
using System.Windows.Media;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    /// <summary>
    /// Abstracts concept references.
    /// </summary>
    public class ReferenceViewModel : ObservableObject, IEquatable<ReferenceViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="ReferenceViewModel"/> class.
        /// </summary>
        /// <param name="concept">the referenced concept</param>
        public ReferenceViewModel(Concept concept)
        {
            Concept = concept;
        }

        /// <summary>
        /// Gets the referenced concept.
        /// </summary>
        /// <value>Concept</value>
        public Concept Concept { get; }

        /// <summary>
        /// Gets the icon for a reference
        /// </summary>
        /// <value>
        /// Concept Image
        /// </value>
        public ImageSource Icon
        {
            get
            {
                // An empty reference has no icon.
                if (Concept == null)
                {
                    return null;
                }

                return IconProvider.GetConceptIcon(Concept.GetType());
            }
        }

        /// <summary>
        /// Gets the name of the concept.
        /// </summary>
        /// <value>concept name</value>
        public string Name
        {
            get
            {
                if (Concept == null)
                {
                    // An empty reference shows an empty name instead of null, so bindings need no
                    // null handling.
                    return string.Empty;
                }

                return Concept.Name;
            }
        }
        
        public string ShortConceptPath => Concept?.GetShortConceptPath();

        /// <summary>
        /// Determines whether the specified <paramref name="other"/> is equal to the current object.
        /// </summary>
        /// <param name="other">The object to compare with the current object.</param>
        /// <returns>true if the objects are equal, false otherwise</returns>
        public override bool Equals(object other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // An exact type check, so a derived view model never equals a base instance even with
            // the same concept, which keeps equality symmetric.
            if (other.GetType() != typeof(ReferenceViewModel))
            {
                return false;
            }

            return Equals((ReferenceViewModel)other);
        }

        /// <summary>
        /// Determines whether the specified <see cref="ReferenceViewModel"/> is equal to the current object.
        /// </summary>
        /// <param name="other">The <see cref="ReferenceViewModel"/> to compare with the current object.</param>
        /// <returns>true if the objects are equal, false otherwise.</returns>
        public bool Equals(ReferenceViewModel other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Equality compares the concept references only, so two view models wrapping the same
            // concept are equal, and two with a null concept are equal.
            return other.Concept == Concept;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.</returns>
        public override int GetHashCode()
        {
            // A null concept hashes to zero, matching the rule that all null-concept references
            // compare equal.
            if (Concept == null)
            {
                return 0;
            }

            return Concept.GetHashCode();
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // A dash stands in for an empty reference so lists and logs never show a blank entry.
            return Concept?.GetConceptPath() ?? "-";
        }
    }
}
