using System.ComponentModel;
using System.Xml.Serialization;
using System.Threading;

namespace GALDALOR.Sesam.Commons.ConceptCore {
	/// <summary>
	/// Leaf concept whose results count as out of date from any invalidation until the next update;
	/// subclasses can change this test through GetResultStatus.
	/// </summary>
	public abstract class ResultsConcept : Concept, IContainsResults {
		int invalidationCount;

		protected ResultsConcept() { }

		protected ResultsConcept(CompositeConcept parent, string name) : base(parent, name) { }

        /// <summary>
        /// The AreResultsUpToDate property is used to indicate if the output of a concept
        /// is up to date with the input
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public bool AreResultsUpToDate => GetResultStatus();

        protected override void Invalidate() {
			base.Invalidate();
			Interlocked.Increment(ref invalidationCount);
		}

        /// <summary>
        /// Internal call to be overwritten by concrete concepts
        /// </summary>
        /// <param name="cancellationToken"></param>
        protected abstract void UpdateCore(CancellationToken cancellationToken);

        protected sealed override void Update(CancellationToken ct) {
            base.Update(ct);

            UpdateCore(ct);

			// Reset after UpdateCore, so invalidations that arrive during the update are lost.
			invalidationCount = 0;

			RaisePropertyChanged(nameof(AreResultsUpToDate));
        }

        /// <summary>
        /// This method is used to retreive results up to date property.
        /// </summary>
        /// <returns> returns a boolean value </returns>
        protected virtual bool GetResultStatus() => invalidationCount == 0;
    }
}
