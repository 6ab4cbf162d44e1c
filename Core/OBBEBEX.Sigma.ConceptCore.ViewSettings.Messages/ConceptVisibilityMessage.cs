/*
 * Message carrying a requested visibility for a concept, optionally with a target and a requeue
 * flag. Through IMergeable, one message can absorb another: the other's visibility, sender and
 * target replace its own, while the requeue request accumulates.
 */
using System;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ConceptCore;

namespace OBBEBEX.Sigma.ConceptCore.ViewSettings.Messages {
    public class ConceptVisibilityMessage : IMessage<ConceptVisibilityMessage>, IMergeable<ConceptVisibilityMessage> {
        private object sender;
        private bool shouldRequeue;

        /// <summary>
        /// Leaves Target null and requeueing off.
        /// </summary>
        public ConceptVisibilityMessage(Concept concept, Visibility visibility, object sender) {
            this.Concept = concept;
            this.Visibility = visibility;
            this.sender = sender;
        }

        public ConceptVisibilityMessage(Concept concept, Visibility visibility, object target, object sender, bool shouldRequeue)
            : this(concept, visibility, sender) {
            this.Target = target;
            this.shouldRequeue = shouldRequeue;
        }

        public Concept Concept { get; }

        public Visibility Visibility { get; private set; }

        public object Sender() {
            return sender;
        }

        public bool ShouldRequeue() {
            return shouldRequeue;
        }

        public object Target { get; private set; }

        public void Merge(ConceptVisibilityMessage other) {
            if (other == null) {
                return;
            }

            this.Visibility = other.Visibility;
            this.sender = other.sender;
            this.Target = other.Target;
            // OR keeps requeueing on once any merged message asked for it; true merged with false
            // stays true.
            this.shouldRequeue |= other.shouldRequeue;
        }

        /// <summary>
        /// Sender is ignored; Concept must be the same instance, and Target is compared by
        /// reference through object ==.
        /// </summary>
        protected bool Equals(ConceptVisibilityMessage other) {
            return this.shouldRequeue == other.shouldRequeue && ReferenceEquals(this.Concept, other.Concept) && this.Target == other.Target && this.Visibility == other.Visibility;
        }

    /// <summary>
    /// Hashes only Concept and Target, both of which Equals also compares, so equal messages hash
    /// alike.
    /// </summary>
    public override int GetHashCode() {
        return HashCode.Combine(this.Concept, this.Target);
    }
    }
}
