/*
 * Publishes render requests to the event aggregator at once, or holds them in a queue while any
 * suspension is open. BeginSuspend and EndSuspend move a shared counter, and only the EndSuspend
 * that brings it back to zero either publishes the queued requests in arrival order or, when
 * asked, discards them. Repeated requests are collapsed only while queued; outside a suspension
 * every request is published, with no time-based filtering.
 */
using GALDALOR.Sesam.Commons.ApplicationCore;
using System;
using System.Collections.Generic;
using System.Threading;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    /// <inheritdoc />
    [Obsolete("Surpassed by DebouncingRenderingService")]
    public class RenderingService : IRenderingService
    {
        private readonly IEventAggregator eventAggregator;
        private readonly Queue<RenderRequestMessage> pendingRequests = new Queue<RenderRequestMessage>();

        /// <summary>
        /// Number of open suspensions, changed through Interlocked; IsSuspended is true for any
        /// value above zero.
        /// </summary>
        private int suspensionCount;

        /// <summary>
        /// Initializes a new instance of the <see cref="RenderingService"/> class.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">The event aggregator is null</exception>
        public RenderingService(IEventAggregator eventAggregator)
        {
            if (eventAggregator == null)
            {
                throw new ArgumentNullException(nameof(eventAggregator));
            }

            this.eventAggregator = eventAggregator;
        }

        /// <inheritdoc />
        public bool IsSuspended
        {
            get { return this.suspensionCount > 0; }
        }

        /// <inheritdoc />
        public void BeginSuspend()
        {
            Interlocked.Increment(ref this.suspensionCount);
        }

        /// <inheritdoc />
        public void EndSuspend(bool cancelPendingRenderRequests = false)
        {
            Interlocked.Decrement(ref this.suspensionCount);
            // Returning here leaves queued requests waiting for the EndSuspend that closes the
            // last suspension.
            if (this.IsSuspended)
            {
                // We are still suspended by someone else
                return;
            }

            // The same lock guards enqueueing in RequestRendering, so a request cannot be added
            // while the queue is being drained or cleared.
            lock (this.pendingRequests)
            {
                if (cancelPendingRenderRequests)
                {
                    this.pendingRequests.Clear();
                }
                else
                {
                    while (this.pendingRequests.Count > 0)
                    {
                        RenderRequestMessage request = this.pendingRequests.Dequeue();
                        this.eventAggregator.Publish(request);
                    }
                }
            }
        }

        /// <inheritdoc />
        public void RequestRendering(RenderRequestMessage request)
        {
            if (this.IsSuspended)
            {
                lock (this.pendingRequests)
                {
                    // A request already waiting is not queued again, so it is published only once
                    // when the suspension ends.
                    if (this.pendingRequests.Contains(request))
                    {
                        return;
                    }

                    this.pendingRequests.Enqueue(request);
                }
            }
            else
            {
                this.eventAggregator.Publish(request);
            }
        }
    }
}
