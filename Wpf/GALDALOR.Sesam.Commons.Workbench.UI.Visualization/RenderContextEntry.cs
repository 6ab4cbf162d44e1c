using System;
using System.Threading;
using GALDALOR.Sesam.Commons.ConceptCore;

#nullable enable

namespace GALDALOR.Sesam.Commons.Workbench.UI.Visualization
{
    /// <summary>
    /// One render context, bound to one view-settings id, plus a lock that at most one thread
    /// holds.
    /// </summary>
    internal class RenderContextEntry
    {
        public Guid ViewSettingsId { get; }

        public RenderContext Context { get; }

        /// <summary>
        /// 1 means held, 0 means free; changed only through Interlocked operations.
        /// </summary>
        private int isInUse;

        /// <summary>
        /// Zero means no owner.
        /// </summary>
        private int owningThreadId;

        public bool IsInUse => Volatile.Read(ref isInUse) == 1;

        public int OwningThreadId => Volatile.Read(ref owningThreadId);

        public RenderContextEntry(RenderContext context, Guid viewSettingsId, bool initiallyLocked = true)
        {
            Context = context ?? throw new ArgumentNullException(nameof(context));
            ViewSettingsId = viewSettingsId;

            // Locked by default, so the creating thread owns the context and must release it.
            isInUse = initiallyLocked ? 1 : 0;

            if (initiallyLocked)
            {
                owningThreadId = Environment.CurrentManagedThreadId;
            }
        }

        /// <summary>
        /// Attempts to acquire exclusive access, if ViewSettingsId matches. Returns true on success
        /// </summary>
        public bool TryAcquire(Guid requestedViewSettingsId)
        {
            // A different view-settings id is refused before the lock is even tried.
            if (!ViewSettingsId.Equals(requestedViewSettingsId))
            {
                return false;
            }

            bool acquired = Interlocked.CompareExchange(ref isInUse, 1, 0) == 0;
            if (acquired)
            {
                Interlocked.Exchange(ref owningThreadId, Environment.CurrentManagedThreadId);
            }
            return acquired;
        }

        /// <summary>
        /// Releases exclusive access. can only be called by the thread that acquired it.
        /// Throws if called by wrong thread or if context wasn't acquired.
        /// </summary>
        public void Release()
        {
            int callingThreadId = Environment.CurrentManagedThreadId;
            // A compare-exchange with equal values only reads the field atomically and never
            // changes it.
            int currentOwner = Interlocked.CompareExchange(ref owningThreadId, owningThreadId, owningThreadId);
            if (currentOwner != callingThreadId)
            {
                throw new InvalidOperationException(
                    $"RenderContext can only be released by acquiring thread. " +
                    $"Expected {owningThreadId}, was {callingThreadId}");
            }

            // The owner check comes first, so a wrong thread throws without freeing the lock.
            int previousValue = Interlocked.CompareExchange(ref isInUse, 0, 1);
            if (previousValue != 1)
            {
                throw new InvalidOperationException("RenderContext was not in use or was already released");
            }

            Interlocked.Exchange(ref owningThreadId, 0);
        }

        /// <summary>
        /// Force-releases the context regardless of current owner.
        /// Use only for cleanup/disposal scenarios.
        /// </summary>
        public void ForceRelease()
        {
            // Resets both fields without checking owner or state, so a holder may lose its lock
            // silently.
            Interlocked.Exchange(ref isInUse, 0);
            Interlocked.Exchange(ref owningThreadId, 0);
        }
    }
}
