/*
 * Composite activity that reports itself as not parallel through IsParallel and does no work of
 * its own when it is updated.
 */
using System.Threading;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    [RequiredParent(typeof(IActivityContainer), typeof(CompositeActivity))]
    public class SequentialActivity : CompositeActivity {

        internal enum LocalizationKeys {
			ExecutionStarted,
			ExecutionCompleted,
			ExecutionFaulted,
			ExecutionFaultedMessage,
		}

        public SequentialActivity() { }

        public SequentialActivity(CompositeConcept parent, string name) : base(parent, name) { }

        public override bool IsParallel() {
            return false;
        }

        /// <summary>
        /// Empty: this activity has nothing of its own to recompute on update.
        /// </summary>
        protected override void UpdateCore(CancellationToken ct) {
        }
    }
}
