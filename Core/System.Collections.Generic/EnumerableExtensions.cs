/*
 * Runs an async action on each element of a sequence, with at most a set number of calls in
 * flight, and completes when all of them finish. A SemaphoreSlim limits the calls. Passing 0
 * (UseProcessorCount) sets the limit to Environment.ProcessorCount.
 */
namespace System.Collections.Generic
{
    public static class EnumerableExtensions
    {
        public const int UseProcessorCount = 0;

        public static async Task ForEachAsync<TSource>(this IEnumerable<TSource> source, Func<TSource,CancellationToken, Task> elementAction, int maxConcurrency = UseProcessorCount,
            CancellationToken cancellationToken = default)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            if (elementAction == null)
            {
                throw new ArgumentNullException(nameof(elementAction));
            }
            if (maxConcurrency < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(maxConcurrency), "Maximum concurrency must be greater than or equal to zero.");
            }

            cancellationToken.ThrowIfCancellationRequested();

            maxConcurrency = GetMaxConcurrency(maxConcurrency);

            using var semaphore = new SemaphoreSlim(maxConcurrency);

            // Select starts one wrapper task per element at once, so the source is enumerated up
            // front. For example, 100 items with a limit of 4 give 100 wrappers, 4 running and 96
            // waiting.
            await Task.WhenAll(source.Select(async (e) =>
            {
                // After cancellation, waiting wrappers throw without running the action, while
                // running actions receive the token.
                await semaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
                try
                {
                    await elementAction(e, cancellationToken).ConfigureAwait(false);
                }
                finally
                {
                    // Releasing in finally means an action that throws still frees its slot.
                    // Awaiting WhenAll then rethrows that failure.
                    semaphore.Release();
                }
            })).ConfigureAwait(false);
        }

        private static int GetMaxConcurrency(int maxConcurrency)
        {
            return (maxConcurrency == UseProcessorCount) ? Environment.ProcessorCount : maxConcurrency;
        }
    }
}
