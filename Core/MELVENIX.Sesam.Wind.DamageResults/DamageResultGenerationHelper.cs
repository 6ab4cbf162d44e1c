/*
 * Helpers for work split over a range of DLC numbers: a test for when to stop subdividing, and
 * notices added when a part yields null or empty results.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Wind.DamageResults;

public static class DamageResultGenerationHelper
{
    /// <summary>
    /// True when the range spans at most 10 numbers or e^depth reaches the processor count. With 8
    /// processors, depth 2 (e² ≈ 7.39) continues and depth 3 (≈ 20.1) stops; a range 0..10 stops at
    /// any depth.
    /// </summary>
    internal static bool MaximumRecursionLevelReached(int startIndex, int endIndex, int recursionDepth)
    {
        int engineNumber = endIndex - startIndex;
        double runningEngines = Math.Exp(recursionDepth);

        return engineNumber <= 10 || runningEngines >= Environment.ProcessorCount;
    }

    /// <summary>
    /// A null list records a "cannot read" notice and an empty list records a "no results" notice;
    /// a list with items adds nothing.
    /// </summary>
    internal static void AddMessageIfListEmpty<T>(List<T>? secondListResult, int startDlcNumber, int endDlcNumber, ref ConcurrentBag<string>? messages)
    {
        if (secondListResult == null)
        {
            DamageMessage.AddMessage($"Cannot read results for {startDlcNumber} - {endDlcNumber}", ref messages);
        }

        if (secondListResult?.Count == 0)
        {
            DamageMessage.AddMessage($"No results for {startDlcNumber} - {endDlcNumber}", ref messages);
        }
    }
}
