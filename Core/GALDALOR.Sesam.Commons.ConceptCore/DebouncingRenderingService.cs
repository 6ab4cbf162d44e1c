/*
 * Routes render requests to the event aggregator, either through a time-based filter or, while
 * rendering is suspended, into a queue of pending requests. Suspensions are counted, so nested
 * BeginSuspend/EndSuspend pairs stack and only the EndSuspend that ends the last one flushes or
 * discards the queue. Flushed requests go straight to the aggregator without passing through
 * DebouncingService. DebouncingService remembers when each request hash was last published and
 * drops a child request that repeats within the interval.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    /// <inheritdoc />
    public class DebouncingRenderingService : IRenderingService
    {
        public static readonly TimeSpan DefaultDebounceInterval = TimeSpan.FromMilliseconds(500);

        private readonly DebouncingService debouncedService;
        private readonly IEventAggregator eventAggregator;
        private readonly Queue<RenderRequestMessage> pendingRequests = new Queue<RenderRequestMessage>();

        /// <summary>
        /// Number of open suspensions, changed only through Interlocked; any value above zero makes
        /// RequestRendering queue instead of publish.
        /// </summary>
        private int suspensionCount;

        /// <summary>
        /// Initializes a new instance of the <see cref="DebouncingRenderingService"/> class.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">The event aggregator is null</exception>
        public DebouncingRenderingService(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            this.debouncedService = new DebouncingService(eventAggregator, DefaultDebounceInterval);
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
            // While other callers still hold a suspension, the queue is left as it is and nothing
            // is published.
            if (this.IsSuspended)
                return; // We are still suspended by someone else

            lock (this.pendingRequests)
            {
                if (cancelPendingRenderRequests)
                {
                    this.pendingRequests.Clear();
                }
                else
                {
                    // Drains in arrival order and publishes directly, so requests queued during
                    // suspension skip the debounce check.
                    while (this.pendingRequests.Count > 0)
                    {
                        var request = this.pendingRequests.Dequeue();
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
                this.EnqueueSuspendedRequest(request);
            }
            else
            {
                this.debouncedService.PublishRequestWithDebouncing(request);
            }
        }

        private void EnqueueSuspendedRequest(RenderRequestMessage request)
        {
            lock (this.pendingRequests)
            {
                // Keeps a single copy of a waiting request, judged by the default equality of
                // RenderRequestMessage, so it is published once on resume.
                if (this.pendingRequests.Contains(request))
                {
                    return;
                }

                this.pendingRequests.Enqueue(request);
            }
        }
    }

    /// <summary>
    /// Publishes render requests, skipping a repeated child request that arrives within the debounce interval of the previous one.
    /// </summary>
    internal class DebouncingService
    {
        private readonly TimeSpan debounceInterval;
        private readonly IEventAggregator eventAggregator;
        private readonly Dictionary<int, DateTime> requestTimestamps = new Dictionary<int, DateTime>();

        public DebouncingService(IEventAggregator eventAggregator, TimeSpan debounceInterval)
        {
            this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            this.debounceInterval = debounceInterval;
        }

        public void PublishRequestWithDebouncing(RenderRequestMessage request)
        {
            // Timestamps are keyed by hash code, so any two requests with the same hash share one
            // debounce window.
            var requestHash = request.GetHashCode();
            var currentTime = DateTime.UtcNow;

            lock (requestTimestamps)
            {
                // Check if this is a child request and if debouncing interval has passed for it
                if (request.IsChildRequest)
                {
                    if (requestTimestamps.TryGetValue(requestHash, out var previousTime))
                    {
                        // Only debounce child requests
                        if (currentTime - previousTime < debounceInterval)
                        {
                            return; // Skip child requests within the debounce interval
                        }
                    }
                }

                // Non-child requests are always published but still record their time here, so a
                // child request with the same hash arriving soon after is dropped.
                requestTimestamps[requestHash] = currentTime;
            }

            // Publishing happens after the lock is released, so subscribers run without holding
            // requestTimestamps.
            this.eventAggregator.Publish(request);
        }
    }
}
