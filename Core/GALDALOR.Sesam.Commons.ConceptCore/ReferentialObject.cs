using System;
using System.Linq;
using System.Runtime.Serialization;
using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    /// <summary>
    /// A referential object.
    /// </summary>
    public abstract class ReferentialObject<T> : ReferentialObjectBase where T: Concept
    {
        private Reference<T> reference;

        /// <inheritdoc/>
        [DataMember]
        [Scriptable(true)]
        [RequiredReference]
        [ItemsSourceProperty("AllConcepts")]
        public Reference<T> Reference
        {
            get
            {
                // Resolved on every read against the current workspace, so changing
                // CurrentWorkspaceBase changes what Value refers to.
                this.ResolveReference(ref this.reference);
                return this.reference;
            }

            set
            {
                this.SetReference(ref this.reference, value, "Reference");
            }
        }

        public override Type GetReferenceType()
        {
            return typeof(T);
        }

        public override IConcept GetReference()
        {
            // Yields null when the reference is unresolved.
            return this.Reference.HasValue ? this.Reference.Value : default(T);
        }

        public override void SetReference(IConcept concept)
        {
            // Concepts of the wrong type are ignored silently; the reference is left unchanged.
            if (concept is T value)
            {
                this.Reference = new Reference<T>(value);
            }
        }

        /// <summary>
        /// Resolves the reference.
        /// </summary>
        /// <param name="field">The field.</param>
        protected void ResolveReference(ref Reference<T> field)
        {
            field.Resolve(this.CurrentWorkspaceBase);
        }

        /// <summary>
        /// Sets the reference.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <param name="value">The value.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns><c>false</c> if value is unchanged, otherwise <c>true</c>.</returns>
        protected bool SetReference(ref Reference<T> field, Reference<T> value, string propertyName)
        {
            // The incoming value is resolved first so its HasValue can be compared with the stored
            // one below.
            value.Resolve(this.CurrentWorkspaceBase);
            Reference<T> oldValue = field;

            // Special case if Id's are identical, we do not want to overwrite the resolved value
            if (oldValue.Id != Guid.Empty && oldValue.Id == value.Id && value.HasValue != oldValue.HasValue)
            {
                field = value;
                return true;
            }

            // Equal references report no change, so the caller can skip change notification.
            if (Equals(field, value))
            {
                return false;
            }

            field = value;
            field.Resolve(this.CurrentWorkspaceBase);
            return true;
        }
    }

    /// <summary>
    /// A referential object.
    /// </summary>
    public abstract class ReferentialObjectBase
    {
        public abstract IConcept GetReference();

        public abstract void SetReference(IConcept concept);

        public IWorkspace CurrentWorkspaceBase { get; set; }

        public abstract Type GetReferenceType();

        /// <summary>
        /// Gets all the concepts in the model satisfying the criteria.
        /// </summary>
        /// <value>The new concepts.</value>
        /// The criteria can be set via
        /// AncestorFilter
        /// ParentTypeFilter
        public System.Collections.Generic.IEnumerable<Concept> AllConcepts
        {
            get
            {
                if (this.CurrentWorkspaceBase != null)
                {
                    // get all concepts of the reference type
                    Type type = this.GetReferenceType();
                    var concepts = this.CurrentWorkspaceBase.GetDescendants(false).Where(type.IsInstanceOfType).Cast<Concept>().ToList();

                    if (this.AncestorFilter != null)
                    {
                        // Filter the concept with a specific ancestor
                        concepts = concepts.Where(c => c != null && c.GetAncestors(true).Any(a => a == this.AncestorFilter)).ToList();
                    }

                    if (this.ParentTypeFilter != null)
                    {
                        // Filter the concepts to only contain the concepts of a given parent type
                        concepts = concepts.Where(c => c.GetParent().GetType() == this.ParentTypeFilter).ToList();
                    }

                    // Make sure to return an enumerable with null in it
                    concepts.Add(null);
                    return concepts;
                }
                else
                {
                    // Without a workspace there is no list at all, not an empty one.
                    return null;
                }
            }
        }

        public Concept AncestorFilter { get; set; }

        public Type ParentTypeFilter { get; set; }
    }
}
