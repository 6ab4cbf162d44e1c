/*
 * Scopes a suspension of change notifications on a ChangeNotificationService. Begin creates a
 * scope that records whether the service was already suspended and, by default, suspends it.
 * Dispose resumes the service only if this scope found it running and it is still suspended, so
 * with nested scopes only the outermost one resumes. While the scope is live, Suspend and Resume
 * pass straight through to the service.
 */
using System;

namespace GALDALOR.Commons.ModelCore
{
    public sealed class ChangeNotificationScope : IDisposable
    {
        private readonly ChangeNotificationService? notificationService;
        private readonly bool wasAlreadySuspended;
        public bool IsDisposed { get; private set; }
        /// <summary>
        /// Reports false once the scope is disposed, even if the service itself is still suspended.
        /// </summary>
        public bool IsSuspended => !this.IsDisposed && (this.notificationService?.IsSuspended ?? false);

        private ChangeNotificationScope(ChangeNotificationService? notificationService, bool suspendImmediately = true)
        {
            this.notificationService = notificationService ?? throw new ArgumentNullException(nameof(notificationService));

            if (this.notificationService == null)
            {
                return;
            }

            // Captured before suspending so that Dispose can decide whether to resume. For
            // example, an outer scope reads false and suspends; an inner scope then reads true,
            // and its Dispose leaves the service alone.
            this.wasAlreadySuspended = this.notificationService.IsSuspended;

            if (suspendImmediately && !this.wasAlreadySuspended)
            {
                try
                {
                    this.notificationService.Suspend();
                }
                catch (Exception ex)
                {
                    // Because the constructor throws, Begin returns no scope, so there is nothing
                    // to dispose.
                    throw new InvalidOperationException("Failed to suspend change notifications.", ex);
                }
            }
        }

        public void Dispose()
        {
            if (this.IsDisposed || this.notificationService == null)
            {
                return;
            }

            try
            {
                // Only resume if we suspended it initially and it's still suspended
                if (!this.wasAlreadySuspended && this.notificationService.IsSuspended)
                {
                    this.notificationService.Resume();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Set even when Resume throws, so a second Dispose returns early; an exception
                // from Resume is discarded.
                this.IsDisposed = true;
            }
        }

        // Static factory method for better API
        public static ChangeNotificationScope Begin(ChangeNotificationService service, bool suspendImmediately = true)
        {
            return new ChangeNotificationScope(service, suspendImmediately);
        }

        // Additional helper methods
        public void Suspend()
        {
            if (this.IsDisposed)
            {
                throw new ObjectDisposedException(nameof(ChangeNotificationScope));
            }

            // Acts on the service directly and does not update wasAlreadySuspended, so Dispose
            // still decides from the state seen at construction.
            this.notificationService?.Suspend();
        }

        public void Resume()
        {
            if (this.IsDisposed)
            {
                throw new ObjectDisposedException(nameof(ChangeNotificationScope));
            }

            this.notificationService?.Resume();
        }
    }
}
