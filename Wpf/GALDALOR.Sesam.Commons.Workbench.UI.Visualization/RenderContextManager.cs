/*
 * Keeps one render context per concept, each tagged with a view settings id and guarded by the
 * in-use flag of its RenderContextEntry. Callers add a context, acquire it for exclusive use, and
 * release it from the thread that acquired it. Every lookup that carries a view settings id treats
 * a mismatch as absent. ClearAll drops every entry registered under one id.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GALDALOR.Sesam.Commons.ConceptCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Visualization
{
    public class RenderContextManager
    {
        /// <summary>
        /// NotFound covers both a missing concept and a concept registered under another view
        /// settings id.
        /// </summary>
        public enum RenderContextState
        {
            NotFound,
            Available,
            Locked
        }

        /// <summary>
        /// Keyed by concept alone, so each concept holds at most one entry whatever its view
        /// settings id.
        /// </summary>
        private readonly ConcurrentDictionary<Concept, RenderContextEntry> contextMap = new();
        public bool AddContext(Concept concept, RenderContext renderContext, Guid viewSettingsId, bool initiallyLocked = true)
        {
            if (concept == null)
            {
                throw new ArgumentNullException(nameof(concept));
            }

            if (renderContext == null)
            {
                throw new ArgumentNullException(nameof(renderContext));
            }

            // Check if the concept already exists with the same ViewSettingsId
            if (contextMap.TryGetValue(concept, out var existingContext) &&
                existingContext.ViewSettingsId == viewSettingsId)
            {
                // Re-adding with the same id returns false here. With a different id, the TryAdd
                // below also fails because the key is taken, so an existing entry is never
                // replaced.
                return false;
            }

            // Create new entry and attempt to add
            var entry = new RenderContextEntry(renderContext, viewSettingsId, initiallyLocked);
            // With initiallyLocked true, the new entry starts acquired by the calling thread,
            // which must later release it.
            return contextMap.TryAdd(concept, entry);
        }

        /// <summary>
        /// Tries up to three times, sleeping millisecondsTimeout between tries but not after the
        /// last, so the default of 10 waits at most 20 ms before returning null. A missing concept
        /// returns null at once, while a mismatched id fails every try and so waits the full time.
        /// </summary>
        public RenderContext? AcquireContext(Concept concept, Guid viewSettingsId, int millisecondsTimeout = 10)
        {
            if (concept == null)
            {
                throw new ArgumentNullException(nameof(concept));
            }

            int maxAttempts = 3;

            for (int attempt = 0; attempt < maxAttempts; attempt++)
            {
                if (!contextMap.TryGetValue(concept, out var entry))
                {
                    return null;
                }

                if (entry.TryAcquire(viewSettingsId))
                {
                    return entry.Context;
                }

                // Small delay before retrying
                if (attempt < maxAttempts - 1)
                {
                    Thread.Sleep(millisecondsTimeout);
                }
            }

            return null;
        }

        /// <summary>
        /// The view settings id is not checked. Release throws if the caller is not the acquiring
        /// thread or if the entry was not in use, and an unknown concept is ignored.
        /// </summary>
        public void ReleaseContext(Concept concept, Guid viewSettingsId)
        {
            if (concept == null)
            {
                throw new ArgumentNullException(nameof(concept));
            }

            if (contextMap.TryGetValue(concept, out var entry))
            {
                entry.Release();
            }
        }

        public RenderContextState GetContextState(Concept concept, Guid viewSettingsId)
        {
            ArgumentNullException.ThrowIfNull(concept);

            if (!contextMap.TryGetValue(concept, out var entry))
            {
                return RenderContextState.NotFound;
            }

            // A mismatching viewSettingsId is treated as not found
            if (entry.ViewSettingsId != viewSettingsId)
            {
                return RenderContextState.NotFound;
            }
            // Reflects the flag at this instant only; another thread may acquire or release right
            // after.
            return entry.IsInUse ? RenderContextState.Locked : RenderContextState.Available;
        }

        /// <summary>
        /// Same checks as GetContextState, but also returns the context, which is handed out even
        /// when Locked.
        /// </summary>
        public (RenderContextState State, RenderContext? Context) GetContextInfo(Concept concept, Guid viewSettingsId)
        {
            ArgumentNullException.ThrowIfNull(concept);

            if (!contextMap.TryGetValue(concept, out var entry))
            {
                return (RenderContextState.NotFound, null);
            }

            if (entry.ViewSettingsId != viewSettingsId)
            {
                return (RenderContextState.NotFound, null);
            }
            return (entry.IsInUse ? RenderContextState.Locked : RenderContextState.Available, entry.Context);
        }

        /// <summary>
        /// Removes the entry only when its stored id matches; its in-use flag is not consulted.
        /// </summary>
        public bool RemoveContext(Concept concept, Guid viewSettingsId)
        {
            ArgumentNullException.ThrowIfNull(concept);

            // Check if the context exists and if the ViewSettingsId matches
            return contextMap.TryGetValue(concept, out var entry) &&
                   entry.ViewSettingsId == viewSettingsId &&
                   contextMap.TryRemove(concept, out _);
        }

        /// <summary>
        /// Matching keys are first copied into a list and then removed one by one; entries under
        /// other ids stay.
        /// </summary>
        public void ClearAll(Guid viewSettingsId)
        {
            var keysToClear = contextMap
                .Where(kvp => kvp.Value.ViewSettingsId == viewSettingsId)
                .Select(kvp => kvp.Key)
                .ToList();

            foreach (var key in keysToClear)
            {
                contextMap.TryRemove(key, out _);
            }
        }
    }
}
