/*
 * Brackets a batch of changes to an updatable object with event-aggregator messages. Construction
 * publishes ObjectUpdateRequested for the context and then for each parent reached through
 * Concept.GetParent; Dispose publishes ObjectUpdated along the same chain, from the context
 * outward. Begin and the constructor do the same thing, and the completion messages go out only
 * when Dispose is called.
 */
using System;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using System.Linq;

namespace OBBEBEX.Sigma.ConceptCore.ConceptModel {
    /// <summary>
    /// Sends <see cref="ObjectUpdateRequested" /> and <see cref="ObjectUpdated" /> messages through the specified
    /// <see cref="IEventAggregator" /> in a simple way to minimize property notification network traffic.
    /// </summary>
    public sealed class EventUpdateNotificationScope : IDisposable {
        private readonly IEventAggregator eventAggregator;
        private readonly IUpdatable context;

        /// <summary>
        /// Both arguments are checked before anything is published; if any request fails to
        /// publish, construction throws InvalidOperationException, so there is no scope to dispose.
        /// </summary>
        public EventUpdateNotificationScope(IEventAggregator eventAggregator, IUpdatable context) {
            this.eventAggregator = eventAggregator ?? throw new ArgumentNullException("eventAggregator");
            this.context = context ?? throw new ArgumentNullException("context");
            PublishUpdateRequestedForAll(context);
        }
    
        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Sends messages to notify that updates were completed.
        /// </summary>
        public void Dispose() {
            // Repeated Dispose calls publish nothing, so completion messages go out once.
            if (IsDisposed) {
                return;
            }

            PublishUpdateStatusForAll(context);
            IsDisposed = true;
        }

        /// <summary>
        /// Unlike the request walk, a failing publish here is swallowed and the walk still
        /// continues up to the remaining ancestors.
        /// </summary>
        private void PublishUpdateStatusForAll(IUpdatable context) {
            IUpdatable? parent;
            do {
                try {
                    this.eventAggregator.Publish(new ObjectUpdated(context));
                } catch (Exception) {
                    //NOTE: errors resulting from sending update notifications are ignored.
                }
                // The walk ends at an object that is not a Concept or has no parent; a child under
                // a root concept yields two messages, child first.
                parent = (context as Concept)?.GetParent();
                context = parent!;
            } while (context is not null);
        }

        private void PublishUpdateRequestedForAll(IUpdatable context) {
            IUpdatable? parent;
            do {
                try {
                    this.eventAggregator.Publish(new ObjectUpdateRequested(context));
                } catch (Exception e) {
                    throw new InvalidOperationException("Failed to publish ObjectUpdateRequested event.", e);
                }

                parent = (context as Concept)?.GetParent();
                context = parent!;
            } while (context is not null);
        }

        public static EventUpdateNotificationScope Begin(IEventAggregator eventAggregator, IUpdatable context) {
            return new EventUpdateNotificationScope(eventAggregator, context);
        }
    }
}
