using System.Threading;
using System.ComponentModel;
using System.Xml.Serialization;

namespace GALDALOR.Sesam.Commons.ConceptCore {
	/// <summary>
	/// Composite whose results count as out of date after any invalidation until the next update
	/// finishes.
	/// </summary>
	public abstract class ResultsCompositeConcept : CompositeConcept, IContainsResults {
		int invalidationCount;

		protected ResultsCompositeConcept() { }

		protected ResultsCompositeConcept(CompositeConcept parent, string name) : base(parent, name) { }

        /// <summary>
        /// The AreResultsUpToDate property is used to indicate if the output of a concept
        /// is up to date with the input
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public bool AreResultsUpToDate => invalidationCount == 0;

        protected override void Invalidate() {
			base.Invalidate();
			// Interlocked because invalidation may happen on other threads while an update runs.
			Interlocked.Increment(ref invalidationCount);
		}

        /// <summary>
        /// Internal call to be overwritten by concrete concepts
        /// </summary>
        /// <param name="ct"></param>
        protected abstract void UpdateCore(CancellationToken ct);

        protected sealed override void Update(CancellationToken ct) {
            base.Update(ct);

            UpdateCore(ct);

			// Reset after UpdateCore, so an invalidation that arrives during the update is also
			// cleared.
			invalidationCount = 0;

			RaisePropertyChanged(nameof(AreResultsUpToDate));
        }
	}
}
